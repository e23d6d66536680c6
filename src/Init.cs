using UnityEngine.SceneManagement;
using UnityEngine;

public class Init : MonoBehaviour
{
    // Start is called before the first frame update
 
    private void Start()
    {
        print("Loading");
        // Boot scene that goes straight to MainMenu and sets up nothing itself.
        SceneManager.LoadScene("MainMenu");
    }

    void LoadMainMenu()
    {
        print("Loaded");
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
