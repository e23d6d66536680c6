/*
 * Drives the game through the same command strings its buttons send, from a menu booted fresh for
 * each test, and checks level setup, the typed task text, delayed pause, delayed end screens and
 * the moves between end screens, levels and the menu. The base-class properties look up the live
 * controllers on every access, so they follow scene loads, while references held across a reload
 * go stale. Engine.Frame, Frames and Program.RunFrames advance time between steps, and several
 * assertions depend on exactly how many frames have passed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void EachLevelPlacesThePlayerCompanionsWavesAndSkyboxFromItsSetup()
    {
        // Level numbers are one-based and the setup index is level - 1, so level 3 reads
        // MyLevels[2]; each pass returns to the menu so the next load starts from MainMenu.
        foreach (int level in new[] { 1, 3 })
        {
            Click("MainMenuController.LoadLevel " + level);
            Levels setup = Game.MyLevels[level - 1];
            Vector3 player = Game.MainPlayer.transform.position;
            Assert.Equal(Game.LevelTexts[level - 1], Game.TaskText.text);
            Assert.Equal(Game.PlayerPositions[setup.PlayerPosition].position, player);
            // Companion 0 sits two units ahead on z, e.g. a player at (x, y, 5) puts it at (x, y,
            // 7).
            Assert.Equal(new Vector3(player.x, player.y, player.z + 2), Game.Companion[0].transform.position);
            // Comparing against a three-item range also requires exactly three companions;
            // companion i is active only when i < PlayerPosition, so PlayerPosition 2 gives
            // active, active, inactive.
            Assert.Equal(Enumerable.Range(0, 3).Select(i => i < setup.PlayerPosition), Game.Companion.Select(c => c.activeSelf));
            Assert.Same(setup.Details, Game.waveManager.waves);
            // PlayerPosition indexes both the spawn points and the skybox array.
            Assert.Same(Game.Skyboxes[setup.PlayerPosition], RenderSettings.skybox);
            Assert.Equal("GameMusic", Ads.BGAdudioSource.clip.name);
            Assert.True(Ads.BGAdudioSource.isPlaying);
            Assert.Equal(2, PlayerPrefs.GetInt("Game Type"));
            // The wave UI stays hidden until the task dialogue is confirmed, as the next test
            // shows.
            Assert.False(Game.WaveObj.activeSelf);
            Click("GameController.MainMenu");
        }
    }

    [Fact]
    public void TheTaskTypesOutAndOkStartsTheWaves()
    {
        // Loads directly and spins frames until a GameController exists, so the typing can be
        // sampled from the scene's first frames.
        Menu.LoadLevel("1");
        while (Game == null)
        {
            Engine.Frame();
        }
        Engine.Frame();
        // One frame shows one letter and thirty more show only three in total, so the text types
        // out gradually over many frames.
        Assert.Equal("H", Game.TaskText.text);
        Frames(30);
        Assert.Equal("Hol", Game.TaskText.text);

        Click("GameController.Task_Ok");
        Assert.False(Game.TaskDialogue.activeSelf);
        Assert.True(Game.WaveObj.activeSelf);
    }

    [Fact]
    public void PauseStopsTimeAndAudioAfterADelayAndResumeRestartsThem()
    {
        Click("MainMenuController.LoadLevel 1");
        // The pause UI appears at once, but time and audio stop only after a delay of about
        // fifteen frames.
        Game.Pause();
        Assert.True(Game.PauseUI.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Frames(15);
        Assert.Equal(0, Time.timeScale);
        Assert.True(AudioListener.pause);

        Click("GameController.Resume");
        Assert.Equal(1, Time.timeScale);
        Assert.False(AudioListener.pause);
        Assert.False(Game.PauseUI.activeSelf);

        // Resume before the delay ends must cancel the pending freeze, and MainMenu after Pause
        // must likewise leave audio running.
        Game.Pause();
        Game.Resume();
        Frames(15);
        Assert.Equal(1, Time.timeScale);
        Game.Pause();
        Game.MainMenu();
        Frames(15);
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void EndFunctionsRunByNameAfterTheirDelay()
    {
        Click("MainMenuController.LoadLevel 1");
        // An unknown function name schedules nothing, so the engine reports no pending work.
        Click("GameController.LoadEndFunction Nope 1");
        Assert.False(Engine.Busy);

        Game.LoadEndFunction("GameComplete", 1);
        // A one-second delay is not over after thirty frames; RunFrames then runs until the screen
        // appears.
        Frames(30);
        Assert.False(Game.GameCompleteUi.activeSelf);
        Program.RunFrames();
        Assert.True(Game.GameCompleteUi.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.True(AudioListener.pause);
        Assert.Equal(1, PlayerPrefs.GetInt("LevelRequested"));

        Click("GameController.LoadEndFunction GameOver 0");
        Assert.True(Game.GameOverUI.activeSelf);
        // Two end screens have been shown by now, and two ad lines in total are expected.
        Assert.Equal(2, Engine.Printed.Count(line => line.StartsWith("Ad shown")));
    }

    [Fact]
    public void RestartNextLevelAndMainMenuLeaveTheEndScreens()
    {
        Click("MainMenuController.LoadLevel 1");
        // Held before Restart because Game finds the reloaded controller afterwards.
        GameController first = Game;
        FPSPlayer player = first.MainPlayer;
        Click("GameController.LoadEndFunction GameOver 0");
        // Restart hides the end UI, controls and all eight HUD objects and clears IsMenu
        // immediately, before the reload finishes.
        first.Restart();
        Assert.False(first.GameOverUI.activeSelf);
        Assert.False(first.Controls.activeSelf);
        Assert.False(new[] { player.waveUiObj, player.waveUiObjShadow, player.warmupUiObj, player.warmupUiObjShadow,
            player.ammoUiObj, player.ammoUiObjShadow, player.healthUiObj, player.healthUiObjShadow }.Any(o => o.activeSelf));
        Assert.Equal(0, PlayerPrefs.GetInt("IsMenu"));
        Program.RunFrames();
        // Unity's overloaded == reports the destroyed old controller as null once the reload
        // completes.
        Assert.True(first == null);
        // CurrentLevel is zero-based: level 1 restarts as 0, and NextLevel moves to 1.
        Assert.Equal(0, Game.CurrentLevel);

        Click("GameController.NextLevel");
        Assert.Equal(1, PlayerPrefs.GetInt("Level"));
        Assert.Equal(1, Game.CurrentLevel);
        // Two more NextLevel calls still give 2, so the index stops at 2.
        Click("GameController.NextLevel");
        Click("GameController.NextLevel");
        Assert.Equal(2, Game.CurrentLevel);

        // Completing index 2 requests 2 rather than 3, and completing level 1 later keeps the
        // request at 2 instead of lowering it.
        Click("GameController.LoadEndFunction GameComplete 0");
        Assert.Equal(2, PlayerPrefs.GetInt("LevelRequested"));
        // MainMenu sets IsMenu and shows the loading panel before the scene switches.
        Game.MainMenu();
        Assert.Equal(1, PlayerPrefs.GetInt("IsMenu"));
        Assert.True(Ads.LoadingPanel.activeSelf);
        Program.RunFrames();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Click("MainMenuController.PlayButton");
        Assert.False(Locked(2));
        Click("MainMenuController.LoadLevel 1");
        Click("GameController.LoadEndFunction GameComplete 0");
        Assert.Equal(2, PlayerPrefs.GetInt("LevelRequested"));
    }

    [Fact]
    public void TheLogoMovesTowardPoint1AtStart()
    {
        // Checked right after boot with no extra frames; x and y must each be within 0.01 of 2.47.
        Transform logo = Object.FindObjectOfType<LogoAnimations>().transform;
        Assert.Equal(2.47f, logo.position.x, 0.01f);
        Assert.Equal(2.47f, logo.position.y, 0.01f);
    }
}
