/*
 * Rocks the object about its z axis each frame by a sine-shaped angle, with amplitude, frequency
 * and sign optionally randomized once at Start.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {
	public float Amplitude;
	public float AmplitudeSpread;
	public float Frequency;
	public float FrequencySpread;
	public bool RandomizeAmplitude;
	public bool RandomizeFrequency;
	public bool RandomizeDirection;
	
	private Quaternion _InitialRotation;
	private float _StartTime;
	
	// Use this for initialization
	private void Start () {
		_InitialRotation = transform.rotation;
		_StartTime = Time.time;
		
		if (RandomizeFrequency){
			Frequency += Random.Range (-FrequencySpread, FrequencySpread);
		}
		if (RandomizeAmplitude){
			Amplitude += Random.Range (-AmplitudeSpread, AmplitudeSpread);
		}
		if (RandomizeDirection){
			// A 50% chance to negate Amplitude flips which way the swing starts.
			if (Random.Range (0f, 1f) >= 0.5f){
				Amplitude = -Amplitude;
			}
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update () {
		// Reset first so Rotate does not accumulate; the angle stays within ±Amplitude degrees.
		transform.rotation = _InitialRotation;
		transform.Rotate (0, 0, Mathf.Sin (Frequency*(Time.time-_StartTime))*Amplitude);
	}
}
