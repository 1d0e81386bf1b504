/*
 * Moves, shakes and animates one sliding-puzzle tile and reports its motion through Controller's
 * static fields. Move bumps Controller.numberOfMoves and Controller.canMoveCounter, and the
 * MoveToLocation coroutine decrements canMoveCounter on arrival, so a nonzero counter means some
 * tile is still sliding. CallShake jiggles the tile and snaps it back to its resting position.
 * MagicSolve throws the tile out to a random point on a circle around the origin, spins it around
 * that origin, and then tweens it into its final slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Tile : MonoBehaviour
{
    public int tileNumber;
    /// <summary>
    /// Last target given to Move; Shake snaps back here, so it must hold the tile's resting
    /// position.
    /// </summary>
    private Vector3 pieceLocation;
    private bool hasPieceLocation;

    [SerializeField] private float outerRadius;
    [SerializeField] private float timeToOuterRadius;
    [SerializeField] private float rotationSpeed;
    [SerializeField] private float timeToSolve;
    [SerializeField] private float timeBetweenPiecesMultiplier;
    [SerializeField] private bool solveInOrder;
    [SerializeField] private bool solveAtRandom;
    [SerializeField] private bool spiralInward;
    [SerializeField] private float spiralSpeed;

    public void Move(Vector3 pos)
    {
        Controller.numberOfMoves++;
        Controller.canMoveCounter++;
        pieceLocation = pos;
        hasPieceLocation = true;
        StartCoroutine(MoveToLocation());
    }

    private IEnumerator MoveToLocation()
    {
        while (pieceLocation != transform.position)
        {
            transform.position = Vector3.MoveTowards(transform.position,
                pieceLocation,
                (Controller.scaledBoardSize / Controller.pieceMoveTime) * Time.deltaTime);

            yield return new WaitForEndOfFrame();
        }

        Controller.canMoveCounter--;
    }

    public void CallShake()
    {
        // A tile that has never been moved has no stored target, so its current position becomes
        // the snap-back point.
        if (!hasPieceLocation) pieceLocation = transform.position;
        StartCoroutine(Shake(2));
    }

    /// <summary>
    /// Each shake moves right for 0.05 s, left for 0.1 s and right for 0.05 s at one unit per
    /// second, so the net offset is near zero, and then snaps exactly to pieceLocation.
    /// </summary>
    private IEnumerator Shake(int shakes)
    {
        while (shakes > 0)
        {
            float timeToShake = .05f;
            while (timeToShake > 0)
            {
                timeToShake -= Time.deltaTime;
                transform.position += Vector3.right * Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            timeToShake = .1f;
            while (timeToShake > 0)
            {
                timeToShake -= Time.deltaTime;
                transform.position += Vector3.left * Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            timeToShake = .05f;
            while (timeToShake > 0)
            {
                timeToShake -= Time.deltaTime;
                transform.position += Vector3.right * Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            transform.position = pieceLocation;
            shakes--;
        }
    }

    public void MagicSolve(Transform finalDestination)
    {
        StartCoroutine(Magic(finalDestination));
    }

    private IEnumerator Magic(Transform finalDestination)
    {
        Vector3 centerPoint = Vector3.zero;
        // The integer overload gives a whole degree from 0 to 359, converted to radians for Cos
        // and Sin.
        float angle = Random.Range(0, 360) * Mathf.Deg2Rad;
        Vector3 rotPoint = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0).normalized * outerRadius + centerPoint;
        transform.DOMove(rotPoint, timeToOuterRadius);
        yield return new WaitForSeconds(timeToOuterRadius);

        //RotateAround
        float timeToSpin = 1;
        if (solveAtRandom) timeToSpin = Random.Range(.25f, 3f);
        // solveInOrder overrides solveAtRandom. With a multiplier of 2 on a 4-row board, tile 5
        // spins for 2 / 4 * 6 = 3 seconds, so higher-numbered tiles settle later.
        if (solveInOrder) timeToSpin = (timeBetweenPiecesMultiplier / Controller.numberOfRows) * (tileNumber + 1);
        while (timeToSpin > 0)
        {
            transform.RotateAround(centerPoint, Vector3.forward, rotationSpeed * Time.deltaTime);
            // RotateAround also turns the tile, so the rotation is reset each frame to keep the
            // picture upright.
            transform.localRotation = Quaternion.identity;
            // Spiralling only pulls the tile in while it is farther from the origin than its
            // destination, so it never passes inside that radius.
            if ((transform.position - centerPoint).magnitude > (finalDestination.position - centerPoint).magnitude && spiralInward)
            {
                transform.position = Vector3.MoveTowards(transform.position, centerPoint, spiralSpeed * Time.deltaTime);
            }
            yield return new WaitForEndOfFrame();
            timeToSpin -= Time.deltaTime;
        }

        //Travel to final destination
        transform.DOMove(finalDestination.position, timeToSolve);
        yield return new WaitForSeconds(timeToSolve);
    }
}
