/*
 * Keeps one scene object that lasts across scene loads and owns the shared pop-up windows and the
 * backdrop shown behind them. Each window's Open and Close report to this object. It records open
 * windows in a set and shows the backdrop while any remain open. The instance property finds this
 * object in the scene, or creates it from a Resources prefab on first use. Awake keeps a single
 * copy alive.
 */
using System.Collections; 
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.UI; 
using UnityEngine.Events;

namespace Advent.Core 
{
    public class GlobalPopUpWindows : MonoBehaviour
    {
        public RectTransform background;
        public ModalPopupWindow modalPopup;
        public ModalTwoOptionPopupWindow modalTwoOptionPopup;
        public ProgressPopupWindow progressPopup;

        /// <summary>
        /// Holds the windows that are open now. As a set, it adds a window opened twice only once,
        /// so a single Close removes it.
        /// </summary>
        public HashSet<object> lockObjects = new HashSet<object>();
        
        static GlobalPopUpWindows popUpWindows;
        public static GlobalPopUpWindows instance
        {
            get
            {
                // Unity's overloaded null check also counts a destroyed object as null, so the
                // lookup runs again after the cached object is destroyed.
                if (popUpWindows == null)
                {
                    popUpWindows = GameObject.FindObjectOfType(typeof(GlobalPopUpWindows)) as GlobalPopUpWindows;
						
                    if (!popUpWindows)
                    {
                        Debug.LogWarning("No global pop-up windows detected in scene. Instantiating a new one.");
                        // Awake runs on the new object during Instantiate, before popUpWindows is
                        // assigned below.
                        var instance = Instantiate(Resources.Load("Prefabs/Pop-Up Windows")) as GameObject;
                        instance.name = "Pop-Up Windows";
                        popUpWindows = instance.GetComponent<GlobalPopUpWindows>();
                    }
                }
				
                return popUpWindows;
            }
        }
        
        void Awake()
        {
            if (popUpWindows == null)
            {
                // With nothing cached yet, the object stays only if it is the single one in the
                // scene. Otherwise it destroys itself.
                if (FindObjectsOfType<GlobalPopUpWindows>().Length != 1)
                {
                    Destroy(gameObject);
                    return;
                }
                DontDestroyOnLoad(gameObject);
            }
            else if (popUpWindows != this)
            {
                // A copy other than the cached instance, such as one in a newly loaded scene,
                // removes itself.
                Destroy(gameObject);
            }
            else
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        void OnDestroy()
        {
        }

        IEnumerator TestProgressBar(ProgressPopupWindow progressWindow)
        {
            float progress = 0;
            float progressMax = 1;

            while (progress < progressMax)
            {
                // Each step adds a random 0 to 1 percent of the maximum every 0.05 seconds, so
                // filling takes at least 100 steps, which is at least 5 seconds.
                progress += progressMax * 0.01f * UnityEngine.Random.value;
                progressWindow.
                    SetProgress(progress / progressMax).
                    SetStatusMessage("Update Status: " + (progress / progressMax * 100).ToString("F2") + "%");
                yield return new WaitForSeconds(0.05f);
            }

            progressWindow.
                SetProgress(1).
                SetStatusMessage("All items updated! Wait a moment. Closing progress window.").
                SetMessage("Fake update complete!");

            yield return new WaitForSeconds(2);
            progressWindow.Close();
        }

        public void PopUpWindowOpened(object e)
        {
            PopupWindow.GlobalPopupWindowEvent popupWindowEvent = e as PopupWindow.GlobalPopupWindowEvent;
            lockObjects.Add(popupWindowEvent.popupWindow);
            if (lockObjects.Count > 0) background.gameObject.SetActive(true);
        }

        public void PopUpWindowClosed(object e)
        {
            PopupWindow.GlobalPopupWindowEvent popupWindowEvent = e as PopupWindow.GlobalPopupWindowEvent;
            lockObjects.Remove(popupWindowEvent.popupWindow);
            // The backdrop hides only after the last open window closes. Removing a window that is
            // not in the set leaves the count unchanged.
            if (lockObjects.Count == 0) background.gameObject.SetActive(false);
        }
    }
}
