/*
 * Keeps the player's garage on the client: a list of car instances with one selected, the cosmetic
 * items owned and seen in each group, garage slot pricing, and the tables used to score cars. Cars
 * come from PlayFab inventory items: their CustomData strings are packed into an array, and
 * AddInventoryCar parses that array field by field. On enable and on Reset, a random car is added
 * if the list is empty; it is dropped when a car with an ID is added while it is the only entry.
 * Equipping checks ownership in m_ownedItems, writes an index into CurrentCar and pushes the
 * change to the local player's car. Other methods build PlayFab catalog items and weighted drop
 * tables from the same serialized item and car lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.AdminModels;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Serialization;
using Random = System.Random;

public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Owned item names per group, filled by AddItem. A group has no entry until its first item is
    /// added, and HasItem and GetUnlockedCount treat a missing entry as owning none.
    /// </summary>
    private Dictionary<ItemGroup, HashSet<string>> m_ownedItems       = new Dictionary<ItemGroup, HashSet<string>>();
    /// <summary>
    /// Item names already seen per group. See adds to this and mirrors each new entry to a
    /// PlayerPrefs key "Seen.&lt;group&gt;.&lt;name&gt;", which OnEnable reads back.
    /// </summary>
    private Dictionary<ItemGroup, HashSet<string>> m_seenItems        = new Dictionary<ItemGroup, HashSet<string>>();
    public List<WindshieldColor> m_windshieldColors = new List<WindshieldColor>();
    public List<PaintType> m_paintTypes = new List<PaintType>();
    /// <summary>
    /// Indexed by a car's m_owners value, and GetPointsForCar adds the entry's m_points, so every
    /// owners value a car can hold needs an entry.
    /// </summary>
    public OwnerMapItem[] m_ownerDirtinessMap = new OwnerMapItem[5];
    /// <summary>
    /// Value tiers. CarValueInstance maps the letters C, S, R and L to indices 0 to 3 and otherwise
    /// scans by m_minPoints, so thresholds go in ascending order and letter-rated cars need at
    /// least four entries.
    /// </summary>
    public CarValue[] m_carValues = new CarValue[1];

    /// <summary>
    /// Cars in the garage. m_selectedCar indexes this list, and CurrentCar reads through it.
    /// </summary>
    private List<CarInstanceDefinition> m_cars = new List<CarInstanceDefinition>();


    [Header("Eqippable items")] [SerializeField]
    private List<EquipItemProperties> m_wheelItems;

    [SerializeField]                             private List<EquipItemProperties> m_aerialItems;
    [SerializeField]                             private List<EquipItemProperties> m_decalItems;
    [SerializeField]                             private List<EquipItemProperties> m_hornItems;
    [SerializeField][FormerlySerializedAs("m_clientPerks")] private List<PerkDefinition> m_perks;
    /// <summary>
    /// Items granted by OnEnable and Reset without any purchase.
    /// </summary>
    [SerializeField] private List<EquipItemProperties> m_alwaysGiveList;

    [Header("Eqip particles")]
    [SerializeField]
    private Transform m_aerialEquipParticle;

    [SerializeField]
    private Transform m_wheelEquipParticle;

    [SerializeField]
    private Transform m_decalEquipParticle;

    [Header("Materials")]
    [SerializeField]
    public Material m_carTexturesMaterial;

    [SerializeField]
    public Material m_carChromeMaterial;

    [SerializeField]
    public TeamProperties[] m_teams;

    [SerializeField]
    public PropCarVisual PropVisual;

    [Header("Randomly rolled properties")]
    [SerializeField]
    public PropCarMakeModelList m_carMakeModelList;

    /// <summary>
    /// Slots bought so far. CarSlots adds m_startingSlots, NextSlotPrice grows with this count, and
    /// AddExtraSlot does not compare it with m_maxSlots.
    /// </summary>
    private int m_garageSlots    = 0;
    /// <summary>
    /// Defaults used by NextSlotPrice until SetSlotPrices replaces them.
    /// </summary>
    int m_slotBuyPriceAdd        = 10;
    int m_slotBuyPriceMultiplier = 5;
    private int m_maxSlots        = 5;

    [Header("Points values")]
    public PointValueList m_pointsValues;

    /// <summary>
    /// Windshield option. A car's m_windshield indexes m_windshieldColors, and the option's
    /// m_rarity feeds the windshield score.
    /// </summary>
    [Serializable]
    public class WindshieldColor
    {
        public ComponentRarity m_rarity;
        public string          m_name;
        public int             m_displayRarityIndex;
        public Color           m_tint   = Color.white;
        public Color           m_specular   = Color.white;
    }

    [Serializable]
    public class PaintType
    {
        public ComponentRarity    m_rarity;
        public string             m_name;
        public int                m_displayRarityIndex;
        public Texture2D[]        m_overrideGradients;
        public Color              m_labelColor;
        public Color              m_specColor      = Color.white;
        public float              m_specPower      = 50f;
        public float              m_glossiness     = 0.75f;
        public float              m_falloffSpread  = 3.5f;
        public float              m_reflectionAmount=1.5f;
        public float              m_reflectionPower = 0.8f;


    }

    /// <summary>
    /// Points and roll weights for one car part: one pair per rarity plus a None case for an absent
    /// part.
    /// </summary>
    [Serializable]
    public class PointValueValues
    {
        [Header("Points")]
        public int m_pointsNone;
        public int m_pointsCommon;
        public int m_pointsSpecial;
        public int m_pointsRare;
        [Header("Weights")]
        public float m_weightNone;

        public float m_weightCommon = 1f;
        public float m_weightSpecial;
        public float m_weightRare;

        /// <summary>
        /// A null rarity, used for an empty component slot, scores m_pointsNone; a value outside
        /// the three cases scores 0.
        /// </summary>
        public int GetScore(ComponentRarity? rarity)
        {
            if (!rarity.HasValue)
                return m_pointsNone;
            switch (rarity.Value)
            {
                case (ComponentRarity.Common): return m_pointsCommon;
                case (ComponentRarity.Special): return m_pointsSpecial;
                case (ComponentRarity.Rare): return m_pointsRare;
            }
            return 0;
        }

        /// <summary>
        /// Weights in the order None, Common, Special, Rare, so indices 1 to 3 line up with
        /// ComponentRarity values plus one. A new array is returned on each call.
        /// </summary>
        public float[] GetWeightsNonRequired()
        {
            var weights = new float[4];
            weights[0] = m_weightNone;
            weights[1] = m_weightCommon;
            weights[2] = m_weightSpecial;
            weights[3] = m_weightRare;
            return weights;
        }

        /// <summary>
        /// Same order without None, so the array is indexed directly by ComponentRarity value.
        /// </summary>
        public float[] GetWeightsRequired()
        {
            var weights = new float[3];
            weights[0] = m_weightCommon;
            weights[1] = m_weightSpecial;
            weights[2] = m_weightRare;
            return weights;
        }

        /// <summary>
        /// Object literal with unquoted keys; for example, points 0, 2, 5 and 9 give {N: 0, C:2, S:
        /// 5, R:9}. ToJSQuotedString quotes the keys, so its result also parses as JSON.
        /// </summary>
        public string ToJSString()
        {
            return "{N: " + m_pointsNone + ", C:" + m_pointsCommon + ", S: " + m_pointsSpecial + ", R:" + m_pointsRare+"}";
        }
        public string ToJSQuotedString()
        {
            return "{\"N\": " + m_pointsNone + ", \"C\":" + m_pointsCommon + ", \"S\": " + m_pointsSpecial + ", \"R\":" + m_pointsRare+ "}";
        }
    }

    [Serializable]
    public class PointValueList
    {
        public PointValueValues m_pointsBody    = new PointValueValues();
        public PointValueValues m_pointsSuspension     = new PointValueValues();
        /// <summary>
        /// One entry per component slot. GetPointsForCar indexes it by slot number, so a car's
        /// m_components must not be longer than this array.
        /// </summary>
        public PointValueValues[] m_pointsComponents   = new PointValueValues[5];
        public PointValueValues m_pointsWindshield = new PointValueValues();
        public PointValueValues m_pointsPaint = new PointValueValues();
    }

    [Serializable]
    public class OwnerMapItem
    {
        public int         m_points;
        public Texture2D   m_texture;
        [Header("Rarities")]
        public bool        m_allowCommon = true;
        public bool        m_allowSpecial;
        public bool        m_allowRare;
        public bool        m_allowLegendary;
        public float       m_weighting = 1f;

        /// <summary>
        /// Builds a letter for each allowed rarity in C, S, R, L order and wraps the result in
        /// double quotes; with common and rare allowed the result is "CR", quotes included.
        /// </summary>
        public string GetPermissions()
        {
            var permission = string.Empty;
            if(m_allowCommon)
                permission += "C";
            if(m_allowSpecial)
                permission += "S";
            if(m_allowRare)
                permission += "R";
            if(m_allowLegendary)
                permission += "L";
            return "\"" + permission + "\"";
        }
    }
    

    [Serializable]
    public class CarValue
    {
        public int m_minPoints;
        public RarityProperties m_rarityProperties;
        public int m_rarityIndex;
    }

    public enum ItemGroup
    {
        Wheels,
        Aerials,
        Decals,
        Horns
    }

    /// <summary>
    /// Other has no case in the drop-table switch, so it selects no cars.
    /// </summary>
    public enum Rarity
    {
        Common,
        Special,
        Rare,
        Legendary,
        Other
    }

    public enum ComponentRarity
    {
        Common,
        Special,
        Rare
    }

    public CarInstanceDefinition CurrentCar
    {
        get
        {
            // Every read refreshes the player name on the selected car from the PlayFab nickname
            // before returning it. Throws when m_cars is empty or m_selectedCar is out of range.
            m_cars[m_selectedCar].m_playerName = Bootstrap.Instance.PlayfabManager.Nickname;
            return m_cars[m_selectedCar];
        }
    }

    /// <summary>
    /// Selects the first car with a matching PlayFab ID; an unknown ID leaves the selection
    /// unchanged.
    /// </summary>
    public void SelectCar(string carID)
    {
        for (int i = 0; i < m_cars.Count; ++i)
        {
            if (m_cars[i].m_playfabID == carID)
            {
                m_selectedCar = i;
                break;
            }
        }
    }

    public int MaxSlots
    {
        get { return m_maxSlots; }
    }

    /// <summary>
    /// Empties the garage, puts a placeholder back through CreateTempCar and replaces ownership
    /// with just the always-give items. Seen items and slot counts are kept.
    /// </summary>
    public void Reset()
    {
        m_cars.Clear();
        CreateTempCar();
        m_ownedItems = new Dictionary<ItemGroup, HashSet<string>>();
        foreach (var item in m_alwaysGiveList)
        {
            AddItem(item);
        }
    }

    public int CarSlots
    {
        get { return m_garageSlots+m_startingSlots; }
    }

    public int StartingSlots
    {
        set { m_startingSlots = value; }
    }

    public int NextSlotPrice
    {
        // With the defaults 10 and 5 and two slots bought, the next slot costs 10 + 2 * 5 = 20.
        get { return m_slotBuyPriceAdd + m_garageSlots * m_slotBuyPriceMultiplier; }
    }

    /// <summary>
    /// Takes the multiplier first and the addition second, the reverse of the order in which
    /// NextSlotPrice combines them.
    /// </summary>
    public void SetSlotPrices(int multiplier, int addition, int maxSlots)
    {
        m_slotBuyPriceAdd        = addition;
        m_slotBuyPriceMultiplier = multiplier;
        m_maxSlots = maxSlots;
    }

    public void AddExtraSlot(int amount = 1)
    {
        m_garageSlots += amount;
    }

    public void ClearSlots()
    {
        m_garageSlots = 0;
    }

    /// <summary>
    /// Removes only the first car with that ID; the selected index is left as it was.
    /// </summary>
    public void RemoveCar(string carID)
    {
        for (var i = 0; i < m_cars.Count; ++i)
        {
            if (m_cars[i].m_playfabID == carID)
            {
                m_cars.RemoveAt(i);
                return;
            }
        }
    }

    private int m_selectedCar;
    private int m_startingSlots;

    /// <summary>
    /// Needs at least one car. Selects it here and also passes its ID to the PlayFab manager's
    /// SelectCar.
    /// </summary>
    public void DriveFirstCar()
    {
        SelectCar(m_cars[0].m_playfabID);
        Bootstrap.Instance.PlayfabManager.SelectCar(m_cars[0].m_playfabID);
    }

    public int CarCount
    {
        get { return m_cars.Count; }
    }

    public List<CarInstanceDefinition> CarList
    {
        get { return m_cars; }
    }

    /// <summary>
    /// Returns the serialized list itself, not a copy; returns null for a group without a case.
    /// </summary>
    public List<EquipItemProperties> GetItemList(ItemGroup itemGroup)
    {
        switch (itemGroup)
        {
            case (ItemGroup.Wheels):
                {
                    return m_wheelItems;
                }
            case (ItemGroup.Aerials):
                {
                    return m_aerialItems;
                }
            case (ItemGroup.Decals):
                {
                    return m_decalItems;
                }
            case (ItemGroup.Horns):
                return m_hornItems;
        }
        return null;
    }

    public List<PerkDefinition> Perks
    {
        get { return m_perks; }
    }

    /// <summary>
    /// Returns comma-separated, double-quoted asset names of the perks in the category, without
    /// brackets; two matches give "A", "B". The result is empty when none match.
    /// </summary>
    public string GetPerkJSON(PerkDefinition.Category category)
    {
        var perks = string.Empty;
        var count = 0;
        foreach (var perk in m_perks)
        {
            if (perk.m_category == category)
            {
                if (count != 0)
                    perks += ", ";

                perks += "\"" + perk.name + "\"";
                count++;
            }
        }

        return perks;
    }

    /// <summary>
    /// Looks perks up by asset name; the first match wins, and null is returned when none match.
    /// </summary>
    public PerkDefinition GetPerk(string ID)
    {
        foreach (var perk in m_perks)
        {
            if (perk.name == ID)
                return perk;
        }

        return null;
    }

    /// <summary>
    /// Returns a new list. OrderBy puts false before true, so owned items come first, then rarity
    /// from the highest enum value down. Aerials and decals first place non-unlockable items ahead
    /// of unlockable ones. LINQ ordering is stable, so ties keep their serialized order.
    /// </summary>
    public List<EquipItemProperties> GetItemListSorted(ItemGroup itemGroup)
    {
        switch (itemGroup)
        {
            case (ItemGroup.Wheels):
                return m_wheelItems.OrderBy(x => !HasItem(x)).ThenByDescending(x => x.m_rarity).ToList();
            case (ItemGroup.Aerials):
                return m_aerialItems.OrderBy(x => x.m_unlockable).ThenBy(x => !HasItem(x)).ThenByDescending(x => x.m_rarity).ToList();
            case (ItemGroup.Decals):
                return m_decalItems.OrderBy(x => x.m_unlockable) .ThenBy(x => !HasItem(x)).ThenByDescending(x => x.m_rarity).ToList();
            case (ItemGroup.Horns):
                return m_hornItems.OrderBy(x => !HasItem(x)).ThenByDescending(x => x.m_rarity).ToList();
        }
        return null;
    }

    /// <summary>
    /// Cycles the selected car to the model after its current one, wrapping to index 0. A model not
    /// found in the list also restarts from index 0, because modelIndex stays 0 before the increment.
    /// Paint is 0 to 34 and team 0 to 2, both upper bounds exclusive.
    /// </summary>
    public void RollRandomCar()
    {
        var modelIndex = 0;
        for (var i = 0; i < Bootstrap.Instance.m_carMakeModelList.m_carDefinitionList.Count; i++)
        {
            if (m_cars[m_selectedCar].m_carMakeAndModel == Bootstrap.Instance.m_carMakeModelList.m_carDefinitionList[i])
            {
                modelIndex = i;
                break;
            }
        }

        modelIndex = (modelIndex + 1) % Bootstrap.Instance.m_carMakeModelList.m_carDefinitionList.Count;

        // The slot gets a fresh instance built from the next model, so per-instance values of the
        // old car are not carried over.
        m_cars[m_selectedCar] = new CarInstanceDefinition(Bootstrap.Instance.m_carMakeModelList.m_carDefinitionList[modelIndex]);
        var paint = UnityEngine.Random.Range(0, 35);
        CurrentCar.m_color = paint;
        CurrentCar.m_team = UnityEngine.Random.Range(0, 3);
    }

    /// <summary>
    /// When the selected car has a PlayFab ID, appends a new car of the same model and team and
    /// selects it, so later edits land on a new instance instead of the stored one. A car without
    /// an ID stays selected.
    /// </summary>
    public void AddIfCurrentStoredForUpload()
    {
        if (CurrentCar.m_playfabID != String.Empty)
        {
            var carInstance = new CarInstanceDefinition(CurrentCar.m_carMakeAndModel);
            carInstance.m_team = CurrentCar.m_team;
            m_cars.Add(carInstance);
            m_selectedCar = m_cars.Count - 1;
        }
    }

    /// <summary>
    /// Logs the terms that GetPointsForCar sums, then the total computed by GetPointsForCar itself.
    /// </summary>
    public void DebugDumpPoints(CarInstanceDefinition car)
    {
        Debug.Log("Car make and model: "+car.m_carMakeAndModel.m_points);
        Debug.Log("Body: "+m_pointsValues.m_pointsBody.GetScore(car.m_carMakeAndModel.m_bodyData[car.m_body].m_rarity));
        Debug.Log("Suspension: "+m_pointsValues.m_pointsSuspension.GetScore(ComponentRarity.Common));
        Debug.Log("Owner: "+m_ownerDirtinessMap[car.m_owners].m_points);
        for (int i=0; i<car.m_components.Length; i++)
        {
            if(car.m_components[i] == -1)
                Debug.Log("Component "+i+": "+m_pointsValues.m_pointsComponents[i].GetScore(null));
            else
                Debug.Log("Component "+i+": "+m_pointsValues.m_pointsComponents[i].GetScore(car.m_carMakeAndModel.m_components[i].m_components[car.m_components[i]].m_rarity));
        }

        Debug.Log("Windshield: "+m_pointsValues.m_pointsWindshield.GetScore(m_windshieldColors[car.m_windshield].m_rarity));
        Debug.Log("Suspension: "+m_pointsValues.m_pointsSuspension.GetScore(car.m_suspension==0?ComponentRarity.Common:ComponentRarity.Special));
        Debug.Log("Total: "+GetPointsForCar(car));
    }

    /// <summary>
    /// Sums the model's points with the scores of the body, suspension, each component slot,
    /// windshield and owner entry. Example: model 50, Special body scoring 5, suspension 0 scored
    /// as Common for 2, slot 0 at -1 scoring None 0, slot 1 Rare scoring 8, Common windshield 1 and
    /// owner entry 3 give 69. Every index the car holds must be in range of its table.
    /// </summary>
    public int GetPointsForCar(CarInstanceDefinition car)
    {
        int score = 0;
        score += car.m_carMakeAndModel.m_points;
        score += m_pointsValues.m_pointsBody.GetScore(car.m_carMakeAndModel.m_bodyData[car.m_body].m_rarity);
        // Only suspension index 0 counts as Common; any other index scores as Special.
        score += m_pointsValues.m_pointsSuspension.GetScore(car.m_suspension==0?ComponentRarity.Common:ComponentRarity.Special);
        
        for (int i=0; i<car.m_components.Length; i++)
        {
            // -1 marks an empty slot, which scores the None value.
            if(car.m_components[i] == -1)
                score += m_pointsValues.m_pointsComponents[i].GetScore(null);
            else
                score += m_pointsValues.m_pointsComponents[i].GetScore(car.m_carMakeAndModel.m_components[i].m_components[car.m_components[i]].m_rarity);
        }

        score += m_pointsValues.m_pointsWindshield.GetScore(m_windshieldColors[car.m_windshield].m_rarity);
        score += m_ownerDirtinessMap[car.m_owners].m_points;

        return score;
    }

    /// <summary>
    /// A stored letter rarity wins over the score. Any other value, such as the "O" that
    /// AddInventoryCar(ItemInstance) supplies when none is stored, falls through to the score scan.
    /// </summary>
    public CarValue CarValueInstance(CarInstanceDefinition car)
    {
        switch (car.m_rarity)
        {
            case ("C"): return m_carValues[0];
            case ("S"):return m_carValues[1];
            case ("R"): return m_carValues[2];
            case ("L"): return m_carValues[3];
        }

        var carScore = GetPointsForCar(car);
        // Scans from the top tier down and returns the first tier whose threshold the score
        // reaches; thresholds 0, 60, 120 and 200 with a score of 130 return index 2.
        for (int i = m_carValues.Length - 1; i >= 0; --i)
        {
            if (m_carValues[i].m_minPoints <= carScore)
            {
                return m_carValues[i];
            }
        }

        // Reached only when the score is below every threshold.
        return m_carValues[0];
    }

    /// <summary>
    /// These letters match the ones CarValueInstance reads; N covers any value outside the three
    /// cases.
    /// </summary>
    public static string RarityToChar(ComponentRarity rarity)
    {
        switch (rarity)
        {
            case (ComponentRarity.Common): return "C";
            case (ComponentRarity.Special): return "S";
            case (ComponentRarity.Rare): return "R";    
        }
        
        return "N";
    }

    /// <summary>
    /// Asks the PlayFab manager for the car's statistics. The overload below stores a stats string
    /// on a car by ID.
    /// </summary>
    public void UpdateStatsForCar(string ID)
    {
        Bootstrap.Instance.PlayfabManager.GetStatsForCar(ID);
    }

    /// <summary>
    /// Parses the stats text into the first car with that ID; an unknown ID is ignored.
    /// </summary>
    public void UpdateStatsForCar(string ID, string stats)
    {
        foreach (var car in m_cars)
        {
            if (car.m_playfabID == ID)
            {
                car.m_statistics = new JSONObject(stats,-2, false, false);
                break;
            }
        }
    }
    /// <summary>
    /// Fields: 0 ID, 1 body CSV, 2 components CSV, 3 custom CSV, 4 facade CSV, 5 rarity, 6 perks
    /// CSV and an optional 7 stats. At least seven entries are needed, and int.Parse throws on any
    /// non-numeric field.
    /// </summary>
    public CarInstanceDefinition AddInventoryCar(string[] data)
    {
        // Body CSV: model name, body index and suspension index, then an optional rarity and perk
        // slots.
        var parts = data[1].Split(',');
        // An empty components string gives zero entries.
        var components = data[2] != string.Empty ? data[2].Split(',') : new string[0];
        // Custom CSV: color, wheels, aerial and decal, then an optional garage index at 4, team at
        // 7 and horn at 8. Facade CSV: windshield at 0, owners at 2 and name parts at 3 and 4.
        var paint = data[3].Split(',');
        var facade = data[4].Split(',');
        string rarity;
        // A rarity stored in the body string takes precedence over the separate rarity field.
        if(parts.Length>3)
            rarity = parts[3];
        else
            rarity = data[5];

        var car = new CarInstanceDefinition(Bootstrap.Instance.m_carMakeModelList.Find(parts[0]));
        // Defaults to the player's team; custom field 7 overrides it below.
        car.m_team = Bootstrap.Instance.PlayfabManager.Team;
        car.m_playfabID = data[0];
        car.m_body = int.Parse(parts[1]);
        car.m_suspension = int.Parse(parts[2]);
        car.m_windshield = int.Parse(facade[0]);
        car.m_owners = int.Parse(facade[2]);
        car.m_rarity = rarity;
        if (data[6] != string.Empty) car.m_perks = data[6].Split(',').ToList();
        if (data.Length >= 8) car.m_statistics = new JSONObject(data[7], -2, false, false);
        // An owners value of -1 becomes 0 so it can index m_ownerDirtinessMap.
        if (car.m_owners == -1) car.m_owners = 0;
        car.m_color = int.Parse(paint[0]);
        car.m_wheels = int.Parse(paint[1]);
        car.m_aerial = int.Parse(paint[2]);
        car.m_decal = int.Parse(paint[3]);
        // Both copies start equal, so UploadChangedGarageIndices sends nothing until the garage
        // index is changed.
        if (paint.Length >= 5)
        {
            car.m_garageIndex = int.Parse(paint[4]);
            car.m_storedGarageIndex = int.Parse(paint[4]);
        }
        if (paint.Length >= 8) car.m_team = int.Parse(paint[7]);
        if (paint.Length >= 9) car.m_horn = int.Parse(paint[8]);

        if (parts.Length > 4)
        {
            car.m_perkSlots = parts[4];
        }

        if (facade.Length > 3)
        {
            car.m_namePart1 = int.Parse(facade[3]);
            car.m_namePart2 = int.Parse(facade[4]);
        }

        // Slots past the end of the components string keep the value the constructor gave them.
        for (int i = 0; i < car.m_components.Length; i++)
        {
            if (i >= components.Length)
                continue;
            car.m_components[i] = int.Parse(components[i]);
        }

        // A lone car without a PlayFab ID is dropped, so the first loaded car replaces it instead
        // of joining it.
        if (m_cars.Count == 1 && m_cars[0].m_playfabID == string.Empty)
            m_cars.Clear();
        m_cars.Add(car);

        return car;
    }

    /// <summary>
    /// Uploads each car with an ID whose garage index differs from the last stored value, then
    /// records the new value so the same change is not sent again.
    /// </summary>
    public void UploadChangedGarageIndices()
    {
        foreach (var car in m_cars)
        {
            if (car.m_playfabID != string.Empty && car.m_storedGarageIndex != car.m_garageIndex)
            {
                car.UploadCustomToPlayfab();
                car.m_storedGarageIndex = car.m_garageIndex;
            }
        }
    }

    /// <summary>
    /// Linear search; returns the first match or null.
    /// </summary>
    public CarInstanceDefinition Find(string ID)
    {
        foreach (var car in m_cars)
        {
            if (car.m_playfabID == ID)
                return car;
        }

        return null;
    }

    /// <summary>
    /// Ignores cars already in the list. An item missing CustomData or any of Body, Custom and
    /// Facade is logged, and its removal from the inventory is requested. Missing optional keys
    /// fall back to an empty components string, rarity "O", and empty perks and stats.
    /// </summary>
    public void AddInventoryCar(ItemInstance car)
    {
        if (Find(car.ItemInstanceId) != null)
            return;
        if (car.CustomData == null || !car.CustomData.ContainsKey("Body") || !car.CustomData.ContainsKey("Custom") ||
            !car.CustomData.ContainsKey("Facade"))
        {
            Debug.LogError("Car " + car.ItemInstanceId + " is broken!");
            Bootstrap.Instance.PlayfabManager.RemoveInventoryItem(car.ItemInstanceId, null);
            return;
        }

        var components = string.Empty;
        if (car.CustomData.ContainsKey("Components"))
        {
            components = car.CustomData["Components"];
        }

        var rarity = "O";
        if (car.CustomData.ContainsKey("Rarity"))
        {
            rarity = car.CustomData["Rarity"];
        }

        var perks = string.Empty;
        if (car.CustomData.ContainsKey("Perks"))
        {
            perks = car.CustomData["Perks"];
        }

        var stats = string.Empty;
        if (car.CustomData.ContainsKey("Stats"))
        {
            stats = car.CustomData["Stats"];
        }

        // Packs the values in the order the string-array overload expects.
        AddInventoryCar(new[]
                            {
                                car.ItemInstanceId, car.CustomData["Body"], components, car.CustomData["Custom"],
                                car.CustomData["Facade"], rarity, perks, stats
                            });
    }

    /// <summary>
    /// Builds catalog entries for every equip item except one per group, skipped by exact name; the
    /// drop-table methods below skip the same four names.
    /// </summary>
    public List<CatalogItem> GetPlayfabCatalogItems()
    {
        var catalogItems = new List<CatalogItem>();

        foreach (var wheel in m_wheelItems)
        {
            if (wheel.name != "Wheel 1")
                catalogItems.Add(wheel.ToPlayfabCatalogItem());
        }
        foreach (var aerial in m_aerialItems)
        {
            if (aerial.name != "Aerial 0")
                catalogItems.Add(aerial.ToPlayfabCatalogItem());
        }
        foreach (var decal in m_decalItems)
        {
            if (decal.name != "Decal0")
                catalogItems.Add(decal.ToPlayfabCatalogItem());
        }
        foreach (var horn in m_hornItems)
        {
            if (horn.name != "Horn0")
                catalogItems.Add(horn.ToPlayfabCatalogItem());
        }
        return catalogItems;
    }

    /// <summary>
    /// Every part gets weight 1, so all parts in one table are equally likely.
    /// </summary>
    private void AddPart(EquipItemProperties item, RandomResultTable table)
    {
        var node = new ResultTableNode();
        node.ResultItemType = ResultTableNodeType.ItemId;
        node.ResultItem = item.name;
        node.Weight = 1;

        table.Nodes.Add(node);
    }

    /// <summary>
    /// Flagged models are left out. The item ID is the model asset name with a CAR_ prefix, and the
    /// weight is the model's own unless ignoreWeight fixes it at 100.
    /// </summary>
    private void AddCarToDropTable(CarMakeAndModel car, RandomResultTable table, bool ignoreWeight = false)
    {
        if(car.m_ignoreAndDontUpload)
            return;
        var node = new ResultTableNode();
        node.ResultItemType = ResultTableNodeType.ItemId;
        node.ResultItem = "CAR_" + car.name;
        if (!ignoreWeight)
            node.Weight = car.m_weighting;
        else
            node.Weight = 100;

        table.Nodes.Add(node);
    }

    /// <summary>
    /// Adds models whose own rarity equals the given one, each with its own weight.
    /// </summary>
    public void AddCarsToPlayfabTable(ComponentRarity rarity, RandomResultTable table)
    {
        foreach (var car in m_carMakeModelList.m_carDefinitionList)
        {
            if (car.m_rarity == rarity)
            {
                AddCarToDropTable(car, table);
            }
        }
    }

    /// <summary>
    /// Every model in the shop category gets weight 100, so all of them are equally likely.
    /// </summary>
    public void AddCarsToPlayfabTable(CarMakeAndModel.ShopCategory category, RandomResultTable table)
    {
        foreach (var car in m_carMakeModelList.m_carDefinitionList)
        {
            if (car.m_shopCategory == category)
            {
                AddCarToDropTable(car, table, true);
            }
        }
    }

    /// <summary>
    /// Uses the per-model allow flags, so one model can be added for several rarities.
    /// </summary>
    public void AddCarsToPlayfabTable(Rarity rarity, RandomResultTable table)
    {
        foreach (var car in m_carMakeModelList.m_carDefinitionList)
        {
            switch (rarity)
            {
                case (Rarity.Common):
                    if (car.m_allowCommon)
                        AddCarToDropTable(car, table);
                    break;
                case (Rarity.Special):
                    if (car.m_allowSpecial)
                        AddCarToDropTable(car, table);
                    break;
                case (Rarity.Rare):
                    if (car.m_allowRare)
                        AddCarToDropTable(car, table);
                    break;
                case (Rarity.Legendary):
                    if (car.m_allowLegendary)
                        AddCarToDropTable(car, table);
                    break;
            }
        }
    }

    /// <summary>
    /// Skips the name also left out of the catalog, then keeps only wheels of the requested rarity;
    /// the aerial, decal and horn methods follow the same pattern.
    /// </summary>
    public void AddWheelsToPlayfabTable(Rarity rarity, RandomResultTable table)
    {
        foreach (var wheel in m_wheelItems)
        {
            if (wheel.name != "Wheel 1")
                if (wheel.m_rarity == rarity)
                    AddPart(wheel, table);
        }
    }

    public void AddAerialsToPlayfabTable(Rarity rarity, RandomResultTable table)
    {
        foreach (var aerial in m_aerialItems)
        {
            if (aerial.name != "Aerial 0")
                if (aerial.m_rarity == rarity)
                    AddPart(aerial, table);
        }
    }

    public void AddDecalsToPlayfabTable(Rarity rarity, RandomResultTable table)
    {
        foreach (var decal in m_decalItems)
        {
            if (decal.name != "Decal0")
                if (decal.m_rarity == rarity)
                    AddPart(decal, table);
        }
    }

    public void AddHornsToPlayfabTable(Rarity rarity, RandomResultTable table)
    {
        foreach (var horn in m_hornItems)
        {
            if (horn.name != "Horn0")
                if (horn.m_rarity == rarity)
                    AddPart(horn, table);
        }
    }

    /// <summary>
    /// Puts all four groups into the same table, each part at weight 1.
    /// </summary>
    public void AddPartsToPlayfabTable(Rarity rarity, RandomResultTable table)
    {
        AddWheelsToPlayfabTable(rarity, table);
        AddAerialsToPlayfabTable(rarity, table);
        AddDecalsToPlayfabTable(rarity, table);
        AddHornsToPlayfabTable(rarity, table);
    }

    /// <summary>
    /// Marks as seen every item that is not unlockable or already has a Seen key in PlayerPrefs,
    /// and Horn0 is always marked. Then grants the always-give items and adds a car if the list is
    /// empty.
    /// </summary>
    void OnEnable()
    {
        foreach (var item in m_wheelItems)
        {
            // The key read here uses the list's group, while See writes it with item.m_group, so
            // the two match only when each item sits in the list for its own group.
            if (!item.m_unlockable || PlayerPrefs.HasKey("Seen." + ItemGroup.Wheels.ToString() + "." + item.name))
                See(item.m_group, item.name);
        }

        foreach (var item in m_aerialItems)
        {
            if (!item.m_unlockable || PlayerPrefs.HasKey("Seen." + ItemGroup.Aerials.ToString() + "." + item.name))
                See(item.m_group, item.name);
        }

        foreach (var item in m_decalItems)
        {
            if (!item.m_unlockable || PlayerPrefs.HasKey("Seen." + ItemGroup.Decals.ToString() + "." + item.name))
                See(item.m_group, item.name);
        }
        foreach (var item in m_hornItems)
        {
            if(!item.m_unlockable || item.name == "Horn0" || PlayerPrefs.HasKey("Seen." + ItemGroup.Horns.ToString() + "." + item.name))
                See(item.m_group, item.name);
        }

        foreach (var item in m_alwaysGiveList)
        {
            AddItem(item);
        }

        CreateTempCar();
    }

    /// <summary>
    /// Runs only on an empty list: adds a car with a random model, paint 0 to 14 and team 0 to 2,
    /// since the integer form of Random.Range excludes its upper bound.
    /// </summary>
    private void CreateTempCar()
    {
        if (m_cars.Count == 0)
        {
            var car = new CarInstanceDefinition(Bootstrap.Instance.m_carMakeModelList.Random());
            var paint = UnityEngine.Random.Range(0, 15);
            car.m_color = paint;
            car.m_team = UnityEngine.Random.Range(0, 3);

            m_cars.Add(car);
        }
    }

    /// <summary>
    /// Throws when index is outside the wheel list.
    /// </summary>
    public Transform GetWheelParticles(int index)
    {
        return m_wheelItems[index].m_wheelParticles;
    }

    public bool EquipItem(EquipItemProperties item)
    {
        return EquipItem(item.m_group, item.name);
    }

    /// <summary>
    /// Compares the item's index in its group list with the slot stored on the current car.
    /// </summary>
    public bool IsEquipped(EquipItemProperties item)
    {
        var index = Find(item.m_group, item.name);
        switch (item.m_group)
        {
            case(ItemGroup.Aerials):
                return CurrentCar.m_aerial == index;
            case(ItemGroup.Wheels):
                return CurrentCar.m_wheels == index;
            case(ItemGroup.Decals):
                return CurrentCar.m_decal == index;
            case(ItemGroup.Horns):
                return CurrentCar.m_horn == index;
        }
        return false;
    }

    /// <summary>
    /// Returns the position in the group list, or -1 when the name is not found.
    /// </summary>
    private int Find(ItemGroup itemGroup, string ID)
    {
        for (int i = 0; i < GetItemList(itemGroup).Count; ++i)
            if (GetItemList(itemGroup)[i].name == ID)
                return i;

        return -1;
    }

    public EquipItemProperties ItemAtIndex(ItemGroup itemGroup, int index)
    {
        return GetItemList(itemGroup)[index];
    }

    public void See(EquipItemProperties prop)
    {
        See(prop.m_group, prop.name);
    }

    /// <summary>
    /// PlayerPrefs is written only the first time an ID enters the seen set; later calls change
    /// nothing.
    /// </summary>
    private void See(ItemGroup itemGroup, string ID)
    {
        if (!m_seenItems.ContainsKey(itemGroup))
        {
            m_seenItems.Add(itemGroup, new HashSet<string>());
        }


        if (!m_seenItems[itemGroup].Contains(ID))
        {
            m_seenItems[itemGroup].Add(ID);
            PlayerPrefs.SetInt("Seen." + itemGroup.ToString() + "." + ID, 1);
        }
    }

    /// <summary>
    /// Returns false without changes unless the item is owned. Stores the index on the current car,
    /// marks the item seen and, when a local car exists, plays the group's particle; decals also
    /// call SetDecal, and horns play no particle. The final UpdateFromGarageInfo pushes the whole
    /// current car to the local car.
    /// </summary>
    public bool EquipItem(ItemGroup itemGroup, string ID)
    {
        if (!HasItem(itemGroup, ID))
            return false;

        var index = Find(itemGroup, ID);
        switch (itemGroup)
        {
            case (ItemGroup.Wheels):
            {
                CurrentCar.m_wheels = index;
                See(itemGroup, ID);
                if (Car.LocalPlayerCar != null)
                    Car.LocalPlayerCar.PlayEquipParticles(m_wheelEquipParticle, ItemGroup.Wheels);
                break;
            }
            case (ItemGroup.Aerials):
            {
                CurrentCar.m_aerial = index;
                See(itemGroup, ID);
                if (Car.LocalPlayerCar != null)
                    Car.LocalPlayerCar.PlayEquipParticles(m_aerialEquipParticle, ItemGroup.Aerials);
                break;
            }
            case (ItemGroup.Decals):
            {
                CurrentCar.m_decal = index;
                See(itemGroup, ID);
                if(Car.LocalPlayerCar != null)
                    Car.LocalPlayerCar.SetDecal(CurrentCar.m_decal);

                if (Car.LocalPlayerCar != null)
                    Car.LocalPlayerCar.PlayEquipParticles(m_decalEquipParticle, ItemGroup.Decals);
                break;
            }
            case (ItemGroup.Horns):
            {
                CurrentCar.m_horn = index;
                See(itemGroup, ID);
                    break;
            }
        }

        if (Car.LocalPlayerCar != null)
            Car.LocalPlayerCar.UpdateFromGarageInfo(CurrentCar);

        return true;
    }

    /// <summary>
    /// Picks a random unlockable wheel, aerial or decal. Horns are never picked. An empty pool
    /// throws on pool[0].
    /// </summary>
    public EquipItemProperties Random()
    {
        var list = new List<EquipItemProperties>();
        foreach (var item in m_wheelItems)
        {
            if(item.m_unlockable)
                list.Add(item);
        }
        foreach (var item in m_aerialItems)
        {
            if(item.m_unlockable)
                list.Add(item);
        }
        foreach (var item in m_decalItems)
        {
            if(item.m_unlockable)
                list.Add(item);
        }

        var pool = list.ToArray();
        new System.Random().Shuffle(pool);
        return pool[0];
    }

    /// <summary>
    /// True unless the item's name is in the seen set of its group.
    /// </summary>
    public bool IsNew(EquipItemProperties item)
    {
        return !(m_seenItems.ContainsKey(item.m_group) && m_seenItems[item.m_group].Contains(item.name));
    }

    /// <summary>
    /// Only aerials and decals have a case: the slot becomes -1 and -1 is saved to PlayerPrefs.
    /// Wheels and horns leave the car unchanged, though the local car is still refreshed.
    /// </summary>
    public void UnequipItem(ItemGroup itemGroup)
    {
        switch (itemGroup)
        {
            case (ItemGroup.Aerials):
            {
                CurrentCar.m_aerial = -1;
                PlayerPrefs.SetInt("EquippedAerial", -1);
                break;
            }
            case (ItemGroup.Decals):
                {
                    CurrentCar.m_decal = -1;
                    PlayerPrefs.SetInt("EquippedDecal", -1);
                    if (Car.LocalPlayerCar != null)
                        Car.LocalPlayerCar.SetDecal(CurrentCar.m_decal);
                    break;
                }
        }

        if (Car.LocalPlayerCar != null)
            Car.LocalPlayerCar.UpdateFromGarageInfo(CurrentCar);
    }

    public bool HasItem(EquipItemProperties item)
    {
        return HasItem(item.m_group, item.name);
    }

    /// <summary>
    /// A group with no entry counts as owning nothing.
    /// </summary>
    public bool HasItem(ItemGroup itemGroup, string ID)
    {
        if (!m_ownedItems.ContainsKey(itemGroup))
        {
            return false;
        }

        return m_ownedItems[itemGroup].Contains(ID);
    }

    /// <summary>
    /// Horns have no case and give 0.
    /// </summary>
    public int GetTotalCount(ItemGroup itemGroup)
    {
        switch (itemGroup)
        {
            case (ItemGroup.Wheels):
                return m_wheelItems.Count;
            case (ItemGroup.Aerials):
                return m_aerialItems.Count;
            case (ItemGroup.Decals):
                return m_decalItems.Count;
        }
        return 0;
    }

    /// <summary>
    /// Counts owned names, including always-give items and any name added through
    /// AddItem(ItemGroup, string), whether or not that name is in a list.
    /// </summary>
    public int GetUnlockedCount(ItemGroup itemGroup)
    {
        if (!m_ownedItems.ContainsKey(itemGroup))
        {
            return 0;
        }

        return m_ownedItems[itemGroup].Count;
    }

    /// <summary>
    /// Searches wheels, aerials, decals, then horns; if two groups share a name, the first match
    /// wins.
    /// </summary>
    public EquipItemProperties FromID(string ID)
    {
        foreach (var wheel in m_wheelItems)
        {
            if (wheel.name == ID)
                return wheel;
        }
        foreach (var aerial in m_aerialItems)
        {
            if (aerial.name == ID)
                return aerial;
        }
        foreach (var decal in m_decalItems)
        {
            if (decal.name == ID)
                return decal;
        }
        foreach (var horn in m_hornItems)
        {
            if (horn.name == ID)
                return horn;
        }
        return null;
    }

    /// <summary>
    /// Names not found in any list are ignored.
    /// </summary>
    public void AddItem(string ID)
    {
        var item = FromID(ID);
        if(item != null)
            AddItem(item);
    }

    public void AddItem(EquipItemProperties item)
    {
        AddItem(item.m_group, item.name);
    }

    /// <summary>
    /// Creates the group's set on first use; adding a name twice has no effect.
    /// </summary>
    public void AddItem(ItemGroup itemGroup, string ID)
    {
        if (!m_ownedItems.ContainsKey(itemGroup))
        {
            m_ownedItems.Add(itemGroup, new HashSet<string>());
        }


        if (!m_ownedItems[itemGroup].Contains(ID))
        {
            m_ownedItems[itemGroup].Add(ID);
        }
    }

    /// <summary>
    /// True when the owned count for the group reaches the size of its list; false while the group
    /// has no entry.
    /// </summary>
    public bool HasAllItemGroup(ItemGroup itemGroup)
    {
        if (m_ownedItems.ContainsKey(itemGroup))
            return m_ownedItems[itemGroup].Count >= GetTotalCount(itemGroup);

        return false;
    }
}
