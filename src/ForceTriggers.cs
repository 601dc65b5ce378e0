/*
 * Turns every Collider2D on this object and its children into a trigger when it wakes.
 */
using UnityEngine;

public class ForceTriggers : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        foreach (Collider2D col in this.GetComponentsInChildren<Collider2D>())
        {
            col.isTrigger = true;
        }
	}

}
