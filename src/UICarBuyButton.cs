using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Purchase button for car category, handles cost to unlock, rarities and effects.
/// </summary>
public class UICarBuyButton : MonoBehaviour
{
    //debug value for unlocking categories without needing car - set to false for build
    [SerializeField] private bool m_debugUnlocked;

    //this button's on-click controller
    [SerializeField] private Button3D m_button3D;
    //the image behind the textual price
    [SerializeField] private Image m_priceBacking;
    //the icon for the currency to buy the category this button represents
    [SerializeField] private Image m_currencyIcon;
    //color the price backing goes when the next load level is reached
    [SerializeField] private Color m_unlockedPriceColor;

    //text element for the category's price
    [SerializeField] private Text m_priceText;
    //child of button that represents the padlock. Active until unlocked.
    [SerializeField] private GameObject m_lock;
    //title of the category (eg. Cheap, Expensive) 
    [SerializeField] private Text m_headingText;
    //child of button that glows with utility and tier, Active when unlocked.
    [SerializeField] private GameObject m_schwing;

    //Color used to denote locked state
    [Header("RaritySetUp")]
    [SerializeField] private Color m_lockedColour;

    [SerializeField] private Image[] m_rarityBackings;
    [SerializeField] private Text[] m_rarityTexts;
    [SerializeField] private Color m_greyOut;
    private Color m_unlockedColor;

    [SerializeField] private Image[] m_HeaderItems;

    //parent for the text describing what the player unlocked
    [Header("UnlockSteps")]
    [SerializeField] private GameObject m_unlockedDescription;
    //parent for the text describing what the player must do to unlock
    [SerializeField] private GameObject m_lockedDescription;
    //Previous Tiers Color assigned from weekly car
    [SerializeField] private string m_prevTierColour;
    //Previous Tiers String ID assigned from weekly car
    [SerializeField] private string m_prevTierStringID;
    //text that details the player's progress towards the next load level
    [SerializeField] private Text m_unlockText;
    //text child of progress bar that describes how much more the player must buy
    [SerializeField] private Text m_progressText;
    //progress bar showing how much the player has bought
    [SerializeField] private Image m_progressBar;
    //for categories with a previous category requirement
    [SerializeField] private UICarBuyButton m_previousRequirement;
    //the save data enum for the category this represents
    [SerializeField] private UIGetPrice.ItemID m_itemID;
    //the central unlock manager
    [SerializeField] private UICategoryUnlockManager m_unlockManager;
    //the category's vertical position when sorted vertically
    [SerializeField] public int m_sortOrder;
    //custom easing method for when the progress bar ticks up
    [SerializeField] private AnimationCurve m_progressBarAnimateCurve;
    [Header("Bar Animation")]
    [SerializeField] private float m_progressBarAnimateTime = 1;

    //mask's center - used for autoscrolling to this button during unlock sequence
    [SerializeField] private RectTransform m_spotlightCenter;

    //Particle/SFX for progress bar animation

    [SerializeField] private Transform m_barFillPFX;

    [MasterAudioBusGroup(new string[] { "Menu" })]
    [SerializeField]
    private MasterAudioLink m_barFillSFX;

    //overlay image used to white flash the screen when unlock is requested
    [Header("Padlock Animation")]
    [SerializeField] private Image m_overlay;
    //child of Button that represent the padlock image
    [SerializeField] private Transform m_padlockItem;
    //parent used to hold the explode and glow PFX
    [SerializeField] private Transform m_padlockEffectsNode;
    //PFX that plays while the padlock is shaking prior to explosion
    [SerializeField] private GameObject m_padlockPreGlow;
    //PFX that plays when the padlock explodes
    [SerializeField] private GameObject m_padlockExplode;

    //sounds for the padlock effect
    [MasterAudioBusGroup(new string[] { "Menu" })]
    [SerializeField]
    private MasterAudioLink m_explodePreGlowSFX;

    [MasterAudioBusGroup(new string[] { "Menu" })]
    [SerializeField]
    private MasterAudioLink m_padlockExplodeSFX;

    //the camera the padlock exploding will shake
    [SerializeField] private UICameraShakeable m_cam;
    //the shake that occurs when the padlock explodes
    [SerializeField] private ForceEffect m_cameraShake;
    //if true, every player, regardless of progress, will see the first locking display once
    [SerializeField] private bool m_alwaysShowOnce;
    //previously saved progress towards the next unlock step - used when reloading screen
    private int m_previousUnlockProgress;
    //the menu controller - used to ignore OnEnable present when the arrow nav buttons move to the scene
    [SerializeField] private MenuController m_controller;
    //whether the progress bar is currently animating
    private bool m_tickingUp;
    //whether the padlock is currently in the process of animating
    private bool m_removingPadlock;
    //whether the header items are greyed out while locked
    [SerializeField]
    [Header("ColorHeader")]
    private bool m_greyOutHeading = true;

    //static dictionary containing last read progress towards next step - used when switching back from other screens
    private static System.Collections.Generic.Dictionary<UIGetPrice.ItemID, int> m_currentProgress = new System.Collections.Generic.Dictionary<UIGetPrice.ItemID, int>();
    //whether this is the first time the screen or this button has been seen - only animate things once
    private bool m_firstView = true;
    //save the material of the brand color so that it can be re-added when unlocking a category
    private System.Collections.Generic.List<Material> m_rarityMaterials = new System.Collections.Generic.List<Material>();


    ///Reset progress to the initial unlocked state when the player re-enters the vehicle selection screen
    void OnEnable()
    {
        //failsafe: Ignore while aspect is changing
        if (m_controller != null && m_controller.IsAspectChanging)
            return;

        // The fill particles stay hidden until a tick-up animation shows them, so a re-enable
        // never leaves them running.
        m_barFillPFX.gameObject.SetActive(false);

        // Materials and header colour are captured once, on the first enable, because
        // SetUnlocked(false) clears the backing materials and greys the header; capturing later
        // would record the locked look.
        if (m_rarityMaterials.Count == 0)
        {
            for (int i = 0; i < m_rarityBackings.Length; i++)
            {
                m_rarityMaterials.Add(m_rarityBackings[i].material);
            }
            // Assumes m_HeaderItems has at least one element; the first item's colour is the
            // unlocked colour for every header item.
            m_unlockedColor = m_HeaderItems[0].color;
        }


        //if the player has never opened the car selection screen in this session
        m_firstView = !m_currentProgress.ContainsKey(m_itemID);

        if (m_firstView)
        {

            //if an unlock has been previously requested in another screen or prior session but hasn't occured, progress is set to requirement - 1
            //and the unlock sequence is started
            if (UnlockPending)
            {
                // Starting one below the requirement leaves the bar one step short, so the unlock
                // sequence still has a visible tick to fill, e.g. requirement 5 starts at 4.
                m_previousUnlockProgress = Bootstrap.Instance.PlayfabManager.RequiredForCategory(m_itemID) - 1;
                RequestUnlockSequence();
            }
            //if the player does not have enough to unlock yet
            else if (!IsUnlocked())
            {
                m_previousUnlockProgress = Bootstrap.Instance.PlayfabManager.BoughtFromCategory(m_itemID);
                // A category behind a locked previous category always shows zero progress,
                // whatever has been bought in it.
                if (m_previousRequirement != null && !m_previousRequirement.IsUnlocked())
                    m_previousUnlockProgress = 0;

                // The first purchase in an always-show-once category plays the level-up sequence
                // from zero, once only; AnimateProgressBar writes the CategorySeen_ key afterwards
                // so it does not repeat.
                if (m_alwaysShowOnce && Bootstrap.Instance.PlayfabManager.BoughtFromCategory(m_itemID) == 1 && !PlayerPrefs.HasKey("CategorySeen_" + m_itemID))
                {
                    m_previousUnlockProgress = 0;
                    RequestLevelUpSequence();
                }


            }
            //otherwise, the player has enough to unlock. Progress set to max to prepare for tick animation.
            else
            {
                // Already unlocked with nothing pending: the bar starts full, so a later enable
                // has nothing left to tick.
                m_previousUnlockProgress = Bootstrap.Instance.PlayfabManager.RequiredForCategory(m_itemID);
            }




            //the progress saved for next session
            m_currentProgress.Add(m_itemID, m_previousUnlockProgress);
        }
        //if the player has already gone in and out of the menu
        else
        {
            //the progress reloaded from static collection
            m_previousUnlockProgress = m_currentProgress[m_itemID];
            //the player's actual progress, capped at the requirement
            int newprogress = Mathf.Min(Bootstrap.Instance.PlayfabManager.BoughtFromCategory(m_itemID), Bootstrap.Instance.PlayfabManager.RequiredForCategory(m_itemID));
            // Matches the first-view rule so the comparison below never triggers a tick-up while
            // the previous category is locked.
            if (m_previousRequirement != null && !m_previousRequirement.IsUnlocked())
                newprogress = 0;

            //if the player has just unlocked - request unlock animation
            if (UnlockPending)
            {
                RequestUnlockSequence();
            }
            //otherwise if the progress bar has ticked up, request animation
            else if (m_previousUnlockProgress < newprogress)
            {

                // Only an increase over the stored progress animates; equal or lower progress
                // leaves the bar as it was.
                RequestLevelUpSequence();
            }

        }

        //if no requirement - set to unlocked state

        if (!UnlockRequested)
        {
            // The debug flag only affects the graphics; IsUnlocked and the unlock requests still
            // follow the save data.
            SetUnlocked(IsUnlocked() || m_debugUnlocked);
        }
        //otherwise, hide the meter, the unlock sequence will handle showing
        else
        {

            //skip these animations if not first enable (caused flash of locked version displays when on the car selection screen of an unlock)

            if (m_firstView)
            {
                //set the description of how much is left to go
                m_progressText.text = string.Format(I2.Loc.ScriptLocalization.Get("Unlock Requirement Progress"), Bootstrap.Instance.PlayfabManager.RequiredForCategory(m_itemID) - m_previousUnlockProgress);
                //set the progress bar amount
                m_progressBar.fillAmount = m_previousUnlockProgress / (float)Bootstrap.Instance.PlayfabManager.RequiredForCategory(m_itemID);
            }

            //this is necessary to show the padlock icon and hide the other stuff when the game is reloaded, and is true when the player has already requested unlock and it hasn't happened yet
            SetUnlocked(false);

        }
        // Cleared here so that later SetUnlocked calls, such as the one after the padlock breaks,
        // do not overwrite the bar text and fill.
        m_firstView = false;
    }

    /// <summary>
    /// Get the position of the spotlight on horizontal scrolls
    /// </summary>
    public RectTransform SpotlightCenter { get { return m_spotlightCenter; } }
    /// <summary>
    /// For animation positioning
    /// </summary>
    public Transform PadlockItem { get { return m_padlockItem; } }
    /// <summary>
    /// Request a the unlock sequence for this item
    /// (Must be first unlock at a time per player.)
    /// </summary>
    public void RequestUnlockSequence()
    {
        // The manager owns the ordering of unlock sequences; this button only registers itself.
        m_unlockManager.RequestUnlock(this);
    }

    /// <summary>
    /// Same as unlock sequence, but doesn't show padlock
    /// </summary>
    private void RequestLevelUpSequence()
    {
        m_unlockManager.RequestLevelUpSequence(this);
    }
    /// <summary>
    /// Whether an unlock animation has been requested, but not completed
    /// </summary>
    public bool UnlockPending { get { return PlayerPrefs.HasKey("UnlockCat_" + m_itemID); } }
    /// <summary>
    /// Whether an unlock has been requested by this button
    /// </summary>
    public bool UnlockRequested { get { return m_unlockManager.IsUnlockRequested(this); } }
    /// <summary>
    /// Has this been unlocked on the player's account
    /// </summary>
    /// <returns></returns>
    public bool IsUnlocked()
    {
        // With no Bootstrap, such as in a scene run on its own, every category counts as unlocked.
        if (Bootstrap.Instance == null)
            return true;
        // Recursive down the chain of previous requirements; a cycle in that chain would never
        // end.
        if (m_previousRequirement != null && !m_previousRequirement.IsUnlocked())
            return false;
        return Bootstrap.Instance.PlayfabManager.HasCategoryRequirement(m_itemID);
    }
    /// <summary>
    /// Set the graphics of the ui element to a locked or unlocked state. Used when entering the screen or after unlocking.
    /// </summary>
    /// <param name="isUnlocked"></param>
    public void SetUnlocked(bool isUnlocked)
    {
        // Without Bootstrap, no graphics are changed, so the prefab keeps its authored state.
        if (Bootstrap.Instance == null)
            return;
        if (isUnlocked)
        {
            m_button3D.isDisabled = false;

            m_priceBacking.color = m_unlockedPriceColor;
            m_priceText.color = Color.white;
            m_currencyIcon.color = Color.white;
            m_lock.SetActive(false);
            m_schwing.SetActive(true);
            m_unlockedDescription.SetActive(true);
            m_lockedDescription.SetActive(false);

            for (int i = 0; i < m_rarityBackings.Length; i++)
            {
                // Relies on m_rarityMaterials being index-aligned with m_rarityBackings, as
                // captured in OnEnable.
                m_rarityBackings[i].material = m_rarityMaterials[i];
                m_rarityBackings[i].color = Color.white;
            }

            foreach (Text t in m_rarityTexts)
            {
                t.color = Color.white;
            }
            foreach (Image t in m_HeaderItems)
            {
                t.color = m_unlockedColor;
            }

        }
        else
        {
            m_button3D.isDisabled = true;
            // A fixed mid grey is used instead of a serialized colour for the locked price
            // backing.
            m_priceBacking.color = new Color(0.55f, 0.55f, 0.55f);
            m_priceText.color = m_lockedColour;

            m_currencyIcon.color = new Color(1, 1, 1, 0.5f);
            m_lock.SetActive(true);
            m_schwing.SetActive(false);
            m_unlockedDescription.SetActive(false);
            m_lockedDescription.SetActive(true);

            int curr_progress = Bootstrap.Instance.PlayfabManager.BoughtFromCategory(m_itemID);
            if (m_previousRequirement != null && !m_previousRequirement.IsUnlocked())
                curr_progress = 0;

            // Matches OnEnable so the first-purchase display of an always-show-once category
            // starts empty before its animation.
            if (m_alwaysShowOnce && Bootstrap.Instance.PlayfabManager.BoughtFromCategory(m_itemID) == 1 && !PlayerPrefs.HasKey("CategorySeen_" + m_itemID))
                curr_progress = 0;

            //get the rarity of the previous category
            string prevTierLabel = "<color='#" + m_prevTierColour + "'>" + I2.Loc.ScriptLocalization.Get(m_prevTierStringID) + "</color>";

            //set the text describing requirement
            m_unlockText.text = string.Format(I2.Loc.ScriptLocalization.Get("Unlock Requirement"), Bootstrap.Instance.PlayfabManager.RequiredForCategory(m_itemID), prevTierLabel);

            for (int i = 0; i < m_rarityBackings.Length; i++)
            {
                m_rarityBackings[i].material = null;
                // Each backing is darkened 0.05 further than the one before, e.g. index 0 is 0.5
                // grey and index 2 is 0.4; beyond index 10 the value goes negative.
                m_rarityBackings[i].color = new Color(0.5f - (i * 0.05f), 0.5f - (i * 0.05f), 0.5f - (i * 0.05f));
            }

            foreach (Text t in m_rarityTexts)
            {
                t.color = m_lockedColour;
            }

            if (m_greyOutHeading)
                foreach (Image t in m_HeaderItems)
                {
                    t.color = m_greyOut;
                }



            // While an unlock is pending, the bar is left for the unlock sequence to fill, so it
            // does not jump to its final value first.
            if (m_firstView && !UnlockPending)
            {
                //set the description of how much is left to go
                m_progressText.text = string.Format(I2.Loc.ScriptLocalization.Get("Unlock Requirement Progress"), Bootstrap.Instance.PlayfabManager.RequiredForCategory(m_itemID) - curr_progress);
                //set the progress bar amount
                m_progressBar.fillAmount = curr_progress / (float)Bootstrap.Instance.PlayfabManager.RequiredForCategory(m_itemID);

            }
        }

        m_headingText.color = Color.white;
    }

    /// <summary>
    /// Start the tick up animation for the progress bar
    /// </summary>
    public void TickupProgressBar()
    {
        // The target is capped at the requirement so the bar never overfills when more than enough
        // has been bought.
        StartCoroutine(AnimateProgressBar(m_previousUnlockProgress, Mathf.Min(Bootstrap.Instance.PlayfabManager.RequiredForCategory(m_itemID), Bootstrap.Instance.PlayfabManager.BoughtFromCategory(m_itemID))));
    }
    /// <summary>
    /// Whether the progress bar is currently updating
    /// </summary>
    public bool IsTickingUp { get { return m_tickingUp; } }

    //animate for player's progress towards unlocking category
    private IEnumerator AnimateProgressBar(float start, float end)
    {
        //begin animation
        m_tickingUp = true;
        //reset timer
        float timer = 0;

        //get start and end as fractions of 1
        float startFactor = start / Bootstrap.Instance.PlayfabManager.RequiredForCategory(m_itemID);
        // The requirement is used as a divisor; a value of zero would give infinite or NaN fill
        // factors.
        float destFactor = end / Bootstrap.Instance.PlayfabManager.RequiredForCategory(m_itemID);

        //Show the pfx
        m_barFillPFX.gameObject.SetActive(true);
    
        Color barColor;
        // The parse result is ignored; if the tier colour string is invalid, the colour stays at
        // its default.
        ColorUtility.TryParseHtmlString("#"+ m_prevTierColour, out barColor);
        m_barFillPFX.GetComponent<ParticleSystem>().startColor = Color.Lerp(Color.black, barColor, 0.5f);
        m_barFillSFX.Play();
        //Update the progress in the save data
        m_previousUnlockProgress = Bootstrap.Instance.PlayfabManager.BoughtFromCategory(m_itemID);
        // With a locked previous requirement, the stored progress is zero, as OnEnable counts it,
        // so the bar ticks up once the previous category unlocks.
        if (m_previousRequirement != null && !m_previousRequirement.IsUnlocked())
            m_previousUnlockProgress = 0;

        // Stored before the animation runs, so leaving the screen mid-tick does not replay it on
        // return.
        m_currentProgress[m_itemID] = m_previousUnlockProgress;

        //update the text
        m_progressText.text = string.Format(I2.Loc.ScriptLocalization.Get("Unlock Requirement Progress"), Bootstrap.Instance.PlayfabManager.RequiredForCategory(m_itemID) - Mathf.Min(Bootstrap.Instance.PlayfabManager.RequiredForCategory(m_itemID), Bootstrap.Instance.PlayfabManager.BoughtFromCategory(m_itemID)));



        while (timer < m_progressBarAnimateTime)
        {
            // LerpUnclamped lets an animation curve overshoot past 0 or 1 for a springy fill.
            m_progressBar.fillAmount = Mathf.LerpUnclamped(startFactor, destFactor, m_progressBarAnimateCurve.Evaluate(timer / m_progressBarAnimateTime));

            //Fill position of particles
            float fillXpos = (-0.5f + m_progressBar.fillAmount) * m_progressBar.rectTransform.rect.width;

            // The fill fraction is shifted by -0.5 because the x position is measured from the
            // bar's centre, e.g. fill 0.75 on a 200 wide bar gives x = 50.
            m_barFillPFX.localPosition = new Vector3(fillXpos, 0, -10);

            timer+= Time.deltaTime;
            yield return null;
        }

        //Remove PFX
        m_barFillPFX.GetComponent<ParticleSystem>().Stop();
        // GetComponentInChildren also searches the object itself, so this may stop the same system
        // again rather than a child.
        m_barFillPFX.GetComponentInChildren<ParticleSystem>().Stop();

        // Snaps to the exact target, since the loop ends on whatever the last frame's timer
        // produced.
        m_progressBar.fillAmount = destFactor;

        yield return new WaitForSeconds(0.3f);

        if (m_alwaysShowOnce && Bootstrap.Instance.PlayfabManager.BoughtFromCategory(m_itemID) == 1 && !PlayerPrefs.HasKey("CategorySeen_" + m_itemID))
        {
            PlayerPrefs.SetInt("CategorySeen_" + m_itemID, 1);
        }


        //end animation
        m_tickingUp = false;
    }
    
    /// <summary>
    /// Explode the padlock and set display to unlocked. Used when unlock sequence is requested.
    /// </summary>
    public void AnimatePadlockRemoval()
    {
        StartCoroutine(RemovePadlock());
    }
    public bool IsRemovingPadlock { get { return m_removingPadlock; } }

    //produce final padlock break animation then remove locked display and add car display
    private IEnumerator RemovePadlock()
    {
        //start animation
        m_removingPadlock = true;

        //glow
        GameObject preGlowPfx = Instantiate(m_padlockPreGlow, m_padlockEffectsNode.position, Quaternion.identity, m_padlockEffectsNode);
        // Glow lasts 1.5 seconds before the explosion.
        m_explodePreGlowSFX.Play();
        yield return new WaitForSeconds(1.5f);
        //destroy it and show from centre to fade
        GameObject explodePfx = Instantiate(m_padlockExplode, m_padlockEffectsNode.position, Quaternion.identity, m_padlockEffectsNode);
        m_padlockExplodeSFX.Play();

        m_cam.ApplyForceEffect(m_cameraShake, 1);
        // The unlocked display and the save-key removal happen together with the explosion, under
        // the white flash.
        SetUnlocked(true);
        // Clearing the key ends UnlockPending, so the next enable will not request the unlock
        // again.
        PlayerPrefs.DeleteKey("UnlockCat_" + m_itemID);
        //flash screen here
        m_overlay.gameObject.SetActive(true);
        float timer = 0;
        while (timer < 0.6f)
        {
            // Alpha fades from 1 to 0 over 0.6 seconds in a warm white tint.
            m_overlay.color = new Color(1, 1, 0.7f, Mathf.Lerp(1, 0, timer / 0.6f));
            timer += Time.deltaTime;

            yield return null;
        }
        m_overlay.gameObject.SetActive(false);
            //end animation
            m_removingPadlock = false;
        // The effect objects stay half a second longer than the flag so their particles can finish
        // after the sequence reports done.
        yield return new WaitForSeconds(0.5f);
        Destroy(preGlowPfx);
        Destroy(explodePfx);
    }

}
