/*
 * A piece variant that, when created, reports itself through EventManager, moves to a fixed spawn
 * point drawn above other sprites with physics off, and destroys itself after FadeInAnimationTime
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Advent.Core;

namespace Advent.Games.SantaDrop {
public class SantaGamePiece : GamePiece
{
    public override void StartCreatedAnimation()
    {
        base.StartCreatedAnimation();
        // The event carries the fade time, so listeners can match its length.
        EventManager.instance.DispatchEvent(ON_SANTA_SHOWN_EVENT, FadeInAnimationTime);
        this.transform.position = spawnLocation;
        this.GetComponent<SpriteRenderer>().sortingOrder = 50;
        DisablePhysics();
        StartCoroutine(PlaySantaAnimation());
    }

    IEnumerator PlaySantaAnimation()
	{
        yield return new WaitForSeconds(FadeInAnimationTime);
        GameObject.Destroy(gameObject);
    }

	[SerializeField]
    private float FadeInAnimationTime = 1f;
    [SerializeField]
    private Vector3 spawnLocation = new Vector3(0,0,0);

    public static string ON_SANTA_SHOWN_EVENT = "SantaBeingShown";

}
}
