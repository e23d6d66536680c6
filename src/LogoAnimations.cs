using UnityEngine;

public class LogoAnimations : MonoBehaviour
{
    public Transform Point1;
    public float Speed;

    // Start is called before the first frame update
    void Start()
    {
        Time.timeScale = 1f;

        // Runs once, in world positions; with Speed between 0 and 1, the logo moves that fraction
        // toward Point1.
        transform.position = Vector3.Slerp(transform.position, Point1.position, Speed);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
