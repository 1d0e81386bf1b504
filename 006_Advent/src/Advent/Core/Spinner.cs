/*
 * Rotates the object about its local z axis by speed degrees per second. Scaling by frame time
 * keeps the rate the same at any frame rate.
 */
using UnityEngine;

namespace Advent.Core
{
    public class Spinner : MonoBehaviour
    {
        public float speed; 
        // Update is called once per frame 
        public void Update()
        {
            Vector3 angularVelocity = new Vector3(0, 0, speed) * Time.deltaTime;
            transform.rotation *= Quaternion.Euler(angularVelocity);
        }
    }
}
