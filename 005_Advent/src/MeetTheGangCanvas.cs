/*
 * Shows either a desktop or a mobile modal with an overlay, choosing the modal once in Start from
 * the device check, and switches it through ShowModal, HideModal and Toggle. On desktop, the arrow
 * buttons scroll a horizontal ScrollRect by half its normalized range in a timed coroutine, and
 * Update hides each arrow near its end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MeetTheGangCanvas : MonoBehaviour
{
    public GameObject desktopModal;

    public GameObject mobileModal;

    public GameObject overlay;

    public ScrollRect desktopScrollRect;

    public GameObject desktopLeftButton;

    public GameObject desktopRightButton;

    public float desktopScrollDuration;

    private GameObject activeModal;

    private bool isVisible;

    private void Start()
    {
        desktopModal.SetActive(value: false);
        mobileModal.SetActive(value: false);
        // Only this chosen modal is ever shown, while HideModal hides both.
        activeModal = ((!Advent.Core.DeviceUtils.isMobile(Advent.Core.DeviceUtils.OperationModes.All)) ? desktopModal : mobileModal);
        HideModal();
    }

    public void ShowModal()
    {
        activeModal.SetActive(value: true);
        overlay.SetActive(value: true);
        isVisible = true;
    }

    public void HideModal()
    {
        desktopModal.SetActive(value: false);
        mobileModal.SetActive(value: false);
        overlay.SetActive(value: false);
        isVisible = false;
    }

    public void Update()
    {
        // Each arrow hides once the view is within 5% of the end it points to.
        desktopLeftButton.SetActive(desktopScrollRect.horizontalNormalizedPosition > 0.05f);
        desktopRightButton.SetActive(desktopScrollRect.horizontalNormalizedPosition < 0.95f);
    }

    public void ScrollLeft()
    {
        StartCoroutine(AnimatedScroll(left: true, desktopScrollDuration));
    }

    public void ScrollRight()
    {
        StartCoroutine(AnimatedScroll(left: false, desktopScrollDuration));
    }

    public IEnumerator AnimatedScroll(bool left, float duration)
    {
        // Example: going right from 0.8, the goal is 1.3 and delta is 0.5, both taken before the
        // clamp, so the view moves 0.5 per duration and stops once it passes the clamped goal of
        // 1.
        float goalPosition = desktopScrollRect.horizontalNormalizedPosition + ((!left) ? 0.5f : (-0.5f));
        float delta = goalPosition - desktopScrollRect.horizontalNormalizedPosition;
        goalPosition = Mathf.Clamp01(goalPosition);
        // Dragging is off while the coroutine sets the position and is turned back on at the end.
        desktopScrollRect.horizontal = false;
        float timer = duration;
        while (timer >= 0f)
        {
            timer -= Time.deltaTime;
            desktopScrollRect.horizontalNormalizedPosition += delta / duration * Time.deltaTime;
            if (left && desktopScrollRect.horizontalNormalizedPosition < goalPosition)
            {
                break;
            }
            if (!left && desktopScrollRect.horizontalNormalizedPosition > goalPosition)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        // Snaps away the overshoot of the last step; the loop also ends once the duration has run
        // out.
        desktopScrollRect.horizontalNormalizedPosition = goalPosition;
        desktopScrollRect.horizontal = true;
    }

    public void Toggle()
    {
        if (isVisible)
        {
            HideModal();
        }
        else
        {
            ShowModal();
        }
    }
}
