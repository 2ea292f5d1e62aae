/*
 * Animates target with a two-second sequence: it rises while rotating, then squashes its Y scale,
 * and a relative X move spans both steps. The sequence then plays four times, yoyo.
 */
using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour {

    public Transform target;
    
    void Start () {
        Sequence s = DOTween.Sequence();
        s.Append(target.DOMoveY(2, 1));
        s.Join(target.DORotate(new Vector3(0f, 135, 0f), 1, RotateMode.Fast));
        s.Append(target.DOScaleY(0.2f, 1));
        s.Insert(0, target.DOMoveX(4, s.Duration(true)).SetRelative());
        s.SetLoops(4, LoopType.Yoyo);
    }
}
