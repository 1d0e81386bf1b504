/*
 * Gives each screen object an ID that screen switching looks up.
 */
using UnityEngine;

public class GameScreen : MonoBehaviour
{
    public string id;
}
