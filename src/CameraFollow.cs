/*
 * Keeps the main camera at its starting offset from this object, easing toward that position every
 * frame with SmoothDamp.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
	[SerializeField] 
	float smoothTime = 0.1f;

	Vector3 offset;
	Vector3 velocity;

	void Start()
	{
		offset = Camera.main.transform.position - transform.position;
	}

	void Update()
	{
		Camera.main.transform.position = Vector3.SmoothDamp(Camera.main.transform.position, transform.position + offset, ref velocity, smoothTime);
	}
}
