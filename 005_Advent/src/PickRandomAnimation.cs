/*
 * On entering the state, plays one of the configured state names at random on the same layer,
 * avoiding an immediate repeat when more than one name exists.
 */
using System;
using UnityEngine;

public class PickRandomAnimation : StateMachineBehaviour
{
    [SerializeField]  // So you can set StateNames from the editor
    private string[] m_StateNames = { };
    private int lastSelection = -1;

    public override void OnStateEnter(
            Animator animator,
            AnimatorStateInfo stateInfo,
            int layerIndex)
    {
        int index = UnityEngine.Random.Range(0, m_StateNames.Length);

        void Proceed() {
            string stateName = m_StateNames[index];
            animator.Play(stateName, layerIndex);
            lastSelection = index;
        }

        // The first entry has no previous pick, so any index is accepted.
        if (lastSelection == -1) {
            Proceed();
            return;
        }

        if (index == lastSelection && m_StateNames.Length > 1) {
            // Rerolls by calling itself again. Each call repeats the last pick with chance
            // 1/Length, for example 1/2 with two names.
            OnStateEnter(animator, stateInfo, layerIndex);
            return;
        }

        Proceed();
    }
}
