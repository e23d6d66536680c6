/*
 * Provides the shared test base and the main-menu tests. GameTest boots a fresh engine before
 * every test, and its static properties look up the current menu, game and ad controllers on each
 * access, so they return null while the controller's scene is not loaded. Click sends a command
 * line to Program.Execute; besides controller methods it accepts "ad Skipped", "ad Failed" and "ad
 * Finished", which set the outcome later rewarded-ad calls report. Parallel runs are disabled for
 * the assembly because all tests share engine-wide state such as PlayerPrefs, Time.timeScale and
 * AudioListener.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh engine booted from "Init", as the start does.</summary>
public abstract class GameTest
{
    /// <summary>
    /// xUnit creates a new class instance per test, so this boot runs before every test.
    /// </summary>
    protected GameTest() => Program.Boot();

    /// <summary>
    /// FindObjectOfType runs on every access and yields null when no such object exists, which the
    /// wait loop in LevelTests relies on.
    /// </summary>
    protected static MainMenuController Menu => Object.FindObjectOfType<MainMenuController>();
    protected static GameController Game => Object.FindObjectOfType<GameController>();
    protected static ADController Ads => Object.FindObjectOfType<ADController>();

    protected static void Click(string line) => Program.Execute(line);

    /// <summary>
    /// Advances exactly count frames; zero or a negative count advances none.
    /// </summary>
    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// A level entry's child 1 is active while that level is locked; the index is zero-based, so
    /// Locked(0) is level 1.
    /// </summary>
    protected static bool Locked(int level) => Menu.LevelUnlockedParent.transform.GetChild(level).GetChild(1).gameObject.activeSelf;
}

public class MenuTests : GameTest
{
    [Fact]
    public void BootOpensTheMenuWithMusicAndOnePersistentAdController()
    {
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(Menu.MainMenuPanel.activeSelf);
        // The fader starts empty and does not block clicks.
        Assert.Equal(0, Menu.FaderImage.fillAmount);
        Assert.False(Menu.FaderImage.raycastTarget);
        // Counts ADController components across every engine object, so any duplicate fails.
        Assert.Single(Engine.Objects.SelectMany(go => go.GetComponents<ADController>()));
        Assert.Equal("MenuMusic", Ads.BGAdudioSource.clip.name);
        Assert.True(Ads.BGAdudioSource.isPlaying);

        Ads.PauseMusic();
        Assert.False(Ads.BGAdudioSource.isPlaying);
        Ads.PlayMusic();
        Assert.True(Ads.BGAdudioSource.isPlaying);
        Ads.StopMusic();
        Assert.False(Ads.BGAdudioSource.isPlaying);
    }

    [Fact]
    public void SettingsAreAppliedSavedAndRestoredWhenTheMenuOpensAgain()
    {
        // Steering is the default control scheme.
        Assert.Equal("Current Controls : Steering", Menu.ControlInfoText.text);
        Click("MainMenuController.OpenSettingsPanel");
        Assert.True(Menu.SettingsPanel.activeSelf);
        Click("MainMenuController.VolumeControl 0.4");
        Assert.Equal(0.4f, AudioListener.volume);
        Click("MainMenuController.SetButtonControls");
        Assert.Equal("Current Controls : Buttons", Menu.ControlInfoText.text);
        // The button for the active scheme is disabled and the other one is enabled.
        Assert.True(Menu.SteeringControl.interactable);
        Assert.False(Menu.ButtonControls.interactable);
        // Closing saves the slider value and the scheme, with 1 meaning Buttons.
        Click("MainMenuController.SaveSettingsAndClose");
        Assert.False(Menu.SettingsPanel.activeSelf);
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("Volume"));
        Assert.Equal(1, PlayerPrefs.GetInt("Controls"));

        // A trip through a level and back shows the menu rebuilding its slider and text from the
        // saved prefs.
        Click("MainMenuController.LoadLevel 1");
        Click("GameController.MainMenu");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(0.4f, Menu.VolumeControl.value);
        Assert.Equal("Current Controls : Buttons", Menu.ControlInfoText.text);
        Assert.False(Menu.ButtonControls.interactable);
    }

    [Fact]
    public void RateUsAndMoreGamesOpenTheirUrls()
    {
        Click("MainMenuController.RateUs");
        Click("MainMenuController.MoreGames");
        Assert.Contains("OpenURL " + Menu.Android_RateusUrl, Engine.Printed);
        Assert.Contains("OpenURL " + Menu.Android_MoreGamesURL, Engine.Printed);
    }

    [Fact]
    public void CharacterSelectionWrapsShowsLockedOrOwnedAndSavesTheChoice()
    {
        // Player 1 is marked owned before the panel opens; player 0 shows first.
        PlayerPrefs.SetInt("Player1", 1);
        Click("MainMenuController.ChangePlayerButton");
        Assert.True(Menu.PlayerSelectionPanel.activeSelf);
        Assert.False(Menu.MainMenuPanel.activeSelf);
        Assert.Equal(new[] { true, false, false }, Menu.Players.Select(p => p.activeSelf));
        Assert.Equal("0", Menu.CashText.text);

        // Previous from index 0 wraps to index 2, which is unowned: OK is disabled and Buy shows
        // cost 500.
        Click("MainMenuController.ShowPreviousPlayer");
        Assert.Equal(new[] { false, false, true }, Menu.Players.Select(p => p.activeSelf));
        Assert.False(Menu.OkButton.interactable);
        Assert.True(Menu.BuyButton.gameObject.activeSelf);
        Assert.Equal("500", Menu.CostText.text);
        // Two Next steps go 2 → 0 → 1, landing on the owned player.
        Click("MainMenuController.ShowNextPlayer");
        Click("MainMenuController.ShowNextPlayer");
        Assert.Equal(new[] { false, true, false }, Menu.Players.Select(p => p.activeSelf));
        Assert.True(Menu.OkButton.interactable);
        Assert.False(Menu.BuyButton.gameObject.activeSelf);

        // Selecting saves the index and moves on to level selection.
        Click("MainMenuController.SelectPlayer");
        Assert.Equal(1, PlayerPrefs.GetInt("SelectedPlayer"));
        Assert.True(Menu.LevelSelectionPanel.activeSelf);
        Click("MainMenuController.SetCurrentPlayerImage 1");
        Assert.Same(Menu.PlayerImages[1], Menu.CurrentPlayerImage.sprite);
        Click("MainMenuController.BackFromLevelsButton");
        Assert.True(Menu.PlayerSelectionPanel.activeSelf);
        Click("MainMenuController.BackFromPlayersButton");
        Assert.True(Menu.MainMenuPanel.activeSelf);
        Assert.False(Menu.PlayerSelectionPanel.activeSelf);
    }

    [Fact]
    public void BuyingTakesTheCostOnlyOnYesAndNeedsEnoughCash()
    {
        PlayerPrefs.SetInt("PlayerCash", 300);
        Click("MainMenuController.ChangePlayerButton");
        // Index 1 is unowned here, and No leaves both ownership and cash unchanged.
        Click("MainMenuController.ShowNextPlayer");
        Click("MainMenuController.BuyPlayer");
        Assert.True(Menu.PurchasePanel.activeSelf);
        Click("MainMenuController.Purchase_No");
        Assert.False(Menu.PurchasePanel.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("Player1"));
        Assert.Equal(300, PlayerPrefs.GetInt("PlayerCash"));

        Click("MainMenuController.BuyPlayer");
        Click("MainMenuController.Purchase_Yes");
        Assert.Equal(1, PlayerPrefs.GetInt("Player1"));
        // Yes takes the cost: 300 − 200 = 100 leaves 100, so player 1 costs 200 and is then owned.
        Assert.Equal(100, PlayerPrefs.GetInt("PlayerCash"));
        Assert.Equal("100", Menu.CashText.text);
        Assert.False(Menu.BuyButton.gameObject.activeSelf);
        Assert.True(Menu.OkButton.interactable);

        // Player 2 costs 500, more than the 100 left, so the not-enough panel opens instead of the
        // purchase panel.
        Click("MainMenuController.ShowNextPlayer");
        Click("MainMenuController.BuyPlayer");
        Assert.True(Menu.NotEnoughCashPanel.activeSelf);
        Assert.False(Menu.PurchasePanel.activeSelf);
        Click("MainMenuController.NotEnough_Ok");
        Assert.False(Menu.NotEnoughCashPanel.activeSelf);
    }

    [Fact]
    public void CashAdPaysOnlyWhenFinishedAndFreezesTimeWhileShowing()
    {
        // Time is frozen while the ad shows; one frame later the finished ad restores time and
        // adds 100 cash to 0.
        Menu.NotEnough_ShowVideo();
        Assert.Equal(0, Time.timeScale);
        Engine.Frame();
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(100, PlayerPrefs.GetInt("PlayerCash"));
        Assert.True(Menu.AdSuccessfullyPanel.activeSelf);
        Assert.Contains("Earned 100 Cash", Menu.AdSuccessfullyPanel.transform.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Text>().text);
        Click("MainMenuController.AdSuccessfully_Ok");
        Assert.False(Menu.AdSuccessfullyPanel.activeSelf);

        // A skipped or failed outcome shows its own panel and pays nothing, so cash stays 100.
        Click("ad Skipped");
        Click("MainMenuController.NotEnough_ShowVideo");
        Assert.True(Menu.AdSkippedPanel.activeSelf);
        Click("MainMenuController.AdSkipped_Ok");
        Assert.False(Menu.AdSkippedPanel.activeSelf);
        Click("ad Failed");
        Click("MainMenuController.NotEnough_ShowVideo");
        Assert.True(Menu.AdFailedPanel.activeSelf);
        Click("MainMenuController.AdFailed_Ok");
        Assert.False(Menu.AdFailedPanel.activeSelf);
        Assert.Equal(100, PlayerPrefs.GetInt("PlayerCash"));
    }

    [Fact]
    public void LevelRewardUnlocksUpToTheLastLevelThenAdsPayCashAgain()
    {
        // Opening level selection from a fresh save leaves index 1 locked.
        Click("MainMenuController.PlayButton");
        Assert.True(Locked(1));
        // Each rewarded unlock raises LevelRequested by one: the first opens index 1 and later
        // ones stop at 2.
        Click("MainMenuController.UnlockLevelReward");
        Assert.Contains("Unlocked A Level", Menu.AdSuccessfullyPanel.transform.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(1, PlayerPrefs.GetInt("LevelRequested"));
        Assert.False(Locked(1));
        Assert.True(Locked(2));

        Click("MainMenuController.UnlockLevelReward");
        Click("MainMenuController.UnlockLevelReward");
        Assert.Equal(2, PlayerPrefs.GetInt("LevelRequested"));
        Assert.False(Locked(2));
        // The skipped unlock and the unlocks themselves pay no cash; after "ad Finished", the cash
        // ad pays 100 from 0.
        Click("ad Skipped");
        Click("MainMenuController.UnlockLevelReward");
        Click("ad Finished");
        Click("MainMenuController.NotEnough_ShowVideo");
        Assert.Equal(100, PlayerPrefs.GetInt("PlayerCash"));
    }

    [Fact]
    public void LoadLevelShowsTheLoadingScreenOnceThenEntersTheLevel()
    {
        // LevelUnlocked 2 leaves indices 0 and 1 open and index 2 locked.
        PlayerPrefs.SetInt("LevelUnlocked", 2);
        Click("MainMenuController.PlayButton");
        Assert.True(Menu.LevelSelectionPanel.activeSelf);
        Assert.Equal(new[] { false, false, true }, new[] { Locked(0), Locked(1), Locked(2) });

        // Level "2" is saved as zero-based 1 and pauses audio while the loading panel shows a hint
        // from Hintstexts.
        Menu.LoadLevel("2");
        Frames(15);
        Assert.Equal(1, PlayerPrefs.GetInt("Level"));
        Assert.True(AudioListener.pause);
        Assert.False(Menu.LevelSelectionPanel.activeSelf);
        Assert.True(Ads.LoadingPanel.activeSelf);
        Assert.Contains(Ads.HintDisplayText.text, Ads.Hintstexts);
        float filled = Ads.LoadingFiller.fillAmount;
        Assert.True(filled > 0);
        // A second ShowLoading during a load does not restart the bar, so its fill stays the same.
        Ads.ShowLoading("MainGame");
        Assert.Equal(filled, Ads.LoadingFiller.fillAmount);

        // Running the load to the end enters MainGame at level index 1, shows 100% and hides the
        // panel.
        Program.RunFrames();
        Assert.Equal("MainGame", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Game.CurrentLevel);
        Assert.Equal("100%", Ads.LoadingPercentage.text);
        Assert.False(Ads.LoadingPanel.activeSelf);
    }
}
