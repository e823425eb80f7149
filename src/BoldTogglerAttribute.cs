using System;
using UnityEngine;

/// <summary>
/// Inspector hint: the bool field is drawn as a bold toggle heading the fields it switches.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class BoldTogglerAttribute : PropertyAttribute
{
}
