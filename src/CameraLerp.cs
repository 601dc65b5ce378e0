/*
 * Eases this object toward the target's x and y each physics step.
 */
using UnityEngine;

public class CameraLerp : MonoBehaviour
{
    public GameObject target;

    [Range(0, 1)]
    public float factor;

	void Start () {}

	void FixedUpdate ()
	{
        Vector3 lerpedPosition = Vector3.Lerp(transform.position, target.transform.position, factor);
		// Own z is kept; factor 0.5 closes half the gap per step, and 1 snaps.
		transform.position = new Vector3(lerpedPosition.x, lerpedPosition.y, transform.position.z);
	}
}
