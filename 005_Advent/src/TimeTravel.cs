using UnityEngine;

public class TimeTravel : MonoBehaviour
{
    /// <summary>
    /// Example: 100 makes one real second advance game time by 100 seconds.
    /// </summary>
    public float timescale = 100f;
    private bool Travel = false;
    // Use this for initialization
    void Start()
    {
        // Kept across scene loads so the toggle keeps applying.
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Return))
            Travel = !Travel;

        // Set every frame, so any other timeScale change is overwritten.
        if (Travel)
            Time.timeScale = timescale;
        else
            Time.timeScale = 1f;
    }
}
