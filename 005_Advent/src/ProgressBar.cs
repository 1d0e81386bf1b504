/*
 * Shows video progress as the fill of an image each frame. On a press or a drag, it turns the
 * pointer's position along the bar into a fraction and seeks both the video and the subtitle
 * player to that point.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using SubtitltesTool;

public class ProgressBar : MonoBehaviour, IDragHandler, IPointerDownHandler
{
    public VideoPlayer vp;
    public Camera cam;
    public Image progress;
    public SRTSubtitlePlayer SRTPlayer;
    
    void Start() { }

    void Update()
    {
        // frameCount is 0 until a clip is loaded, so this guard avoids dividing by zero.
        if (vp.frameCount > 0)
        {
            progress.fillAmount = (float)vp.frame / (float)vp.frameCount;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        TrySkip(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        TrySkip(eventData);
    }

    void TrySkip(PointerEventData eventData)
    {
        Vector3 globalMousePos;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(progress.rectTransform, eventData.position, cam, out globalMousePos))
        {
            Vector3[] v = new Vector3[4];
            progress.rectTransform.GetWorldCorners(v);
            // Corner 0 is bottom-left and corner 3 is bottom-right, and InverseLerp clamps to
            // 0..1; a bar from x=0 to x=10 clicked at x=2.5 gives 0.25.
            float pct = Mathf.InverseLerp(v[0].x, v[3].x, globalMousePos.x);
            SkipToPercent(pct);
        }
    }

    void SkipToPercent(float pct)
    {
        var frame = vp.frameCount * pct;
        vp.frame = (long)frame;
        // Subtitles are seeked by seconds rather than frames, so a 120 s clip at 0.25 puts them at
        // 30 s.
        SRTPlayer.CurrentTime = (float)vp.length * pct;
    }
}
