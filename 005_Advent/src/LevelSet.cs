using UnityEngine;

/// <summary>
/// Empty behaviour, with no state or logic.
/// </summary>
public class LevelSet : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
