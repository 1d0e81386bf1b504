/*
 * On start, tweens the left and right curtain halves 850 units outward over one second.
 */
using UnityEngine;
using DG.Tweening;

public class CurtainOpen : MonoBehaviour
{
    public RectTransform Left;
    public RectTransform Right;
    
    void Start()
    {
        Left.DOAnchorPos(new Vector2(-850f, 0f), 1);
        Right.DOAnchorPos(new Vector2(850f, 0f), 1);
    }
}
