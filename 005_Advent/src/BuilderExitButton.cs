/*
 * Two exit buttons guard navigation with the static BuilderInteractionManager.isDirty flag. With
 * unsaved edits they dispatch the deselect event and open a confirm modal whose accept callback
 * clears the flag and navigates, while cancel does nothing; otherwise they navigate at once. One
 * returns to the gallery screen and the other changes scene.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ColoringSheetGalleryExitButton : MonoBehaviour
{
    [SerializeField] ConfirmModal confirmModal;
    [SerializeField] ColoringSheetScreenManager screenManager;
    
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        if (BuilderInteractionManager.isDirty)
        {
            EventManager.instance.DispatchEvent(BuilderInteractionManager.DESELECT_PLACEABLE_EVENT);
            confirmModal.SetupModal(() => { 
                // Cleared before leaving so the next exit check does not prompt again.
                BuilderInteractionManager.isDirty = false;
                screenManager.GoToGalleryScreen();
            }, () => { });
            confirmModal.showModal();
        } else
        {
            screenManager.GoToGalleryScreen();
        }
    }
}

[RequireComponent(typeof(Button), typeof(SceneNavigationComponent))]
public class BuilderExitButton : MonoBehaviour
{
    [SerializeField] ConfirmModal confirmModal;
    [SerializeField] bool goToLastScene;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        if (BuilderInteractionManager.isDirty)
        {
            EventManager.instance.DispatchEvent(BuilderInteractionManager.DESELECT_PLACEABLE_EVENT);
            confirmModal.SetupModal(() => { 
                BuilderInteractionManager.isDirty = false;
                // goToLastScene picks the last hub over the scene set on the
                // SceneNavigationComponent, which RequireComponent guarantees is present.
                if (goToLastScene)
                {
                    SceneNavigator.GoToLastHub();
                } else
                {
                    GetComponent<SceneNavigationComponent>().GoToScene();
                }
            }, () => { });
            confirmModal.showModal();
        } else
        {
            GetComponent<SceneNavigationComponent>().GoToScene();
        }
    }
}
