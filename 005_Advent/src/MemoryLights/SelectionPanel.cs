/*
 * A mode-selection menu built on a CanvasGroup. Each Select method starts the controller in one
 * mode, then hides the menu by making the group transparent and ignoring input, without
 * deactivating it. ShowMenu asks for confirmation through the exit modal, and only its first
 * action brings the menu back and hides the in-game HUD. Setting debugTest starts a Classic game
 * on the next frame.
 */
using Advent.Core;
using UnityEngine;

namespace MemoryLights
  {
  public class SelectionPanel : MonoBehaviour
    {
    public CanvasGroup group;
    public GameController controller;

    public ConfirmModal ExitConfirm;

    public bool debugTest;
    private void Start()
      {
      // Activates the group's parent, makes the group visible and clickable and hides the HUD, so
      // the scene opens on the menu.
      group.transform.parent.gameObject.SetActive(true);
      group.alpha = 1;
      group.interactable=true;
      group.blocksRaycasts=true;

      controller.ShowInGameHUD(false);
      }
    private void Update()
      {
        if (debugTest){
          // The flag is cleared before starting, so the test game starts once per setting rather
          // than every frame.
          debugTest=false;
          SelectClassic();
        }
      }
    //------------------------------------
    public void SelectClassic()
      {
      controller.StartWithGameMode(GameMode.Classic);
      HideMenu();
      }
    //------------------------------------
    public void SelectTimed()
      {
      controller.StartWithGameMode(GameMode.Timed);
      HideMenu();
      }
    //------------------------------------
    public void SelectMemory()
      {
      controller.StartWithGameMode(GameMode.Memory);
      HideMenu();
      }
    //------------------------------------
    public void SelectMulti()
      {
      controller.StartWithGameMode(GameMode.Multi);
      HideMenu();
      }
    //------------------------------------
    public void ShowMenu()
      {
      // The first action restores the menu and hides the HUD; the second only hides the modal and
      // leaves the current game on screen.
      ExitConfirm.SetupModal(()=>{
        group.alpha = 1;
        group.interactable=true;
        group.blocksRaycasts=true;
        controller.ShowInGameHUD(false);
        
      },()=>{
        ExitConfirm.hideModal();
      });
      ExitConfirm.showModal();
      }
    //------------------------------------
    public void HideMenu()
      {
      group.alpha = 0;
      group.interactable=false;
      group.blocksRaycasts=false;      
      }
    }
  }
