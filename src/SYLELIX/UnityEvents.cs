/*
 * Concrete serializable UnityEvent subclasses with one argument, so they can be fields set up in
 * the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;
namespace SYLELIX
{
    [System.Serializable] public class IntEvent : UnityEvent<int> { }
    [System.Serializable] public class FloatEvent : UnityEvent<float> { }
    [System.Serializable] public class GameObjectEvent : UnityEvent<GameObject> { }
    [System.Serializable] public class RectTransformEvent : UnityEvent<RectTransform> { }
}
