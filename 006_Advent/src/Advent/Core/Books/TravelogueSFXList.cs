/*
 * Holds the clip the scavenger-hunt book plays when an image is painted.
 */
using UnityEngine;

namespace Advent.Core.Books
{
    public class TravelogueSFXList : MonoBehaviour
    {

        public AudioClip paintImage;

    }
}
