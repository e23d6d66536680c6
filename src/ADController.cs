/*
 * Keeps one persistent object that owns ad playback, the scene-loading panel and the background
 * music across scenes. The first instance to wake survives scene loads, later copies destroy
 * themselves, and the instance getter can also find it on demand. ShowLoading starts a progress
 * bar that Update advances each frame, and a coroutine loads the requested scene once the bar is
 * full. ShowUnityAd freezes game time while an ad plays and passes the result to the main menu's
 * reward, skip or failure panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ADController : MonoBehaviour
{
    [SerializeField]
    private string BannerID;

    [SerializeField]
    private string unityAdID = string.Empty;

    /// <summary>
    /// Set by the first Awake or by the getter; other controllers reach the shared music source and
    /// loading panel through it.
    /// </summary>
    private static ADController _instance;

    GameObject lokButton;

    public GameObject LoadingPanel;
    public Image LoadingFiller;
    bool isloading;
    public int LoadingFillerSpeed;

    [HideInInspector]
    public AudioSource BGAdudioSource;
    public Text LoadingPercentage;
    public Text HintDisplayText;
    public string[] Hintstexts;


    public static ADController instance
    {
        get
        {
            // Covers callers that run before this object's Awake, and needs an ADController to
            // exist in the loaded scene.
            if (_instance == null)
            {
                _instance = FindObjectOfType<ADController>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    void Awake()
    {
        // Clears any pause left by a scene that stopped time or audio before loading this one.
        Time.timeScale = 1;
        AudioListener.pause = false;

        // The first copy survives scene loads; a copy in a scene loaded later finds _instance
        // already set and destroys its whole GameObject, so only one keeps playing music and ads.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            if (this != _instance)
            {
                Destroy(this.gameObject);
            }
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // The second argument false turns test mode off.
        Advertisement.Initialize(unityAdID,false);
       
        BGAdudioSource = GetComponent<AudioSource>();

    }


    //Loading Panel Functions

    public void ShowLoading(string SceneName)
    {
        // While the panel is still active, as it stays until HideLoading runs, the call does
        // nothing and no second load coroutine starts.
        if (!LoadingPanel.activeInHierarchy)
        {
            LoadingPanel.SetActive(true);
            LoadingFiller.fillAmount = 0;

            isloading = true;

            ShowHint();
            StartCoroutine(LoadingBar(SceneName));
        }

    }

    IEnumerator LoadingBar(string SceneToLoad)
    {
        // Image.fillAmount is clamped to the range 0 to 1, so the 0.01 steps from Update end at
        // exactly 1 and this equality is met.
        yield return new WaitUntil(() => LoadingFiller.fillAmount == 1);
        isloading = false;
        LoadingPercentage.text = "100%";
        SceneManager.LoadScene(SceneToLoad);
    }

    public void HideLoading()
    {
        if (LoadingPanel.activeInHierarchy)
        {
            LoadingPanel.SetActive(false);
        }
    }

      void ShowHint()
    {
        // The int overload of Random.Range excludes the upper bound, so every hint can be picked;
        // the array needs at least one entry.
        int random = UnityEngine.Random.Range(0, Hintstexts.Length);
        HintDisplayText.text = Hintstexts[random];
    }
    
    //Background Music Control
    public void PlayMusic()
    {
        BGAdudioSource.Play();
    }
    public void PauseMusic()
    {
        BGAdudioSource.Pause();
    }
    public void StopMusic()
    {
        BGAdudioSource.Stop();

    }
    

    // Update is called once per frame
    void Update()
    {
        if (isloading)
        {
            LoadingPercentage.text = ((int)(LoadingFiller.fillAmount*100)).ToString() + "%";
            // Mathf.Lerp(0, 1, 0.01f) is simply 0.01, so the bar fills in about 100 frames
            // regardless of frame time or time scale; the text shows the value from before this
            // step.
            LoadingFiller.fillAmount += Mathf.Lerp(0, 1, 0.01f);
        }
    }


    //Unity Area
    public void ShowUnityAd(string zone = "")
    {
        ShowUnity(zone);
    }

    private void ShowUnity(string zone = "")
    {
        // An empty zone becomes null before it reaches the readiness check and Show.
        if (string.Equals(zone, string.Empty))
        {
            zone = null;
        }

        ShowOptions options = new ShowOptions();
        options.resultCallback = AdCallbackhandler;

        // When the ad is not ready nothing is shown and no callback runs, so no result panel
        // appears.
        if (Advertisement.IsReady(zone))
        {
            // Started before Show so that game time is already frozen when the ad opens.
            StartCoroutine(WaitForAd());
            Advertisement.Show(zone, options);
        }
    }

    void AdCallbackhandler(ShowResult result)
    {
        // Both are looked up on each result because this object outlives scenes; when no
        // MainMenuController is found, every branch only logs.
        MainMenuController MainController = FindObjectOfType<MainMenuController>();
        GameController gameController = FindObjectOfType<GameController>();


        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad Finished. Rewarding player...");

                if (MainController != null)
                {
                    MainController.ShowAdSuccessfullyPanel();

                    if (!MainController.IslevelReward)
                    {
                        MainController.AdSuccessfullyPanel.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = "Congratulation You Earned 100 Cash";
                        MainController.PlayerCash += 100;
                        PlayerPrefs.SetInt("PlayerCash", MainController.PlayerCash);
                        MainController.UpdateCash();
                    }
                    else if (MainController.IslevelReward)
                    {
                        MainController.AdSuccessfullyPanel.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = "Congratulation You Unlocked A Level";
                        // Example: with LevelRequested 3 and 5 levels, 4 is stored; at 4 the value
                        // 5 is not below the count, so the stored value stays 4 while the unlock
                        // message is still shown.
                        int RequestLevel = PlayerPrefs.GetInt("LevelRequested") + 1;
                        if (RequestLevel < MainController.Levels.Count)
                        {
                            PlayerPrefs.SetInt("LevelRequested", RequestLevel);
                        }
                        MainController.UpdateLevelStatus();
                        MainController.IslevelReward = false;
                    }
                }
                else if (gameController != null)
                {

                }
                break;

            case ShowResult.Skipped:
                Debug.Log("Ad skipped. Son, I am dissapointed in you");

                if (MainController != null)
                {
                    MainController.ShowAdSkippedPanel();
                }
                else if (gameController != null)
                {

                }

                break;

            case ShowResult.Failed:
                Debug.Log("I swear this has never happened to me before");

                if (MainController != null)
                {
                    MainController.ShowAdFailedPanel();
                }
                else if (gameController != null)
                {

                }

                break;
        }
    }

    IEnumerator WaitForAd()
    {
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0f;

        // Skips one frame so that Advertisement.isShowing is first read after Show has been
        // called.
        yield return null;

        while (Advertisement.isShowing)
        {
            yield return null;
        }

        // Restores the scale saved before the ad, so a caller that had already set it to 0 stays
        // frozen.
        Time.timeScale = currentTimeScale;
    }
}
