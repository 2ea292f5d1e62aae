/*
 * Invokes a UnityEvent on the frame a chosen key goes down. Begin adds a new component and wires
 * the key and callback from code.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventOnKeyDown : MonoBehaviour {
    public KeyCode Key;
    public UnityEvent Event = new UnityEvent();

    public static EventOnKeyDown Begin(GameObject obj, KeyCode key, System.Action ev) {
        var c = obj.AddComponent<EventOnKeyDown>();
        SYLELIX.Util.SetListener(c.Event, ev);
        c.Key = key;
        return c;
    }

    void Update() {
        if (Input.GetKeyDown(Key)) {
            Event.Invoke();
        }
    }
}
