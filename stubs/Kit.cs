// Stand-in for the FPS player and wave kit that the level scene uses: only the members that
// GameController calls. No shooting, waves or HUD logic of its own.
using UnityEngine;
using UnityEngine.SceneManagement;

public class FPSPlayer : MonoBehaviour
{
    public GameObject waveUiObj;
    public GameObject waveUiObjShadow;
    public GameObject warmupUiObj;
    public GameObject warmupUiObjShadow;
    public GameObject ammoUiObj;
    public GameObject ammoUiObjShadow;
    public GameObject healthUiObj;
    public GameObject healthUiObjShadow;

    /// <summary>Starts the level again by reloading the active scene.</summary>
    public void RestartMap()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}

public class WaveManager : MonoBehaviour
{
    public MultiDimensionalInt[] waves;
}

[System.Serializable]
public class MultiDimensionalInt
{
}
