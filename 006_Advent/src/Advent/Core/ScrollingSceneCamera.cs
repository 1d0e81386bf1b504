using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

namespace Advent.Core
{
    public class ScrollingSceneCamera : MonoBehaviour
    {
        public bool MouseInputEnabled
        {
            get;
            set;
        } = true;

        public bool KeyboardInputEnabled
        {
            get;
            set;
        } = true;


        public bool debugDrawBounds = true;

        /// <summary>
        /// Soft bounds. In Y, index 0 is the top and index 1 the bottom, as the edge checks below
        /// compare topEdge with [0] and bottomEdge with [1].
        /// </summary>
        public Vector2 worldBoundsX;
        public Vector2 worldBoundsY;
        [Range(0, 1)]
        public float innerInertiaDeceleration = 0.925f;
        [Range(0, 1)]
        public float outerInertiaFriction = 0.75f;

        /// <summary>
        /// Hard bounds, same index layout. The strip between these and the soft bounds is the bleed
        /// area.
        /// </summary>
        public Vector2 worldMaximumBoundsX;
        public Vector2 worldMaximumBoundsY;
        public float bleedAreaLerpInwardFactor = 0.25f;
        public float bleedAreaInertiaDeceleration = 0.5f;
        private Camera cam;

        // momentum stuff
        private Vector3 dragMovement;
        private Vector3 lastDragPoint;
        private Vector3 inertia;
        private Vector3 inertiaBuildUp;

        // boundary stuff
        private float leftEdge;
        private float rightEdge;
        private float topEdge;
        private float bottomEdge;

        /// <summary>
        /// A side's bleed is empty when its soft and hard bounds are approximately equal.
        /// </summary>
        private bool bleedLeftEmpty;
        private bool bleedRightEmpty;
        private bool bleedTopEmpty;
        private bool bleedBottomEmpty;

        // click discrimination
        public List<string> ignoredTags;
        private bool initialClickSuccess;

        //MovePosImmediately
        public bool MovePosImmediately;

        // zooming stuff
        public bool enableZooming;
        public float zoomSpeed = 1.0f;
        public Vector2 zoomLimits = new Vector2(0.0f, -2.4f);
        private float initialZoom;

        //resetCameraButton
        public GameObject DesktopResetCameraButton;
        public GameObject MobileResetCameraButton;

        //Lockout
        public bool LockCamera;

        //Returning code
        public CameraPositionsConfig ReturnCameraPositionConfig;
        public Dictionary<string, Vector3> StartingPositions;

        [HideInInspector]
        public bool ScrollingToAnimationActive;

        void Start()
        {
            cam = GetComponent<Camera>();

            // Built before the immediate move below, which looks positions up in it.
            StartingPositions = GetStartingPositionsFromConfig(ReturnCameraPositionConfig);

            if (MovePosImmediately)
            {
                if (PlayerPrefs.HasKey("LAST_SCENE_VISIT"))
                {
                    // Reads the previous scene before the key is overwritten with the main scene's
                    // name.
                    MoveCameraImmediatelyToPreDefinedPos(PlayerPrefs.GetString("LAST_SCENE_VISIT"));
                    PlayerPrefs.SetString("LAST_SCENE_VISIT", SceneNavigator.mainScene.sceneName);
                }
            }
            // Captured after any immediate move. The zoom limits and reset-button state are
            // measured from this size.
            initialZoom = cam.orthographicSize;
        }

        void LateUpdate()
        {
            if (LockCamera)
            {
                return;
            }

            // Edges come from the position at the start of the frame, so every bleed and collision
            // check this frame uses pre-input edges.
            float cameraOrthoHeight = cam.orthographicSize * 2.0f;
            float cameraOrthoWidth = cam.aspect * cameraOrthoHeight;
            leftEdge = transform.position.x - cameraOrthoWidth / 2f;
            rightEdge = transform.position.x + cameraOrthoWidth / 2f;
            topEdge = transform.position.y + cam.orthographicSize;
            bottomEdge = transform.position.y - cam.orthographicSize;

            // find which bleed areas are empty
            bleedLeftEmpty = Mathf.Approximately(worldBoundsX[0], worldMaximumBoundsX[0]);
            bleedRightEmpty = Mathf.Approximately(worldBoundsX[1], worldMaximumBoundsX[1]);
            bleedTopEmpty = Mathf.Approximately(worldBoundsY[0], worldMaximumBoundsY[0]);
            bleedBottomEmpty = Mathf.Approximately(worldBoundsY[1], worldMaximumBoundsY[1]);

            // input
            KeyboardInput();
            MouseInput(cameraOrthoHeight, cameraOrthoWidth);
            ApplyInertia();

            // prevent the introduction of atual bleed momentum
            CollideWithMaximumBoundary();

            // boundary handling
            Vector3 middle = new Vector3((worldBoundsX[0] + worldBoundsX[1]) / 2.0f, (worldBoundsY[0] + worldBoundsY[1]) / 2.0f, 0);

            // Target on the soft bounds that the camera eases back to once released.
            Vector3 boundPos = transform.position;
            boundPos.x = GetBoundedCameraPositionX(cameraOrthoWidth, worldBoundsX[0], worldBoundsX[1]);
            boundPos.y = GetBoundedCameraPositionY(cameraOrthoHeight, worldBoundsY[0], worldBoundsY[1]);

            if (!Input.GetMouseButton(0))
            {
                SlowDownInertiaInBleedArea();

                // when we aren't holding, move us outside the bleed area onto the hard boundary slowly
                bool bleedCollide = leftEdge < worldBoundsX[0] || rightEdge > worldBoundsX[1] || topEdge > worldBoundsY[0] || bottomEdge < worldBoundsY[1];
                // Easing starts only after the glide has nearly stopped. It moves 25% of the
                // remaining gap per frame: 4 units leaves 3, then 2.25, so it depends on frame
                // rate.
                if (bleedCollide && (inertia).magnitude < 0.01f)
                {
                    transform.position = Vector3.Lerp(transform.position, boundPos, bleedAreaLerpInwardFactor);
                }
            }
            else
            {
                // when holding outside the bleed area allow continued movement, but with resistance
                bool bleedCollide = leftEdge < worldBoundsX[0] || rightEdge > worldBoundsX[1] || topEdge > worldBoundsY[0] || bottomEdge < worldBoundsY[1];
                if (bleedCollide)
                {
                    // A drag step pointing away from the soft-bound centre is cut by
                    // outerInertiaFriction (0.75 keeps a quarter). A step pointing toward it gets
                    // the same fraction added.
                    transform.position -= inertiaBuildUp * outerInertiaFriction * Mathf.Sign(Vector3.Dot(inertiaBuildUp, transform.position - middle));
                }
            }

            if (enableZooming && !IsPointerOverUIObject())
            {
                cam.orthographicSize -= zoomSpeed * Input.GetAxis("Mouse ScrollWheel");
            }


            // Range is initialZoom plus each limit. With the default (0, -2.4) and an initial size
            // of 5, size stays in [2.6, 5], zooming in only.
            cam.orthographicSize = Mathf.Clamp(cam.orthographicSize, initialZoom + zoomLimits.y, initialZoom + zoomLimits.x);

            // make sure we don't stray outside of the hard boundary with resizing
            Vector3 boundPosZoom = transform.position;
            boundPosZoom.x = GetBoundedCameraPositionX(cameraOrthoWidth, worldMaximumBoundsX[0], worldMaximumBoundsX[1]);
            boundPosZoom.y = GetBoundedCameraPositionY(cameraOrthoHeight, worldMaximumBoundsY[0], worldMaximumBoundsY[1]);
            // Hard clamp runs every frame regardless of input, so scrolls and drags can never
            // leave the maximum bounds.
            transform.position = boundPosZoom;

            if (enableZooming)
            {
                // Exact comparison. The reset buttons hide only when the size is exactly back at
                // initialZoom. Both buttons must be assigned, or neither is toggled.
                if (cam.orthographicSize != initialZoom)
                {
                    if (DesktopResetCameraButton != null && MobileResetCameraButton != null)
                    {
                        DesktopResetCameraButton.SetActive(true);
                        MobileResetCameraButton.SetActive(true);
                    }
                }
                else if (DesktopResetCameraButton != null && MobileResetCameraButton != null)
                {
                    DesktopResetCameraButton.SetActive(false);
                    MobileResetCameraButton.SetActive(false);
                }
            }

            if (debugDrawBounds)
            {
                DrawDebugBoundaries();
            }
        }

        private void ApplyInertia()
        {
            // Geometric decay. At 0.925 per frame, a glide of 1 unit per frame drops below 0.01
            // after 60 frames, then snaps to zero.
            if ((this.inertia).magnitude > 0.01f)
            {
                transform.position += this.inertia;
                this.inertia *= this.innerInertiaDeceleration;
            }
            else
            {
                this.inertia = Vector3.zero;
            }
        }

        public void MouseInput(float cameraOrthoHeight, float cameraOrthoWidth)
        {
            if (!MouseInputEnabled || ScrollingToAnimationActive) { return; }

            if (Input.GetMouseButtonDown(0))
            {
                // Starts optimistic. Any EventSystem raycast result, or any 2D collider at the
                // point with a tag in ignoredTags, cancels the drag for the whole press.
                initialClickSuccess = true;
                PointerEventData posData = new PointerEventData(EventSystem.current);
                posData.position = Input.mousePosition;

                List<RaycastResult> results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(posData, results);

                Vector3 mouseWorldPos2 = Camera.main.ScreenToWorldPoint(posData.position);
                // A zero direction makes this a point query for colliders under the pointer.
                RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(mouseWorldPos2.x, mouseWorldPos2.y), Vector2.zero);

                if (results.Count > 0)
                {
                    initialClickSuccess = false;
                }
                else
                {
                    if (hits.Length > 0)
                    {
                        foreach (var hit in hits)
                        {
                            // ignoredTags must be non-null whenever a collider is hit.
                            foreach (var tag in ignoredTags)
                            {
                                if (hit.collider.tag == tag)
                                {
                                    initialClickSuccess = false;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        initialClickSuccess = true;
                    }
                }

                if (initialClickSuccess)
                {
                    // Stored as a screen fraction (0..1) so the step can be scaled to world units
                    // below.
                    lastDragPoint = Input.mousePosition;
                    lastDragPoint.x /= Screen.width;
                    lastDragPoint.y /= Screen.height;

                    // Grabbing stops any ongoing glide.
                    inertia = Vector3.zero;
                }
            }

            if (Input.GetMouseButton(0) && initialClickSuccess)
            {

                Vector3 curDragPoint = Input.mousePosition;
                curDragPoint.x /= Screen.width;
                curDragPoint.y /= Screen.height;

                // Last minus current moves the camera opposite to the pointer, so the content
                // follows the finger. With a 1920 px screen and a view 17.8 units wide, a 192 px
                // drag is 0.1 of the screen, which moves 1.78 units.
                dragMovement = lastDragPoint - curDragPoint;
                dragMovement.x *= cameraOrthoWidth;
                dragMovement.y *= cameraOrthoHeight;

                transform.position += dragMovement;

                // building up inertia while dragging
                inertiaBuildUp = Vector3.Lerp(inertiaBuildUp, dragMovement, 0.75f);

                // Mostly the latest step, since it keeps 75% of it each frame. On release this
                // becomes the glide velocity.
                lastDragPoint = Input.mousePosition;
                lastDragPoint.x /= Screen.width;
                lastDragPoint.y /= Screen.height;
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (initialClickSuccess)
                {
                    inertia = inertiaBuildUp;
                    inertiaBuildUp = Vector3.zero;
                    initialClickSuccess = false;
                }
            }
        }

        public void KeyboardInput()
        {
            if (!KeyboardInputEnabled || ScrollingToAnimationActive || LockCamera) { return; }

            var dir = Vector3.zero;

            // Right overrides left and up overrides down when both are held.
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                dir.x = -1.0f;
            }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                dir.x = 1.0f;
            }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                dir.y = -1.0f;
            }
            if (Input.GetKey(KeyCode.UpArrow))
            {
                dir.y = 1.0f;
            }


            // 10 world units per second, independent of frame rate.
            transform.position += dir * Time.deltaTime * 10.0f;

            if (dir != Vector3.zero)
            {
                //forcefully deaccelerate
                inertia *= 0;
            }
        }

        /// <summary>
        /// Mouse and keyboard input are ignored while the scroll runs. LateUpdate still clamps to
        /// the hard bounds.
        /// </summary>
        public void ScrollTo(Vector3 position, float timeInSeconds = 0.5f)
        {
            StopCoroutine("scrollToOverTime");
            StartCoroutine(scrollToOverTime(position, timeInSeconds));
        }

        IEnumerator scrollToOverTime(Vector3 position, float timeInSeconds)
        {
            ScrollingToAnimationActive = true;
            Vector3 startPos = transform.position;
            float elapsed = 0.0f;

            // A non-positive duration skips the loop and jumps straight to the target.
            while (elapsed < timeInSeconds)
            {
                elapsed += Time.deltaTime;
                // t can pass 1 on the last frame. SmoothStep clamps it, and the final assignment
                // snaps exactly onto the target.
                float t = (elapsed / timeInSeconds);

                transform.position = new Vector3(Mathf.SmoothStep(startPos.x, position.x, t), Mathf.SmoothStep(startPos.y, position.y, t), Mathf.SmoothStep(startPos.z, position.z, t));

                yield return new WaitForEndOfFrame();
            }
            transform.position = position;

            ScrollingToAnimationActive = false;
        }

        public void MoveCameraBy(Vector3 deltaMovement, bool cancelInertia = true)
        {
            transform.position += deltaMovement;

            if (cancelInertia)
            {
                inertia *= 0;
            }
        }

        /// <summary>
        /// Only horizontal bleed: only left or right overshoot damps. Only vertical bleed: only top
        /// or bottom overshoot damps. Otherwise touching any soft edge damps. The damping is added
        /// on top of ApplyInertia's own decay.
        /// </summary>
        private void SlowDownInertiaInBleedArea()
        {
            // HORIZONTAL
            if (bleedTopEmpty && bleedBottomEmpty)
            {
                if (leftEdge < worldBoundsX[0] || rightEdge > worldBoundsX[1])
                {
                    inertia.x *= bleedAreaInertiaDeceleration;
                    inertia.y *= bleedAreaInertiaDeceleration;
                    return;
                }
            }
            // VERTICAL
            else if (bleedLeftEmpty && bleedRightEmpty)
            {
                if (topEdge > worldBoundsY[0] || bottomEdge < worldBoundsY[1])
                {
                    inertia.x *= bleedAreaInertiaDeceleration;
                    inertia.y *= bleedAreaInertiaDeceleration;
                    return;
                }
            }
            // APPLY TO ALL IF NEITHER VERT NOR HORIZ PEFECT
            else if (leftEdge <= worldBoundsX[0] || rightEdge >= worldBoundsX[1] || topEdge >= worldBoundsY[0] || bottomEdge <= worldBoundsY[1])
            {
                inertia.x *= bleedAreaInertiaDeceleration;
                inertia.y *= bleedAreaInertiaDeceleration;
            }
        }

        /// <summary>
        /// Same structure as SlowDownInertiaInBleedArea, but against the hard bounds, and it stops
        /// the glide outright.
        /// </summary>
        private void CollideWithMaximumBoundary()
        {
            // HORIZONTAL
            if (bleedTopEmpty && bleedBottomEmpty)
            {
                if (leftEdge < worldMaximumBoundsX[0] || rightEdge > worldMaximumBoundsX[1])
                {
                    inertia.x = 0;
                    inertia.y = 0;
                    return;
                }
            }
            // VERTICAL
            else if (bleedLeftEmpty && bleedRightEmpty)
            {
                if (topEdge > worldMaximumBoundsY[0] || bottomEdge < worldMaximumBoundsY[1])
                {
                    inertia.x = 0;
                    inertia.y = 0;
                    return;
                }
            }
            // APPLY TO ALL IF NEITHER VERT NOR HORIZ PEFECT
            else if (leftEdge <= worldMaximumBoundsX[0] || rightEdge >= worldMaximumBoundsX[1] || topEdge >= worldMaximumBoundsY[0] || bottomEdge <= worldMaximumBoundsY[1])
            {
                inertia.x = 0;
                inertia.y = 0;
            }
        }

        private void DrawDebugBoundaries()
        {
        }

        private float GetBoundedCameraPositionX(float cameraOrthoWidth, float worldXMin, float worldXMax)
        {
            Vector3 pos = transform.position;
            // Half the view width, from the caller's value. For bounds [-10, 10], width 17.78 and
            // x 5, the right edge 13.89 overshoots, giving 10 - 8.89 = 1.11.
            float edge = cameraOrthoWidth * 0.5f;//handle zooming...

            // A view wider than the range can't fit, so it is centred instead.
            if (cameraOrthoWidth > Mathf.Abs(worldXMax - worldXMin))
            {
                // keep camera centered
                return ((worldXMin + worldXMax) / 2.0f);
            }
            if (pos.x - edge < worldXMin)
            {
                return worldXMin + edge;
            }
            if (pos.x + edge > worldXMax)
            {
                return worldXMax - edge;
            }

            return pos.x;
        }

        private float GetBoundedCameraPositionY(float cameraOrthoHeight, float worldYMin, float worldYMax)
        {
            Vector3 pos = transform.position;
            float edge = cam.orthographicSize;

            if (cameraOrthoHeight > Mathf.Abs(worldYMax - worldYMin))
            {
                // keep camera centered
                return ((worldYMin + worldYMax) / 2.0f);
            }
            // The first argument is the upper limit, so the view's top must stay below it and its
            // bottom above the second.
            if (pos.y + edge > worldYMin)
            {
                return worldYMin - edge;
            }
            if (pos.y - edge < worldYMax)
            {
                return worldYMax + edge;
            }

            return pos.y;
        }

        private void MoveCameraImmediatelyToPreDefinedPos(string lastScene)
        {
            if (ReturnCameraPositionConfig == null) { return; }

            float cameraOrthoHeight = cam.orthographicSize * 2.0f;
            float cameraOrthoWidth = cam.aspect * cameraOrthoHeight;

            // Unknown scene names fall back to DefaultStartingPosition.
            if (!StartingPositions.ContainsKey(lastScene))
            {
                transform.position = ReturnCameraPositionConfig.DefaultStartingPosition;
            }
            else
            {
                transform.position = StartingPositions[lastScene];
            }

            Vector3 boundPosZoom = transform.position;
            boundPosZoom.x = GetBoundedCameraPositionX(cameraOrthoWidth, worldMaximumBoundsX[0], worldMaximumBoundsX[1]);
            boundPosZoom.y = GetBoundedCameraPositionY(cameraOrthoHeight, worldMaximumBoundsY[0], worldMaximumBoundsY[1]);
        }

        /// <summary>
        /// When the tween lands on initialZoom, LateUpdate hides the reset buttons.
        /// </summary>
        public void animateReturnCamera()
        {
            if (enableZooming)
            {
                GetComponent<Camera>().DOOrthoSize(initialZoom, 0.5f);
            }
        }

        /// <summary>
        /// True for a result from any raycaster the EventSystem holds, not only UI.
        /// </summary>
        private bool IsPointerOverUIObject()
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> results = new List<RaycastResult>();

            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

            return results.Count > 0;
        }

        private Dictionary<string, Vector3> GetStartingPositionsFromConfig(CameraPositionsConfig config)
        {
            Dictionary<string, Vector3> output = new Dictionary<string, Vector3>();

            // Without a config, no positions are stored, and MoveCameraImmediatelyToPreDefinedPos
            // returns early.
            if (config == null) { return output; }

            foreach (ReturnCameraPositionData position in config.ReturnCameraPositions)
            {
                // Scene names must be unique. A duplicate makes Dictionary.Add throw.
                output.Add(position.SceneName, position.CameraPosition);
            }
            return output;
        }
    }
}
