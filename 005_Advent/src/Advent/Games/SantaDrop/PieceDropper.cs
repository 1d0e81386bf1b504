/*
 * Moves a dropper sideways within a bounded strip, carries the currently held game piece with it,
 * and on Drop hands that piece to physics and announces it through the static onPieceDropped
 * event. On desktop the mouse and the arrow or A/D keys drive it each frame, and touch movement
 * arrives through UpdateDropperLocationMobile. Holding a piece narrows the horizontal range by
 * half the piece's width on each side. Pause and unpause arrive as EventManager events, and no
 * input is read while isEnabled is false.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Advent.Core;
using System.Collections.Generic;

namespace Advent.Games.SantaDrop
{
    /// <summary>
    /// Simple mouse-controlled x-axis movement
    /// </summary>

    public class PieceDropper : MonoBehaviour
    {
        /// <summary>
        /// These event names are public so other components, such as UIManager, can dispatch them;
        /// the listeners are added in Start and removed in OnDestroy.
        /// </summary>
        public static string PAUSE_DROPPER_EVENT = "SantaDrop_Pause";
        public static string UNPAUSE_DROPPER_EVENT = "SantaDrop_Unpause";
        public delegate void OnPieceDropped(GamePiece gamePiece);
        /// <summary>
        /// Static, so subscribers such as SFXManager hear drops from any dropper instance and must
        /// unsubscribe themselves.
        /// </summary>
        public static event OnPieceDropped onPieceDropped;

        [SerializeField]
        private float minXPosition;

        [SerializeField]
        private float maxXPosition;

        [SerializeField]
        private float minYPosition;

        [SerializeField]
        private float maxYPosition;

        [SerializeField]
        private float dropperSpeed = 1f;

        [SerializeField]
        private float dropperMobileSpeedFactor = .01f;

        /// <summary>
        /// Working horizontal limits derived from the held piece's width; until
        /// UpdateDropperBoundries runs for a first piece they keep the float default of 0.
        /// </summary>
        private float currentMinXPosition;

        private float currentMaxXPosition;

        /// <summary>
        /// Last pointer position in world space, used to skip mouse handling on frames where the
        /// pointer did not move.
        /// </summary>
        private Vector3 oldMouseLocation = Vector3.zero;

        private Camera mainCamera;

        private GamePiece currentlyHeldPiece;

        private bool isEnabled;

        void Start()
        {
            mainCamera = Camera.main;
            EventManager.instance.AddEventListener(PAUSE_DROPPER_EVENT, Pause);
            EventManager.instance.AddEventListener(UNPAUSE_DROPPER_EVENT, Unpause);
        }

        void Update()
        {
            if (!isEnabled)
            {
                return;
            }

            // Mouse following runs only on desktop, while the keyboard checks below run on every
            // platform and apply after the mouse update within the same frame.
            if (!DeviceUtils.isMobileDevice())
            {
                UpdateDropperLocation();
            }

            if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
            {
                UpdateDropperLocationKeyboard(true, Time.deltaTime);
            }

            if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
            {
                UpdateDropperLocationKeyboard(false, Time.deltaTime);
            }
        }

        /// <summary>
        /// Converts the pointer to world space using the negated camera z as the depth, so a camera
        /// at z = -10 facing +z maps the pointer onto the z = 0 plane; only the resulting x is
        /// followed.
        /// </summary>
        void UpdateDropperLocation()
        {
            // Movement
            var newMouseLocation = mainCamera.ScreenToWorldPoint(new Vector3(
                Input.mousePosition.x,
                Input.mousePosition.y,
                -mainCamera.transform.position.z
            ));

            // Returning when the pointer is still keeps a stationary mouse from snapping the
            // dropper back every frame and undoing keyboard movement.
            if (oldMouseLocation == newMouseLocation)
            {
                return;
            }

            //Limit piece movement to specified region
            float xPos = Mathf.Clamp(newMouseLocation.x, currentMinXPosition, currentMaxXPosition);
            // Height is never taken from the mouse; the current y is only held within
            // minYPosition..maxYPosition.
            float yPos = Mathf.Clamp(transform.position.y, minYPosition, maxYPosition);
            SetPosition(new Vector3(xPos, yPos, transform.position.z));

            oldMouseLocation = newMouseLocation;
        }

        void UpdateDropperLocationKeyboard(bool isRight, float deltaTime)
        {
            float xPos;
            if (isRight)
            {
                // Frame-rate independent step: with dropperSpeed 1 and a 0.02 s frame the dropper
                // moves 0.02 units, capped at the limit on the side it is moving toward.
                xPos = Mathf.Min(transform.position.x + dropperSpeed * deltaTime, currentMaxXPosition);
            }
            else
            {
                xPos = Mathf.Max(transform.position.x - dropperSpeed * deltaTime, currentMinXPosition);
            }

            SetPosition(new Vector3(xPos, transform.position.y, transform.position.z));
        }

        public void UpdateDropperLocationMobile(float distance)
        {
            // The drag distance is scaled rather than followed: with the default factor 0.01, a
            // drag of 150 moves 1.5 units before clamping.
            float xPos = Mathf.Clamp(transform.position.x + distance * dropperMobileSpeedFactor, currentMinXPosition, currentMaxXPosition);
            float yPos = Mathf.Clamp(transform.position.y, minYPosition, maxYPosition);
            SetPosition(new Vector3(xPos, yPos, transform.position.z));
        }

        /// <summary>
        /// With minXPosition -3, maxXPosition 3 and a piece 1 unit wide, the limits become -2.5 and
        /// 2.5 and the dropper is pulled back inside them; a null piece leaves the limits
        /// unchanged.
        /// </summary>
        void UpdateDropperBoundries(GamePiece gp)
        {
            if (gp == null)
            {
                return;
            }

            float pieceWidth = gp.MySpriteRenderer.bounds.size.x;

            currentMinXPosition = minXPosition + pieceWidth / 2;
            currentMaxXPosition = maxXPosition - pieceWidth / 2;

            //Limit piece movement to specified region
            float xPos = Mathf.Clamp(transform.position.x, currentMinXPosition, currentMaxXPosition);
            SetPosition(new Vector3(xPos, transform.position.y, transform.position.z));
        }

        public void Drop()
        {
            if (currentlyHeldPiece == null)
            {
                return;
            }

            // Physics is switched on before the event fires, and the reference is cleared
            // afterwards so further Drop calls do nothing until a new piece is set.
            currentlyHeldPiece.EnablePhysics();
            onPieceDropped.Invoke(currentlyHeldPiece);
            currentlyHeldPiece = null;
        }

        public void SetCurrentlyHeldPiece(GamePiece piece)
        {
            // A null piece is ignored and the previous piece stays held.
            if (piece != null)
            {
                currentlyHeldPiece = piece;
                UpdateDropperBoundries(currentlyHeldPiece);
            }
        }

        /// <summary>
        /// Hands back the held piece without touching its physics, so it stays where it is; returns
        /// null when nothing is held.
        /// </summary>
        public GamePiece ClearCurrentlyHeldPiece()
        {
            if (currentlyHeldPiece != null)
            {
                GamePiece oldPiece = currentlyHeldPiece;
                currentlyHeldPiece = null;
                return oldPiece;
            }
            return null;
        }

        public void EnableDropperWithDelay()
        {
            StartCoroutine(EnableDropperDelay());
        }

        IEnumerator<WaitForSeconds> EnableDropperDelay()
        {
            // WaitForSeconds(0) still suspends the coroutine until a later frame, so re-enabling
            // never happens inside the call that requested it.
            yield return new WaitForSeconds(0);
            SetEnabled(true);
        }

        /// <summary>
        /// The object parameter matches the EventManager listener signature; its payload is not
        /// used.
        /// </summary>
        public void Pause(object e)
        {
            SetEnabled(false);
        }

        /// <summary>
        /// Unpausing goes through the delayed path, while Pause takes effect at once.
        /// </summary>
        public void Unpause(object e)
        {
            EnableDropperWithDelay();
        }

        public void SetEnabled(bool enabled)
        {
            isEnabled = enabled;
        }

        public bool IsEnabled()
        {
            return isEnabled;
        }

        /// <summary>
        /// Every move goes through here so the held piece follows the dropper; the Unity boolean
        /// test is false both for null and for a destroyed piece.
        /// </summary>
        private void SetPosition(Vector3 position)
        {
            transform.position = position;
            if(currentlyHeldPiece)
                currentlyHeldPiece.transform.position = transform.position;
        }

        public void ResetPosition()
        {
            // Centres on the full configured range rather than the narrowed one, without clamping:
            // limits of -3 and 3 give x = 0.
            SetPosition(new Vector3((maxXPosition + minXPosition) / 2, transform.position.y, transform.position.z));

        }

        public bool isHoldingGamePiece(GamePiece piece)
        {
            // Passing null returns true when nothing is held.
            return piece == currentlyHeldPiece;
        }

        void OnDestroy()
        {
            // Removing the listeners added in Start keeps the EventManager from calling Pause or
            // Unpause on this destroyed component.
            EventManager.instance.RemoveEventListener(PAUSE_DROPPER_EVENT, Pause);
            EventManager.instance.RemoveEventListener(UNPAUSE_DROPPER_EVENT, Unpause);
        }
    }
}
