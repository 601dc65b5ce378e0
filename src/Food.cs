/*
 * Edible object: each mange call heals the eater for one fixed step, burns the same time off
 * lifetime, and destroys the whole GameObject once lifetime runs out.
 */
using UnityEngine;

public class Food : MonoBehaviour {
    public float lifetime = 3;
    public float healPerSecond = 4;

	// Use this for initialization
	void Start () {
	
	}

    public void mange(GameObject target)
    {
        target.GetComponent<CompletePlayerController>().heal(healPerSecond * Time.fixedDeltaTime);
        lifetime -= Time.fixedDeltaTime;

        if (lifetime <= 0)
        {
            Destroy(this.gameObject);
        }
    }
	
}
