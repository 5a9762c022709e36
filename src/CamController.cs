/*
 * Keeps the camera at its starting offset from the player, catching up only once the player leaves
 * a dead zone around that spot.
 */
using UnityEngine;

public class CamController : MonoBehaviour {

	Transform _target;
	Vector3 _delta;
	public float speed = 0.1f;
	public Vector2 threshold = new Vector2(2, 2);

	void Start() {
		_target = FindObjectOfType<Player>().transform;
		_delta = transform.position - _target.position;
	}

	void Update() {
		_target = FindObjectOfType<Player>().transform;
		Vector3 delta = _target.position + _delta - transform.position;
		// threshold.y bounds the z offset; while both offsets stay inside the zone the camera
		// stays still.
		if (Mathf.Abs(delta.x) > threshold.x || Mathf.Abs(delta.z) > threshold.y) {
			transform.position = Vector3.Slerp (transform.position, _target.position + _delta, Time.deltaTime * speed);
		}
	}

}
