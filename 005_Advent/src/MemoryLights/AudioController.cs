/*
 * Plays one-shot sound effects through the shared SFXPlayer: one clip per button index, plus clips
 * for a wrong choice, the end of a round and a replay. GameController and the UI manager call
 * these methods, and none of them keeps state between calls.
 */
using Advent.Core;
using UnityEngine;
namespace MemoryLights
  {
  public class AudioController : MonoBehaviour
    {
    private GameController controller;
    public AudioClip[] ButtonAudio = new AudioClip[4];
    public AudioClip WrongChoiceAudio;
    public AudioClip roundOverAudio;
    public AudioClip playAgainAudio;
    //---------------------------------------
    private void Start()
      {
      controller = GetComponent<GameController>();
      }
    //---------------------------------------
    public void PlayButton(int index)
      {
      // An index outside ButtonAudio is logged and ignored. A button whose value lookup returned
      // -1 therefore plays nothing rather than throwing.
      if (index < 0 || index >= ButtonAudio.Length)
        {
        Debug.Log("Invalid Number Index " + index);
        return;
        }
      SFXPlayer.instance.PlayOneShot(ButtonAudio[index]);
      }
    //---------------------------------------
    public void PlayWrong()
      {
      SFXPlayer.instance.PlayOneShot(WrongChoiceAudio);
      }
    //---------------------------------------
    public void PlayRoundOver()
      {
      SFXPlayer.instance.PlayOneShot(roundOverAudio);
      }
    //---------------------------------------
    public void OnPlayAgain()
      {
      SFXPlayer.instance.PlayOneShot(playAgainAudio);
      }
    }
  }
