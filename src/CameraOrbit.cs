using UnityEngine;

public class CameraOrbit : MonoBehaviour {
	public Transform target;
	private Transform transformRef;
	public float speed = 1.0f;
	
	// Use this for initialization
	void Start () {
		transformRef = transform;
		transformRef.LookAt(target.position);
	}
	
	// Update is called once per frame
	void Update () {
		// Speed is degrees per second: 1.0 circles once every 360 seconds.
		transformRef.RotateAround(target.position, Vector3.up, Time.deltaTime * speed);
	}
}
