using UnityEngine;

namespace Advent.Core.Books
{
    /// <summary>
    /// Handles enabling an ovject based on weither itssociated ScavengerHuntItem was found
    /// </summary>
    public class EnableIfScavengerItemFound : MonoBehaviour
    {
        /// <summary>
        /// Day whose state decides this object's visibility when the book loads; 0 may be replaced
        /// from SetVisibilityOnPageComplete.
        /// </summary>
        public int dayIndex;
    }
}
