/*
 * Sways the object each frame along x and y as sine waves around its Start position, while z stays
 * fixed.
 */
using UnityEngine;

public class Oscillator : MonoBehaviour {
	public Vector2 Frequency;
	public Vector2 Amplitude;
	private Vector3 _InitialPosition;
	// Use this for initialization
	void Start () {
		_InitialPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		// Time.time is game time, so the phase does not restart at Start.
		transform.position = new Vector3(_InitialPosition.x + Mathf.Sin(Time.time*Frequency.x)*Amplitude.x,
		                                 _InitialPosition.y + Mathf.Sin(Time.time*Frequency.y)*Amplitude.y,
		                                 _InitialPosition.z);
	}
}
