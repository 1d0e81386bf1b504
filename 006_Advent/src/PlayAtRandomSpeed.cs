using Advent.Core;
using System;
using UnityEngine;

public class PlayAtRandomSpeed : MonoBehaviour
{

    void Start()
    {
        // The speed is picked once; the default range of 1 to 1 keeps normal speed.
        GetComponent<Animator>().speed = UnityEngine.Random.Range(minimumSpeed, maximumSpeed);
    }

	//Handy for playing a whole bunch of animations with diffrint, but random speeds, attach me somewhere and set the min and max speed.

    [SerializeField] private float minimumSpeed = 1;
    [SerializeField] private float maximumSpeed = 1;
}
