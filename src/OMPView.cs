/*
 * Drives an Animator for a UI view as the UI system shows and hides it. Showing plays stateIn;
 * hiding delays the view's transition by stateOutDuration and plays stateOut, which gives the out
 * animation time to run. If no animator is assigned, it falls back to the Animator on the same
 * object, looked up in Awake and also during editor gizmo draws outside play mode.
 */
using UnityEngine;
using SYLELIX;

public class OMPView : MonoBehaviour, IOnShowBegin, IOnShowComplete, IOnHideBegin
{
    [SerializeField]private Animator animator;

    [SerializeField]private string stateIdle;
    [SerializeField]private string stateIn;
    [SerializeField]private string stateOut;

    [SerializeField]private float stateInDuration;
    [SerializeField]private float stateOutDuration;

    public void OnShowBegin()
    {
        if (!string.IsNullOrEmpty(stateIn) && animator != null)
            animator.Play(stateIn);
    }

    public void OnShowComplete()
    {
        if (!string.IsNullOrEmpty(stateIdle) && animator != null) { }
    }

    public void OnHideBegin()
    {
        if (!string.IsNullOrEmpty(stateOut) && animator != null)
        {
            UIView.Begin(gameObject).DelayTransition(stateOutDuration);
            animator.Play(stateOut);
        }
    }

    void Awake()
    {
        Calibrate();
    }

    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
            Calibrate();
    }

    void Calibrate()
    {
        if (animator == null) animator = gameObject.GetComponent<Animator>();
    }
}
