using UnityEngine;

public class TransformSinMovement : MonoBehaviour
{
	/*
	The object with this attached will bop either up or down

	speed:				speed of traversal
	amplitude:			1/2 peak to valley distance
	*/
	public float speed = 1f;
	public float amplitude = .1f;

	private Transform transform;
	private Vector3 startPosition;

	void Start ()
	{
		transform = GetComponent<Transform> ();
		startPosition = transform.position;
	}

	void LateUpdate ()
	{
		// X follows other movers; y and z stay pinned to the start, so this overrides any other
		// vertical motion.
		transform.position = new Vector3 (transform.position.x, startPosition.y + (Mathf.Sin (Time.time * speed) * amplitude), startPosition.z);
	}
}
