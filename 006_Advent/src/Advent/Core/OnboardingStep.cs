using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// One page of an onboarding tour: the objects under it are shown while it is the current
    /// step.
    /// </summary>
    public class OnboardingStep : MonoBehaviour
    {
        public OverlayMode showOverlay = OverlayMode.Opaque;
        [Tooltip("Platforms this step is shown on.")]
        public PlatformMode platform = PlatformMode.Both;
        [Tooltip("Shown only while the tour runs for the first time.")]
        public bool firstRunOnly;

        public bool ShouldStepShow(bool isFirstRun)
        {
            if (firstRunOnly && !isFirstRun)
            {
                return false;
            }
            bool mobile = DeviceUtils.isMobile();
            return platform == PlatformMode.Both || (platform == PlatformMode.Mobile) == mobile;
        }

        public void ShowStep()
        {
            gameObject.SetActive(true);
        }

        public void HideStep()
        {
            gameObject.SetActive(false);
        }
    }
}
