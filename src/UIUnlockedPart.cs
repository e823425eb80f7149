/*
 * Shows the item held by the purchase sequence on each enable. An owned item shows the duplicate
 * panel with a Try Again heading; a new one gets the New Accessory heading and is added to the
 * inventory. Rarity then picks the label, backing colour, horn material and particle effect from
 * parallel arrays, and the item group picks one of four displays, with aerials also able to grant
 * a collection achievement.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIUnlockedPart : MonoBehaviour
{
    [SerializeField] private MeshFilter m_aerialMesh;
    [SerializeField] private MeshFilter m_wheelMesh;
    [SerializeField] private GameObject m_duplicateInfo;

    [SerializeField] private Image m_rarityBacking;
    [SerializeField] private Text m_rarityText;

    [SerializeField, Header("DecalSetup")] private GameObject m_decalHolder;
    [SerializeField] private GameObject m_hornHolder;
    [SerializeField] private UIDecalInventoryItem m_decalItem;
    [SerializeField] private UIDecalInventoryItem m_hornItem;

    /// <summary>
    /// Indexed by the item's rarity cast to int, as are m_rarityMaterials and m_particleEffects;
    /// each needs an entry for every rarity value.
    /// </summary>
    [SerializeField] private RarityProperties[] m_rarity;
    [SerializeField] private Material[] m_rarityMaterials;

    //Strings
    [SerializeField, Header("Strings")] private Text m_headingText;

    //Tags
    [SerializeField, Header("Tags")] private UIPurchaseSequence m_sequence;

    [SerializeField] private GameObject[] m_particleEffects;

    private void OnEnable()
    {
        DisplayUnlockedPart(m_sequence.m_itemToGive);
    }

    private void DisplayUnlockedPart(EquipItemProperties item)
    {
        // Ownership is checked before AddItem, so the first display of a new item adds it, and
        // enabling again for the same item then shows the duplicate state.
        if (Bootstrap.Instance.InventoryManager.HasItem(item))
        {
            m_duplicateInfo.SetActive(true);
            m_headingText.text = ScriptLocalization.Get("Try Again");
        }
        else
        {
            m_duplicateInfo.SetActive(false);
            m_headingText.text = ScriptLocalization.Get("New Accessory");
            Bootstrap.Instance.InventoryManager.AddItem(item);
        }

        m_rarityText.text = ScriptLocalization.Get(m_rarity[(int)item.m_rarity].m_name);
        m_rarityBacking.color = m_rarity[(int)item.m_rarity].m_color;

        // Each case shows one display and hides the other three; a group outside these four leaves
        // the displays as they were.
        switch (item.m_group)
        {
            case InventoryManager.ItemGroup.Aerials: //If it's an aerial
                m_wheelMesh.gameObject.SetActive(false);
                m_hornHolder.SetActive(false);
                m_decalHolder.SetActive(false);
                m_aerialMesh.gameObject.SetActive(true);
                m_aerialMesh.sharedMesh = item.m_mesh;

                // Checked after the item may have been added above, so the aerial just unlocked
                // counts toward the full set.
                if (Bootstrap.Instance.InventoryManager.HasAllItemGroup(InventoryManager.ItemGroup.Aerials)) //If we've got all of the aerials
                {
                    Achievement.Give(Achievement.COOL_COLLECTOR); //Gain achievement
                }
                break;

            case InventoryManager.ItemGroup.Wheels: //If it's a wheel
                m_wheelMesh.gameObject.SetActive(true);
                m_decalHolder.SetActive(false);
                m_hornHolder.SetActive(false);
                m_aerialMesh.gameObject.SetActive(false);
                m_wheelMesh.sharedMesh = item.m_mesh;
                break;

            case InventoryManager.ItemGroup.Decals: //If it's a decal
                m_wheelMesh.gameObject.SetActive(false);
                m_decalHolder.SetActive(true);
                m_hornHolder.SetActive(false);
                m_aerialMesh.gameObject.SetActive(false);
                // Decals and horns use an inventory button with the item texture, while aerials
                // and wheels use the item mesh.
                m_decalItem.SetUpButton(Color.blue, false, string.Empty, item.m_texture, item); //We can set up the icon
                break;

            case InventoryManager.ItemGroup.Horns:
                m_wheelMesh.gameObject.SetActive(false);
                m_decalHolder.SetActive(false);
                m_hornHolder.SetActive(true);
                m_aerialMesh.gameObject.SetActive(false);
                m_hornItem.SetUpButton(Color.blue, false, string.Empty, item.m_texture, item);
                // Finds a child named exactly Front Image under the horn holder and gives its
                // Image the material for the item's rarity.
                m_hornHolder.transform.Find("Front Image").GetComponent<Image>().material = m_rarityMaterials[(int)item.m_rarity];
                break;
        }

        // Spawned under this transform without keeping world position, then moved to the wheel
        // mesh's position, even for groups where the wheel mesh is hidden.
        GameObject spawn = Instantiate(m_particleEffects[(int)item.m_rarity], transform, false);
        spawn.transform.position = m_wheelMesh.transform.position;
        spawn.SetActive(true);
       
    }

    /// <summary>
    /// Returns the key itself and logs a warning when the lookup yields an empty string.
    /// </summary>
    private string GetLocalisedString(string s)
    {
        string localised = ScriptLocalization.Get(s);
        if (localised == string.Empty)
        {
            Debug.LogWarning("Missing Loc: " + s);

            return s;
        }
        return localised;
    }
}
