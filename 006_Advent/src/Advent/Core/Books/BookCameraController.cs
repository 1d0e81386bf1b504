/*
 * Pans and zooms an orthographic camera over a book scene using the primary mouse button and the
 * scroll wheel, and keeps the view inside ±worldLimits around the world origin. Start records the
 * camera's size and position as a baseline, and the zoom limits, the return tweens and the reset
 * buttons all measure against it. Each LateUpdate pans first, then zooms, then runs a bounds pass.
 * That order matters because a zoom changes the view size and can push an edge past the limits.
 * The animate methods tween with DOTween instead of setting values directly.
 */
using DG.Tweening;
using UnityEngine;

namespace Advent.Core.Books {
  [AddComponentMenu("Scripts/Book View/BookCameraController")]
  public class BookCameraController : MonoBehaviour {
    #region Private
    /// <summary>
    /// Taken from this GameObject's Camera in Start, or else from Camera.main. The bounds math
    /// treats it as orthographic.
    /// </summary>
    private Camera controlledCamera;
    private Transform cameraTransform;  // Camera's transform reference to change position
    /// <summary>
    /// The baseline orthographic size. zoomLimits are offsets from it, and any size different from
    /// it shows the reset buttons.
    /// </summary>
    private float initialZoom;
    private Vector3 initialPosition;    // Camera's initial position
    private Vector3 deltaPosition;      // Translation difference between two frames
    private Vector3 oldPointerPosition; // Camera world position of the previous frame of the pointer (touch/mouse/(OR pen))
    #endregion

    #region Zoom
    [Header("Zoom")]
    public float zoomSpeed = 100f;
    /// <summary>
    /// Added to initialZoom, x gives the largest allowed size and y the smallest. With the defaults
    /// and an initial size of 540, the size stays in [340, 540], so the camera zooms in but never
    /// out past where it started.
    /// </summary>
    public Vector2 zoomLimits = new Vector2(0f, -200f);
    /// <summary>
    /// The amount animateZoomIn subtracts from the orthographic size and animateZoomOut adds to it.
    /// </summary>
    public float zoomIncrement;

    public bool disableZooming;
    public bool doubleClickZooming = true;
    #endregion

    #region Movement
    /// <summary>
    /// worldLimits is the half-extent of the pannable area around the origin: with x = 1280, the
    /// view's left and right edges stay between -1280 and 1280.
    /// </summary>
    [Header("Movement")]
    public Vector2 worldLimits = new Vector2(1280f, 540f);
    public bool disablePanning;

    private float doubleClickDelay;
    private readonly float doubleClickMaxDelay = 0.3f;  // maximum seconds allowed between two successive clicks
    private bool inMovement;
    #endregion

    #region Animation
    [Header("Animation")]
    public float returnAnimationLength = 0.5f;
    public bool useResetCameraButton = true;
    public float zoomAnimationLength;
    #endregion

    //Reset Navigation Camera Button
    public GameObject DesktopResetCameraButton;
    public GameObject MobileResetCameraButton;

    /// <summary>
    /// ReInit calls this again to record a new baseline from the camera's current state, and keeps
    /// the camera already found.
    /// </summary>
    private void Start() {
      if (!controlledCamera) {
        controlledCamera = this.gameObject.GetComponent<Camera>();
      }

      if (!controlledCamera) {
        controlledCamera = Camera.main;
      }

      cameraTransform = controlledCamera.transform;
      initialZoom = controlledCamera.orthographicSize;
      initialPosition = cameraTransform.position;
    }

    public void ReInit() {
      Start();
    }

    private void LateUpdate() {
      // Panning is skipped while two or more touches are down. inMovement is cleared here and set
      // again only while the button is held.
      if (!disablePanning && Input.touchCount <= 1) {
        inMovement = false;

        // The pointer's world point is sampled again on press, so a drag starts where the button
        // went down rather than where the last drag ended.
        if (Input.GetMouseButtonDown(0) || oldPointerPosition == Vector3.forward) {
          oldPointerPosition = controlledCamera.ScreenToWorldPoint(Input.mousePosition);
        }

        if (Input.GetMouseButton(0)) {
          inMovement = true;

          // Old pointer point minus new one: moving the camera by this delta brings the grabbed
          // world point back under the pointer.
          deltaPosition = oldPointerPosition - controlledCamera.ScreenToWorldPoint(Input.mousePosition);

          if (Mathf.Abs(deltaPosition.x) > 0.001f || Mathf.Abs(deltaPosition.y) > 0.001f) {
            float orthoHeight = 2 * controlledCamera.orthographicSize;
            float orthoWidth = controlledCamera.aspect * orthoHeight;
            // Keeps the view edges inside ±worldLimits. For example, size 540 at 16:9 gives a
            // 1920-wide view, so with worldLimits.x = 1280, x is held in [-320, 320].
            cameraTransform.position = new Vector3(
                                          Mathf.Clamp(cameraTransform.position.x + deltaPosition.x,
                                                        -worldLimits.x + orthoWidth / 2,
                                                        worldLimits.x - orthoWidth / 2),
                                          Mathf.Clamp(cameraTransform.position.y + deltaPosition.y,
                                                        -worldLimits.y + controlledCamera.orthographicSize,
                                                        worldLimits.y - controlledCamera.orthographicSize
                                                        ),
                                          cameraTransform.position.z
                                    );

            // Read again after the move, because shifting the camera changes which world point the
            // same screen position maps to.
            oldPointerPosition = controlledCamera.ScreenToWorldPoint(Input.mousePosition);
          }
        }
      }

      if (!disableZooming) {
        // Scroll wheel zoom is clamped to zoomLimits; the position is bounded afterwards.
        float scrollAmount = Input.GetAxis("Mouse ScrollWheel");
        if (scrollAmount != 0f) {
          // Positive scroll shrinks the size, which zooms in. With zoomSpeed 100, a scroll of 0.1
          // turns 540 into 530, and the clamp then keeps it within initialZoom + zoomLimits.
          controlledCamera.orthographicSize = Mathf.Clamp(controlledCamera.orthographicSize - zoomSpeed * scrollAmount, initialZoom + zoomLimits.y, initialZoom + zoomLimits.x);
        }
      }

      // Runs even when panning is disabled, so zoom changes and moves made from elsewhere are
      // pulled back inside the limits every frame.
      KeepCameraWithinBounds();

      if (useResetCameraButton && DesktopResetCameraButton != null && MobileResetCameraButton != null) {
        // Only the zoom decides the buttons: a panned camera at its initial size hides them.
        if (controlledCamera.orthographicSize != initialZoom) {
          DesktopResetCameraButton.SetActive(true);
          MobileResetCameraButton.SetActive(true);
        } else {
          DesktopResetCameraButton.SetActive(false);
          MobileResetCameraButton.SetActive(false);
        }
      }
    }

    public bool IsCameraMoved() {
      return inMovement;
    }

    /// <summary>
    /// Snaps back at once. The size is restored only when resetZoom is true.
    /// </summary>
    public void ReturnCamera(bool resetZoom = false) {
      cameraTransform.position = initialPosition;

      if (resetZoom) {
        controlledCamera.orthographicSize = initialZoom;
      }
    }

    /// <summary>
    /// Tweens the controlled camera's transform back to its initial position and zoom.
    /// </summary>
    public void animateReturnCamera() {
      cameraTransform
            .DOMove(initialPosition, returnAnimationLength);
      controlledCamera
              .DOOrthoSize(initialZoom, returnAnimationLength);
    }

    public void animateZoomIn() {
      // The target is clamped before the tween, so repeated calls stop at the zoom limits.
      float endingOrthoSize = Mathf.Clamp(controlledCamera.orthographicSize - zoomIncrement, initialZoom + zoomLimits.y, initialZoom + zoomLimits.x);
      controlledCamera
              .DOOrthoSize(endingOrthoSize, zoomAnimationLength);
    }

    public void animateZoomOut() {
      float endingOrthoSize = Mathf.Clamp(controlledCamera.orthographicSize + zoomIncrement, initialZoom + zoomLimits.y, initialZoom + zoomLimits.x);
      controlledCamera
              .DOOrthoSize(endingOrthoSize, zoomAnimationLength);
    }

    /// <summary>
    /// Changes the baseline used by the zoom limits, the reset-button check and the return methods.
    /// </summary>
    public void SetInitialZoom(float _initialZoom) {
      this.initialZoom = _initialZoom;
    }

    public void SetInitialPosition(Vector3 _initialPosition) {
      this.initialPosition = _initialPosition;
    }

    private void KeepCameraWithinBounds() {
      var orthoHeight = 2 * controlledCamera.orthographicSize;
      var orthoWidth = controlledCamera.aspect * orthoHeight;

      cameraTransform.position = new Vector3(
                                    GetBoundedCameraPositionX(orthoWidth, -worldLimits.x, worldLimits.x),
                                    GetBoundedCameraPositionY(orthoHeight, -worldLimits.y, worldLimits.y),
                                    cameraTransform.position.z
      );
    }

    private float GetBoundedCameraPositionX(float cameraOrthoWidth, float worldXMin, float worldXMax) {
      Vector3 currentCameraPosition = controlledCamera.transform.position;
      float halfCameraOrthoWidth = cameraOrthoWidth / 2;

      // A view wider than the whole allowed span cannot fit, so it is centred on the span's
      // midpoint, which is 0 for these symmetric limits.
      if (cameraOrthoWidth > Mathf.Abs(worldXMax - worldXMin)) {
        return (worldXMin + worldXMax) / 2;
      }

      if (currentCameraPosition.x - halfCameraOrthoWidth < worldXMin) {
        return worldXMin + halfCameraOrthoWidth;
      } else if (currentCameraPosition.x + halfCameraOrthoWidth > worldXMax) {
        return worldXMax - halfCameraOrthoWidth;
      } else {
        return currentCameraPosition.x;
      }
    }

    private float GetBoundedCameraPositionY(float cameraOrthoHeight, float worldYMin, float worldYMax) {
      Vector3 currentCameraPosition = controlledCamera.transform.position;
      // orthographicSize is already half the view height, so cameraOrthoHeight is used only for
      // the fit test.
      float halfCameraOrthoHeight = controlledCamera.orthographicSize;

      if (cameraOrthoHeight > Mathf.Abs(worldYMax - worldYMin)) {
        return (worldYMin + worldYMax) / 2;
      }

      if (currentCameraPosition.y + halfCameraOrthoHeight > worldYMax) {
        return worldYMax - halfCameraOrthoHeight;
      } else if (currentCameraPosition.y - halfCameraOrthoHeight < worldYMin) {
        return worldYMin + halfCameraOrthoHeight;
      } else {
        return currentCameraPosition.y;
      }
    }

    public void OnDrawGizmos() {
      //Draw a helpful representation of the panning constraints around the books
      Gizmos.color = Color.blue;
      // The box is twice worldLimits in each dimension. In play mode it is centred on the recorded
      // initial position, and in the editor on this object's position.
      Gizmos.DrawWireCube(
                          Application.isPlaying ? initialPosition : this.transform.position,
                          new Vector3(worldLimits.x * 2, (worldLimits.y) * 2, 0)
      );
    }
  }
} // Advent.Core.Books
