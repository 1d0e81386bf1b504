using System;
using UnityEngine;
using TMPro;
using Advent.Core;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Controls the logic for the individual baubles on the Homebase hanging tree. Each bauble represents one day of the advent calendar, as well as the Advent
/// teacher guide materials.
/// </summary>
public class Bauble : MonoBehaviour, IAdventClickable
{
	/// <summary>
	/// 0 is the homebase bauble and 99 the teacher guide bauble; any other value is a calendar day.
	/// </summary>
	public int day; //which day are we?
	private float fadeDuration = 0.4f;

	public SpriteRenderer baubleBG;
	public TextMeshPro dayText;

	bool dayEnabled; //Have we reached this day yet?

	public Sprite activeSprite; //Day has passed
	public Sprite currentSprite; //Today!
	public Sprite disabledSprite; //Day hasn't arrived yet
	public Sprite homebaseSprite; //Home
	public Sprite infoPopupSprite; //This is the teacher guide bauble

	bool isAnimating;

	Vector3 currentScale;
	Animator myAnimator;

	public MeetTheGangCanvas MTGCanvas;

	//When pressed, this bauble will play this sfx
	public AudioClip baubleSFX;

	Vector2 normalScale = new Vector2(1, 1);
	Vector2 bigScale = new Vector2(1.15f, 1.15f);
	Vector2 smallScale = new Vector2(.9f, .9f);
	float animationTime = .25f;
	SceneNavigationComponent sceneNavigationComponent;

	public Action OnInteract;

	Vector2 initialScale;

	public bool IsAnimating
	{
		get
		{
			return isAnimating;
		}
	}

	// Use this for initialization
	void Start()
	{
		sceneNavigationComponent = this.GetComponent<SceneNavigationComponent>();
		// Puts the number on the background's sorting layer so both draw together.
		dayText.renderer.sortingLayerID = baubleBG.sortingLayerID;
		initialScale = this.transform.localScale;
		UpdateBasedOnDay();
	}

	public void Interact()
	{
		// Handled before the navigation check, so the guide bauble works without a
		// SceneNavigationComponent.
		if (day == 99)
		{
			MTGCanvas.Toggle();
			SFXPlayer.instance.PlayOneShot(baubleSFX);
			return;
		}

		if (sceneNavigationComponent == null)
		{
			return;
		}

		if (day == 0)
		{
			sceneNavigationComponent.GoToHomebase();

			if (OnInteract != null)
			{
				OnInteract();
			}
		}
		else
		{
			// Locked days show the locked-day popup instead, with no sound.
			if (dayEnabled)
			{
				if (OnInteract != null)
				{
					OnInteract();
				}
				SFXPlayer.instance.PlayOneShot(baubleSFX);
				EventManager.instance.DispatchEvent(VideoTransitionCanvas.SHOW_VIDEO_TRANSITION_MODAL_EVENT, new ShowVideoTransitionModalEvent(day, false));
			}
			else
			{
				EventManager.instance.DispatchEvent(BaubleLockedPopupManager.SHOW_LOCKED_BAUBLE_POPUP, day);
			}
		}
	}

	private void UpdateBasedOnDay()
	{
		if (day == 0)
		{
			baubleBG.sprite = homebaseSprite;
			dayText.enabled = false;
			dayEnabled = true;
			return;
		}
		else if (day == 99)
		{
			baubleBG.sprite = infoPopupSprite;
			dayText.enabled = false;
			dayEnabled = true;
			return;
		}
		else
		{
			dayText.text = day.ToString();
		}

		// Lock state and sprite are set once, at Start, against the current calendar day.
		int currentDay = DateModel.instance.CurrentCalendarDay;

		if (currentDay == day)
		{
			baubleBG.sprite = currentSprite;
			dayEnabled = true;
		}
		else if (currentDay > day)
		{
			baubleBG.sprite = activeSprite;
			dayEnabled = true;
		}
		else
		{
			baubleBG.sprite = disabledSprite;
			dayEnabled = false;
		}
	}

	public void showBauble()
	{
		// Calls made while a fade runs are dropped; the end callback clears the flag.
		if (isAnimating) { return; }

		isAnimating = true;
		this.gameObject.SetActive(true);
		Sequence sequence = DOTween.Sequence();
		sequence.SetAutoKill(true).SetEase(Ease.InCubic)
				.Append(baubleBG.DOFade(1f, fadeDuration))
				.Join(dayText.DOFade(1f, fadeDuration))
				.AppendCallback(baubleActive);
	}

	public void hideBauble()
	{
		if (isAnimating) { return; }

		isAnimating = true;
		Sequence sequence = DOTween.Sequence();
		sequence.SetAutoKill(true).SetEase(Ease.InCubic)
				.Append(baubleBG.DOFade(0f, fadeDuration))
				.Join(dayText.DOFade(0f, fadeDuration))
				.AppendCallback(baubleInactive);
	}

	public void baubleInactive()
	{
		this.gameObject.SetActive(false);
		isAnimating = false;
	}

	public void baubleActive()
	{
		this.gameObject.SetActive(true);
		isAnimating = false;
	}

	public void baubleInactiveInitial()
	{
		// Near-instant hide for the start-up state; it neither checks nor sets isAnimating.
		Sequence sequence = DOTween.Sequence();
		sequence.SetAutoKill(true).SetEase(Ease.InCubic)
				.Append(baubleBG.DOFade(0f, 0.01f))
				.Join(dayText.DOFade(0f, 0.01f))
				.AppendCallback(baubleInactive);
	}

	void OnMouseOver()
	{
		ScaleButton(bigScale);
	}

	void OnMouseExit()
	{
		ScaleButton(normalScale);
	}

	void OnMouseDown()
	{
        ScaleButton(smallScale);
    }

    void OnMouseUp()
    {
        ScaleButton(normalScale);
    }

    private void ScaleButton(Vector3 scale)
    {
        // Locked days and pointers over UI get no hover or press scaling.
        if (EventSystem.current.IsPointerOverGameObject() || !dayEnabled)
        {
            return; //We don't want to register this OnMouseOver() if we are "over" some UI
        }

        // Vector2 multiplication is per axis and drops z, so z is set back to 1. Example: an
        // initial scale of 0.64 with bigScale gives 0.736.
        scale = initialScale * scale;
        scale.z = 1;
        transform.DOScale(scale, animationTime);
    }
}
