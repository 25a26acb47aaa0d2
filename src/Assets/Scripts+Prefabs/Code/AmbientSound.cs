using UnityEngine;

/// <summary>
/// Layers ambient tracks that fade in and out on timers measured from the last switch between
/// peaceful and struggle, keeping the playing tracks at the same sample position.
/// </summary>
public class AmbientSound : MonoBehaviour {
	[System.Serializable]
	public struct AudioLevels{
		public AudioSource Source;
		public float MaxVolume;
		public float Delay;
		public float Duration;
		public float StruggleDelay;
		public float StruggleDuration;
		public float FadeInTime;
		public float FadeOutTime;
		public bool ActiveWhenPeaceful;
		public bool ActiveOnStruggle;
	}
	
	public AudioLevels[] Levels;
	private AudioSourceState[] _LevelStates;
	private enum AudioSourceState{
		NotYet,
		FadeIn,
		On,
		FadeOut,
		Off
	}
	
	public float AlreadyPeacefulAtStartTime;
	
	
	private float _LastStateChange;
	private bool _isPeaceful = true;
	private int _LastSampleCount;
	
	private void Start () {
		// Negative so the level starts as if peace began AlreadyPeacefulAtStartTime seconds ago.
		// E.g. 5 with Delay 3 and Duration 10: at time 0 the elapsed time is 5, so that level
		// starts On at full volume with no fade.
		_LastStateChange = -AlreadyPeacefulAtStartTime;
		// Parallel to Levels, so Levels must not change length after Start.
		_LevelStates = new AudioSourceState[Levels.Length];
		for (int i=0; i<_LevelStates.Length; i++){
			if ((Time.time-_LastStateChange)<Levels[i].Delay){
				_LevelStates[i] = AudioSourceState.NotYet;
			}
			else if ((Time.time-_LastStateChange)<Levels[i].Delay+Levels[i].Duration){
				//Will be ON (start ON)
				_LevelStates[i]= AudioSourceState.On;
				Levels[i].Source.volume = Levels[i].MaxVolume;
				Levels[i].Source.Play();
			}
			else {
				_LevelStates[i] = AudioSourceState.Off;
			}
		}
	}
	
	private void Update () {
		int i;
		int j;
		if (GameLogic.isPeaceful != _isPeaceful){
			if (_isPeaceful){		//Peaceful->No longer peaceful
				j=0;
				for (;j<Levels.Length;j++){
					// If some level is On, re-arm finished levels that play on struggle and cancel
					// pending ones that don't.
					if (_LevelStates[j] == AudioSourceState.On){	//This one's ON
						for (i=0; i<Levels.Length; i++){
							if (_LevelStates[i] == AudioSourceState.Off && Levels[i].ActiveOnStruggle){
								_LevelStates[i] = AudioSourceState.NotYet;		//Reset to no longer peaceful state.
							}
							else if (_LevelStates[i] == AudioSourceState.NotYet && !Levels[i].ActiveOnStruggle){
								_LevelStates[i] = AudioSourceState.Off;
							}
						}
						break;
					}
				}
				// No level was On, so every pending level is cancelled and none is re-armed. No
				// track starts for this struggle.
				if (j==Levels.Length){		//None was ON during peaceful state
					j--;
					for (;j>=0;j--){		//Turn off all without timer
						if (_LevelStates[j] == AudioSourceState.NotYet){
							_LevelStates[j] = AudioSourceState.Off;
						}
					}
				}
				_isPeaceful = false;
			}
			else {		//No longer peaceful->Peaceful
				for (i=0; i<Levels.Length; i++){
					if (_LevelStates[i] == AudioSourceState.Off && Levels[i].ActiveWhenPeaceful){
						_LevelStates[i] = AudioSourceState.NotYet;		//Reset to no longer peaceful state.
					}
					else if (_LevelStates[i] == AudioSourceState.NotYet && !Levels[i].ActiveWhenPeaceful){
						_LevelStates[i] = AudioSourceState.Off;
					}
				}
				_isPeaceful = true;
			}
			// Every Delay, Duration and fade window below is measured from this moment.
			_LastStateChange = Time.time;		//Necessary to start fade-in effects after a delay.
		}
		
		if (_isPeaceful){
			for (i=0; i<Levels.Length; i++){
				if (_LevelStates[i] == AudioSourceState.NotYet && (Time.time>=_LastStateChange+Levels[i].Delay)){
					Levels[i].Source.volume = 0;
					j=0;
					// Copies the position of the first other playing source so the layers stay
					// aligned.
					for (; j<_LevelStates.Length; j++){			//Look for a running sound track
						if (j != i && Levels[j].Source.isPlaying){
							Levels[i].Source.timeSamples = Levels[j].Source.timeSamples;	//match current one to it
							break;
						}
					}
					if (j>=_LevelStates.Length){
						// No other source is playing, so resume from where the last track stopped.
						Levels[i].Source.timeSamples = _LastSampleCount;			//All inactive, start from the one we saved
					}
					Levels[i].Source.Play();
					_LevelStates[i] = AudioSourceState.FadeIn;
				}
			
				else if (_LevelStates[i] == AudioSourceState.FadeIn){
					if (Time.time<_LastStateChange+Levels[i].Delay+Levels[i].FadeInTime){			//We're fading in
						// Lerp by deltaTime/FadeInTime eases towards MaxVolume without reaching
						// it. The else branch snaps to MaxVolume once the window ends.
						Levels[i].Source.volume = Mathf.Lerp (Levels[i].Source.volume, Levels[i].MaxVolume, Time.deltaTime/Levels[i].FadeInTime);
					}
					else {									//We're done fading in
						Levels[i].Source.volume = Levels[i].MaxVolume;
						_LevelStates[i] = AudioSourceState.On;			//Full volume
					}
				}
				else if (_LevelStates[i] == AudioSourceState.On){
					if (Time.time>=_LastStateChange+Levels[i].Delay+Levels[i].Duration){		//We've been ON enough, start fading out
						// FadeOutTime is the per-second lerp factor here, and also the window
						// length in seconds in the FadeOut check below.
						Levels[i].Source.volume = Mathf.Lerp (Levels[i].Source.volume, 0, Levels[i].FadeOutTime*Time.deltaTime);
						_LevelStates[i] = AudioSourceState.FadeOut;
					}
				}
				else if (_LevelStates[i] == AudioSourceState.FadeOut){
					if (Time.time<=_LastStateChange+Levels[i].Delay+Levels[i].Duration+Levels[i].FadeOutTime){	//We're fading out
						Levels[i].Source.volume = Mathf.Lerp (Levels[i].Source.volume, 0, Levels[i].FadeOutTime*Time.deltaTime);
					}
					else {														//We're done fading out
						_LevelStates[i]= AudioSourceState.Off;		//Nothing to worry about
						// Saved before Stop so the next track to start with nothing playing
						// continues from here.
						_LastSampleCount = Levels[i].Source.timeSamples;		//Save last position for loop
						Levels[i].Source.Stop();
					}
				}
			}
		}
		else {
			for (i=0; i<Levels.Length; i++){
				// Mirrors the peaceful branch with StruggleDelay and StruggleDuration. The fade
				// times are shared by both states.
				if (_LevelStates[i] == AudioSourceState.NotYet && (Time.time>=_LastStateChange+Levels[i].StruggleDelay)){
					Levels[i].Source.volume = 0;
					j=0;
					for (; j<_LevelStates.Length; j++){			//Look for a running sound track
						if (j != i && Levels[j].Source.isPlaying){
							Levels[i].Source.timeSamples = Levels[j].Source.timeSamples;	//match current one to it
							break;
						}
					}
					if (j>=_LevelStates.Length){
						Levels[i].Source.timeSamples = _LastSampleCount;			//All inactive, start from the one we saved
					}
					Levels[i].Source.Play();
					_LevelStates[i] = AudioSourceState.FadeIn;
				}
				
				else if (_LevelStates[i]  == AudioSourceState.FadeIn){
					if (Time.time<_LastStateChange+Levels[i].StruggleDelay+Levels[i].FadeInTime){			//We're fading in
						Levels[i].Source.volume = Mathf.Lerp (Levels[i].Source.volume, Levels[i].MaxVolume, Time.deltaTime/Levels[i].FadeInTime);
					}
					else {									//We're done fading in
						Levels[i].Source.volume = Levels[i].MaxVolume;
						_LevelStates[i] = AudioSourceState.On;			//Full volume
					}
				}
				else if (_LevelStates[i] == AudioSourceState.On){
					if (Time.time>=_LastStateChange+Levels[i].StruggleDelay+Levels[i].StruggleDuration){		//We've been ON enough, start fading out
						Levels[i].Source.volume = Mathf.Lerp (Levels[i].Source.volume, 0, Levels[i].FadeOutTime*Time.deltaTime);
						_LevelStates[i] = AudioSourceState.FadeOut;
					}
				}
				else if (_LevelStates[i] == AudioSourceState.FadeOut){
					if (Time.time<=_LastStateChange+Levels[i].StruggleDelay+Levels[i].StruggleDuration+Levels[i].FadeOutTime){	//We're fading out
						Levels[i].Source.volume = Mathf.Lerp (Levels[i].Source.volume, 0, Levels[i].FadeOutTime*Time.deltaTime);
					}
					else {														//We're done fading out
						_LevelStates[i]= AudioSourceState.Off;		//Nothing to worry about
						_LastSampleCount = Levels[i].Source.timeSamples;		//Save last position for loop
						Levels[i].Source.Stop();
					}
				}
			}
		}
	}
}
