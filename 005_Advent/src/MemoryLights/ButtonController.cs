/*
 * Drives one memory button: it forwards clicks to the GameController singleton and shows a
 * highlight by swapping the image between an active and an inactive sprite. Start caches the Image
 * and Button, takes the inactive sprite from the image's starting sprite and asks the controller
 * for this button's index. Timed highlights and flashes share one coroutine slot, so a newer call
 * cancels the pending revert of an older one. A sceneUnloaded handler raises a flag that makes
 * later timed calls do nothing.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
namespace MemoryLights
  {
  public class ButtonController : MonoBehaviour
    {
    public Image img;
    private float HighlightSpeed = 0.01f;
    private bool ishighlighted;
    private Color current;
    private float FadeIn_Speed = 0.1f;
    private float FadeOut_tSpeed = 0.1f;
    public Sprite ActiveSprite;
    public Sprite InactiveSprite;
    public int ButtonValue;
    private Color initialColor;
    private Coroutine routine;
    private Button btn;
    private bool LeavingScene;
    //---------------------------------------
    private void Start()
      {
      img = GetComponent<Image>();
      initialColor = img.color;
      btn = GetComponent<Button>();
      btn.onClick.AddListener(Clicked);
      // This is the button's position in GameController.Buttons, or -1 if it is not listed. It is
      // the move number sent on every click.
      ButtonValue = GameController.instance.GetButtonValue(this);
      InactiveSprite = img.sprite;
      UnityEngine.SceneManagement.SceneManager.sceneUnloaded += (scene) =>
        {
        LeavingScene = true;
        };
      }
    //---------------------------------------
    public void Clicked()
      {
      // The controller decides whether to call back. When it does, the button lights and then
      // reverts 0.5 seconds later.
      GameController.instance.PlayerMove(ButtonValue, () =>
      {
      SetHighlight(true, 0.5f);
      });
      }
    //---------------------------------------
    public void SetInteractable(bool val)
      {
      btn.interactable = val;
      }
    //---------------------------------------
    private void Update()
      {
      }
    //---------------------------------------
    private void UpdateHighlightAmount()
      {
      // Each call moves alpha by one 0.1 step: up while highlighted and below 1, down while not
      // highlighted and above 0.35. The check runs before the step, so 0.95 rises to 1.05.
      if (ishighlighted)
        {
        if (img.color.a < 1f)
          {
          current = img.color;
          current.a += FadeIn_Speed;
          img.color = current;
          }
        }
      else
        {
        if (img.color.a > 0.35f)
          {
          current = img.color;
          current.a -= FadeOut_tSpeed;
          img.color = current;
          }
        }
      }
    //---------------------------------------
    public void SetHighlight(bool highlight)
      {
      // This overload sets the sprite with no timer and leaves any running revert coroutine alone,
      // so a revert from an earlier timed call can still flip the sprite later.
      ishighlighted = highlight;
      img.sprite = ishighlighted ? ActiveSprite : InactiveSprite;
      }
    //---------------------------------------
    public void SetHighlight(bool highlight, float timer)
      {
      // Once the image is gone or the scene is unloading, the call returns before touching state
      // or starting a coroutine.
      if (img == null || LeavingScene) return;
      ishighlighted = highlight;
      img.sprite = ishighlighted ? ActiveSprite : InactiveSprite;
      // Only one revert coroutine is kept. Stopping the old one keeps its callback from undoing
      // this new highlight.
      if (routine != null)
        StopCoroutine(routine);
      routine = StartCoroutine(Timer(timer, () =>
        {
        // After the timer, the state flips to the opposite of what was requested. For example,
        // SetHighlight(true, 0.25f) lights the button and turns it dark 0.25 seconds later.
        ishighlighted = !highlight;
        img.sprite = ishighlighted ? ActiveSprite : InactiveSprite;
        }));
      }
    //---------------------------------------
    private IEnumerator Timer(float time, Action action)
      {
      yield return new WaitForSeconds(time);
      action();
      }
    //---------------------------------------
    private void InternalStopCoroutine(Coroutine routine)
      {
      StopCoroutine(routine);
      }
    //---------------------------------------
    public void FlashColor(Color clr, float timer, bool overrideHighlight = true)
      {
      // The old revert is stopped before the early-return check, so even a flash that is ignored
      // still cancels it.
      if (routine != null)
        StopCoroutine(routine);
      if (img == null || LeavingScene) return;
      // overrideHighlight picks the sprite shown during the flash. The callback always returns the
      // button to inactive after timer seconds; the wrong-answer flash passes false and 1 second.
      ishighlighted = overrideHighlight;
      img.sprite = ishighlighted ? ActiveSprite : InactiveSprite;
      routine = StartCoroutine(Timer(timer, () =>
        {
        ishighlighted = false;
        img.sprite = ishighlighted ? ActiveSprite : InactiveSprite;
        }));
      }
    }
  }
