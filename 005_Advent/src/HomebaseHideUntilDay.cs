using DG.Tweening;
using Advent.Core;
using FTRuntime;
using UnityEngine;

public class HomebaseHideUntilDay : MonoBehaviour, IAdventEEClickToPlay, InteractiveObject {
	public int hideUntilDay;        // Easter egg becomes interactive after the current calendar date reaches this day.
	public bool showUntilDayReached; // Show this object until the day has been reached
	//Rentals   
	public GameObject GiftBox;      // GameObject of a static wrapped gift
	public GameObject[] Inside;     // All the objects INSIDE the wrapping.	
	public bool Wrapped = true;   // Present start Wrapped
	// New SWF system.
	public GameObject[] SWFClip;	// All the SWF's in the SAME PLACE as the wrapping.

    /// <summary>
	/// Grab a reference to all the objects that need toggling after an SWF finishes playing
	/// They should also zero out their data with the data manager, to reset to default and properly update this on save
	/// </summary>
	public GameObject[] ToggleObjects;
    
	/// <summary>
	/// Default state for this object's toggle.
	/// </summary>
	public int ToggleState;
	//
	// Sparkles
	public ParticleSystem SparkleParticles;
	// Sound
	public AudioClip shimmerSound;
	public AudioSource myAudioSource;
	public bool fadeOutMusic = false;
	public GameObject upsellModal;
	
	private Sequence OpenGift;

	
	public GameObject OverlayBlocker;           // GameObject of a FullScreenOverlay to block clicks
	public ScrollCameraTo ScrollScript;		// Scroll our scene to center ourselves after we're playing

	[SerializeField]
	protected InteractiveObjectDataManager dataManager;

	void Start () {
		// The sequence is built paused so it can be started later by playEE through Restart.
		OpenGift = DOTween.Sequence();

        if (GiftBox)
        {
            SpriteRenderer myColor = GiftBox.GetComponent<SpriteRenderer>();
            OpenGift.Append(myColor.DOFade(0, 1.5f).SetEase(Ease.Linear));
        }
        
		OpenGift.OnComplete(GiftOpenEnd);
		OpenGift.Pause();
        		

		//showUntilDayReached indicates whether this object will be shown or hidden once the day is reached.
		bool showThingy = true;
		if (showUntilDayReached)
		{
			// When showUntilDayReached is set, the object is shown before hideUntilDay and hidden
			// from that day on.
			showThingy = false;
		}
		if (DateModel.instance.CurrentCalendarDay >= hideUntilDay)
		{
			gameObject.SetActive(showThingy);
		    // Opened state is read from DateModel, so a gift opened in an earlier session starts
		    // unwrapped.
		    Wrapped = !Advent.Core.DateModel.instance.HasPresentBeenOpened(hideUntilDay);            

			// if we have the old system, then Wrapped will show/hide the box, otherwise the new system will show/hide the box.
			if (GiftBox)
            {
                GiftBox.SetActive(Wrapped);
            }
           
            foreach (GameObject t in Inside)
            {
                t.SetActive(!Wrapped);
                SpriteRenderer myColor = t.GetComponent<SpriteRenderer>();
                if (!Wrapped)
                {
                    if (myColor)
                    {
                        myColor.color = HelperAlpha.SetAlphaValue(myColor.color, 1f);
                    }
                }
                else
                {
                    if (myColor)
                        OpenGift.Join(myColor.DOFade(0, 1f).SetEase(Ease.Linear).From());
                }
            }
            // Colliders on an opened gift are turned off so it cannot be clicked again.
            if (!Wrapped)
            {
                if (GetComponent<BoxCollider2D>())
                {
                    GetComponent<BoxCollider2D>().enabled = false;
                }
                if (GetComponent<PolygonCollider2D>())
                {
                    GetComponent<PolygonCollider2D>().enabled = false;
                }
            }
            
			foreach (GameObject t in SWFClip)
            {
                t.SetActive(false);
	        }
		}
		else  // The day has not been reached yet
		{
			bool shouldStart = true;
			if (showUntilDayReached)
			{
				shouldStart = false;
			}
			this.gameObject.SetActive(!shouldStart);
		}
    }

	/// <summary>
	/// The default Wrapping
	/// </summary>
	public void playEE(){
		// Wrapped makes this a one-time action; the IsPlaying check stops double taps while it
		// plays.
		if (Wrapped && !OpenGift.IsPlaying())
        {            
			if (ScrollScript)
			{
				ScrollScript.ScrollCamera();
            }
            if (SWFClip.Length > 0)
            {
                // The SWF path requires GiftBox to be assigned, because it is read here without a
                // null check.
                GiftBox.SetActive(false);
                playSWF();
                OpenGift.Restart();
            }
            else
            {
                GiftBox.SetActive(true);
                foreach (GameObject g in Inside)
	            {
                    g.SetActive(true);
                    if (g.GetComponent<EasterEggPlayAnimatorUnwrap>()) {
					    g.GetComponent<EasterEggPlayAnimatorUnwrap>().playEE();
                    }
	            }
                OpenGift.Restart();
            }
            
			SparkleParticles.GetComponent<RevealSparkle>().playEE(GiftBox.GetComponent<SpriteRenderer>());
            playSound(shimmerSound, fadeOutMusic);
			// Collider and wrapped state change right away, before the animation ends, so no
			// second click gets through.
			Wrapped = false;
			if (GetComponent<BoxCollider2D>()) {
				GetComponent<BoxCollider2D>().enabled = false;
			}
			if (GetComponent<PolygonCollider2D>())
            {
	            GetComponent<PolygonCollider2D>().enabled = false;
            }
			
			// update the Data Manager
			DateModel.instance.openedPresent(hideUntilDay);
		}
	}
	
	public void GiftOpenEnd()
	{		
		GiftBox.SetActive(false);
		SparkleParticles.GetComponent<RevealSparkle>().EEdone();
	}

    private void playSound(AudioClip audioClip, bool fadeMusic)
    {
        if (fadeMusic)
        {
            Advent.Core.MusicPlayer.FadeOutMusicPlayerVolume(.5f);
        }
        if (audioClip != null)
        {
            myAudioSource.PlayOneShot(audioClip);
        }
    }
    
    public void playSWF() {
		if (OverlayBlocker)
		{
			OverlayBlocker.SetActive(true);
		}
		foreach ( GameObject ClipInstance in SWFClip){
			ClipInstance.SetActive( true );
			SwfClipController clip = ClipInstance.GetComponent<SwfClipController>();
			// Only clips that are not already playing subscribe, so a repeat event is not
			// registered twice while a clip plays.
			if ( !clip.isPlaying ) {
				clip.Play( true );
				AudioSource source = GetComponent<AudioSource>() as AudioSource;
				if (source != null)
					source.Play();
				// The handler stays subscribed after it runs, so replaying the same clip fires it
				// again.
				clip.OnRewindPlayingEvent += detectRepeat;
			}
		}
    }
    /// <summary>
    /// A rewind marks the end of the first play, so the clip is stopped there instead of looping.
    /// </summary>
    void detectRepeat(SwfClipController e){		//Private Because No One else should call this
		e.Stop( true );

		foreach (GameObject g in Inside){
			g.SetActive(true);
        }

        // Making sure to toggle objects after finishing the SWF animation
		foreach (GameObject t in ToggleObjects){
			if (t.GetComponent<IAdventEEToggle>() != null) {
				// State 1 is forced and saved under the object's name, so toggles revealed by the
				// gift load as on.
				t.GetComponent<IAdventEEToggle>().applyCurrentState(1);
				if (dataManager)
				{
					dataManager.StateUpdate(t.name, 1); 
				}
            }
        }

        foreach (GameObject g in SWFClip){
			g.SetActive(false);                    
        }
        
		// This only undoes the fade from playSound when fadeOutMusic is set.
		if (fadeOutMusic)
		{
	       Advent.Core.MusicPlayer.FadeInMusicPlayerVolume(.5f);
		}
		if (OverlayBlocker)
		{
			OverlayBlocker.SetActive(false);
		}
	}	
	// End Rentals   
}
