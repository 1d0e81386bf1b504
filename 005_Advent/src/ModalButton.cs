/*
 * Animates a UI button's scale with DOTween on pointer enter, press, release and exit, relative to
 * its scale in Start, and swaps in a disabled sprite while the linked Button is not interactable.
 * Update polls the interactable flag and reapplies the sprite when it changes, and no scaling
 * happens while the flag is off.
 */
using Advent.Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ModalButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField] private Button button;
	[SerializeField] private Image buttonImage;
	[SerializeField] private Sprite disabledSprite;

	private RectTransform rect;
	private Vector2 initialScale;
	private Vector2 normalScale = new(1f, 1f);
	private Vector2 bigScale = new(1.15f, 1.15f);
	private Vector2 smallScale = new(0.9f, 0.9f);

	private float animationTime = 0.25f;

	private Sprite normalSprite;
	private bool isInteractable;

	void Awake()
	{
		rect = GeneralUtils.GetRectTransform(this);

		if (buttonImage)
		{
			normalSprite = buttonImage.sprite;
		}

		if (button)
		{
			// With no Button assigned, isInteractable stays false, so ScaleButton never animates.
			SetButtonInteractivity(button.interactable);
		}

		// A centred pivot makes the scaling grow from the middle.
		SetPivot(rect, new Vector2(0.5f, 0.5f));
	}

	private void Start()
	{
		initialScale = rect.localScale;
	}

	// Pointer events

	public void OnPointerExit(PointerEventData pointerEventData)
	{
		ScaleButton(normalScale);
	}

	public void OnPointerEnter(PointerEventData pointerEventData)
	{
		ScaleButton(bigScale);
	}

	public void OnPointerDown(PointerEventData pointerEventData)
	{
		ScaleButton(smallScale);
	}

	public void OnPointerUp(PointerEventData pointerEventData)
	{
		ScaleButton(normalScale);
	}

	private void Update()
	{
		if (button && isInteractable != button.interactable)
		{
			SetButtonInteractivity(button.interactable);
		}
	}

	private void ScaleButton(Vector3 scale)
	{
		if (!isInteractable)
		{
			return;
		}

		// Scales component-wise through Vector2, which drops z, so z is reset to 1; a button at 2x
		// that is hovered goes to 2.3.
		scale = initialScale * scale;
		scale.z = 1f;

		// Runs on unscaled time, so it still plays when Time.timeScale is 0.
		rect.DOScale(scale, animationTime).SetUpdate(true);
	}

	private void SetButtonInteractivity(bool interactable)
	{
		isInteractable = interactable;

		if (buttonImage == null)
		{
			return;
		}

		buttonImage.sprite = isInteractable ? normalSprite : disabledSprite;
	}

	/// <summary>
	/// Moves localPosition by the pivot change in scaled, rotated rect units so the rect stays in
	/// place; a 200x100 rect going from pivot (0,0) to (0.5,0.5) moves by (100,50).
	/// </summary>
	public void SetPivot(RectTransform rectTransform, Vector2 pivot)
	{
		Vector3 deltaPosition = rectTransform.pivot - pivot;

		deltaPosition.Scale(rectTransform.rect.size);
		deltaPosition.Scale(rectTransform.localScale);
		deltaPosition = rectTransform.rotation * deltaPosition;
		rectTransform.pivot = pivot;
		rectTransform.localPosition -= deltaPosition;
	}
}
