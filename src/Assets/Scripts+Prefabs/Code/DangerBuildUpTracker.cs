using UnityEngine;

public class DangerBuildUpTracker {
	public const float PITCH_MULTIPLIER = 1.05946f;		// 1.05946 is 2 to the power of 1/12
	
	private static int _numCurrentSources;
	private static int _numMaxSources;
	
	/// <summary>
	/// Adds an explosion while in struggle. This returns the pitch value you should use in your audio source in order to do the build up effect!
	/// </summary>
	/// <returns>The source (the pitch value you should use).</returns>
	public static float AddSource(){
		_numCurrentSources++;
		_numMaxSources++;
		return Mathf.Pow (PITCH_MULTIPLIER, _numMaxSources-1);
	}

	/// <summary>
	/// Removes a source from the build up tracker. Returns true only if this was the last source, so you can do cleanup stuff to reset the audio.
	/// </summary>
	/// <returns><c>true</c>, if the removed source was the last one; <c>false</c> otherwise.</returns>
	public static bool RemoveSource(){
		_numCurrentSources--;

		if (_numCurrentSources == 0){
			_numMaxSources = 0;
			return true;
		}
		return false;
	}

}
