/*
 * Animates a dotted ellipsis that grows to numberOfDots, then shrinks to none, then repeats. One
 * change happens every loadingSingularDotTime seconds. At each end, one tick only flips direction.
 * For example, 3 dots at 1 s gives "", ".", "..", "...", then pause, "..", ".", "", then pause.
 */
using TMPro;
using UnityEngine;

namespace Advent.Core {
public class LoadingAnimation : MonoBehaviour
    {
        public TextMeshProUGUI loadingEllipsis; 

        public int numberOfDots = 3;
        public float loadingSingularDotTime = 1f;
        /// <summary>
        /// Counts the dots added. It starts at 0 whatever the label's initial text is.
        /// </summary>
        private int currentNumberDots;

        private float time;

        private bool dotsMovingForward = true;
        
        void Update()
        {
            time += Time.deltaTime;

            if (time >= loadingSingularDotTime)
            {
                if (shouldAddEllipsis())
                {
                    AddEllipsis();
                }
                else if (shouldRemoveEllipsis())
                {
                    RemoveEllipsis();
                }
                else
                {
                    dotsMovingForward = !dotsMovingForward;
                }
                // The timer resets to zero rather than subtracting the interval, so any leftover
                // frame time is dropped.
                time = 0;
            }
        }

        void AddEllipsis()
        {
            loadingEllipsis.text = loadingEllipsis.text + ".";
            currentNumberDots++;
        }

        void RemoveEllipsis()
        {
            // Strips the last character of the label, on the assumption that it is a dot added
            // earlier.
            loadingEllipsis.text = loadingEllipsis.text.Substring(0, loadingEllipsis.text.Length - 1);
            currentNumberDots--;
        } 

        bool shouldAddEllipsis()
        {
            return (currentNumberDots < numberOfDots && dotsMovingForward);
        }

        bool shouldRemoveEllipsis()
        {
            return (currentNumberDots > 0 && !dotsMovingForward);
        }
    }
}
