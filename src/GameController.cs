/*
 * Sets up and runs one level of the game scene. Awake reads the saved level index and uses that
 * level's entry to place the player, enable companions, pick the skybox and give the wave data to
 * the wave manager. The task text is shown first, and WaveObj stays off until the player confirms
 * it. LoadEndFunction calls GameComplete or GameOver by name after a delay; both freeze time and
 * audio, show an end panel and request an ad. The pause, resume, restart, next-level and menu
 * buttons reset time, audio and HUD objects and save progress in PlayerPrefs.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Inspector data for one level: PlayerPosition indexes PlayerPositions and Skyboxes and also
/// limits how many companions are enabled, and Details becomes the wave manager's wave list.
/// </summary>
[System.Serializable]
public class Levels
{
    public int PlayerPosition;
    public string TaskText;
    public MultiDimensionalInt[] Details;
}

public class GameController : MonoBehaviour
{
    public WaveManager waveManager;
    public FPSPlayer MainPlayer;
    public GameObject[] Companion;
    public Transform[] PlayerPositions;
    public Levels[] MyLevels;
    public string[] LevelTexts;
    public Material[] Skyboxes;

    [HideInInspector]
    public int CurrentLevel;
    string LevelToLoad = string.Empty;
    [HideInInspector]
    public bool IsGameEnd = false;

    /// <summary>
    /// Assigned in every Awake, so it refers to the controller of the most recently loaded game
    /// scene.
    /// </summary>
    public static GameController instance { get; set; }

    public Text TaskText;
    //Game End UI
    public GameObject GameCompleteUi;
    public GameObject GameOverUI;
    public GameObject PauseUI;

    public GameObject Controls; 
    public GameObject Map;
    public GameObject TaskDialogue;

    public AudioClip GameBgSound;
    public AudioClip ButtonSound;
    AudioSource SoundSource;

    //Referances
    public GameObject WaveObj;

    void Awake()
    {
        instance = this;

        Time.timeScale = 1;
        AudioListener.pause = false;

        SoundSource = GetComponent<AudioSource>();
        // Kept off until Task_Ok, so nothing under WaveObj runs while the task dialogue is open.
        WaveObj.SetActive(false);

        // Defaults to 0 when nothing is saved. It indexes LevelTexts and MyLevels, so both arrays
        // need an entry at this index; NextLevel caps it at the last index of MyLevels.
        CurrentLevel = PlayerPrefs.GetInt("Level");
        ADController.instance.BGAdudioSource.clip = GameBgSound;
        ADController.instance.PlayMusic();

        ShowTask(LevelTexts[CurrentLevel]);
        PlayerPrefs.SetInt("Game Type", 2);

        print("lEVEL : " + CurrentLevel);

        waveManager.waves = new MultiDimensionalInt[MyLevels[CurrentLevel].Details.Length];


        MainPlayer.transform.position = PlayerPositions[MyLevels[CurrentLevel].PlayerPosition].position;

        // Companion 0 is placed 2 units along world +z from the player; this code never changes
        // whether it is active.
        Companion[0].transform.position = new Vector3(MainPlayer.transform.position.x, MainPlayer.transform.position.y, MainPlayer.transform.position.z + 2);

        // Enables companions 1 through PlayerPosition - 1. For example, PlayerPosition 3 enables
        // companions 1 and 2, while 0 or 1 enables none. Companion needs at least PlayerPosition
        // entries.
        for (int i=1; i<MyLevels[CurrentLevel].PlayerPosition; i++)
        {
            Companion[i].SetActive(true);
        }

        waveManager.waves = MyLevels[CurrentLevel].Details;
        RenderSettings.skybox = Skyboxes[MyLevels[CurrentLevel].PlayerPosition];
    }

    private void Start()
    {
        // Closes the loading panel that ADController.ShowLoading left open when it loaded this
        // scene; otherwise the next ShowLoading call would be ignored.
        ADController.instance.HideLoading();
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    /// <summary>
    /// Invoke finds the method by name and counts scaled time, so the name must match a method of
    /// this class, such as GameComplete or GameOver, and the delay does not run down while time is
    /// frozen.
    /// </summary>
    public void LoadEndFunction(string FunctionName, float TimeToCall)
    {
        Invoke(FunctionName, TimeToCall);
    }

    void GameComplete()
    {
        // ShowUnityAd's wait coroutine saves this 0 and restores it after the ad, so the game
        // stays frozen behind the end panel.
        Time.timeScale = 0;
        AudioListener.pause = true;
        // Requests the next level before showing the ad, never past the last level nor below a
        // level already requested, so replaying an earlier level keeps the progress.
        PlayerPrefs.SetInt("LevelRequested", Mathf.Max(PlayerPrefs.GetInt("LevelRequested"), Mathf.Min(CurrentLevel + 1, MyLevels.Length - 1)));

        GameCompleteUi.SetActive(true);
        ADController.instance.ShowUnityAd();
    }

    void GameOver()
    {
        Time.timeScale = 0;
        AudioListener.pause = true;

        GameOverUI.SetActive(true);
        ADController.instance.ShowUnityAd();
    }

    public void Pause()
    {
        PlayButtonSound();

        PauseUI.SetActive(true);
        // The delay lets the button sound and the pause UI begin before time and audio stop;
        // Resume and MainMenu cancel it when pressed within the delay.
        Invoke("Pausing", 0.2f);
    }

    void Pausing()
    {
        Time.timeScale = 0;
        AudioListener.pause = true;
    }

    public void Resume()
    {
        CancelInvoke("Pausing");
        Time.timeScale = 1;
        AudioListener.pause = false;
        PlayButtonSound();

        PauseUI.SetActive(false);
    }

    /// <summary>
    /// Unfreezes time and audio and hides every end, pause and HUD object before RestartMap, so the
    /// map restarts at normal speed with a clear screen.
    /// </summary>
    public void Restart()
    {
        Time.timeScale = 1;
        AudioListener.pause = false;
        PlayButtonSound();

        GameOverUI.SetActive(false);
        GameCompleteUi.SetActive(false);
        PauseUI.SetActive(false);
        Controls.SetActive(false);
        Map.SetActive(false);

        MainPlayer.waveUiObj.SetActive(false);
        MainPlayer.waveUiObjShadow.SetActive(false);
        MainPlayer.warmupUiObj.SetActive(false);
        MainPlayer.warmupUiObjShadow.SetActive(false);
        MainPlayer.ammoUiObj.SetActive(false);
        MainPlayer.ammoUiObjShadow.SetActive(false);
        MainPlayer.healthUiObj.SetActive(false);
        MainPlayer.healthUiObjShadow.SetActive(false);

        // Saved as 0 here and in NextLevel and as 1 in MainMenu.
        PlayerPrefs.SetInt("IsMenu", 0);

        MainPlayer.RestartMap();
    }

    public void MainMenu()
    {
        CancelInvoke("Pausing");
        Time.timeScale = 1;

        AudioListener.pause = false;
        PlayButtonSound();

        GameOverUI.SetActive(false);
        GameCompleteUi.SetActive(false);
        PauseUI.SetActive(false);
        Controls.SetActive(false);
        Map.SetActive(false);

        MainPlayer.waveUiObj.SetActive(false);
        MainPlayer.waveUiObjShadow.SetActive(false);
        MainPlayer.warmupUiObj.SetActive(false);
        MainPlayer.warmupUiObjShadow.SetActive(false);
        MainPlayer.ammoUiObj.SetActive(false);
        MainPlayer.ammoUiObjShadow.SetActive(false);
        MainPlayer.healthUiObj.SetActive(false);
        MainPlayer.healthUiObjShadow.SetActive(false);

        PlayerPrefs.SetInt("IsMenu", 1);
        // Loading the scene is left to ADController, whose coroutine loads MainMenu once its bar
        // is full.
        ADController.instance.ShowLoading("MainMenu");
    }

    public void NextLevel()
    {
        Time.timeScale = 1;
        AudioListener.pause = false;
        PlayButtonSound();

        PlayerPrefs.SetInt("IsMenu", 0);
        // Moves to the next level; from the last level it plays the last level again, as Awake
        // indexes the arrays with this value.
        PlayerPrefs.SetInt("Level", Mathf.Min(PlayerPrefs.GetInt("Level") + 1, MyLevels.Length - 1));

        GameOverUI.SetActive(false);
        GameCompleteUi.SetActive(false);
        PauseUI.SetActive(false);
        Controls.SetActive(false);
        Map.SetActive(false);

        MainPlayer.waveUiObj.SetActive(false);
        MainPlayer.waveUiObjShadow.SetActive(false);
        MainPlayer.warmupUiObj.SetActive(false);
        MainPlayer.warmupUiObjShadow.SetActive(false);
        MainPlayer.ammoUiObj.SetActive(false);
        MainPlayer.ammoUiObjShadow.SetActive(false);
        MainPlayer.healthUiObj.SetActive(false);
        MainPlayer.healthUiObjShadow.SetActive(false);

        MainPlayer.RestartMap();
    }

    /// <summary>
    /// Only an inactive dialogue takes new text; a second call while it is open keeps the first
    /// task shown.
    /// </summary>
    public void ShowTask(string Task)
    {
        if (!TaskDialogue.activeInHierarchy)
        {
            TaskDialogue.SetActive(true);
            TaskText.text = Task;
        }
    }

    public void HideTask()
    {
        if (TaskDialogue.activeInHierarchy)
        {
            TaskDialogue.SetActive(false);
        }
    }

    /// <summary>
    /// Confirming the task resumes time and audio and turns on WaveObj, which Awake kept inactive.
    /// </summary>
    public void Task_Ok()
    {
        Time.timeScale = 1;
        AudioListener.pause = false;

        WaveObj.SetActive(true);
        PlayButtonSound();
        HideTask();
    }

    void PlayButtonSound()
    {
        // PlayOneShot lets button clicks overlap without replacing the source's own clip.
        SoundSource.PlayOneShot(ButtonSound);
    }
}
