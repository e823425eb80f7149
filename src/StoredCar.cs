/*
 * Holds a car definition string, and every read of CarInstanceDefinition constructs a new object
 * from it.
 */
using UnityEngine;

public class StoredCar : ScriptableObject
{
    public string m_definition;

    public CarInstanceDefinition CarInstanceDefinition
    {
        get
        {
            return new CarInstanceDefinition(m_definition);
        }
    }
}
