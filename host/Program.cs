// The start: plays the engine's part. Loads "Init", runs the frame loop, and turns typed lines into
// the clicks that the scenes' buttons would make, printing a short state after each.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>Frames run after a line at most, when something stays pending (a wait at timeScale 0).</summary>
    const int FrameCap = 3000;

    public static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Boot();
        Console.WriteLine(State());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Execute(line);
            Console.WriteLine(State());
        }
    }

    /// <summary>A fresh engine with the scenes registered, booted from "Init" until nothing is pending.</summary>
    public static void Boot()
    {
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("Init");
        RunFrames();
    }

    public static void RunFrames()
    {
        int frames = 0;
        do
        {
            Engine.Frame();
        }
        while (Engine.Busy && ++frames < FrameCap);
    }

    /// <summary>`Type.Method [args]` calls a public method of the live behaviour of that type,
    /// `Type.Field value` moves that Slider, `ad Finished|Skipped|Failed` sets what the viewer does
    /// with the next ads; then frames run until nothing is pending.</summary>
    public static void Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        if (words[0] == "ad" && words.Length == 2 && Enum.TryParse(words[1], out ShowResult result) && Enum.IsDefined(result))
        {
            Advertisement.ViewerResult = result;
            return;
        }
        string[] name = words[0].Split('.');
        MonoBehaviour target = name.Length != 2 ? null : Engine.Objects
            .SelectMany(go => go.GetComponents<MonoBehaviour>()).FirstOrDefault(b => b.GetType().Name == name[0]);
        MethodInfo method = target?.GetType().GetMethod(name[1], BindingFlags.Instance | BindingFlags.Public);
        Slider slider = target?.GetType().GetField(name[1])?.GetValue(target) as Slider;
        if (method != null && method.GetParameters().Length == words.Length - 1)
        {
            Engine.Guard(() => method.Invoke(target, method.GetParameters()
                .Select((p, i) => Convert.ChangeType(words[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray()));
        }
        else if (slider != null && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        {
            slider.value = value;
        }
        else
        {
            Console.WriteLine("error: no such command: " + line);
            return;
        }
        RunFrames();
    }

    public static string State()
    {
        ADController ad = UnityEngine.Object.FindObjectOfType<ADController>();
        AudioSource music = ad == null ? null : ad.BGAdudioSource;
        Scenes.World.RemoveAll(go => go == null);
        Scenes.Panels.RemoveAll(go => go == null);
        StringBuilder state = new StringBuilder();
        state.AppendLine("scene " + SceneManager.GetActiveScene().name + " | timeScale " + Time.timeScale
            + " | audio " + (AudioListener.pause ? "paused" : "on") + ", volume " + AudioListener.volume
            + " | music " + (music == null || music.clip == null ? "none" : music.clip.name + (music.isPlaying ? " playing" : " stopped"))
            + " | skybox " + (RenderSettings.skybox == null ? "none" : RenderSettings.skybox.name));
        state.AppendLine("world: " + string.Join(", ", Scenes.World.Where(go => go.activeInHierarchy).Select(go => go.name + " " + go.transform.position)));
        state.AppendLine("panels: " + string.Join(", ", Scenes.Panels.Where(go => go.activeInHierarchy).Select(go => go.name)));
        state.AppendLine("texts: " + string.Join(", ", Engine.Objects.Where(go => go.activeInHierarchy)
            .Select(go => go.GetComponent<Text>()).Where(t => t != null && t.text.Length > 0).Select(t => t.gameObject.name + " \"" + t.text + "\"")));
        state.Append("prefs: " + string.Join(", ", Engine.Prefs.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value)));
        return state.ToString();
    }
}
