/*
 * Starts two endless yoyo tweens on load. Each cube moves by (-2, 2, 0) relative to its start over
 * one second and back; cubeB's tween goes through a getter and setter.
 */
using UnityEngine;
using DG.Tweening;

public class Basics : MonoBehaviour {

    /// <summary>
    /// The fields are assigned in the Inspector, and Start uses both.
    /// </summary>
    public Transform cubeA, cubeB;

    void Start () {
        // Setup with non-default options
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
        
        cubeA.DOMove(new Vector3(-2f, 2f, 0f), 1)
             .SetRelative()
             .SetLoops(-1, LoopType.Yoyo);
        
        // This works with non-Unity objects too!
        DOTween.To(()=> cubeB.position, x=> cubeB.position = x, new Vector3(-2f, 2f, 0f), 1)
            .SetRelative()
            .SetLoops(-1, LoopType.Yoyo);
    }
}
