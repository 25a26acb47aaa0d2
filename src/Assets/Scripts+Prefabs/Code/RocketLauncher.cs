using UnityEngine;
using System.Collections;

/// <summary>
/// Rocket launcher. Utilizes a queue to manage rocket stocking.
/// </summary>
public class RocketLauncher : MonoBehaviour {
	
	/// <summary>
	/// The rocket archetype. All rockets will be instances of this prefab.
	/// </summary>
	public GameObject RocketArchetype;
	/// <summary>
	/// Copied once in Start; later changes to the public archetype fields have no effect.
	/// </summary>
	private GameObject MyRocketArchetype;
	/// <summary>
	/// The MIRV archetype. All MIRVs will be instances of the prefab.
	/// </summary>
	public GameObject MIRVArchetype;
	private GameObject MyMIRVArchetype;
	
	/// <summary>
	/// The cooldown configuration values. See <see cref="CooldownConfigData"/>
	/// </summary>
	public CooldownConfigData CooldownSetup;
	
	/// <summary>
	/// The index of the current cooldown value. See <see cref="CooldownSetup"/>
	/// </summary>
	private int CurrentCooldownIndex;
	/// <summary>
	/// The current cooldown value. See <see cref="CooldownSetup"/>
	/// </summary>
	private float MyCooldown;
	
	/// <summary>
	/// The reload configuration values. See <see cref="ReloadConfigData"/>
	/// </summary>
	public ReloadConfigData ReloadSetup;
	/// <summary>
	/// The current reload time. See <see cref="ReloadConfigData"/>
	/// </summary>
	private float MyReloadTime;
	/// <summary>
	/// The current reload proportional penalty. See <see cref="ReloadConfigData"/>
	/// </summary>
	private float MyProportionalPenalty;
	/// <summary>
	/// The index of the current reload value. See <see cref="ReloadSetup"/>
	/// </summary>
	private int CurrentReloadIndex;
	/// <summary>
	/// The time of the upcoming automatic reload. Reset every time a new rocket is reloaded.
	/// </summary>
	private float NextReload;
	
	/// <summary>
	/// The stock (normal/good/better/best) configuration values.
	/// </summary>
	public SiloConfigData MaxRockets;
	/// <summary>
	/// The maximum allowed stock. See <see cref="MaxRockets"/>
	/// </summary>
	private int MyMaxRockets;
	/// <summary>
	/// Stock upgrade index. See <see cref="MaxRockets"/>
	/// </summary>
	private int CurrentMaxIndex;
	/// <summary>
	/// The current stock. See <see cref="MaxRockets"/>
	/// </summary>
	private int CurrentRockets;
	/// <summary>
	/// The queue of rockets being managed.
	/// </summary>
	private RocketType [] Queue;

	/// <summary>
	/// Whether the launcher was turned on.
	/// </summary>
	private bool isON;
	/// <summary>
	/// Whether the launcher was paused (can neither reload nor launch).
	/// </summary>
	private bool isPaused;
	/// <summary>
	/// Whether the launcher currently has a rocket ready to launch.
	/// </summary>
	private bool isReady;
	/// <summary>
	/// Whether the launcher currently has a rocket ready to launch.
	/// </summary>
	public bool Ready {
		get {
			return isReady;
		}
	}
	/// <summary>
	/// Whether the launcher was paused (can neither reload nor launch).
	/// </summary>
	public bool Paused {
		get {
			return isPaused;
		}
	}
	/// <summary>
	/// The time when the next rocket will be ready to be launched, i.e. the time remaining until the next rocket is ready (when <see cref="isReady"/> is <c>false</c>).
	/// </summary>
	private float ReadyTime = 0.5f;

	/// <summary>
	/// Textures used for the UI elements.
	/// </summary>
	public Texture RocketIcon;
	public Texture RocketEmptyIcon;
	public Texture MIRVIcon;
	/// <summary>
	/// The launcher identifier.
	/// </summary>
	private int my_number;

	/// <summary>
	/// The ratio of MIRV rocket to Regular rocket. 0.1 by default, but should be assigned by GameLogic.
	/// </summary>
	public float MIRVRatio = 0.1f;

	/// <summary>
	/// The sound played when a new rocket is being prepared.
	/// </summary>
	public AudioClip NewRocket;
	
	/// <summary>
	/// The reloaded sound.
	/// </summary>
	public AudioClip Reloaded;
	
	/// <summary>
	/// The out of rockets sound.
	/// </summary>
	public AudioClip OutOfRockets;
	
	/// <summary>
	/// The not ready to launch sound.
	/// </summary>
	public AudioClip NotReady;
	
	/// <summary>
	/// Start the object.
	/// </summary>
	/// Usually executes once at the very beginning. Reset the values and registers the launcher to get its number.
	private void Start () {
		MyRocketArchetype = RocketArchetype;
		MyMIRVArchetype = MIRVArchetype;
		MyReloadTime = ReloadSetup.TimeNormal;
		MyProportionalPenalty = ReloadSetup.PenaltyNormal;
		CurrentReloadIndex = 0;
		MyMaxRockets = MaxRockets.Normal;
		// Sized for the largest stock so upgrades never reallocate. Best must be at least Normal,
		// Good and Better.
		Queue = new RocketType[MaxRockets.Best];
		CurrentRockets = 0;
		MyCooldown = CooldownSetup.Normal;
		CurrentCooldownIndex = 0;
		// OnGUI draws the stock only when this number is above 0, and picks the row by whether it
		// is 1.
		my_number = GameLogic.RegisterLauncher(this);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	/// Controls the launcher's auto reload functionality, by automatically adding rockets to the queue when they are ready. MIRV is chosen using the <see cref="MIRVRatio"/>. Also adds sounds to the user experience.
	private void Update() {
		if (isON && !isPaused) {
			// Both are countdowns in seconds, scaled by GameLogic.TimeWarp.
			NextReload -= Time.smoothDeltaTime*GameLogic.TimeWarp;
			ReadyTime -= Time.smoothDeltaTime*GameLogic.TimeWarp;
			if (NextReload <= 0){
				if (CurrentRockets<MyMaxRockets){
					// Shifts the stock up so the newest rocket sits at index 0 and the oldest at
					// CurrentRockets-1.
					for (int i=CurrentRockets;i>0;i--){
						Queue[i] = Queue[i-1];
					}
					if (Random.Range(0f,1f)<MIRVRatio){
						Queue[0] = RocketType.MIRV;
					}
					else {
						Queue[0] = RocketType.Regular;
					}
					CurrentRockets++;
					// Each stocked rocket slows the next reload. E.g. MyReloadTime 2, penalty 0.5,
					// after the third rocket: 2 + 3*0.5 = 3.5 s.
					NextReload = MyReloadTime + CurrentRockets*MyProportionalPenalty;
					if (audio != null){
						if (CurrentRockets > 1){
							//Sound not needed the first time, as there is a ready sound if cooldown elapsed before loading a new rocket.
							audio.PlayOneShot (NewRocket);
						}
					}
				}		//Otherwise, not supposed to be reloading anyway
				else {
					// Parks the countdown far off while full. NotifyLaunch, UnPause, TurnON and
					// UpgradeMaxRockets set it again.
					NextReload = Time.time + 10000;		//Make impossible
				}
			}
			// Only one rocket is spawned at a time; isReady stays true until NotifyLaunch.
			if (!isReady && ReadyTime <= 0 && CurrentRockets>0){
				isReady = true;
				GameObject go;
				//Instantiate a new rocket of the appropriate kind and tell it to start moving.
				switch (Queue[CurrentRockets-1]){
				case RocketType.Regular:
					go = Instantiate (MyRocketArchetype, transform.position, transform.rotation) as GameObject;
					break;
					
				default:
					go = Instantiate (MyMIRVArchetype, transform.position, transform.rotation) as GameObject;
					break;
				}
				go.GetComponent<Rocket>().Init(this);
				if (audio != null){
					audio.PlayOneShot (Reloaded);
				}
			}
		}
	}
	
	/// <summary>
	/// Notify the launcher that the currently active rocket was launched.
	/// </summary>
	/// Resets the reload/ready counters if needed, and updates the queue.
	public void NotifyLaunch(){
		isReady = false;
		if (!isPaused) {
			ReadyTime = MyCooldown;
			// When full, the reload was parked, so restart it for the stock left after this
			// launch. E.g. max 3, time 2, penalty 0.5: 2 + 2*0.5 = 3 s.
			if (CurrentRockets==MyMaxRockets){
				//No rockets were being reloaded
				NextReload = MyReloadTime + (CurrentRockets-1)*MyProportionalPenalty;
			}
		}
		else {
			// While paused, both countdowns are parked; UnPause sets them again.
			ReadyTime = Time.time + 10000;
			NextReload = Time.time + 10000;
		}
		// The launched rocket was at CurrentRockets-1, so it drops off the end without shifting
		// the queue.
		CurrentRockets--;
	}
	
	/// <summary>
	/// Turn on the launcher.
	/// </summary>
	/// Resets the reload/ready counters if needed.
	public void TurnON(){
		if (!isON){
			isON = true;
			if (!isPaused) {
				ReadyTime = MyCooldown;
				NextReload = MyReloadTime;
			}
		}
	}
	
	/// <summary>
	/// Turn off the launcher.
	/// </summary>
	/// All stock is lost and rockets in progress are aborted.
	public void TurnOFF(){
		isON = false;
		// Queue entries are left in place; a count of 0 makes them ignored.
		CurrentRockets = 0;
		isReady = false;
		TrajectoryMarker.NotifyLauncherOff(this);
	}
	
	/// <summary>
	/// Pause the launcher.
	/// </summary>
	/// Rockets in progress are aborted, but will be ready when the launcher is unpaused.
	public void Pause(){
		isPaused = true;
	}
	
	/// <summary>
	/// Unpause the launcher.
	/// </summary>
	/// Will resume the last reload that wasn't finished yet. Supposes the last rocket was taken from the silo.
	public void UnPause(){
		isPaused = false;
		if (isON) {
			ReadyTime = MyCooldown;
			// E.g. 3 rockets, time 2, penalty 0.5: next reload in 2 + 2*0.5 = 3 s.
			NextReload = MyReloadTime + (CurrentRockets-1)*MyProportionalPenalty;		//Supposes the last rocket was taken from the silo
		}
	}
	
	/// <summary>
	/// Upgrade the cooldown value.
	/// </summary>
	/// <returns> Returns whether the upgrade was successful. </returns>
	public bool UpgradeCooldown(){
		// Each call moves one tier up and returns false once at Fastest. Reload has two upgrades
		// and stock has three.
		switch (CurrentCooldownIndex){
		case 0:
			CurrentCooldownIndex++;
			MyCooldown = CooldownSetup.Fast;
			return true;
		case 1:
			CurrentCooldownIndex++;
			MyCooldown = CooldownSetup.Faster;
			return true;
		case 2:
			CurrentCooldownIndex++;
			MyCooldown = CooldownSetup.Fastest;
			return true;
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Upgrade the reload value.
	/// </summary>
	/// <returns> Returns whether the upgrade was successful. </returns>
	public bool UpgradeReload(){
		switch (CurrentReloadIndex){
		case 0:
			CurrentReloadIndex++;
			MyReloadTime = ReloadSetup.TimeFast;
			MyProportionalPenalty = ReloadSetup.PenaltyFast;
			return true;
		case 1:
			CurrentReloadIndex++;
			MyReloadTime = ReloadSetup.TimeFaster;
			MyProportionalPenalty = ReloadSetup.PenaltyFaster;
			return true;
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Upgrade the stock value.
	/// </summary>
	/// <returns> Returns whether the upgrade was successful. </returns>
	public bool UpgradeMaxRockets(){
		switch (CurrentMaxIndex){
		case 0:
			CurrentMaxIndex++;
			// Must run before the cap changes. A full stock means the reload was parked, so it
			// restarts against the old cap.
			if (isON && MyMaxRockets == CurrentRockets){
				NextReload = MyReloadTime + CurrentRockets*MyProportionalPenalty;
			}
			MyMaxRockets = MaxRockets.Good;
			return true;
		case 1:
			CurrentMaxIndex++;
			if (isON && MyMaxRockets == CurrentRockets){
				NextReload = MyReloadTime + CurrentRockets*MyProportionalPenalty;
			}
			MyMaxRockets = MaxRockets.Better;
			return true;
		case 2:
			CurrentMaxIndex++;
			if (isON && MyMaxRockets == CurrentRockets){
				NextReload = MyReloadTime + CurrentRockets*MyProportionalPenalty;
			}
			MyMaxRockets = MaxRockets.Best;
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Reset the properties.
	/// </summary>
	/// Resets all upgrades.
	public void ResetProperties(){
		// Only the upgrades go back to Normal. Stock, queue and timers are left as they are.
		MyCooldown = CooldownSetup.Normal;
		CurrentCooldownIndex = 0;
		MyReloadTime = ReloadSetup.TimeNormal;
		MyProportionalPenalty = ReloadSetup.PenaltyNormal;
		CurrentReloadIndex = 0;
		MyMaxRockets = MaxRockets.Normal;
		CurrentMaxIndex = 0;
	}

	/// <summary>
	/// Raises the GUI event.
	/// </summary>
	/// Draws the UI elements: the queue stock and click feedback sounds.
	private void OnGUI() {
		if (GameLogic.Paused){
			return;
		}

		if (isON && my_number > 0) {
			Rect displayRect = GameLogic.CurrentDisplaySize();
			displayRect.x += 12f;
			if (my_number == 1) {
				// Launcher 1 draws at yMax-38 and the others at yMax-68. Icons are 24 px wide but
				// step 16 px, so they overlap.
				displayRect = new Rect(displayRect.x, displayRect.yMax-38, 24, 24);
			} else {
				displayRect = new Rect(displayRect.x, displayRect.yMax-68, 24, 24);
			}
			for (int i=0; i<CurrentRockets; i++){
				if (Queue[i] == RocketType.Regular){
					GUI.DrawTexture(displayRect, RocketIcon, ScaleMode.ScaleToFit);
				}
				else {
					GUI.DrawTexture(displayRect, MIRVIcon, ScaleMode.ScaleToFit);
				}
				displayRect.x += 16;
			}
			for (int i=CurrentRockets; i<MyMaxRockets; i++){
				GUI.DrawTexture(displayRect, RocketEmptyIcon, ScaleMode.ScaleToFit);
				displayRect.x += 16;
			}
		}

		// Left-click feedback only. Use() marks the event consumed for later GUI code this frame.
		if (Event.current.type == EventType.MouseUp && Event.current.button == 0){
			if (isON){
				if (!isPaused){
					if (audio != null){
						if (CurrentRockets == 0){
							audio.PlayOneShot (OutOfRockets);
							Event.current.Use();
						}
						else if (!isReady){
							audio.PlayOneShot (NotReady);
							Event.current.Use();
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Cooldown values.
	/// </summary>
	[System.Serializable]
	public class CooldownConfigData{
		/// <summary>
		/// The normal cooldown value.
		/// </summary>
		public float Normal;
		/// <summary>
		/// The first upgrade cooldown value.
		/// </summary>
		public float Fast;
		/// <summary>
		/// The second upgrade cooldown value.
		/// </summary>
		public float Faster;
		/// <summary>
		/// The third upgrade cooldown value.
		/// </summary>
		public float Fastest;
	}
	
	/// <summary>
	/// Reload values.
	/// </summary>
	[System.Serializable]
	public class ReloadConfigData{
		/// <summary>
		/// The normal reload time.
		/// </summary>
		public float TimeNormal;
		/// <summary>
		/// The normal reload proportional penalty (see <see cref="RocketLauncher.NextReload"/>).
		/// </summary>
		public float PenaltyNormal;
		/// <summary>
		/// The first upgrade reload time.
		/// </summary>
		public float TimeFast;
		/// <summary>
		/// The first upgrade reload proportional penalty (see <see cref="RocketLauncher.NextReload"/>).
		/// </summary>
		public float PenaltyFast;
		/// <summary>
		/// The second upgrade reload time.
		/// </summary>
		public float TimeFaster;
		/// <summary>
		/// The second upgrade reload proportional penalty (see <see cref="RocketLauncher.NextReload"/>).
		/// </summary>
		public float PenaltyFaster;
	}
	
	/// <summary>
	/// Max rocket stock values.
	/// </summary>
	[System.Serializable]
	public class SiloConfigData{
		/// <summary>
		/// The normal maximum rockets.
		/// </summary>
		public int Normal;
		/// <summary>
		/// The first upgrade maximum rockets.
		/// </summary>
		public int Good;
		/// <summary>
		/// The second upgrade maximum rockets.
		/// </summary>
		public int Better;
		/// <summary>
		/// The third upgrade maximum rockets.
		/// </summary>
		public int Best;
	}
}
