// The engine's part that the Unity editor plays: builds the objects of the three scenes that the
// scripts name, with the values that their code reads. Art is blank and named.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each Build method fills one scene when Engine.Load runs it by name. Load first destroys the root
/// objects not kept by DontDestroyOnLoad, then runs the builder with Engine.Building set, then
/// calls Awake. So every field a builder assigns after AddComponent is already set when the scene's
/// Awake methods run, and Start follows on the next frame.
/// </summary>
public static class Scenes
{
    /// <summary>Objects shown as the world and as UI panels in the printed state.</summary>
    public static readonly List<GameObject> World = new List<GameObject>();
    /// <summary>
    /// Program.State reads both lists. It first drops entries that compare equal to null because a
    /// scene change destroyed them, then prints only those active in the hierarchy.
    /// </summary>
    public static readonly List<GameObject> Panels = new List<GameObject>();

    /// <summary>
    /// Must run after Engine.Reset and before the first LoadScene, because LoadScene only logs and
    /// ignores a name missing from Engine.Scenes. Clearing the lists drops the objects listed by an
    /// earlier boot.
    /// </summary>
    public static void Register()
    {
        World.Clear();
        Panels.Clear();
        Engine.Scenes["Init"] = BuildInit;
        Engine.Scenes["MainMenu"] = BuildMainMenu;
        Engine.Scenes["MainGame"] = BuildMainGame;
    }

    /// <summary>
    /// During a build, SetActive(true) calls no Awake because Engine.Building is set. An object
    /// made inactive here therefore gets its Awake only when something activates it later.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component, new()
    {
        return Make(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// Panels start inactive unless asked otherwise, so they and every object under them stay out
    /// of the printed state until the scripts show them.
    /// </summary>
    static GameObject Panel(string name, Transform parent, bool active = false)
    {
        GameObject go = Make(name, parent, active);
        Panels.Add(go);
        return go;
    }

    static GameObject Thing(string name, Vector3 position, bool active = true)
    {
        GameObject go = Make(name, null, active);
        go.transform.position = position;
        World.Add(go);
        return go;
    }

    static void BuildInit()
    {
        Make("Init").AddComponent<Init>();

        GameObject manager = Make("ADController");
        manager.AddComponent<AudioSource>();
        // The Loading objects sit under LoadingPanel, which starts inactive, so their texts print
        // only while that panel is shown.
        ADController ad = manager.AddComponent<ADController>();
        ad.Hintstexts = new[] { "Hint: reload behind cover.", "Hint: companions follow you.", "Hint: watch an ad for 100 cash." };
        ad.LoadingPanel = Panel("LoadingPanel", manager.transform);
        ad.LoadingFiller = Add<Image>("LoadingFiller", ad.LoadingPanel.transform);
        ad.LoadingPercentage = Add<Text>("LoadingPercentage", ad.LoadingPanel.transform);
        ad.HintDisplayText = Add<Text>("HintDisplayText", ad.LoadingPanel.transform);
    }

    static void BuildMainMenu()
    {
        Transform canvas = Make("Canvas").transform;
        GameObject controller = Make("MainMenuController");
        MainMenuController menu = controller.AddComponent<MainMenuController>();
        menu.MainAudioSource = controller.AddComponent<AudioSource>();
        menu.ButtonSound = new AudioClip("ButtonClick");
        menu.MenuBgSound = new AudioClip("MenuMusic");
        menu.Android_RateusUrl = "market://details?id=com.example.game";
        menu.Android_MoreGamesURL = "market://search?q=pub:Example";

        menu.MainMenuPanel = Panel("MainMenuPanel", canvas);
        menu.SettingsPanel = Panel("SettingsPanel", canvas);
        menu.SteeringControl = Add<Button>("SteeringControl", menu.SettingsPanel.transform);
        menu.ButtonControls = Add<Button>("ButtonControls", menu.SettingsPanel.transform);
        menu.VolumeControl = Add<Slider>("VolumeControl", menu.SettingsPanel.transform);
        // This is the slider's only listener. A typed line such as
        // "MainMenuController.VolumeControl 0.5" changes the value and calls OnVolumeChange.
        // Setting the value it already has (0 at first) calls nothing, since Slider raises the
        // event only on a change.
        menu.VolumeControl.onValueChanged += value => menu.OnVolumeChange();
        menu.ControlInfoText = Add<Text>("ControlInfoText", menu.SettingsPanel.transform);

        menu.PlayerSelectionPanel = Panel("PlayerSelectionPanel", canvas);
        Transform selection = menu.PlayerSelectionPanel.transform;
        menu.CurrentPlayerImage = Add<Image>("CurrentPlayerImage", canvas);
        menu.OkButton = Add<Button>("OkButton", selection);
        menu.BuyButton = Add<Button>("BuyButton", selection);
        menu.CashText = Add<Text>("CashText", selection);
        menu.CostText = Add<Text>("CostText", Make("CostBox", selection).transform);
        // Players, PlayerImages and PlayersCost share an index: index 1 is Character1, its sprite
        // Character1Image and a cost of 200, while Character0 costs 0. The characters start
        // inactive at (0, 0, 5).
        menu.Players = new GameObject[3];
        menu.PlayerImages = new Sprite[3];
        for (int i = 0; i < 3; i++)
        {
            menu.Players[i] = Thing("Character" + i, new Vector3(0, 0, 5), false);
            menu.PlayerImages[i] = new Sprite("Character" + i + "Image");
        }
        menu.PlayersCost = new[] { 0, 200, 500 };

        menu.PurchasePanel = Panel("PurchasePanel", canvas);
        menu.NotEnoughCashPanel = Panel("NotEnoughCashPanel", canvas);
        menu.AdFailedPanel = Panel("AdFailedPanel", canvas);
        menu.AdSkippedPanel = Panel("AdSkippedPanel", canvas);
        menu.AdSuccessfullyPanel = Panel("AdSuccessfullyPanel", canvas);
        Transform box = Make("Box", menu.AdSuccessfullyPanel.transform).transform;
        Add<Text>("Title", box).text = "Reward";
        // Message starts empty, and Program.State prints only texts that are not empty, so it
        // shows once a script fills it.
        Add<Text>("Message", box);

        menu.LevelSelectionPanel = Panel("LevelSelectionPanel", canvas);
        menu.LevelUnlockedParent = Make("LevelUnlockedParent", menu.LevelSelectionPanel.transform);
        // Level1 to Level3 are made in order, so child index 0 of LevelUnlockedParent is Level1.
        // Each has a Number text and a Lock text.
        for (int i = 1; i <= 3; i++)
        {
            Transform level = Make("Level" + i, menu.LevelUnlockedParent.transform).transform;
            Add<Text>("Number", level).text = i.ToString();
            Add<Text>("Lock", level).text = "locked";
        }
        menu.Levels = new List<GameObject>();
        menu.CarRims = new Material[0];
        menu.CarBody = new Material[0];
        menu.NeonLights = new ParticleSystem[0];
        menu.PlayerSmokeColor = new Color[0];
        menu.FaderImage = Add<Image>("FaderImage", canvas);

        LogoAnimations logo = Thing("Logo", new Vector3(0, 4, 0)).AddComponent<LogoAnimations>();
        // Point1 is a root of its own, so its localPosition (3, 0, 0) is also its world position,
        // not an offset from the logo at (0, 4, 0).
        logo.Point1 = Make("LogoPoint1").transform;
        logo.Point1.localPosition = new Vector3(3, 0, 0);
        logo.Speed = 0.5f;
    }

    static void BuildMainGame()
    {
        Transform canvas = Make("Canvas").transform;
        GameObject controller = Make("GameController");
        controller.AddComponent<AudioSource>();
        GameController game = controller.AddComponent<GameController>();
        game.GameBgSound = new AudioClip("GameMusic");
        game.ButtonSound = new AudioClip("ButtonClick");

        game.WaveObj = Thing("WaveObj", new Vector3(0, 0, 50));
        game.waveManager = game.WaveObj.AddComponent<WaveManager>();
        game.waveManager.waves = new MultiDimensionalInt[0];

        game.MainPlayer = Thing("Player", new Vector3(0, 0, 0)).AddComponent<FPSPlayer>();
        FPSPlayer player = game.MainPlayer;
        // The HUD panels start active, unlike the dialogue and result panels below.
        player.waveUiObj = Panel("waveUiObj", canvas, true);
        player.waveUiObjShadow = Panel("waveUiObjShadow", canvas, true);
        player.warmupUiObj = Panel("warmupUiObj", canvas, true);
        player.warmupUiObjShadow = Panel("warmupUiObjShadow", canvas, true);
        player.ammoUiObj = Panel("ammoUiObj", canvas, true);
        player.ammoUiObjShadow = Panel("ammoUiObjShadow", canvas, true);
        player.healthUiObj = Panel("healthUiObj", canvas, true);
        player.healthUiObjShadow = Panel("healthUiObjShadow", canvas, true);

        game.Companion = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // x = -2 - 2i puts the companions at -2, -4 and -6 on x; only Companion0 starts
            // active.
            game.Companion[i] = Thing("Companion" + i, new Vector3(-2 - 2 * i, 0, 0), i == 0);
        }
        game.PlayerPositions = new Transform[4];
        game.Skyboxes = new Material[4];
        for (int i = 0; i < 4; i++)
        {
            game.PlayerPositions[i] = Make("PlayerPosition" + i).transform;
            // Position i sits at (10i, 0, 5i), so PlayerPositions[2] is at (20, 0, 10). Skyboxes
            // uses the same index.
            game.PlayerPositions[i].position = new Vector3(10 * i, 0, 5 * i);
            game.Skyboxes[i] = new Material("Skybox" + i);
        }
        game.MyLevels = new Levels[3];
        for (int i = 0; i < 3; i++)
        {
            // Level i uses PlayerPosition i + 1 and has i + 2 Details entries. The first level
            // gets position 1 and 2 entries, the last gets position 3 and 4, matching the wave
            // counts in LevelTexts. No level names index 0.
            game.MyLevels[i] = new Levels { PlayerPosition = i + 1, Details = new MultiDimensionalInt[i + 2] };
        }
        game.LevelTexts = new[] { "Hold the gate: 2 waves.", "Guard the bridge: 3 waves.", "Take the base: 4 waves." };

        game.TaskDialogue = Panel("TaskDialogue", canvas);
        game.TaskText = Add<Text>("TaskText", game.TaskDialogue.transform);
        game.TaskText.gameObject.AddComponent<AudioSource>();
        game.TaskText.gameObject.AddComponent<TextScript>().TypingSound = new AudioClip("Typing");
        game.GameCompleteUi = Panel("GameCompleteUi", canvas);
        game.GameOverUI = Panel("GameOverUI", canvas);
        game.PauseUI = Panel("PauseUI", canvas);
        game.Controls = Panel("Controls", canvas, true);
        game.Map = Panel("Map", canvas, true);
    }
}
