/*
 * Animator state behaviour that, on entering its state, destroys the animated object once the
 * state's length in seconds has passed.
 */
using UnityEngine;

public class DestroyOnAnimationEnd : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Debug.Log(stateInfo.IsName("ClosePanel"));
        Destroy(animator.gameObject, stateInfo.length);
    }
}
