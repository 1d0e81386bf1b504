/*
 * Each frame, a left mouse button release is broadcast as a global pointer-up event with no
 * payload.
 */
using Advent.Core;
using MarbleSolitaireGame;
using UnityEngine;

public class MarbleDragResetter : MonoBehaviour
{
    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            OnPointerUp();
        }
    }

    public void OnPointerUp()
    {
        EventManager.instance.DispatchEvent(MarbleSolitaireEvents.OnPointerUp, null);
    }
}
