/*
 * On entering the state, plays the m_StateNames entry at index CurrentWalker on the same layer.
 */
using UnityEngine;

public class WalkerPicker : StateMachineBehaviour
{
    [SerializeField]
    private string[] m_StateNames = new string[0];

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var num = animator.GetInteger("CurrentWalker");
        var name = m_StateNames[num];
        animator.Play(name, layerIndex);
    }
}
