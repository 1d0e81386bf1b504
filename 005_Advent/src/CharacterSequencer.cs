using DTT.Utils.Extensions;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Is a simple class simply to conveniently cast the list of GameObjects.
/// This does not implement anything like the sequencer/state-pattern yet.
/// The class name remains a misnomer of what it ended up as.
/// </summary>
public class CharacterSequencer : MonoBehaviour
{
    public List<PickGameObjectAtRandom> HideTheseIfActive;

    private void Awake()
    {
        // Each picker is emptied and locked out at Awake, before other objects' Start runs.
        foreach (var obj in HideTheseIfActive)
        {
            obj.DisableAll();
            obj.Lockout = true;
        }
    }
}
