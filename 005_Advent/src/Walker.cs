/*
 * Walks an object between its placed position and EndPosition with an endlessly looping DOTween
 * sequence that steps at frameRate. Each time the sequence reaches an end, pickNewWalker may
 * change the Animator's CurrentWalker state, either at random or through the shared
 * WalkerContinuty queue. It then pauses the sequence, and a DOMoveZ tween serves as the wait
 * before resumeWalk continues. With Sequencing on, resumeWalk hands control to WalkerSequencer
 * instead of playing. With HideAtNight on, DayNightCycle.CheckTime turns the object on or off.
 * Callbacks at both ends of the sequence handle flipping for yoyo loops.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class Walker : MonoBehaviour
{
	[Tooltip("When reaching the end of the walk, pauses the walker for a random time between these two numbers, in seconds")]
	public Vector2 loopPauseRange = new Vector2(2, 7);
	[Header("Timing")]
	[Tooltip("In seconds, how long the walker will travel between start and end points")]
	public float Duration = 1f;
	[Tooltip("Sets the DoTween framerate. How many times per second will the position update. In practice very difficult to sync up with the animation fps")]
	public int frameRate = 24;

	[Header("Animation")]
	[Tooltip("When reaching the end of the walk, how many possible other characters/animations can this walker become. Set to 1 if the walker always remains the same.")]
	public int numberOfWalkerStates = 1;
	[Tooltip("Upon completing the walk, does the walker return to StartPosition or does it ''yoyo'' between StartPosition and EndPosition?")]
	public LoopType loopType = LoopType.Yoyo;
	[Tooltip("Sets the DoTween ease. Unless using some fancy movement, this should usually be set to Linear")]
	public Ease EaseType = Ease.Linear;
	[Tooltip("When reaching the end of the sequence, should the walker's FlipX be toggled? If EaseType is Yoyo, this is usually true.")]
	public bool flipOnLoop = true;

	[Tooltip("Reference to this walker's SpriteRenderer")]
	public SpriteRenderer myRenderer;
	[Tooltip("Reference to this walker's Animator")]
	public Animator myAnimator;
	[Header("Positioning")]
	[Tooltip("Where the walker will end their walk")]
	public Vector3 EndPosition;
	[Tooltip("Where the walker starts from (ie it's position on stage in the editor.) This is captured automatically by the position the walker is in on the stage.")]
	Vector3 StartPosition;
	[Tooltip("If true, walker will start the scene somewhere in the middle of their walk between two points. Great for creating illusion of random life.")]
	public bool randomStart = false;
	[Tooltip("if FlipOnLoop above is true, but the walker object can't use FlipX for some reason (no sprite renderer?) then use the gameObject's transform instead.")]
	public bool flipTransform;
	[Tooltip("If the time is between these hours (in 24 hour time notation) the walker is shown normally.")]
	public Vector2 ShowBetweenHours = new Vector2(8, 18);
	[Tooltip("Pause the tween on start if true.")]
	public bool StartPaused = false;

	[Tooltip("DOTween sequence containing all the tweens and callbacks for the walker animation")]
	public Sequence walkSequence;

	[Tooltip("Private variable, set in Awake(). Used for instances where we can't flipX the sprite renderer.")]
	private Vector3 myScale;

	[Header("Continuity")]
	[Tooltip("Turns on continuity. Walker Continuty is the concept that several walkers may be seen at the same time, but we do NOT want the random generator to pick the same walker if it's already somewhere else out on stage. For example, there might be several walking children with hats in the foreground, midground and background, and we wish to prevent a child with a red hat from being picked in the foreground if the red hat child is already walking in the background. To use this feature, set up a single GameObject on the stage with the WalkerContinuity script, then link up all walkers you want to use continuity. These walkers must ALL have the same number of walker states to function properly.")]
	public bool Continuity = false;
	[Tooltip("The current walkerstate, to be broadcasted to the walker continuty script")]
	public int ContinuityState;
	[Tooltip("Link to a walker continuity script somewhere in the scene")]
	public WalkerContinuty myContinutyScript;

	[Header("Sequencing")]
	[Tooltip("Turns on Sequencing. Sequencing is the concept that we have several walkers on the stage, but want only ONE walker within that group to be seen at a time. For example, we may wish to have horseback riders appear in the main scene, but they can appear on different foreground/middleground/background layers - but make it so two horseback riders are never seen on stage at the same time. To use this feature, set up a single GameObject on the stage with the WalkerSequencer script, then link up all the walkers you want to use sequencing.")]
	public bool Sequencing = false;
	[Tooltip("link to sequencer script somewhere in scene")]
	public WalkerSequencer myWalkerSequencer;
	[Tooltip("If True, AlwaysTheSame picks one of the walkerStates on scene load and forces all sequenced walkers to use the same state instead of picking randomly.")]
	public bool AlwaysTheSame = false;

	[Header("DayNightCycle")]
	[Tooltip("If true, this walker will reference the DayNightCycle script to check the time and do various things because of it.")]
	public bool UsesDayNightCycle = false;
	[Tooltip("If true, we do a timecheck during PickWalker to see if it's outside of ShowBetweenHours. If so, the walker becomes invisible. ")]
	public bool HideAtNight = false;
	[Tooltip("Link to dayNightCycle script")]
	public DayNightCycle DayNightCycleRef;

	private void Awake()
	{
		myRenderer = GetComponent<SpriteRenderer>();
		myAnimator = GetComponent<Animator>();
		
		// Movement uses DOLocalMove, so EndPosition is read in the parent's local space.
		StartPosition = gameObject.transform.position;
		myScale = transform.localScale;

		// This runs before walkSequence exists, so firstRunPickWalker must not touch the sequence.
		firstRunPickWalker();

		// StopMotion(frameRate) makes the sequence advance in whole frames, e.g. 1/24 s steps at
		// 24. Loops -1 repeats forever, the update runs on the fixed step and ignores
		// Time.timeScale, and OnStepComplete calls pickNewWalker at the end of every leg.
		TweenParams myParams = new TweenParams().SetEase(EaseFactory.StopMotion(frameRate))
			.SetAutoKill(false)
			.SetLoops(-1, loopType)
			.SetUpdate(UpdateType.Fixed, true)
			.OnStepComplete(pickNewWalker);

		walkSequence = DOTween.Sequence()
							  .AppendCallback(playMovieClip)
							  .Append(transform.DOLocalMove(EndPosition, Duration).SetEase(EaseType))
							  .AppendCallback(playMovieClip);

		walkSequence.SetAs(myParams);

		if (randomStart)
		{
			// The random start sets the sequence to a point partway along the walk and plays from
			// there.
			walkSequence.Goto(jumpToRandomFrame(frameRate, Duration), true);
			walkSequence.Play();
		}

		// This pause also stops a random start that was just played. Sequenced walkers stay still
		// until WalkerSequencer starts them.
		if (StartPaused || Sequencing)
		{
			walkSequence.Pause();
		}
	}

	/// <summary>
	/// The result comes from loopPauseRange and the frameRate field, not from the arguments.
	/// Example: pick 3.01 at 24 fps gives ceil(72.24) = 73, and 73 / 24 is about 3.042 s.
	/// </summary>
	float RandomOnFrameRate(float High, float Low, float FrameRate)
	{
		float randomize = Random.Range(loopPauseRange.x, loopPauseRange.y); //Actual random (Unrounded) picked between High and Low
		randomize = RoundToFraction(randomize, frameRate);                   //Round that number to closest fraction of the frameRate
		return randomize;
	}

	/// <summary>
	/// Runs at both ends of each leg. In yoyo mode an odd count of completed loops means the return
	/// leg, so the walker is mirrored by flipX or by negative x scale; an even count restores it.
	/// </summary>
	public virtual void playMovieClip()
	{
		//This flips the walker on complete AND RESTART. When using the YoYo mode, should be set to true

		if (flipOnLoop)
		{
			if (loopType == LoopType.Yoyo)
			{
				if (walkSequence.CompletedLoops() % 2 != 0)
				{
					if (flipTransform)
					{
						transform.localScale = new Vector3(-myScale.x, myScale.y, myScale.z);
					}
					else
					{
						myRenderer.flipX = true;
					}
				}
				else
				{
					if (flipTransform)
					{
						transform.localScale = myScale;
					}
					else
					{
						myRenderer.flipX = false;
					}
				}
			}
		}
	}

	void pickNewWalker()
	{
		//Picks a random walker state from the 'numberOfWalkerStates' (if more than one state is available.)
		if (numberOfWalkerStates > 1)
		{
			// With AlwaysTheSame on, CurrentWalker is left alone, but SwitchWalker still fires and
			// replays the current state.
			if (!AlwaysTheSame)
			{
				if (!Continuity)
				{
					myAnimator.SetInteger("CurrentWalker", Random.Range(0, numberOfWalkerStates));
				}
				else
				{
					// The current state goes back into the shared queue and the oldest waiting
					// state comes out, so a state held by another walker is not taken.
					int returnedState = myContinutyScript.pickNewFromQueue(ContinuityState);
					ContinuityState = returnedState;
					myAnimator.SetInteger("CurrentWalker", ContinuityState);
				}
			}

			myAnimator.SetTrigger("SwitchWalker");
		}

		walkSequence.Pause();
		// Moving z to 1 over the rounded pause time serves as the timer; its completion calls
		// resumeWalk.
		transform.DOMoveZ(1f, RandomOnFrameRate(loopPauseRange.x, loopPauseRange.y, frameRate)).OnComplete(resumeWalk); //Pause!

		if (HideAtNight)
		{
			// Visibility is checked again at every leg end against ShowBetweenHours.
			gameObject.SetActive(DayNightCycleRef.CheckTime(ShowBetweenHours));
		}
	}

	void firstRunPickWalker()
	{
		//Picks a random walker state from the 'numberOfWalkerStates' (if more than one state is available.)

		if (numberOfWalkerStates > 1 && !Continuity)
		{
			myAnimator.SetInteger("CurrentWalker", Random.Range(0, numberOfWalkerStates));
			myAnimator.SetTrigger("SwitchWalker");
		}

		if (HideAtNight)
		{
			gameObject.SetActive(DayNightCycleRef.CheckTime(ShowBetweenHours));
		}
	}

	/// <summary>
	/// WalkerContinuty calls this at scene start with a state from its queue. The state is stored
	/// so that it is returned on the next pick, and then the walker waits as if at a leg end.
	/// </summary>
	public void pickNewWalkerFromQueue(int aState)
	{
		ContinuityState = aState;

		if (numberOfWalkerStates > 1)
		{
			myAnimator.SetInteger("CurrentWalker", aState);
			myAnimator.SetTrigger("SwitchWalker");
		}

		transform.DOMoveZ(1f, RandomOnFrameRate(loopPauseRange.x, loopPauseRange.y, frameRate)).OnComplete(resumeWalk); //Pause!
	}

	void resumeWalk()
	{
		if (Sequencing)
		{
			walkSequence.Pause();
			myWalkerSequencer.DelayedStart();
		}
		else
		{
			// At elapsed 0 while running backwards there is no distance left in that direction, so
			// the walk is turned forward instead of resumed.
			if (walkSequence.Elapsed() == 0 && walkSequence.IsBackwards())
			{
				walkSequence.PlayForward();
			}
			else
			{
				walkSequence.Play();
			}
		}
	}

	/// <summary>
	/// Integer division halves fps, e.g. 24 gives 12. With maxRange 1 there are 12 frames, so the
	/// result is a multiple of 1/12 from 0 to 11/12 s.
	/// </summary>
	float jumpToRandomFrame(int fps, float maxRange)
	{
		//Divide the frame rate in half to get 12FPS at 24 in the do tween editor
		fps = fps / 2;

		int frameCount = Mathf.CeilToInt(fps * maxRange); //Round up to integer as a max amount of frames

		//Get a random int between zero and the number of frames * framerate. Multiply by the fraction of one 
		//so we get something akin to 0.92 or something in the range of duration.
		return Random.Range(0, frameCount) * ((1f / fps));
	}

	private void OnDestroy()
	{
		walkSequence.Kill();
	}

	/// <summary>
	/// This Duration parameter hides the field. The walker waits that many seconds, then resumeWalk
	/// runs, which may hand control to the sequencer.
	/// </summary>
	public void PauseWalker(float Duration)
	{
		walkSequence.Pause();
		transform.DOMoveZ(1f, Duration).OnComplete(resumeWalk);
	}

	public void PlayWalker()
	{
		walkSequence.Play();
	}

	public void DelayedPlayWalker()
	{
		// 0.08333 s is about 1/12 s before play starts.
		transform.DOMoveZ(1f, 0.08333f).OnComplete(PlayWalker);
	}

	/// <summary>
	/// Rounds up to the next multiple of 1/denominator, e.g. 2.01 at 24 gives ceil(48.24) = 49, and
	/// 49 / 24 is about 2.042.
	/// </summary>
	public float RoundToFraction(float aNumber, int denominator)
	{
		return Mathf.Ceil(aNumber * (float)denominator) / (float)denominator;
	}

	/// <summary>
	/// frame is passed to Goto as a time in seconds, and the sequence is paused afterwards even
	/// when andPlay is true.
	/// </summary>
	public void FastForwardToPos(float frame, bool andPlay)
	{
		walkSequence.Goto(frame, andPlay);
		walkSequence.Pause();
	}

	public bool IsPlaying()
	{
		return walkSequence.IsPlaying();
	}

	/// <summary>
	/// Switches the sequence's direction: forward becomes backwards and backwards becomes forward.
	/// </summary>
	public void ReverseWalker()
	{
		if (!walkSequence.isBackwards)
		{
			walkSequence.PlayBackwards();
		}
		else
		{
			walkSequence.PlayForward();
		}
	}
}
