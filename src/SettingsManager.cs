/*
 * Drives the settings screen: a video group that cycles the tint held by OtherEffects, a gameplay
 * group that cycles a ColorOptions value saved in encrypted player prefs under "coloroption", and
 * an unlocks group that forwards Return to UnlockAllButton. ShowSettings records the current game
 * state, raises OnShowSettings, switches to the Settings state and starts a coroutine that calls
 * ManageInput each frame until HideSettings or OnUnlockAll clears inputEnabled. selectedGroupValue
 * (0 to 2) is shared by SelectGroup, which enlarges that group's header and shows its two arrows,
 * and SelectOptionsInput, which maps left and right keys to the group's actions. settingsArrows is
 * addressed by fixed indices 0 to 5, two per group.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SettingsManager : SPBehavior {

    public GameSettings gameSettings;


    #region events
    private void OnEnable()
    {
        UnlockAllButton.OnUnlockAll += OnUnlockAll;
    }
    private void OnDisable()
    {
        UnlockAllButton.OnUnlockAll -= OnUnlockAll;
    }
    /// <summary>
    /// Stops the input loop and hides the first two headers and values plus all header colliders
    /// and arrows; the background and unlock button stay shown, and the background moves to the
    /// Default layer.
    /// </summary>
    void OnUnlockAll()
    {
        inputEnabled = false;
        settingsBackground.gameObject.layer = LayerMask.NameToLayer("Default");
        for (int i = 0; i < 2; i++)
            settingHeaders[i].GetComponent<Renderer>().enabled = false;
        for (int i = 0; i < 2; i++)
            settingValues[i].GetComponent<Renderer>().enabled = false;
        for (int i = 0; i < settingHeaderColliderList.Count; i++)
            settingHeaderColliderList[i].DisableCollider();
        for (int i = 0; i < settingsArrows.Count; i++)
            settingsArrows[i].DisableArrow();
    }
    #endregion

    private void Awake()
    {
        // Throws if no object carries the GameStateManager tag.
        gameStateManager = GameObject.FindGameObjectWithTag("GameStateManager").GetComponent<GameStateManager>();
    }

	// Use this for initialization
	void Start () {
        // Arrow 0's scene scale becomes the normal size for every arrow: a press shrinks an arrow
        // to 95% and key release sets it back to this value.
        arrowNormal = settingsArrows[0].transform.localScale;
        arrowSmall = arrowNormal * 0.95f;
        settingsBackground.enabled = false;
        unlockAllSpriteRenderer.enabled = false;
        unlockAllButton.GetComponent<Renderer>().enabled = false;
        unlockAllButton.GetComponent<Collider2D>().enabled = false;
        for (int i = 0; i < settingHeaders.Count; i++)
        {
            settingHeaders[i].GetComponent<Renderer>().enabled = false;
        }
        for (int i = 0; i < settingValues.Count; i++)
        {
            settingValues[i].GetComponent<Renderer>().enabled = false;
        }
        for (int i = 0; i < settingHeaderColliderList.Count; i++)
            settingHeaderColliderList[i].DisableCollider();
        for (int i = 0; i < settingsArrows.Count; i++)
            settingsArrows[i].DisableArrow();
        HideAllArrows();

        selectedColorValue = PlayerPrefsUtility.GetEncryptedInt("coloroption", 0);

        // A saved value outside 0 to 4, the five ColorOptions, falls back to 0 (Random); a stored
        // 7 becomes 0.
        if (selectedColorValue > 4 || selectedColorValue < 0)
            selectedColorValue = 0;
        colorOption = (ColorOptions)selectedColorValue;
	}

    /// <summary>
    /// yield return null resumes next frame, so input is read once per frame until inputEnabled
    /// goes false.
    /// </summary>
    IEnumerator ReadInputRoutine()
    {
        while (inputEnabled)
        {
            ManageInput();
            yield return null;
        }
    }

    void ManageInput()
    {
        // Down steps to the next group and wraps 2 to 0; Up wraps 0 to 2. H and L are left free
        // for left and right.
        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.J))
        {
            selectedGroupValue++;
            if (selectedGroupValue > 2)
                selectedGroupValue = 0;
            SelectGroup();
        }
        if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.K))
        {
            selectedGroupValue--;
            if (selectedGroupValue < 0)
                selectedGroupValue = 2;
            SelectGroup();
        }
        // Left and right are read after any group change, so in the same frame they act on the new
        // group.
        SelectOptionsInput();
        // Escape closes on key release, not on press.
        if (Input.GetKeyUp(KeyCode.Escape))
            HideSettings();
    }

    void SelectTintOption()
    {
        // SelectedTintNumber indexes tintNames directly, so that list needs an entry at it.
        settingValues[0].Text = otherEffects.tintNames[otherEffects.SelectedTintNumber];
    }
    void SelectColorOption()
    {
        // Shows the enum name in lower case: Tritanopia is shown as "tritanopia".
        settingValues[1].Text = colorOption.ToString().ToLower();
    }

    #region show/hide
    public delegate void ShowSettingsDelegate(GameStateManager.GameState p);
    public static event ShowSettingsDelegate OnShowSettings;


    /// <summary>
    /// Does nothing at all when OnShowSettings has no listener. Labels are filled first, and the
    /// current state is read before it is replaced by Settings, so HideSettings can hand it back
    /// through OnHideSettings.
    /// </summary>
    public void ShowSettings()
    {
        if (OnShowSettings != null)
        {
            SelectColorOption();
            SelectTintOption();
            previousState = gameStateManager.gameState;
            OnShowSettings(previousState);
            gameStateManager.gameState = GameStateManager.GameState.Settings;
            settingsBackground.enabled = true;
            inputEnabled = true;
            // selectedGroupValue is kept between openings, so the screen reopens on the last group
            // used.
            SelectGroup();
            unlockAllSpriteRenderer.enabled = true;
            unlockAllButton.GetComponent<Renderer>().enabled = true;
            unlockAllButton.GetComponent<Collider2D>().enabled = true;
            for (int i = 0; i < settingHeaders.Count; i++)
            {
                settingHeaders[i].GetComponent<Renderer>().enabled = true;
            }
            for (int i = 0; i < settingValues.Count; i++)
            {
                settingValues[i].GetComponent<Renderer>().enabled = true;
            }
            for (int i = 0; i < settingHeaderColliderList.Count; i++)
                settingHeaderColliderList[i].EnableCollider();
            StartCoroutine(ReadInputRoutine());
        }
    }
    public delegate void HideSettingsDelegate(GameStateManager.GameState p);
    public static event HideSettingsDelegate OnHideSettings;
    /// <summary>
    /// Headers, values, colliders and arrows are hidden in every case, but the background, input
    /// loop and unlock button are shut only when OnHideSettings has a listener.
    /// </summary>
    public void HideSettings()
    {
        for (int i = 0; i < settingHeaders.Count; i++)
        {
            settingHeaders[i].GetComponent<Renderer>().enabled = false;
        }
        for (int i = 0; i < settingValues.Count; i++)
        {
            settingValues[i].GetComponent<Renderer>().enabled = false;
        }
        for (int i = 0; i < settingHeaderColliderList.Count; i++)
            settingHeaderColliderList[i].DisableCollider();
        for (int i = 0; i < settingsArrows.Count; i++)
            settingsArrows[i].DisableArrow();
        if (OnHideSettings != null)
        {
            settingsBackground.enabled = false;
            inputEnabled = false;
            HideAllArrows();
            unlockAllButton.ResetButton();
            unlockAllSpriteRenderer.enabled = false;
            unlockAllButton.GetComponent<Renderer>().enabled = false;
            unlockAllButton.GetComponent<Collider2D>().enabled = false;
            OnHideSettings(previousState);
        }
    }
    #endregion

    #region select

    /// <summary>
    /// Starts from all arrows hidden and the unlock sprite at half alpha, then brings up one group:
    /// its header is scaled to expandValue (1.05 by default, z set to 0), the other headers go back
    /// to scale 1, and its pair of arrows is enabled (0 and 1 video, 2 and 3 gameplay, 4 and 5
    /// unlocks). A value outside 0 to 2 leaves every arrow hidden.
    /// </summary>
    void SelectGroup()
    {
        HideAllArrows();
        unlockAllSpriteRenderer.SetAlpha(0.5f);
        switch (selectedGroupValue)
        {
            case 0: //video
                settingValues[0].ColorTopLeft.SetAlpha(1f);
                settingValues[1].ColorTopLeft.SetAlpha(0.5f);
                settingHeaders[0].transform.localScale = new Vector3(expandValue, expandValue, 0f);
                settingHeaders[1].transform.localScale = Vector3.one;
                settingHeaders[2].transform.localScale = Vector3.one;
                settingsArrows[0].EnableArrow();
                settingsArrows[1].EnableArrow();
            break;

            case 1: //gameplay
                settingValues[0].ColorTopLeft.SetAlpha(0.5f);
                settingValues[1].ColorTopLeft.SetAlpha(1f);
                settingHeaders[0].transform.localScale = Vector3.one;
                settingHeaders[1].transform.localScale = new Vector3(expandValue, expandValue, 0f);
                settingHeaders[2].transform.localScale = Vector3.one;
                settingsArrows[2].EnableArrow();
                settingsArrows[3].EnableArrow();
            break;

            case 2: //unlocks
                settingHeaders[0].transform.localScale = Vector3.one;
                settingHeaders[1].transform.localScale = Vector3.one;
                settingHeaders[2].transform.localScale = new Vector3(expandValue, expandValue, 0f);
                settingsArrows[4].EnableArrow();
                settingsArrows[5].EnableArrow();
                // The unlock sprite is fully opaque only while the unlocks group is selected.
                unlockAllSpriteRenderer.SetAlpha(1f);
            break;
        }
    }
    /// <summary>
    /// Sets the group directly, with no wrap or range check.
    /// </summary>
    public void SelectGroup(int i)
    {
        selectedGroupValue = i;
        SelectGroup();
    }
    #endregion

    #region actions
    /// <summary>
    /// The pressed arrow shrinks to arrowSmall and SelectOptionsInput restores it on key release;
    /// arrow 1 is the video group's right arrow, arrow 0 its left.
    /// </summary>
    public void NextTint()
    {
        otherEffects.NextTint();
        SelectTintOption();
        settingsArrows[1].transform.localScale = arrowSmall;
    }
    public void PreviousTint()
    {
        otherEffects.PreviousTint();
        SelectTintOption();
        settingsArrows[0].transform.localScale = arrowSmall;
    }
    /// <summary>
    /// Wraps on the enum's name count: with five options, 4 becomes 5 and then 0. The new value is
    /// saved at once under the key Start reads.
    /// </summary>
    public void NextColor()
    {
        selectedColorValue++;
        if (selectedColorValue >= Enum.GetNames(typeof(ColorOptions)).Length)
            selectedColorValue = 0;
        colorOption = (ColorOptions)selectedColorValue;
        SelectColorOption();
        PlayerPrefsUtility.SetEncryptedInt("coloroption", selectedColorValue);
        settingsArrows[3].transform.localScale = arrowSmall;
    }
    /// <summary>
    /// Wraps the other way: 0 becomes -1 and then 4.
    /// </summary>
    public void PreviousColor()
    {
        selectedColorValue--;
        if (selectedColorValue < 0)
            selectedColorValue = Enum.GetNames(typeof(ColorOptions)).Length - 1;
        colorOption = (ColorOptions)selectedColorValue;
        SelectColorOption();
        PlayerPrefsUtility.SetEncryptedInt("coloroption", selectedColorValue);
        settingsArrows[2].transform.localScale = arrowSmall;
    }

    #endregion

    #region input
    /// <summary>
    /// Arrow indices mirror SelectGroup, the even one on the left and the odd one on the right; a
    /// key press runs the action and shrinks the arrow, and release restores it.
    /// </summary>
    void SelectOptionsInput()
    {
        switch (selectedGroupValue)
        {
            case 0:
                if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.H))
                    PreviousTint();
                if (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.H))
                    settingsArrows[0].transform.localScale = arrowNormal;
                if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.L))
                    NextTint();
                if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.L))
                    settingsArrows[1].transform.localScale = arrowNormal;
            break;
            case 1:
                if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.H))
                    PreviousColor();
                if (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.H))
                    settingsArrows[2].transform.localScale = arrowNormal;
                if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.L))
                    NextColor();
                if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.L))
                    settingsArrows[3].transform.localScale = arrowNormal;
            break;
            case 2:
                // Keypad Enter or Return advances the unlock-all button; in the other groups these
                // keys do nothing.
                if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
                    unlockAllButton.AdvanceUnlocking();
            break;
        }
    }
    void HideAllArrows()
    {
        foreach (SettingsArrow s in settingsArrows)
            s.DisableArrow();
    }

    #endregion

    #region properties

    #region color properties
    /// <summary>
    /// Declaration order gives the stored integer: Random is 0 and Inverse 4, which matches the 0
    /// to 4 check in Start.
    /// </summary>
    public enum ColorOptions
    {
        Random,
        Protanopia,
        Deuteranopia,
        Tritanopia,
        Inverse
    }
    #endregion

    #endregion

    #region variables
    public float expandValue = 1.05f;

    private GameStateManager gameStateManager;
    private GameStateManager.GameState previousState;
    public SpriteRenderer settingsBackground;
    public ColorOptions colorOption;

    public List<TypogenicText> settingHeaders = new List<TypogenicText>();
    public List<TypogenicText> settingValues = new List<TypogenicText>();
    public OtherEffects otherEffects;

    /// <summary>
    /// Default entries for three of the five options, each with an empty colour list; because the
    /// class is serializable, values saved with the scene take the place of this initializer.
    /// </summary>
    public List<BirdCircleColorOptions> birdCircleColorOptions = new List<BirdCircleColorOptions>
    {
        new BirdCircleColorOptions(ColorOptions.Protanopia),
        new BirdCircleColorOptions(ColorOptions.Deuteranopia),
        new BirdCircleColorOptions(ColorOptions.Tritanopia)
    };
    /// <summary>
    /// 0 is video, 1 gameplay, 2 unlocks.
    /// </summary>
    private int selectedGroupValue = 0;

    public List<SettingHeaderCollider> settingHeaderColliderList = new List<SettingHeaderCollider>();
    /// <summary>
    /// Needs six entries, since indices 0 to 5 are used directly.
    /// </summary>
    public List<SettingsArrow> settingsArrows = new List<SettingsArrow>();

    private bool inputEnabled;

    private Vector3 arrowNormal;
    private Vector3 arrowSmall;

    private int selectedColorValue = 0;
    private int selectedTintValue = 0;
    private int selectedValue = 0;
    #endregion


    #region combined for unlocks
    public SpriteRenderer unlockAllSpriteRenderer;
    public UnlockAllButton unlockAllButton;
    #endregion
}
[Serializable]
public class BirdCircleColorOptions
{
    public SettingsManager.ColorOptions colorGroup;
    public List<Color> colorList = new List<Color>();

    public BirdCircleColorOptions()
    {

    }
    /// <summary>
    /// Sets only the option; colorList stays empty.
    /// </summary>
    public BirdCircleColorOptions(SettingsManager.ColorOptions c)
    {
        colorGroup = c;
    }
}
