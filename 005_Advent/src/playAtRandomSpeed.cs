using UnityEngine;

public class playAtRandomSpeed : MonoBehaviour
{
	public float minimumSpeed = 1f;
	public float maximumSpeed = 1f;

    // Start is called before the first frame update
    void Start()
    {
		// Float Range includes both ends. With the defaults of 1 and 1, the speed is always 1.
		gameObject.GetComponent<Animator>().speed= Random.Range(minimumSpeed,maximumSpeed);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
