using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A car that a player owns: the make and model plus the picked body, components, paint, parts
/// and history, as stored in the car item's custom data on the back end.
/// </summary>
[Serializable]
public class CarInstanceDefinition
{
	public CarMakeAndModel m_carMakeAndModel;
	public string m_playfabID = string.Empty;
	public string m_playerName = string.Empty;
	public int m_body;
	public int m_suspension;
	// One entry per component list of the model; -1 is an empty slot.
	public int[] m_components;
	public int m_color;
	public int m_wheels;
	public int m_aerial = -1;
	public int m_decal = -1;
	public int m_horn;
	public int m_windshield;
	public int m_owners;
	public int m_namePart1;
	public int m_namePart2;
	public int m_team;
	public int m_garageIndex;
	public int m_storedGarageIndex;
	// "O" matches no stored rarity letter, so the car is graded by its points.
	public string m_rarity = "O";
	public List<string> m_perks = new List<string>();
	public string m_perkSlots = string.Empty;
	public JSONObject m_statistics;

	public CarInstanceDefinition(CarMakeAndModel carMakeAndModel)
	{
		m_carMakeAndModel = carMakeAndModel;
		m_components = new int[carMakeAndModel.m_components.Count];
		for (int i = 0; i < m_components.Length; i++)
			m_components[i] = -1;
	}

	/// <summary>
	/// Parses "Body:Components:Custom:Facade[:Perks]", the car item's custom data fields in the
	/// order the game logs them when the server hands over a car. Body is
	/// "model,body,suspension[,rarity[,perkSlots]]", Components one index per slot, Custom
	/// "color,wheels,aerial,decal[,garageIndex,0,0,team,horn]" and Facade
	/// "windshield,0,owners[,namePart1,namePart2]".
	/// </summary>
	public CarInstanceDefinition(string definition)
		: this(Bootstrap.Instance.m_carMakeModelList.Find(definition.Split(':')[0].Split(',')[0]))
	{
		var data = definition.Split(':');

		var parts = data[0].Split(',');
		m_body = int.Parse(parts[1]);
		m_suspension = int.Parse(parts[2]);
		if (parts.Length > 3)
			m_rarity = parts[3];
		if (parts.Length > 4)
			m_perkSlots = parts[4];

		var components = data[1] != string.Empty ? data[1].Split(',') : new string[0];
		for (int i = 0; i < m_components.Length && i < components.Length; i++)
			m_components[i] = int.Parse(components[i]);

		var paint = data[2].Split(',');
		m_color = int.Parse(paint[0]);
		m_wheels = int.Parse(paint[1]);
		m_aerial = int.Parse(paint[2]);
		m_decal = int.Parse(paint[3]);
		if (paint.Length >= 5)
		{
			m_garageIndex = int.Parse(paint[4]);
			m_storedGarageIndex = m_garageIndex;
		}
		if (paint.Length >= 8)
			m_team = int.Parse(paint[7]);
		if (paint.Length >= 9)
			m_horn = int.Parse(paint[8]);

		var facade = data[3].Split(',');
		m_windshield = int.Parse(facade[0]);
		m_owners = int.Parse(facade[2]);
		if (m_owners == -1)
			m_owners = 0;
		if (facade.Length > 3)
		{
			m_namePart1 = int.Parse(facade[3]);
			m_namePart2 = int.Parse(facade[4]);
		}

		if (data.Length > 4 && data[4] != string.Empty)
			m_perks = data[4].Split(',').ToList();
	}

	/// <summary>
	/// Sends the car's "Custom" field (paint, parts, garage index, team and horn) to the back end.
	/// A car that is not stored there yet has nothing to update.
	/// </summary>
	public void UploadCustomToPlayfab()
	{
		if (m_playfabID == string.Empty)
			return;

		var custom = string.Format("{0},{1},{2},{3},{4},0,0,{5},{6}", m_color, m_wheels, m_aerial, m_decal, m_garageIndex, m_team, m_horn);
		Bootstrap.Instance.PlayfabManager.UpdateCar(m_playfabID, custom);
	}
}
