/*
 * Returns true on every counterMax-th Increment and starts over from zero. With the default of 3,
 * calls return false, false, true.
 */
using UnityEngine;

public class AdCounter : MonoBehaviour {
    public int counter;
    public int counterMax = 3;
   
    public bool Increment() {
        counter++;
        if (counter >= counterMax) {
            Reset();
            return true;
        }
        else {
            return false;
        }
    }

    void Reset() {
        counter = 0;
    }
}
