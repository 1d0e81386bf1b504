/*
 * A scavenger hunt item for day hideUntilDay: it stays hidden before that calendar day, and on a
 * click it fires the Transition trigger, plays a random clip and reports the find to
 * ScavengerHuntTracker. Awake loads isFound from the tracker, so an item found earlier is not
 * reported again.
 */
using Advent.Core;
using UnityEngine;

public class ScavengerHuntFound : MonoBehaviour,IAdventEEClickToPlay,InteractiveObject{

    public int hideUntilDay;
    SpriteRenderer mySprite;
    public bool isFound;
    public ScavengerHuntTracker myTracker;
    [SerializeField] public AudioClip[] mySound;
    Animator myAnimator;

    private void Awake() {
        myAnimator = GetComponent<Animator>();
        ScavengerHuntTracker myTracker = FindFirstObjectByType<ScavengerHuntTracker>();
        isFound = myTracker.HasItenBeenFound(hideUntilDay-1);

    }

    void Start () {
        if (DateModel.instance.CurrentCalendarDay < hideUntilDay) {
            gameObject.SetActive(false);
        }
        mySprite = GetComponent<SpriteRenderer>();
    }

    public void playEE() {
        myAnimator.SetTrigger("Transition");
        FoundScavengerItem();
        if (mySound.Length > 0) {
            playScavengerSound();
        }
    }

    public void FoundScavengerItem() {
        if (!isFound) {
            Debug.Log("Found Me! " + gameObject.name);
            ScavengerHuntTracker.foundItem(hideUntilDay, gameObject.name);
            ScavengerPopUp myPopUp = FindObjectOfType<ScavengerPopUp>();

            isFound = true;
        }
    }

    void playScavengerSound() {
        // Range with int bounds excludes the upper bound, so any clip index from 0 to Length-1 can
        // come up.
        SFXPlayer.instance.PlaySFXInterruptable(mySound[UnityEngine.Random.Range(0, mySound.Length)], "ScavengerHuntSFX");
    }
}
