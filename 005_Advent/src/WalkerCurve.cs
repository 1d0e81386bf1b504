using UnityEngine;
using DG.Tweening;
using System.Timers;
using System.Collections.Generic;

public class WalkerCurve : MonoBehaviour
{
	Vector3 startPos;

	public Vector2 loopPauseRange = new Vector2(2, 7);

	public int frameRate = 24;

	public int numberOfWalkerStates = 4;
	public List<Vector4> Positions;
	public LoopType loopType;
	public bool flipOnLoop = true;
	public bool randomStart = false;

	Sequence walkSequence;
	SpriteRenderer myRenderer;
	Animator myAnimator;

	public bool usesContinuty = false;
	public int myContinuityState;
	public WalkerContinuty myContinutyScript;

	private void Awake()
	{
		myRenderer = GetComponent<SpriteRenderer>();
		myAnimator = GetComponent<Animator>();

		startPos = gameObject.transform.position;

		firstRunPickWalker();

		TweenParams myParams = new TweenParams().SetEase(EaseFactory.StopMotion(frameRate))
			.SetAutoKill(false)
			.SetLoops(-1, loopType)
			.SetUpdate(UpdateType.Fixed, true)
			.OnStepComplete(pickNewWalker);

		walkSequence = DOTween.Sequence().AppendCallback(playMovieClip);

		// Each Vector4 is a local target position, with w as the time in seconds taken to reach
		// it.
		foreach (Vector4 v in Positions)
		{
			Vector3 V = new Vector3(v.x, v.y, v.z);
			walkSequence.Append(transform.DOLocalMove(V, v.w).SetEase(Ease.Linear));
		}

		walkSequence.AppendCallback(playMovieClip);

		walkSequence.SetAs(myParams);

		if (randomStart)
		{
			// Roughly 60% of the time the walker starts with a pause; otherwise it starts partway
			// through its path.
			if (Random.Range(0f, 1f) >= 0.4f)
			{
				walkSequence.Pause();
				transform.DOMoveZ(1f, RandomOnFrameRate(loopPauseRange.x, loopPauseRange.y, frameRate)).OnComplete(resumeWalk);
			}
			else
			{
				// Duration(false) is the length of a single loop, so the jump lands on a point
				// along the path.
				walkSequence.Goto(jumpToRandomFrame(frameRate, walkSequence.Duration (false) ), true);
			}
		}
	}

	float RandomOnFrameRate(float High, float Low, float FrameRate)
	{
		float randomize = Random.Range(loopPauseRange.x, loopPauseRange.y); //Actual random (Unrounded) picked between High and Low							
		randomize = RoundToFraction(randomize, frameRate);					//Round that number to closest fraction of the frameRate						
		return randomize;
	}

	void playMovieClip()
	{
		//This flips the walker on complete AND RESTART. When using the YoYo mode, should be set to tru

		if (flipOnLoop)
		{
			if (loopType == LoopType.Yoyo)
			{
				// Odd loop counts mirror the sprite on the return leg of a yoyo.
				if (walkSequence.CompletedLoops() % 2 != 0)
				{
					myRenderer.flipX = true;
				}
				else
				{
					myRenderer.flipX = false;
				}
			}
		}
	}

	void pickNewWalker()
	{
		//Picks a random walker state from the 'numberOfWalkerStates' (if more than one state is available.)
		if (numberOfWalkerStates > 1)
		{
			if (!usesContinuty)
			{
				myAnimator.SetInteger("CurrentWalker", Random.Range(0, numberOfWalkerStates));
			}
			else
			{
				int returnedState = myContinutyScript.pickNewFromQueue(myContinuityState);
				myContinuityState = returnedState;
				myAnimator.SetInteger("CurrentWalker", myContinuityState);
			}

			myAnimator.SetTrigger("SwitchWalker");
		}

		walkSequence.Pause();
		// The z tween acts as a randomized pause timer before the walk resumes.
		transform.DOMoveZ(1f, RandomOnFrameRate(loopPauseRange.x, loopPauseRange.y, frameRate)).OnComplete(resumeWalk); //Pause!
	}

	void firstRunPickWalker()
	{
		//Picks a random walker state from the 'numberOfWalkerStates' (if more than one state is available.)

		if (numberOfWalkerStates > 1 && !usesContinuty)
		{
			myAnimator.SetInteger("CurrentWalker", Random.Range(0, numberOfWalkerStates));
			myAnimator.SetTrigger("SwitchWalker");
		}
	}

	public void pickNewWalkerFromQueue(int aState)
	{
		myContinuityState = aState;

		if (numberOfWalkerStates > 1)
		{
			myAnimator.SetInteger("CurrentWalker", aState);
			myAnimator.SetTrigger("SwitchWalker");
		}

		transform.DOMoveZ(1f, RandomOnFrameRate(loopPauseRange.x, loopPauseRange.y, frameRate)).OnComplete(resumeWalk); //Pause!
	}

	void resumeWalk()
	{
		walkSequence.Play();
	}

	float jumpToRandomFrame(int fps, float maxRange)
	{
		//Divide the frame rate in half to get 12FPS at 24 in the do tween editor
		fps = fps / 2;

		// For a duration of 2 at 24 fps, this gives 24 frames of 1/12 second each.
		int frameCount = Mathf.CeilToInt(fps * maxRange); //Round up to integer as a max amount of frames

		//Get a random int between zero and the number of frames * framerate. Multiply by the fraction of one 
		//so we get something akin to 0.92 or something in the range of duration.
		return Random.Range(0, frameCount) * ((1f / fps));
	}

	private void OnDestroy()
	{
		walkSequence.Kill();
	}

	public float RoundToFraction(float aNumber, int denominator)
	{
		return Mathf.Ceil(aNumber * (float)denominator) / (float)denominator;
	}
}
