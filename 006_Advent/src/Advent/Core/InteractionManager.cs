/*
 * Turns a left-button click on the 2D world into one interaction. A press and release that are
 * both off UI and no farther apart than clickThreshold count as a click. The release point is
 * raycast, one hit is picked by layer and by the InteractiveObject interface it implements, and
 * that object is acted on. Clickables call Interact, and click-to-play objects just play. Cycle
 * and toggle objects return a new state, saved through dataManager under the hit GameObject's
 * name, which InteractiveObjectDataManager later uses to restore Toggles and Cycles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Advent.Core
{
    public class InteractionManager : MonoBehaviour
    {
        [SerializeField]
        protected InteractiveObjectDataManager dataManager;
        [SerializeField]
        protected float clickThreshold = 0.3f;

        /// <summary>
        /// Best hit found so far during one click. It is reset before each raycast, so layer-0 hits
        /// can win only through the same-layer rule.
        /// </summary>
        private int highLayer;
        private GameObject highGameObject;
        private InteractiveObject highInteractiveObject;

        void Start()
        {
            ResetHighestVars();
        }

        void ResetHighestVars()
        {
            highLayer = 0;
            highInteractiveObject = null;
            highGameObject = null;
        }

        Vector2 MouseDownPos;
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (IsPointerOverUIObject())
                {
                    return;
                }
                var v = Camera.main.WorldToViewportPoint(Input.mousePosition);
                MouseDownPos = new Vector2(v.x, v.y);
            }
            if (Input.GetMouseButtonUp(0))
            {
                // We don't want to do interaction manager stuff if the user is clicking on UI objects
                if (IsPointerOverUIObject())
                {
                    return;
                }

                // Check if it's a drag
                var v = Camera.main.WorldToViewportPoint(Input.mousePosition);
                Vector2 MouseUpPos = new Vector2(v.x, v.y);
                if (Vector2.Distance(MouseDownPos, MouseUpPos) > clickThreshold)
                {
                    return;
                }

                // Check uno, if we have actually clicked on something in the world
                var mousePos2D = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                // A zero direction returns the colliders overlapping the click point.
                RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(mousePos2D.x, mousePos2D.y), Vector2.zero);
                ResetHighestVars();

                // Check dose, if the object we have clicked has the highest layer comparatively
                if (hits.Length != 0)
                {
                    GameObject newHighGameObject;
                    InteractiveObject newHighInteractiveObject;

                    for (int i = 0; i < hits.Length; i++)
                    {
                        if (hits[i].collider != null)
                        {
                            newHighGameObject = hits[i].collider.gameObject;
                            newHighInteractiveObject = newHighGameObject.GetComponent<InteractiveObject>();

                            // set the highest layer
                            if (newHighGameObject.layer > highLayer)
                            {
                                if ((newHighGameObject.tag == "BuilderPlaceable") ||
                                    (highInteractiveObject != null && highInteractiveObject is IAdventClickable))
                                {
                                    continue;
                                }

                                highGameObject = newHighGameObject;
                                highInteractiveObject = newHighInteractiveObject;
                                highLayer = newHighGameObject.layer;
                                continue;
                            }
                            // same layer means cycle and toggle objects can compete
                            if (newHighGameObject.layer == highLayer)
                            {
                                // On an equal layer only objects with one of the four interfaces
                                // compete. A clickable pick is kept; otherwise the later hit
                                // replaces the earlier one, so a clickable beats a toggle, cycle
                                // or click-to-play on the same layer.
                                if (newHighInteractiveObject == null)
                                    continue;

                                if (newHighInteractiveObject is IAdventClickable ||
                                    newHighInteractiveObject is IAdventEEToggle ||
                                    newHighInteractiveObject is IAdventEEClickToPlay || 
                                    newHighInteractiveObject is IAdventEECycle)
                                {
                                    if (highInteractiveObject is IAdventClickable)
                                        continue;

                                    highGameObject = newHighGameObject;
                                    highInteractiveObject = newHighInteractiveObject;
                                    continue;
                                }
                            }
                        }
                    }

                    // Checked in the order clickable, cycle, toggle, click-to-play, and each
                    // branch returns, so an object implementing several interfaces gets only the
                    // first.
                    if (highInteractiveObject != null)
                    {
                        // Check dos, if the object is a clickable
                        if (highInteractiveObject is IAdventClickable)
                        {
                            (highInteractiveObject as IAdventClickable).Interact();
                            return;
                        }

                        // Check cycle interaction
                        if (highInteractiveObject is IAdventEECycle)
                        {
                            int state = (highInteractiveObject as IAdventEECycle).cycleDecor();
                            // The state is keyed by GameObject name, so two saved objects with the
                            // same name share one entry.
                            dataManager.StateUpdate(highGameObject.name, state);
                            return;
                        }

                        // Check toggle interaction
                        if (highInteractiveObject is IAdventEEToggle)
                        {
                            int state = (highInteractiveObject as IAdventEEToggle).playEE();
                            dataManager.StateUpdate(highGameObject.name, state);
                            return;
                        }

                        if (highInteractiveObject is IAdventEEClickToPlay)
                        {
                            (highInteractiveObject as IAdventEEClickToPlay).playEE();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the EventSystem's UI raycast at the pointer position hits anything, which
        /// makes the click belong to the UI.
        /// </summary>
        private bool IsPointerOverUIObject()
        {
            ///
            /// Referenced this unity forum post
            /// https://forum.unity.com/threads/c-check-if-endeventdata-poitner-is-over-a-ui-object.514619/#post-5767975
            ///

            var eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            return results.Count > 0;
        }
    }
}
