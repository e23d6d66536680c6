/*
 * Runs the main menu scene. It shows and hides UI panels, fades the screen between them, and
 * stores menu choices in PlayerPrefs. Start loads the saved volume, control mode and selected
 * player. The buttons then lead from the main menu to player selection, where players can be
 * browsed and bought with saved cash or cash from a rewarded ad, and on to level selection. Level
 * selection marks unlocked entries and loads the game scene through ADController. Each panel
 * switch goes through Startfading: its coroutine sets fade flags that Update turns into per-frame
 * changes of FaderImage.fillAmount, and it swaps the panels only while the screen is fully
 * covered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour {

    [Header("Main Menu")]
    public string Android_RateusUrl;
    public string Android_MoreGamesURL;
    public string IOS_RateusUrl;
    public string IOS_MoreGamesURL;
    public Image CurrentPlayerImage;
    int CurrentPlayer;
    public Sprite[] PlayerImages;
    public GameObject MainMenuPanel;
    public GameObject SettingsPanel;
    public Button SteeringControl;
    public Button ButtonControls;
    public Slider VolumeControl;
    /// <summary>
    /// Control mode: 0 means steering and 1 means buttons. It is written to the "Controls" key only
    /// by SaveSettingsAndClose.
    /// </summary>
    public int CurrentControls;
    public Text ControlInfoText;

    [Header("Player Selection")]
    public GameObject PlayerSelectionPanel;

    [Header("Player Selection")]
    public GameObject CustomizationPanel;

    [Header("Player Selection")]
    public GameObject CarSelectionPanel;
    public GameObject Neonbar;
    public GameObject ColorBar;
    public GameObject RimBar;
    public Material[] CarRims;
    public Material[] CarBody;
    Color InitianRimcol;
    Color InitialBodyColor;
    Color InitialNeonColor;
    public ParticleSystem[] NeonLights;
    public Button OkButton;
    public Button BuyButton;
    public GameObject[] Players;
    public Text CashText;
    public Text CostText;
    public Text PlayerName;
    /// <summary>
    /// Copy of the "PlayerCash" pref. UpdateCash refreshes it, and Purchase_Yes spends it.
    /// </summary>
    public int PlayerCash;
    /// <summary>
    /// Uses the same indices as Players. UpdateCost and BuyPlayer index it with
    /// CurrentActivePlayer, so it needs at least as many entries as Players.
    /// </summary>
    public int[] PlayersCost;
    /// <summary>
    /// Index of the player currently shown. ShowNextPlayer treats -1 as no player being shown.
    /// </summary>
    public int CurrentActivePlayer;
    public GameObject PurchasePanel;
    public GameObject CartPanel;
    public GameObject CartOutOfCash;
    public GameObject NotEnoughCashPanel;
    public GameObject AdFailedPanel;
    public GameObject AdSkippedPanel;
    public GameObject AdSuccessfullyPanel;
    public Color[] PlayerSmokeColor;
    int GlobalLevelNumber;
    int BodyColCart;
    int NeonColCart;
    int RimColCart;
    int FinalCart;

    [Header("Level Selection")]
    public GameObject LevelSelectionPanel;
    int CurrentLevelUnlocked;
    public GameObject LevelUnlockedParent;
    /// <summary>
    /// Rebuilt on each UpdateLevelStatus call from the children of LevelUnlockedParent, in
    /// hierarchy order.
    /// </summary>
    public List<GameObject> Levels;

    [Header("Other Variables")]
    public AudioClip ButtonSound;
    public AudioSource MainAudioSource;
    public AudioClip MenuBgSound;
    /// <summary>
    /// True when the requested rewarded ad is meant to unlock a level, and false when it pays cash.
    /// It is set just before each ad request.
    /// </summary>
    public bool IslevelReward;
    public Image FaderImage;
    bool IsfadIn;
    bool isfadeOut;
    /// <summary>
    /// Change in fillAmount per frame while a fade flag is on. At 0.02 a full fade takes 50 frames,
    /// about 0.83 s at 60 fps.
    /// </summary>
    float faderSpeed = 0.02f;
    /// <summary>
    /// Holds the level name from LoadLevel until the delayed LoadingLevel runs. The name must parse
    /// as an integer.
    /// </summary>
    string LevelToLoad = string.Empty;

    // Use this for initialization
    void Start () {
        // AudioListener.pause is global and LoadingLevel sets it to true before leaving the scene,
        // so it is cleared again here.
        AudioListener.pause = false;
        // The menu opens fully covered, with the fader blocking clicks. FadeOut turns
        // raycastTarget off only once the cover is gone.
        FaderImage.raycastTarget = true;
        FaderImage.fillAmount = 1;
        StartCoroutine(FadeOut());

        // Relies on the ADController singleton already existing when this Start runs.
        ADController.instance.HideLoading();
        ADController.instance.BGAdudioSource.clip = MenuBgSound;
        ADController.instance.PlayMusic();
        // A missing key reads as 0, so the first player is the default.
        CurrentPlayer = PlayerPrefs.GetInt("SelectedPlayer");

        ShowMainMenu();

        // On the first run ("IsFirstTime" reads 0, which is also the case when it is unset), the
        // saved volume is set to full before it is loaded into the slider, and the flag is set so
        // that later runs keep the saved volume.
        if (PlayerPrefs.GetInt("IsFirstTime") == 0)
        {
            PlayerPrefs.SetFloat("Volume", 1);
            PlayerPrefs.SetInt("IsFirstTime", 1);
        }

        
        // Player 0 is marked as owned on every run, so the default selection can be confirmed
        // without buying it.
        PlayerPrefs.SetInt("Player0", 1);
        VolumeControl.value = PlayerPrefs.GetFloat("Volume");
        CurrentControls = PlayerPrefs.GetInt("Controls");

        // Any saved value other than 0 selects button controls.
        if (CurrentControls == 0)
        {
            SetSteeringControls();
        }
        else
        {
            SetButtonControls();

        }
    }

    void Update()
    {
        // Update turns the flags into motion. When both are off, the fill stays where it is.
        if (isfadeOut)
        {
            FaderImage.fillAmount -= faderSpeed;
        }

        if (IsfadIn)
        {
            FaderImage.fillAmount += faderSpeed;
        }

    }

    // Main Menu Methods
    public void ShowMainMenu()
    {
        if (!MainMenuPanel.activeInHierarchy)
        {
            MainMenuPanel.SetActive(true);

        }
    }

    public void HideMainMenu()
    {
        if (MainMenuPanel.activeInHierarchy)
        {
            MainMenuPanel.SetActive(false);

        }
    }

    public void PlayButton()
    {
        PlayButtonSound();
        Startfading(MainMenuPanel, LevelSelectionPanel);
        UpdateLevelStatus();
    }

    public void RateUs()
    {
        PlayButtonSound();
        // Opens the Android rate URL from the inspector.
        Application.OpenURL(Android_RateusUrl);
    }

    public void MoreGames()
    {
        PlayButtonSound();
        Application.OpenURL(Android_MoreGamesURL);
    }

    /// <summary>
    /// The parameter hides the field of the same name, and it must be a valid index into
    /// PlayerImages.
    /// </summary>
    public void SetCurrentPlayerImage(int CurrentPlayer)
    {
        CurrentPlayerImage.sprite = PlayerImages[CurrentPlayer];

    }

    // Settings Methods
    public void OnVolumeChange()
    {
        // The volume applies at once but is stored only by SaveSettingsAndClose.
        AudioListener.volume = VolumeControl.value;
    }

    public void ShowSettingsPanel()
    {
        if (!SettingsPanel.activeInHierarchy)
        {
            SettingsPanel.SetActive(true);

        }
    }

    public void HideSettingsPanel()
    {
        if (SettingsPanel.activeInHierarchy)
        {
            SettingsPanel.SetActive(false);

        }
    }

    public void OpenSettingsPanel()
    {
        ShowSettingsPanel();
    }

    public void SaveSettingsAndClose()
    {
        HideSettingsPanel();
        PlayerPrefs.SetFloat("Volume", VolumeControl.value);
        PlayerPrefs.SetInt("Controls", CurrentControls);
    }

    public void SetSteeringControls()
    {
        CurrentControls = 0;
        ControlInfoText.text = "Current Controls : Steering";
        // The button for the mode already in use is made non-interactable, so only the other mode
        // can be picked.
        SteeringControl.interactable = false;
        ButtonControls.interactable = true;
    }

    public void SetButtonControls()
    {
        CurrentControls = 1;
        ControlInfoText.text = "Current Controls : Buttons";
        SteeringControl.interactable = true;
        ButtonControls.interactable = false;
    }

    //Player Selection Methods
    void ShowPlayerSelection()
    {
        if (!PlayerSelectionPanel.activeInHierarchy)
        {
            PlayerSelectionPanel.SetActive(true);

        }
    }

    void HidePlayerSelection()
    {
        if (PlayerSelectionPanel.activeInHierarchy)
        {
            PlayerSelectionPanel.SetActive(false);

        }
    }

    /// <summary>
    /// Order matters here. SetSavedPlayer sets CurrentActivePlayer before UpdateCost reads
    /// PlayersCost with it. These run in the same frame the fade starts, while the new panel is
    /// still hidden.
    /// </summary>
    public void ChangePlayerButton()
    {
        PlayButtonSound();
        Startfading(MainMenuPanel, PlayerSelectionPanel);
        SetSavedPlayer();
        UpdateCash();
        UpdateCost();
    }

    /// <summary>
    /// Hides every player and then shows the saved one. A pref value of 0 means locked, which
    /// disables OK and shows the buy button and cost. A value above 0 means owned. A negative value
    /// changes neither.
    /// </summary>
    public void SetSavedPlayer()
    {
        for (int i = 0; i < Players.Length; i++)
        {
            Players[i].SetActive(false);
        }

        CurrentActivePlayer = PlayerPrefs.GetInt("SelectedPlayer");
        Players[CurrentActivePlayer].SetActive(true);

        if (PlayerPrefs.GetInt("Player" + CurrentActivePlayer) == 0)
        {
            OkButton.interactable = false;
            BuyButton.gameObject.SetActive(true);
            CostText.transform.parent.gameObject.SetActive(true);

        }
        else if (PlayerPrefs.GetInt("Player" + CurrentActivePlayer) > 0)
        {
            OkButton.interactable = true;
            BuyButton.gameObject.SetActive(false);
            CostText.transform.parent.gameObject.SetActive(false);
        }

    }

    public void BackFromPlayersButton()
    {
        PlayButtonSound();
        Startfading(PlayerSelectionPanel, MainMenuPanel);
    }
    public void ShowNextPlayer()
    {
        PlayButtonSound();
        // Wraps around. With 4 players, index 3 goes to 0 and index 1 goes to 2. At -1 nothing is
        // shown yet, so there is nothing to deactivate.
        if (CurrentActivePlayer < (Players.Length - 1) && CurrentActivePlayer != -1)
        {
            Players[CurrentActivePlayer].SetActive(false);
            CurrentActivePlayer = CurrentActivePlayer + 1;
        }
        else
        {
            if (CurrentActivePlayer != -1)
            {
                Players[CurrentActivePlayer].SetActive(false);
            }
            CurrentActivePlayer = 0;
        }
        Players[CurrentActivePlayer].SetActive(true);

        if (PlayerPrefs.GetInt("Player" + CurrentActivePlayer) == 0)
        {
            OkButton.interactable = false;
            BuyButton.gameObject.SetActive(true);
            CostText.transform.parent.gameObject.SetActive(true);

        }
        else if (PlayerPrefs.GetInt("Player" + CurrentActivePlayer) > 0)
        {
            OkButton.interactable = true;
            BuyButton.gameObject.SetActive(false);
            CostText.transform.parent.gameObject.SetActive(false);

        }

        UpdateCost();
    }
    public void ShowPreviousPlayer()
    {
        PlayButtonSound();
        // Wraps backwards. With 4 players, index 0 goes to 3.
        if (CurrentActivePlayer > 0)
        {
            Players[CurrentActivePlayer].SetActive(false);
            CurrentActivePlayer = CurrentActivePlayer - 1;
        }
        else
        {
            Players[CurrentActivePlayer].SetActive(false);
            CurrentActivePlayer = (Players.Length - 1);
        }
        Players[CurrentActivePlayer].SetActive(true);

        if (PlayerPrefs.GetInt("Player" + CurrentActivePlayer) == 0)
        {
            OkButton.interactable = false;
            BuyButton.gameObject.SetActive(true);
            CostText.transform.parent.gameObject.SetActive(true);

        }
        else if (PlayerPrefs.GetInt("Player" + CurrentActivePlayer) > 0)
        {
            OkButton.interactable = true;
            BuyButton.gameObject.SetActive(false);
            CostText.transform.parent.gameObject.SetActive(false);

        }

        UpdateCost();
    }

    public void UpdateCash()
    {
        // A missing key reads as 0, so a new save shows 0 cash.
        CashText.text = PlayerPrefs.GetInt("PlayerCash").ToString();
        PlayerCash = PlayerPrefs.GetInt("PlayerCash");
    }

    void UpdateCost()
    {
        CostText.text = PlayersCost[CurrentActivePlayer].ToString();
    }

    public void SelectPlayer()
    {
        PlayButtonSound();
        // Stores the shown index as the selected player, then moves on to level selection.
        PlayerPrefs.SetInt("SelectedPlayer", CurrentActivePlayer);
        CurrentPlayer = CurrentActivePlayer;
        Startfading(PlayerSelectionPanel, LevelSelectionPanel);
        UpdateLevelStatus();
    }

    public void BuyPlayer()
    {
        PlayButtonSound();
        // Equal cash is enough: with 500 cash and a cost of 500, the purchase panel opens.
        if (PlayerCash >= PlayersCost[CurrentActivePlayer])
        {
            ShowPurchasePanel();

        }
        else
        {
            ShowNotEnoughPanel();
        }

    }

    public void ShowPurchasePanel()
    {
        if (!PurchasePanel.activeInHierarchy)
        {
            PurchasePanel.SetActive(true);

        }
    }

    public void HidePurchasePanel()
    {
        if (PurchasePanel.activeInHierarchy)
        {
            PurchasePanel.SetActive(false);
        }
    }

    public void ShowNotEnoughPanel()
    {
        if (!NotEnoughCashPanel.activeInHierarchy)
        {
            NotEnoughCashPanel.SetActive(true);

        }

    }

    public void HideNotEnoughPanel()
    {
        if (NotEnoughCashPanel.activeInHierarchy)
        {
            NotEnoughCashPanel.SetActive(false);

        }
    }

    public void ShowAdFailedPanel()
    {
        if (!AdFailedPanel.activeInHierarchy)
        {
            AdFailedPanel.SetActive(true);

        }
    }

    public void HideAdFailedPanel()
    {
        if (AdFailedPanel.activeInHierarchy)
        {
            AdFailedPanel.SetActive(false);

        }
    }

    public void ShowAdSkippedPanel()
    {
        if (!AdSkippedPanel.activeInHierarchy)
        {
            AdSkippedPanel.SetActive(true);

        }
    }

    public void HideAdSkippedPanel()
    {
        if (AdSkippedPanel.activeInHierarchy)
        {
            AdSkippedPanel.SetActive(false);

        }
    }

    public void ShowAdSuccessfullyPanel()
    {
        if (!AdSuccessfullyPanel.activeInHierarchy)
        {
            AdSuccessfullyPanel.SetActive(true);

        }
    }

    public void HideAdSuccessfullyPanel()
    {
        if (AdSuccessfullyPanel.activeInHierarchy)
        {
            AdSuccessfullyPanel.SetActive(false);

        }
    }

    /// <summary>
    /// The cash check happens in BuyPlayer before this panel opens, not here. Example: 800 cash
    /// with a cost of 500 stores 300, and the player's key is set to 1 (owned).
    /// </summary>
    public void Purchase_Yes()
    {
        PlayButtonSound();
        HidePurchasePanel();
        PlayerCash = PlayerCash - PlayersCost[CurrentActivePlayer];
        PlayerPrefs.SetInt("Player" + CurrentActivePlayer, 1);
        PlayerPrefs.SetInt("PlayerCash", PlayerCash);//now updated
        BuyButton.gameObject.SetActive(false);
        CostText.transform.parent.gameObject.SetActive(false);
        OkButton.interactable = true;
        UpdateCash();
    }

    public void Purchase_No()
    {
        PlayButtonSound();
        HidePurchasePanel();

    }

    public void NotEnough_Ok()
    {
        PlayButtonSound();
        HideNotEnoughPanel();
    }

    public void NotEnough_ShowVideo()
    {
        PlayButtonSound();
        HideNotEnoughPanel();

        // A level ad that was skipped or failed leaves IslevelReward set; this ad pays cash.
        IslevelReward = false;
        ADController.instance.ShowUnityAd("rewardedVideo");
    }

    public void AdSuccessfully_Ok()
    {
        PlayButtonSound();

        HideAdSuccessfullyPanel();
    }

    public void AdFailed_Ok()
    {
        PlayButtonSound();

        HideAdFailedPanel();
    }

    public void AdSkipped_Ok()
    {
        PlayButtonSound();

        HideAdSkippedPanel();
    }

    void ShowLevelSelection()
    {
        if (!LevelSelectionPanel.activeInHierarchy)
        {
            LevelSelectionPanel.SetActive(true);

        }
    }

    void HideLevelSelection()
    {
        if (LevelSelectionPanel.activeInHierarchy)
        {
            LevelSelectionPanel.SetActive(false);

        }
    }

    //Level Selection Methods
    public void LoadLevel(string Levelname)
    {
        PlayButtonSound();
        LevelToLoad = Levelname;
        // The 0.2 s delay lets the button sound start before LoadingLevel pauses all audio.
        Invoke("LoadingLevel", 0.2f);
    }

    /// <summary>
    /// Saves the level zero-based, so "3" becomes 2. int.Parse throws if the name is not numeric.
    /// </summary>
    void LoadingLevel()
    {
        AudioListener.pause = true;

        HideLevelSelection();

        int Whichlevel = int.Parse(LevelToLoad);
        PlayerPrefs.SetInt("Level", (Whichlevel - 1));

        // The "MainGame" scene is loaded through ADController.
        ADController.instance.ShowLoading("MainGame");

    }
    public void BackFromLevelsButton()
    {
        PlayButtonSound();
        Startfading(LevelSelectionPanel, PlayerSelectionPanel);
    }
    /// <summary>
    /// Sets the flag before requesting the ad, so the reward unlocks a level instead of paying
    /// cash.
    /// </summary>
    public void UnlockLevelReward()
    {
        IslevelReward = true;
        ADController.instance.ShowUnityAd("rewardedVideo");
    }

    //Sounds Methods
    void PlayButtonSound()
    {
        MainAudioSource.clip = ButtonSound;
        MainAudioSource.Play();
    }

  

    /// <summary>
    /// Appends to Levels without clearing it first. UpdateLevelStatus creates a fresh list before
    /// calling this.
    /// </summary>
    void GetAllLevelsFromParent()
    {
        for (int i = 0; i < LevelUnlockedParent.transform.childCount; i++)
        {
            Levels.Add(LevelUnlockedParent.transform.GetChild(i).gameObject);
        }
    }

    public void UpdateLevelStatus()
    {
        // Levels is recreated here, so the level entries are read from the hierarchy again on
        // every call.
        Levels = new List<GameObject>();

        if (Levels.Count == 0)
        {
            GetAllLevelsFromParent();
        }

        CurrentLevelUnlocked = PlayerPrefs.GetInt("LevelUnlocked");

        // The unlocked count is the larger of "LevelUnlocked" and "LevelRequested" plus one.
        // Example: LevelUnlocked 2 and LevelRequested 4 unlock 5 entries. A count above the number
        // of entries throws.
        int LevelsRequested = (PlayerPrefs.GetInt("LevelRequested") + 1);

        if (LevelsRequested >= CurrentLevelUnlocked)
        {
            CurrentLevelUnlocked = LevelsRequested;
        }


        for (int i = 0; i < CurrentLevelUnlocked; i++)
        {
            // Hides child 1 of each unlocked entry. Entries above the count are left as they are,
            // so nothing is locked again.
            Levels[i].transform.GetChild(1).gameObject.SetActive(false);
        }

    }

    //Fading Methods
    void Startfading(GameObject DeactiveObj, GameObject ActiveObj)
    {
        // Starts from an uncovered screen and blocks input until the fade finishes.
        FaderImage.fillAmount = 0;
        FaderImage.raycastTarget = true;

        StartCoroutine(FadingImage(DeactiveObj, ActiveObj));
    }

    /// <summary>
    /// Covers the screen, swaps the panels while it is covered, holds for 0.5 s, uncovers, and then
    /// allows input again. The equality checks work because Image.fillAmount is clamped to 0–1, so
    /// the steps land exactly on 1 and 0. Overlapping fades share the same two flags.
    /// </summary>
    IEnumerator FadingImage(GameObject DeactiveObj, GameObject ActiveObj)
    {
        isfadeOut = false;
        IsfadIn = true;

        yield return new WaitUntil(() => FaderImage.fillAmount == 1);

        DeactiveObj.SetActive(false);
        ActiveObj.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        IsfadIn = false;
        isfadeOut = true;

        yield return new WaitUntil(() => FaderImage.fillAmount == 0);

        IsfadIn = false;
        isfadeOut = false;
        FaderImage.raycastTarget = false;
    }

    /// <summary>
    /// Covers the screen fully, then stops and turns raycast blocking off.
    /// </summary>
    IEnumerator FadeIn()
    {
        isfadeOut = false;
        IsfadIn = true;

        yield return new WaitUntil(() => FaderImage.fillAmount == 1);

        IsfadIn = false;
        isfadeOut = false;
        FaderImage.raycastTarget = false;
    }

    /// <summary>
    /// Uncovers the screen fully, then stops and turns raycast blocking off. Start uses it for the
    /// opening fade.
    /// </summary>
    IEnumerator FadeOut()
    {
        IsfadIn = false;
        isfadeOut = true;

        yield return new WaitUntil(() => FaderImage.fillAmount == 0);

        IsfadIn = false;
        isfadeOut = false;
        FaderImage.raycastTarget = false;

    }

}
