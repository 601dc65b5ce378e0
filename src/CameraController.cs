/*
 * Holds this object at its starting offset from the background, reapplied every frame.
 */
using UnityEngine;

public class CameraController : MonoBehaviour 
{
	public GameObject background;
	Vector3 offset;

	void Start () 
	{
		if (background != null)
		{
			offset = transform.position - background.transform.position;
		}
	}

	/// <summary>
	/// Runs after Update, so it follows the background's final position.
	/// </summary>
	void LateUpdate () 
	{
		if (background != null) 
		{
			transform.position = background.transform.position + offset;
		}
	}
}
