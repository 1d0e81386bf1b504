/*
 * Tweens the camera to Pos with cubic in-out easing, and over the same Duration zooms its
 * orthographic size to 5.4.
 */
using DG.Tweening;
using UnityEngine;

public class ScrollCameraTo : MonoBehaviour
{
	public Camera MyCamera;
	public Vector3 Pos;
	public float Duration;
	
	public void ScrollCamera() {

		MyCamera.DOKill();
		MyCamera.transform.DOMove(Pos, Duration).SetEase(Ease.InOutCubic);
		MyCamera.DOOrthoSize(5.4f, Duration);
	}

	void OnDestroy() {
		MyCamera.DOKill();
	}
}
