using UnityEngine;
using System;

public class GameLogic: MonoBehaviour {

	// ---- CONSTANTS ---------------
	private const int	COLLISION_POOL_SIZE			= 8;
	private const int	NUM_CITY_EXPLOSIONS			= 8;
	private const float CITY_EXPLOSION_DELAY		= 0.175f;
	private const int	MAX_CONCURRENT_BURSTS		= 16;
	private const float AMBIENT_FADE_IN_TIME		= 5.0f;
	private const float	AMBIENT_FADE_OUT_TIME		= 1.5f;
	private const float AMBIENT_FADE_OUT_URGENT_TIME= 0.75f;
	private const float	MINPEACE					= 3.0f;
	private const float	DESIRED_MIN_AMBIENT_DURATION = 5.0f;
	// ---- CONSTANTS ---------------
	
	
	// ---- PRIVATE STATIC DATA ---------------
	private static DestructiblePlanet		MyEarth	= null;	// The planet that the game revolves around
	private static GameObject 				MyAtmosphere	= null;	// Just the edge of what is considered "Atmosphere", for Mushroom cloud effect
	private static City						MyCity	= null; // The city under threat
	private static Shield					MyShield = null; // The shield
	private static GameLogic 				Singleton	= null;	// The only instance of this class
	private static GameState				MyState = GameState.MainMenu; //The current game state
	private static InGameState				MyInGameState = InGameState.Default; // The current in-game state
	private static Vector2					MyPointerPosition = new Vector2(0,0); // Mouse position in terms of world coordinates
	private static RocketLauncher 			MyLauncher	= null;	// The launcher that belongs to the city
	private static bool						_TrajectoryValid = true;// Just a copy of what the launcher sets
	private static Vector2					CityPosition;			// The city's position in game world coordinates
	private static float					CityDangerRadius_sq;	// When overlapping with Earth or City, how deep into the collider do you have to be before it counts as genuine
	private static Asteroid[]				RecentlyDestroyedAsteroids = new Asteroid[COLLISION_POOL_SIZE];
	private static Rocket[]					RecentlyDestroyedRockets = new Rocket[COLLISION_POOL_SIZE];
	private static int						RDA_count = 0;
	private static int 						RDR_count = 0;
	private static bool 					isPaused	= false;
	private static int						BurstSemaphore = 0;
	private static float					NextClearSkyTime = 100000f;
	private static float					ClearSkyBonusEndTime = 0;
	private static float					ClearSkyBackToNormalTime = 0;
	private static float					LastHitTime = 0;
	private static int						ComboMeter = 0;
	private static float					SatelliteRestoreTime = 0;
	private static bool						hasSatelliteCover = false;
	private static int						CurrentSwarmSize = 0;
	private static int						MyScore	= 0;
	private static int						MyHighScore = 0;
	private static float					_TimeGameStarted;
	private static int						KillCounter;
	private static int						num_CurrentlyOnScreen;
	private static int						num_Upgrades = 0;
	private static int						CurrentNumberOfWarheads = 1;
	private static float[]					CityExplosionTimes = new float[NUM_CITY_EXPLOSIONS];
	private static int						next_CityExplosion = -1;
	private static bool						_isOutOfBounds = false;
	// ---- PRIVATE STATIC DATA ---------------
	
	
	// ---- PUBLIC STATIC DATA ---------------

	public static DestructiblePlanet Earth{
		get{
			return MyEarth;
		}
	}
	
	public static GameObject Atmosphere{
		get {
			return MyAtmosphere;
		}
	}
	
	// The current state
	public static GameState State{ 
		get{
			return MyState;
		}
	}
	
	// Returns the cursor position in world coordinates
	public static Vector2 PointerPosition{
		get {
			return MyPointerPosition;
		}
	}
	
	// The launcher says if its normally ready to fire (which is different than fully charged up)
	public static bool LauncherReady{
		get{
			if(MyLauncher == null ) return false;
			return MyLauncher.Ready;
		}
	}
	
	// When the aiming line is outside the play area, it's not valid and won't activate the laser cannon.
	public static bool TrajectoryValid{
		get {
			return _TrajectoryValid;
		}
	}
	
	// Is the game paused?
	public static bool Paused{
		get {
			return isPaused;
		}
	}
	
	// A global multiplier for time, for slow-mo effects
	public static float TimeWarp{
		get{
			// Falls back to 1.0 before the singleton exists.
			if(Singleton != null ) return Singleton.CurrentTimeWarp;
			return 1.0f;
		}
	}
	
	public static float UnadjustedTimeWarp{
		get {
			if( Singleton != null) return Singleton.MasterTimeWarp;
			return 1.0f;
		}
	}
	
	// The play area bounding box (retrieved from the collider attached to the given object)
	public static GameObject PlayArea{
		get {
			return MyPlayArea;
		}
	}
	
	// The screen bounding box (retrieved from the collider attached to the given object)
	public static GameObject ScreenBoundary{
		get {
			return MyScreenBoundary;
		}
	}
	
	// Friction is applied to the rigidbody of the rocket
	public static float RocketFriction {
		get {
			return MyRocketFriction;
		}
	}
	
	// Friction is applied to the rigidbody of the asteroid
	public static float AsteroidFriction {
		get {
			return MyAsteroidFriction;
		}
	}
	
	public static int SwarmSize{
		get {
			return CurrentSwarmSize;
		}
	}
	
	public static int Score {
		get {
			return MyScore;
		}
	}
	
	public static int HighScore {
		get {
			return MyHighScore;
		}
	}
	
	public static int NextPowerUp {
		get {
			return MyNextPowerUp;
		}
	}
	
	public static float PowerUpProgress {
		get {
			// Fraction of the way from the last power-up threshold to the next. Example: last
			// 2500, next 7500 and score 5000 give 0.5.
			return (float)(MyScore - MyLastPowerUp)/(MyNextPowerUp - MyLastPowerUp);
		}
	}
	
	public static float SplittingChance{
		get {
			return Singleton.DifficultyLevels[CurrentDifficulty].SplittingMeteorChance;
		}
	}
	
	public static int NumberOfWarheads{
		get {
			return CurrentNumberOfWarheads;
		}
	}
	
	public static bool CityExplosionDone{
		get {
			return next_CityExplosion < 0;
		}
	}
	
	public static bool isOutOfBounds{
		get {
			return _isOutOfBounds;
		}
	}
	
	public static float GameTime { 
		get {
			// While playing this is the time since Init; otherwise it stays frozen at game over
			// minus Init.
			if(MyState == GameState.InGame)
				return Time.time - LastInitTime;
			return LastGameOverTime - LastInitTime;
		}
	}
	
	public static bool isInterrupted{
		get{
			return ( MyInGameState == InGameState.PowerUp || isPaused );
		}
	}
	
	public static bool isPeaceful{
		get {
			// Escaping asteroids don't count as threats, and a running swarm is never peaceful.
			return Asteroid.Count - Asteroid.EscapingCount == 0 && !(MyInGameState == InGameState.Swarm);
			}
	}
	
	// ---- PUBLIC STATIC DATA  ---------------

	// ---- INSPECTOR SETTABLE DATA ---------------


	[Serializable]
	public class PhysicsSetup{
		public float TimeWarp = 1.5f;
		public float RocketFriction = 0.2f;
		public float AsteroidFriction = 0.05f;
	}
	public PhysicsSetup PhysicsSettings;
	private static float MyRocketFriction;
	private static float MyAsteroidFriction;
	
	[Serializable]
	public class GameplayParameters{
		public float ClearSkyDelay = 0.5f; // This is so Rockets and Explosions have this long to finish before an asteroid appears on screen again
		public float ClearSkyDelayWhenPlanetHit = 3.0f;
		public float InitialIntensityThreshold = 70;
		public float IntensityThresholdIncrement = 10;
		public float ClearSkyDuration = 1;
		public float ClearSkyTimeWarp = 0.5f;
		public float ClearSkyEndSequenceDuration = 2;
		public float PowerUpSelectTimeWarp = 0.1f;
		public int PowerUpNumberOfOptions = 3;
		public int ClearSkyThreshold = 100;
		public float DangerClose = 0.25f;
		public float ComboSequenceMaxSpread = 0.5f; //seconds
		public float SatelliteRestoreDelay = 2.0f;
		public int MinUpgradesBeforeSwarm = 2;
		public int SwarmSize = 6;
		public int SwarmIncrement = 1;
		public float EruptionRadius = 1.5f;
		public float MinLavaRockDistFromOrigin = 0.5f;
	}
	public GameplayParameters Gameplay;
	
	[Serializable]
	public class ScoringSetup{
		public int		CloseCall = 50;
		public float	CloseCallDistance = 1.5f;
		public int		Atmospheric = 100;
		public int		Orbital = 200;
		public int		HighOrbit = 300;
		public int		Antipodal = 500;
		public float	AntipodeAngle = 120;
		public int		SwarmIncrement = 100;
		public int		SmallTarget = 100;
		public int		Chase = 300;
		public int		PenaltyTargetTokenReward = 10;
		public int		ClearSkyBonus = 1000;
		public int		PowerUpInitialPrice = 2500;
		public int		PowerUpPriceIncrement = 2500;
	}
	public ScoringSetup Scoring;
	
	public BonusData Bonuses;
	private static int MyNextPowerUp = 0;
	private static int MyLastPowerUp = 0;
	
	// Official game version number
	public string VersionNumber;

	// The visible play area game object whose collider is the play area
	public GameObject GamePlayArea;
	private static GameObject MyPlayArea; 
	
	// The main visible screen boundary visible game object
	public GameObject MainScreenBoundary;
	private static GameObject MyScreenBoundary;
	
	// For the "Lava Burst" Incident (just for the creation of new instances), it's used by the mechanics proper to spawn the lava instance 
	public GameObject LavaBurstArchetype;
	
	[Serializable]
	public class AsteroidGeneratorSet{
		public AsteroidGenerator[] Members;
	}
	public AsteroidGeneratorSet[] GeneratorLevels;
	private static int CurrentGeneratorLevel;
	private int num_Generators = 0;
	
	private AsteroidGenerator[] CandidatesON;
	private AsteroidGenerator[] CandidatesOFF;
	private static AsteroidGenerator[] BurstGenerators;
	private static int _numBurstGenerators = 0;
	
	[Serializable]
	public class DifficultySetting{
		public int Threshold;
		public int MinGeneratorsOn;
		public int MaxGeneratorsOn;
		public int MaxLevelAllowed;
		public float SplittingMeteorChance;
		public float BaseSwarmRisk;
	}
	public DifficultySetting[] DifficultyLevels;
	private static int CurrentDifficulty;
	
	[Serializable]
	public class RandomizationSettings{
		public float CityHitTolerance = 5.0f;
		public float TimeStep = 5;
		public int MaxRampUp = 1;
		public float OnProbability = 0.3f;
		public float OffProbability = 0.7f;
	}
	public RandomizationSettings Randomization;
	
	public SatelliteManager Satellites;
	
	private CitiesConfig 	MyCitiesConfig;
	// ---- INSPECTOR SETTABLE DATA ---------------
	
	
	// ---- PRIVATE NON-STATIC DATA  ---------------
	private bool			RapidStart = true;
	private float			MyCityHitTolerance;
	private float			MyRandomizationStep;
	private float			NextRandomization;
	private int				MyMaxRampup;
	private static float	MyClearSkyDelay;
	private static float 	MyClearSkyPlanetHitDelay;
	private static float	_AudioListenerRealValue;
	
	// The total number of asteroids on screen (used to decide to when to turn the generators on and off)
	private static float 	CurrentIntensity;
	private static float 	LastIntensityReached;
	private static float	CurrentIntensityThreshold;
	private int				num_CurrentlyOn;
	private static bool		SpecialSequenceInProgress = false;
	private static int		SwarmIndex = 0; // generator of the swarm
	private static int		numSwarmPiecesDestroyed = 0;
	
	private static bool		_isDangerLow;
	private static bool 	_isDangerMax;
	
	private GameLogicHUD	MyHUD;
	private MenuSystem		MyMenu;
	private HighScore		MyHighScoreList;
	
	private float			CurrentTimeWarp;
	private float			MasterTimeWarp;
	private static bool 	_VolumeTrackingInitialised = false;
	
	private static float 		LastInitTime = 0;
	private static float		LastGameOverTime = 0;
	// ---- PRIVATE NON-STATIC DATA  ---------------

	// ---- MONOBEHAVIOUR INHERITED STATIC FUNCTIONS  ---------------
	
	// Initialisation mechanics
	private void Awake(){
		
		// ---- VARIABLE INITIALIZATION ----
		
		//the live score default is 0 each game
		SetScore(0); 
		
		num_CurrentlyOnScreen = 0;
		
		// base
		Singleton = this;
		CurrentTimeWarp = MasterTimeWarp;
		
		// copy settings into static variables for easier access
		MyPlayArea						= GamePlayArea;
		MyScreenBoundary				= MainScreenBoundary;
		MyRocketFriction				= PhysicsSettings.RocketFriction;
		MyAsteroidFriction				= PhysicsSettings.AsteroidFriction;
		MyRandomizationStep				= Randomization.TimeStep;
		MyMaxRampup						= Randomization.MaxRampUp;
		MyClearSkyDelay					= Gameplay.ClearSkyDelay;
		MyClearSkyPlanetHitDelay		= Gameplay.ClearSkyDelayWhenPlanetHit;
		MyCityHitTolerance				= Randomization.CityHitTolerance;
		CurrentIntensityThreshold		= Gameplay.InitialIntensityThreshold;
		CurrentSwarmSize				= Gameplay.SwarmSize;
		hasSatelliteCover				= false;
		
		// Calculate the maximum number of asteroid generators that can be in use at once, based on how many are assigned
		for(int i = 0; i < GeneratorLevels.Length; i++){
			num_Generators += GeneratorLevels[i].Members.Length;
		}
		// This is used to build the candidate arrays for swithing each generator on or off
		CandidatesON		= new AsteroidGenerator[num_Generators];
		CandidatesOFF		= new AsteroidGenerator[num_Generators];
		BurstGenerators		= new AsteroidGenerator[MAX_CONCURRENT_BURSTS];
		_numBurstGenerators	= 0;
		
		MyCitiesConfig					= GetComponent<CitiesConfig>();
		
		// Make sure the HighScore object is created and that the maximum top high Score if set as a variable
		MyHighScoreList					= new HighScore();
		MyHighScore						= MyHighScoreList.GetScore(0);
		
		// the number of warheads should be reset to 1 on first awake
		CurrentNumberOfWarheads = 1;
		// ---- VARIABLE INITIALIZATION ----
		Bonuses.Init();
	}
	
	// Let other components, which rely on the contents being copied from the inspector to the variables, initialize themselves
	private void Start(){
		MyHUD							= GetComponent<GameLogicHUD>();
		MyMenu							= GetComponent<MenuSystem>(); 
	}
	
	// Update is called once per frame
	private void Update () {
		
		// next_CityExplosion of -1 means no sequence is running. At most one explosion fires per
		// frame, each jittered up to half a unit around the city.
		if( next_CityExplosion >= 0 && Time.time >= CityExplosionTimes[next_CityExplosion] ){
			Explosion(MyCity.transform.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f),UnityEngine.Random.Range(-0.5f, 0.5f), 0), ExplosionType.Circle);
			// sometimes repeat
			next_CityExplosion++;
			
			if(next_CityExplosion >= NUM_CITY_EXPLOSIONS){
				next_CityExplosion = -1;
				MyCity.renderer.enabled = false;
				Singleton.MyHUD.NotifyEvent(CitiesConfig.CHELYABINSK_NAME + " " + Singleton.MyCitiesConfig.Destroyed.Forms[CitiesConfig.CHELYABINSK_GRAMMAR_FORM], 0, MyCity.transform.position + new Vector3(0.75f, 0.075f, 0f));
			}
		}
		
		// While paused, the real listener volume is stashed once and the listener muted. The flag
		// records that a stashed value waits to be restored. If the volume is already 0, nothing
		// is stashed.
		if(isPaused && AudioListener.volume != 0){
			_AudioListenerRealValue = AudioListener.volume;
			_VolumeTrackingInitialised = true;
			AudioListener.volume = 0;
		}else
		if(!isPaused && _VolumeTrackingInitialised){ 
			// The volume is restored only if it differs. Otherwise the flag stays set and the
			// pointer branch below restores it.
			if(AudioListener.volume != _AudioListenerRealValue){
				_VolumeTrackingInitialised = false;
				AudioListener.volume = _AudioListenerRealValue;
			}
		}
		
		if(MyState != GameState.InGame)
			return;
		
		if(!isPaused){
			// A pointer outside the window freezes time and mutes without entering pause, and
			// coming back restores both. This only runs while not paused, so it never overrides
			// the pause menu's timeScale.
			if(Input.mousePosition.x > Screen.width 
			|| Input.mousePosition.x < 0
			|| Input.mousePosition.y < 0
			|| Input.mousePosition.y > Screen.height
			){
				Time.timeScale = 0;
				_isOutOfBounds = true;
				if(!_VolumeTrackingInitialised) {
					_AudioListenerRealValue = AudioListener.volume;
					_VolumeTrackingInitialised = true;
					AudioListener.volume = 0;
				}
			}else{
				Time.timeScale = 1;
				_isOutOfBounds = false;
				if(_VolumeTrackingInitialised) {
					_VolumeTrackingInitialised = false;
					AudioListener.volume = _AudioListenerRealValue;
				}
			}
		}else{
			_isOutOfBounds = false;
		}
		
		if(MyInGameState == InGameState.Default){
			if(num_CurrentlyOnScreen == 0){
				if(Time.time >= NextClearSkyTime && AsteroidGenerator.NumSwarms <= 0){ // cant have a clear sky when there is a swarm sequence
					CurrentIntensity = 0;
					// The power-up check comes before the clear sky. If InitPowerUp switches to
					// the PowerUp state, the branch below is skipped and InitPowerUp pays the
					// bonus itself. If no power-ups are left, the state stays Default and the
					// normal clear sky runs.
					if(MyScore >= MyNextPowerUp ||		// naturally hit power up threshold
					( ClearSkyApplicable() && MyScore + ClearSkyBonusValue() >= MyNextPowerUp ) // clear sky bonus pushes past the power up threshold
					) {
						InitPowerUp();
					}
					if(MyInGameState == InGameState.Default && ClearSkyApplicable() ){
						ClearSkyBonusEndTime = Time.time + Gameplay.ClearSkyDuration;
						ClearSkyBackToNormalTime = ClearSkyBonusEndTime + Gameplay.ClearSkyEndSequenceDuration;
						CurrentTimeWarp = Gameplay.ClearSkyTimeWarp;
						ApplyScore ( RewardType.ClearSky );
						MyInGameState = InGameState.ClearSky;
					}
				}
				
			}else{
				// While asteroids are on screen this time keeps being pushed forward, so a clear
				// sky needs MyClearSkyDelay seconds with none on screen.
				NextClearSkyTime = Time.time + MyClearSkyDelay;
				
				// Intensity grows with the square root of the on-screen count. Example: 4
				// asteroids for 1 s at time warp 1.5 add 2 × 1 × 1.5 = 3.
				CurrentIntensity += Mathf.Sqrt(num_CurrentlyOnScreen) * Time.smoothDeltaTime * TimeWarp;
				
				if(CurrentIntensity > LastIntensityReached){ // checkpoint save for intensity high
					LastIntensityReached = CurrentIntensity;
				}
			}
			
			if(num_CurrentlyOn > 0 ){
				// Reaching the intensity threshold or the power-up score shuts every generator, so
				// the screen can empty and a clear sky or power-up can follow. While a swarm runs,
				// generators keep randomizing instead.
				if( LastIntensityReached >= CurrentIntensityThreshold || MyScore >= MyNextPowerUp ){ // don't thin out a swarm
					if( AsteroidGenerator.NumSwarms <= 0 ){
						for(int i = 0; i < GeneratorLevels.Length; i++){ // Not checking for what level they are on because they all go down
							for(int j = 0; j < GeneratorLevels[i].Members.Length;j++){
								GeneratorLevels[i].Members[j].TurnOFF(false);
							}
						}
						num_CurrentlyOn = 0;
					}else{
						if(Time.time >= NextRandomization){
							Randomize();
							NextRandomization = Time.time + MyRandomizationStep;
						}
					}
				}else{
					if(Time.time >= NextRandomization){
						Randomize();
						NextRandomization = Time.time + MyRandomizationStep;
					}
				}
			} else {
				if(Time.time >= NextRandomization){
					Randomize();
					NextRandomization = Time.time + MyRandomizationStep;
				}
			}
			
		}else
		if(MyInGameState == InGameState.ClearSky){
			if(Time.time >= ClearSkyBonusEndTime){
				if(Time.time >= ClearSkyBackToNormalTime){
					CurrentTimeWarp		= MasterTimeWarp;
					ClearSkyBonusEndTime = 0; 
					// A far-future time disables clear sky until an asteroid appears on screen and
					// the Default branch resets it.
					NextClearSkyTime	= Time.time + 10000;
					// A swarm follows a clear sky only if the intensity threshold was met, the
					// screen is empty and enough upgrades were taken. The threshold rises either
					// way.
					if(LastIntensityReached >= CurrentIntensityThreshold && num_CurrentlyOnScreen == 0
					&& num_Upgrades >= Gameplay.MinUpgradesBeforeSwarm) {

						InitializeSwarm(); 
						MyHUD.InitializeSwarm();
					}else{
						MyInGameState = InGameState.Default;
					}
					CurrentIntensityThreshold += Gameplay.IntensityThresholdIncrement; // Values for the Clear Sky condition bonus to be relevant
					LastIntensityReached = 0;
					
				}else{
					// Time warp ramps back over the end sequence as t goes from 0 to 1. Example: a
					// 2 s sequence with 0.5 s left gives t = 0.75.
					CurrentTimeWarp = Mathf.Lerp(Gameplay.ClearSkyTimeWarp, MasterTimeWarp, 1 - (ClearSkyBackToNormalTime - Time.time) / Gameplay.ClearSkyEndSequenceDuration);
				}
			}
		}else
		if(MyInGameState == InGameState.PostPowerUp){ // The clear sky bonus doesn't work like a normal clear sky, so it would seem bogged during the power up - but the bonus belongs to this process, hence this should be split into a different sub-sequence of that same state
			if(Time.time >= ClearSkyBonusEndTime){
				if(Time.time >= ClearSkyBackToNormalTime){
					CurrentTimeWarp		= Singleton.MasterTimeWarp;
					ClearSkyBonusEndTime = 0; 
					NextClearSkyTime	= Time.time + 10000;
					MyInGameState = InGameState.Default;
					
					CurrentIntensityThreshold += Gameplay.IntensityThresholdIncrement; // Values for the Clear Sky condition bonus to be relevant
					LastIntensityReached = 0;
					// Subsequent clear skies will also reward. 
				}else{
					CurrentTimeWarp = Mathf.Lerp(Gameplay.ClearSkyTimeWarp, MasterTimeWarp, 1 - (ClearSkyBackToNormalTime - Time.time) / Gameplay.ClearSkyEndSequenceDuration);
				}
			}
		}else
		if(MyInGameState == InGameState.PowerUp){
		}else
		if(MyInGameState == InGameState.Swarm){
		}
		
		if(Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape) ){
			// pause
			if(!isPaused){
				isPaused = true;
				Time.timeScale = 0;
				MyMenu.GoToPaused();
			}
		}
		// SatelliteRestoreTime of 0 means no restore is pending. One satellite comes back per
		// delay until RestoreSatellite returns false.
		if( Time.time >= SatelliteRestoreTime && SatelliteRestoreTime != 0){
			if(Satellites.RestoreSatellite()){
				SatelliteRestoreTime = Time.time + Gameplay.SatelliteRestoreDelay;
			}else{
				SatelliteRestoreTime = 0;
			}
		}
		if(hasSatelliteCover ) {
			if(Satellites == null || !Satellites.hasCover(MyCity.transform.position) ){
				MyHUD.UpdateSatelliteCover(false);
				hasSatelliteCover = false;
			}
		}else{
			if( Satellites != null && Satellites.hasCover(MyCity.transform.position) ){
				MyHUD.UpdateSatelliteCover(true);
				hasSatelliteCover = true;
			}
		}
	}
	
	private void OnApplicationFocus(bool has_focus){	
		// Losing focus mid-game pauses as if the player had pressed P.
		if(!has_focus && !isPaused && MyState == GameState.InGame){
			isPaused = true;
			Time.timeScale = 0;
			MyMenu.GoToPaused();
		}
	}
	// ---- MONOBEHAVIOUR INHERITED STATIC FUNCTIONS  ---------------
	
	// ---- STATIC FUNCTIONS FOR INTER-OBJECT COMMUNICATION ---------------
	
	// Should be temporary, something better is required
	public static int RegisterLauncher(RocketLauncher new_launcher){
		// Only launchers with a RocketArchetype count and return 1. The first of those is kept and
		// later ones are ignored.
		if(new_launcher.RocketArchetype != null){
			if(MyLauncher == null){ // because both are best on prefabs
				MyLauncher = new_launcher;
			}
			return 1;
		}
		return 0;
	}

	// Notify the mechanics about the cursor location
	public static void ReportPointerPosition(float x, float y){
		MyPointerPosition.x = x;
		MyPointerPosition.y = y;
	}
	
	// Notify the game logic about the existence of the main planet, where it's positioned, and how big it is. Useful for other objects to access several calculations without having to accomodate for it in their own components. 
	public static void RegisterPlanet(DestructiblePlanet new_planet){
		MyEarth = new_planet;
		MyAtmosphere = new_planet.Atmosphere;
	}

	// Notify the game logic about the city under threat
	public static void RegisterCity(City new_city, Vector2 city_pos, float danger_radius){
		MyCity = new_city;
		CityPosition = city_pos;
		// Stored squared so IsHittingCity compares without a square root.
		CityDangerRadius_sq = danger_radius * danger_radius;
	}
	
	public static void CityDestroyed(City city_destr){

		if(city_destr == MyCity && MyState == GameState.InGame){
			for(int i = 0; i < NUM_CITY_EXPLOSIONS; i++){
				// Times are i * 0.175 s plus up to ±0.0525 s of jitter. The windows never overlap,
				// so the times stay increasing as Update consumes them in order. Example: the
				// eighth lands about 1.225 s after destruction.
				CityExplosionTimes[i] = Time.time + CITY_EXPLOSION_DELAY * (i + UnityEngine.Random.Range(-0.3f, 0.3f));
			}
			next_CityExplosion = 0;
			
			// State changes to GameOver before GameOver() runs, so a second report of the same
			// destruction fails the check above.
			MyState = GameState.GameOver;
			Singleton.GameOver();
		}
	}
	
	// Notofy the game logic about the existence of the shield and its interface
	public static void RegisterShield(Shield new_shield){
		MyShield = new_shield;
	}
	
	// When the game starts normally, or when a new game begins. This sets up the state values and each object's first initialisation
	public void Init(){
		if(MyLauncher != null){
			MyLauncher.ResetProperties();
			MyLauncher.TurnON();
			MyLauncher.UnPause();
		}
		MyCity.Reset();
		MyShield.Reset(0);
		MyState = GameState.InGame;
		MyInGameState = InGameState.Default;
		RapidStart = true;
		SpecialSequenceInProgress = false;
		CurrentGeneratorLevel = 1;
		CurrentDifficulty = 0;
		CurrentTimeWarp = MasterTimeWarp;
		num_CurrentlyOn = 0;
		num_CurrentlyOnScreen = 0;
		Singleton.Randomize();
		NextRandomization = Time.time + MyRandomizationStep;
		KillCounter = 0;
		SetScore(0);
		NextClearSkyTime = Time.time + 100000;
		CurrentIntensity = 0;
		LastIntensityReached = 0;
		CurrentIntensityThreshold = Gameplay.InitialIntensityThreshold;
		MyCitiesConfig.Reset();
		LastInitTime = Time.time;
		//Power Up Event Thresholds
		MyNextPowerUp = Scoring.PowerUpInitialPrice;
		MyLastPowerUp = 0;
		//Bonuses that are stacked from power up choices should be stripped for a new game.
		num_Upgrades = 0;
		CurrentNumberOfWarheads = 1;
		Bonuses.Reset();
		Satellites.Reset();
		MyHUD.UpdateSatelliteCover(true);
		MyHUD.UpdateSeismicAlert(false);
		CurrentSwarmSize = Gameplay.SwarmSize;
		BurstSemaphore = 0;
		_TimeGameStarted = Time.time;
	}
	
	// When the game returns to the media menu or restarts a new game, this is a second initialisation pass, ONLY initialising things that might have been altered DURING the gameplay. It's different from the initial initialisation in that instead of initialising the state of each object, it restores it on all the MODIFIED objects. 
	public void DeInit(){
		if(MyLauncher != null){
			MyLauncher.ResetProperties();
			MyLauncher.TurnOFF();
		}
		for(int i = 0; i < GeneratorLevels.Length; i++){ // Not checking for what level they are on because they all go down
			for(int j = 0; j < GeneratorLevels[i].Members.Length;j++){
				GeneratorLevels[i].Members[j].TurnOFF(true);
			}
		}
		// TurnOFF(true) must remove the generator through NotifyBurstGeneratorDestroyed and shrink
		// _numBurstGenerators, or this loop never ends.
		while(_numBurstGenerators > 0){
			BurstGenerators[0].TurnOFF(true); // also reduces the value of _numBurstGenerators
		}
		num_CurrentlyOn = 0;
		num_CurrentlyOnScreen = 0;
		MyEarth.Reset(); // redraw for next game
		MyShield.Reset(0); // re-off for next game
		CurrentTimeWarp = MasterTimeWarp;
		next_CityExplosion = -1;
		MyCity.renderer.enabled = true;
		Time.timeScale = 1f;
		isPaused = false;
		SatelliteRestoreTime = 0;
		hasSatelliteCover = false;
	}
	
	// When the city under threat has been destroyed
	public void GameOver(){
		if(MyLauncher != null){
			MyLauncher.ResetProperties();
			MyLauncher.TurnOFF();
		}
		
		for(int i = 0; i < GeneratorLevels.Length; i++){ // Not checking for what level they are on because they all go down
			for(int j = 0; j < GeneratorLevels[i].Members.Length;j++){
				GeneratorLevels[i].Members[j].TurnOFF(false);
			}
		}
		num_CurrentlyOn = 0;
		
		LastGameOverTime = Time.time;
		int where_it_appear = MyHighScoreList.CheckScore(MyScore);
		KongregateHandler.ReportScore(MyScore, _isDangerLow, _isDangerMax );
		if(where_it_appear >= 0){
			MyMenu.GoToHighScorePrompt(where_it_appear, MyScore);
		}else{
			MyMenu.GoToGameOver();
		}
		
		// Survival time is reported only when it is positive.
		if(LastGameOverTime > _TimeGameStarted)
			KongregateHandler.ReportSurvivalTime(LastGameOverTime - _TimeGameStarted, _isDangerLow, _isDangerMax);
	}
	
	// The game quit pause menu triggers the game state in the mechanics to change to main menu
	public static void NotifyPauseQuit(){
		MyState = GameState.MainMenu;
		isPaused = false;
		Time.timeScale = 1;
		Singleton.DeInit();
	}
	
	// When unpausing from the pause screen, the timeScale variable has to be reset - otherwise fully and partially charged weapons projectiles will remain halted until the left mouse button is clicked again
	public static void NotifyPauseEnd(){
		if(isPaused){
			isPaused = false;
			Time.timeScale = 1;
		}
	}
	
	// Adds the score to the highscore list if the high score menu is on and a name is provided. They've aready been sorted beforehand, but this assures correct procedure is respected.
	public void AssignScoreToName(string new_name){
		MyHighScoreList.AddScore(MyScore, new_name);
	}
	
	// This function is called in the midst of a new Game is beginning to fill out and initialise the high score interface prior to showing it to the player. 
	// Had to be made into a method instead of a simple getter because of out attributes being output names.
	public int GetHighScoreList(out int[] scores, out string[] names){
		return MyHighScoreList.GetHighScoreList(out scores, out names);
	}
	
	// Picks generators to switch on and off, within the limits of the current difficulty
	private void Randomize(){
		int i;
		int k;
		int next_on = 0;
		int next_off = 0;
		
		// Once accumulated intensity reaches the threshold, the current set of generators is left
		// as it is.
		if( CurrentIntensity >= CurrentIntensityThreshold){
			return;
		}

		// The first call after Init takes every generator of the allowed levels as a candidate and
		// skips the probability rolls. The ramp-up cut below still trims them.
		if( num_CurrentlyOn == 0 && RapidStart){ // Only true the first time
			for(i = 0; i < CurrentGeneratorLevel; i++){
				for(int j = 0; j < GeneratorLevels[i].Members.Length; j++){
					CandidatesON[next_on++] = GeneratorLevels[i].Members[j];
				}
			}
			RapidStart = false;
		}else{
			for(i = 0; i < CurrentGeneratorLevel; i++){
				for(int j = 0; j < GeneratorLevels[i].Members.Length; j++){
					if(!GeneratorLevels[i].Members[j].is_ON ){ // It's OFF, so it might turn ON
						if(UnityEngine.Random.Range(0f,1f) < Randomization.OnProbability){
							CandidatesON[next_on++] = GeneratorLevels[i].Members[j];
						}
					}else{ 					// It's ON, so it might turn OFF
						if(UnityEngine.Random.Range(0f,1f) < Randomization.OffProbability){
							CandidatesOFF[next_off++] = GeneratorLevels[i].Members[j];
						}
					}
				}
			}
		}
		
		// the previous conditional statements may have assigned too many candidates on, cut down to randomly selected instances
		if( next_on - next_off > MyMaxRampup){ // No major spikes allowed
			// At most MyMaxRampup net new generators are allowed per step, so random ON candidates
			// are dropped by swapping each with the last and shortening the list. Example: 5 on
			// and 1 off with a ramp-up of 1 gives 5 - 1 - 1 = 3 removals, leaving 2 on and 1 off
			// for a net gain of 1.
			int pre_on		= next_on - next_off - MyMaxRampup;
			for(i = 0; i < pre_on; i++){
				k = UnityEngine.Random.Range(0, next_on);
				CandidatesON[k] = CandidatesON[next_on - 1];
				CandidatesON[next_on - 1] = null;
				--next_on;
			}
		}
		
		// the possiblility of too many generators being on should be addressed separately from randomly selected, instance-swapping operations above
		if( num_CurrentlyOn + next_on - next_off > DifficultyLevels[CurrentDifficulty].MaxGeneratorsOn){ // Hard cap
			// Only ON candidates can be dropped here, so the cut is capped at next_on. If
			// generators already on exceed MaxGeneratorsOn, the total stays above the cap this
			// step. Example: 6 on, 2 new, 1 off and a max of 5 gives min(2, 6 + 2 - 1 - 5) = 2, so
			// nothing new is switched on.
			int pre_off		= Mathf.Min( next_on, num_CurrentlyOn + next_on - next_off - DifficultyLevels[CurrentDifficulty].MaxGeneratorsOn);
			for(i = 0; i < pre_off; i++){
				k = UnityEngine.Random.Range(0, next_on);
				CandidatesON[k] = CandidatesON[next_on - 1];
				CandidatesON[next_on - 1] = null;
				--next_on;
			}
		}else
		if(num_CurrentlyOn + next_on - next_off < DifficultyLevels[CurrentDifficulty].MinGeneratorsOn){ // Hard cap
			// Below the floor, pending OFF candidates are kept on instead. At most next_off can be
			// spared, so the floor may still be missed until later steps switch more on.
			int pre_on		= Mathf.Min( next_off, DifficultyLevels[CurrentDifficulty].MinGeneratorsOn - (num_CurrentlyOn + next_on - next_off));
			for(i = 0; i < pre_on; i++){
				k = UnityEngine.Random.Range(0, next_off);
				CandidatesOFF[k] = CandidatesOFF[next_off - 1];
				CandidatesOFF[next_off - 1] = null;
				--next_off;
			}
		}
		
		// Turn-ons happen before the swarm roll so the roll picks among generators just switched
		// on. Turn-offs come last, after that candidate list has been used.
		for(i = 0; i < next_on; i++){
			CandidatesON[i].TurnON();
			++num_CurrentlyOn;
		}
		
		// Re-randomize the Swarm Chance
		if(next_on > 0 && DifficultyLevels[CurrentDifficulty].BaseSwarmRisk > 0){
			if(UnityEngine.Random.Range(0f,1f) <= DifficultyLevels[CurrentDifficulty].BaseSwarmRisk ){
				i = UnityEngine.Random.Range(0, next_on);
				if(CandidatesON[i].Mode != SpawnMode.SwarmAutoSwitch){
					CandidatesON[i].SetMode(SpawnMode.SwarmAutoSwitch);
					MyHUD.InitializeSwarm();
				}
			}
		}
		
		for(i = 0; i < next_off; i++){
			CandidatesOFF[i].TurnOFF(false);
			--num_CurrentlyOn;
		}
	}

	private void InitializeSwarm(){
		int k = 0; 
		SwarmIndex = 0;
		int i = 0;
		
		// The flat index of the chosen generator is built from the member counts of all levels
		// before CurrentGeneratorLevel - 1, plus the random member. CurrentGeneratorLevel must be
		// at least 1 and no more than GeneratorLevels.Length.
		for(; i < (CurrentGeneratorLevel - 1); i++){
			SwarmIndex += GeneratorLevels[i].Members.Length;
		}
		k = GeneratorLevels[i].Members.Length;
		int j = UnityEngine.Random.Range(0, k);
		SwarmIndex += j;
		
		GeneratorLevels[i].Members[j].SetMode( SpawnMode.Swarm);
		GeneratorLevels[i].Members[j].TurnON();
		++num_CurrentlyOn;
		
		numSwarmPiecesDestroyed = 0;
		MyInGameState = InGameState.Swarm;
	}
	
	/// <summary>
	/// Each collision is reported by both objects. The first report is parked in a
	/// recently-destroyed pool, and the second finds its partner there and does the scoring,
	/// splitting and explosion once. Pools are emptied in LateUpdate, so both reports must arrive
	/// in the same frame to pair up.
	/// </summary>
	public static void NotifyAsteroidDestroyed(Asteroid me, GameObject other){
		// find the rocket that own it
		for(int i = 0; i < RDR_count; i++){
			if(RecentlyDestroyedRockets[i].gameObject == other){
				if(me.OnScreen ){
					--num_CurrentlyOnScreen;
				}
				if(MyState == GameState.InGame){
					ApplyScore(me.gameObject.transform.position, Vector3.Angle(RecentlyDestroyedRockets[i].CurrentVelocity, me.CurrentVelocity), me.isSmall, me.isSwarm, me.isPenalty );
				}
				if(me.isSplitting)
					me.SplitIntoFragments( ( me.gameObject.transform.position - other.transform.position ).normalized); // send it back with the same angle as the rocket that hit them, gravity could make things weird afterwards anyhow, and it'd be too complicated to work.
				Explosion((me.transform.position + other.transform.position)/2, ExplosionType.Circle);
				RecentlyDestroyedRockets[i] = RecentlyDestroyedRockets[RDR_count - 1];
				RecentlyDestroyedRockets[RDR_count - 1] = null;
				--RDR_count;
				
				if(SpecialSequenceInProgress || MyInGameState == InGameState.Swarm )
					CheckSwarmEnd();
				
				return;
			}
		}// no rocket pair for this asteroid - it's last forms of contact is the other previously destroyed asteroid
		// Asteroid on asteroid: both pieces split away from each other and a single explosion
		// marks the midpoint.
		for(int i = 0; i < RDA_count; i++){
			if(RecentlyDestroyedAsteroids[i].gameObject == other){
				if(me.OnScreen ){
					--num_CurrentlyOnScreen;
				}
				me.SplitIntoFragments((me.transform.position - other.transform.position).normalized);
				RecentlyDestroyedAsteroids[i].SplitIntoFragments((other.transform.position - me.transform.position).normalized);
				Explosion((me.transform.position + other.transform.position)/2, ExplosionType.Circle);
				RecentlyDestroyedAsteroids[i] = RecentlyDestroyedAsteroids[RDA_count - 1];
				RecentlyDestroyedAsteroids[RDA_count - 1] = null;
				--RDA_count;
				
				if(SpecialSequenceInProgress || MyInGameState == InGameState.Swarm )
					CheckSwarmEnd();
				
				return;
			}
		}

		// No partner was found, so this asteroid is parked for its partner to find. When
		// COLLISION_POOL_SIZE entries are already parked, the record is dropped and a later
		// partner report will not find it.
		if(RDA_count < COLLISION_POOL_SIZE){
			RecentlyDestroyedAsteroids[RDA_count++] = me;
		}
		
		// The on-screen count drops here, when the asteroid is parked, so the rocket side of the
		// pair does not decrement it again.
		if(me.OnScreen ){
			--num_CurrentlyOnScreen;
		}
		
		if(SpecialSequenceInProgress || MyInGameState == InGameState.Swarm )
					CheckSwarmEnd();
	}
	
	/// <summary>
	/// Counterpart of NotifyAsteroidDestroyed: if the asteroid reported first, the rocket side
	/// scores with the parked asteroid's flags; otherwise the rocket is parked.
	/// </summary>
	public static void NotifyRocketDestroyed(Rocket me, GameObject other){
		// find the asteroid that owns it
		if(other != null ){
			for(int i = 0; i < RDA_count; i++){
				if(RecentlyDestroyedAsteroids[i].gameObject == other){
					if(MyState == GameState.InGame){
						ApplyScore(other.transform.position, Vector3.Angle(me.CurrentVelocity, RecentlyDestroyedAsteroids[i].CurrentVelocity),  RecentlyDestroyedAsteroids[i].isSmall, RecentlyDestroyedAsteroids[i].isSwarm, RecentlyDestroyedAsteroids[i].isPenalty );
					}
					// nothing happens to the rocket, so no code for it
					if(RecentlyDestroyedAsteroids[i].isSplitting)
						RecentlyDestroyedAsteroids[i].SplitIntoFragments((other.transform.position - me.gameObject.transform.position).normalized);
					RecentlyDestroyedAsteroids[i] = RecentlyDestroyedAsteroids[RDA_count - 1];
					RecentlyDestroyedAsteroids[RDA_count - 1] = null;
					--RDA_count;
					Explosion((me.transform.position + other.transform.position)/2, ExplosionType.Circle);
					return;
				}
			}
			if(RDR_count < COLLISION_POOL_SIZE){
				RecentlyDestroyedRockets[RDR_count++] = me;
			}
		}else{
			// Reached only when other is null, meaning the rocket ended without a collision
			// partner and just explodes in place.
			Explosion(me.transform.position, ExplosionType.Circle);
		}
	}
	
	public static void NotifyShieldHit(GameObject hittee){
		Explosion(hittee.transform.position, ExplosionType.Circle);
	}
	
	public static void NotifySatelliteDestroyed(GameObject me, GameObject other){
		// start the restore timer if it isn't already running
		int cur_sat		= Singleton.Satellites.NotifySatelliteDestroyed();
		// The timer starts only when none is pending, since a running timer holds a time in the
		// future.
		if(cur_sat		>= Singleton.Satellites.NumberOfSatellites && SatelliteRestoreTime < Time.time ){
			SatelliteRestoreTime = Time.time + Singleton.Gameplay.SatelliteRestoreDelay;
		}
		if(other == null){
			Explosion(me.transform.position, ExplosionType.Circle);
		}else{
			Explosion((me.transform.position + other.transform.position)/2, ExplosionType.Circle);
		}
	}
	
	private static void AddSatellite(){
		Singleton.Satellites.MaximiseSatellites();
	}
	
	public static void NotifyPlanetHit(Vector3 where_hit, Vector2 direction, Vector3 origin, bool hit_by_rocket){
		int who_hit = Singleton.FindCity(where_hit);
		if(who_hit >= 0 && !Singleton.MyCitiesConfig.Cities[who_hit].Destroyed){
			DestroyCity(who_hit, where_hit, hit_by_rocket); // a city that has already been destroyed is not hit again
			// numDestroyed counts every city lost, and all-destroyed is reported exactly when it
			// reaches the list length.
			if(++Singleton.MyCitiesConfig.numDestroyed == Singleton.MyCitiesConfig.Cities.Length){
				KongregateHandler.ReportAllCitiesDestroyed();
			}
			KongregateHandler.ReportCitiesDestroyed(Singleton.MyCitiesConfig.numDestroyed);
		}
		
		// A planet hit delays the clear sky only in the Default state and outside the slowed end
		// sequence.
		if(Time.time >= ClearSkyBackToNormalTime && MyInGameState == InGameState.Default)
			NextClearSkyTime = Time.time + MyClearSkyPlanetHitDelay;
		
		// create a shockwave here
		Singleton.MyHUD.Tremor();
		
		// Rockets that hit the ground make a mushroom cloud, anything else a ground burst
		if(hit_by_rocket){
			Explosion(where_hit, ExplosionType.Mushroom);
		}else{
			Explosion(where_hit, ExplosionType.Circle_Ground);
		}
		
		if(MyState == GameState.InGame){
			// Distance is measured from the city's ground point, its position minus GroundOffset
			// along its up axis. A charged shield takes the hit instead.
			if( (Vector3.Magnitude(MyCity.transform.position - MyCity.transform.up * MyCity.GroundOffset - where_hit) <= Singleton.Gameplay.DangerClose) && !CheatMode.isInvulnerable ){
				if(MyShield.Charge > 0)
					MyShield.CollisionNotify(null); // Just consume some charge
				else
					CityDestroyed(MyCity);
			}else if(where_hit.magnitude <= Singleton.Gameplay.EruptionRadius){ // it's not enough for it to hit - it has to be close enough to the centre to be a valid Lava Burst trigger
				// Rocket impacts always qualify, while other objects must land at least
				// MinLavaRockDistFromOrigin from where they came from.
				if(hit_by_rocket || Vector3.Distance(where_hit, origin) >= Singleton.Gameplay.MinLavaRockDistFromOrigin ){ // Can't have it blow up from the blast time's overlap
					// The spawn point moves 0.2 units toward the planet centre, and the generator
					// is oriented with its up axis pointing outward.
					where_hit -= where_hit.normalized*0.2f;
					// With MAX_CONCURRENT_BURSTS bursts already active, the hit spawns nothing.
					if(_numBurstGenerators < MAX_CONCURRENT_BURSTS){
						BurstGenerators[_numBurstGenerators] = ( Instantiate(Singleton.LavaBurstArchetype, where_hit, Quaternion.LookRotation(Vector3.forward, where_hit) ) as GameObject).GetComponent<AsteroidGenerator>();
						BurstGenerators[_numBurstGenerators].SetMode( SpawnMode.Burst);
						BurstGenerators[_numBurstGenerators].TurnON();
						// BurstSemaphore counts running bursts. The seismic alert goes on at 0 to
						// 1, and NotifyBurstEnd turns it off at 1 to 0.
						if(BurstSemaphore == 0)
							Singleton.MyHUD.UpdateSeismicAlert(true);
						++BurstSemaphore;
						
						++_numBurstGenerators;
					}
				}
			}	
		}
	}
	
	private static void DestroyCity(int i, Vector3 where_hit, bool hit_by_rocket){
		if(State == GameState.InGame ){
			// Score changes only for rocket hits or friendly cities. Friends subtract PointValue
			// and others add it, while any other hit is just announced with 0.
			if( hit_by_rocket || Singleton.MyCitiesConfig.Cities[i].Status == CityStatus.Friend   ){
				Singleton.MyHUD.NotifyEvent(Singleton.MyCitiesConfig.Cities[i].Name + " " + Singleton.MyCitiesConfig.Destroyed.Forms[Singleton.MyCitiesConfig.Cities[i].GrammarForm], (Singleton.MyCitiesConfig.Cities[i].Status == CityStatus.Friend)?-Singleton.MyCitiesConfig.Cities[i].PointValue : Singleton.MyCitiesConfig.Cities[i].PointValue , where_hit );
				if(Singleton.MyCitiesConfig.Cities[i].Status == CityStatus.Friend){
					SetScore( MyScore - Singleton.MyCitiesConfig.Cities[i].PointValue );
				}else{
					SetScore( MyScore + Singleton.MyCitiesConfig.Cities[i].PointValue );
					}
			}else{
				Singleton.MyHUD.NotifyEvent(Singleton.MyCitiesConfig.Cities[i].Name + " " + Singleton.MyCitiesConfig.Destroyed.Forms[Singleton.MyCitiesConfig.Cities[i].GrammarForm], 0, where_hit );
			}
		}else{
			Singleton.MyHUD.NotifyEvent(Singleton.MyCitiesConfig.Cities[i].Name + " " + Singleton.MyCitiesConfig.Destroyed.Forms[Singleton.MyCitiesConfig.Cities[i].GrammarForm], 0, where_hit );
		}
		Singleton.MyCitiesConfig.Cities[i].Destroyed = true;
	}
	
	private static void DestroyTwoCities(){
		// c1 and c2 may be equal, in which case the Destroyed check skips the second, so one or
		// two cities fall.
		int c1 = UnityEngine.Random.Range(0, Singleton.MyCitiesConfig.Cities.Length);
		int c2 = UnityEngine.Random.Range(0, Singleton.MyCitiesConfig.Cities.Length);
				
		if(!Singleton.MyCitiesConfig.Cities[c1].Destroyed){
			// The city's world point is the main city's position rotated about the z axis by the
			// longitude difference from CHELYABINSK_LONGITUDE.
			DestroyCity(c1, Quaternion.AngleAxis(Singleton.MyCitiesConfig.Cities[c1].Longitude - CitiesConfig.CHELYABINSK_LONGITUDE, Vector3.forward) * MyCity.transform.position,true); // -61 to compensate
			Singleton.MyCitiesConfig.numDestroyed += 1;
		}
		if(!Singleton.MyCitiesConfig.Cities[c2].Destroyed){
			DestroyCity(c2, Quaternion.AngleAxis(Singleton.MyCitiesConfig.Cities[c2].Longitude - CitiesConfig.CHELYABINSK_LONGITUDE, Vector3.forward) * MyCity.transform.position,true);
			Singleton.MyCitiesConfig.numDestroyed += 1;
		}
		if(Singleton.MyCitiesConfig.numDestroyed == Singleton.MyCitiesConfig.Cities.Length){
			KongregateHandler.ReportAllCitiesDestroyed();
		}
		KongregateHandler.ReportCitiesDestroyed(Singleton.MyCitiesConfig.numDestroyed);
	}
	
	public static void NotifyBurstEnd(){
		--BurstSemaphore;
		if(BurstSemaphore == 0){
			Singleton.MyHUD.UpdateSeismicAlert(false);
			if(MyState == GameState.InGame){
				KongregateHandler.ReportAlertSurvival();
			}
		}
	}
	
	public static void NotifyBurstGeneratorDestroyed(AsteroidGenerator remove_me){
		for(int i = 0; i < _numBurstGenerators; i++){
			if(BurstGenerators[i] == remove_me){
				// Removal swaps with the last entry, so the order of BurstGenerators is not kept.
				BurstGenerators[i] = BurstGenerators[_numBurstGenerators - 1];
				BurstGenerators[_numBurstGenerators - 1] = null;
				--_numBurstGenerators;
				break;
			}
		}
	}
	
	// Find what city the given point belongs to. This is helpful to find whether or not the planet was hit, and if it was, which city was it, then return the correct value so it can be destroyed. -1 is returned if the point matches no city (ie: it didn't hit them)
	private int FindCity(Vector3 position){
		if(MyCitiesConfig == null ) return -1;
		// Points nearer the centre than sqrt(0.9) of the radius (about 95%) never match a city.
		// Example: RadiusSquared 4 gives a cutoff of 3.6, so hits closer than about 1.9 return -1.
		if(position.x * position.x + position.y * position.y < MyEarth.RadiusSquared * 0.9f ) return -1; // It has to hit the earth's core to qualify a city's hit
		float value = Vector3.Angle(MyCity.transform.position, position);
		
		// The sign of the 2D cross product of the city direction and the hit point makes the angle
		// signed, from -180 to 180 degrees, relative to the city. The offset then maps the city's
		// own direction to its longitude.
		if( -MyCity.transform.position.x * position.y + MyCity.transform.position.y * position.x < 0)
			value = -value;
		
		value += CitiesConfig.CHELYABINSK_LONGITUDE;
		
		// binary search
		int lo = 0;
		// Cities must be sorted by ascending Longitude and hold at least one entry. The search
		// starts with mi at the first entry rather than the middle.
		int hi = MyCitiesConfig.Cities.Length - 1;
		int mi = 0;
		while(true){
			if(MyCitiesConfig.Cities[mi].Longitude == value) return mi;
			if(MyCitiesConfig.Cities[mi].Longitude < value) lo = mi;
			else hi = mi;
			
			mi = (lo + hi)/2;
			// Once lo and hi are adjacent (or equal, with a single city), the nearer of the two
			// wins if it is within MyCityHitTolerance degrees. Hits beyond either end of the list
			// snap to the end entry under the same tolerance.
			if(hi <= lo + 1){ // The city isn't there - find out which one was closer to the angle and use that one as the value:
				if(Mathf.Abs(MyCitiesConfig.Cities[lo].Longitude - value) < Mathf.Abs(MyCitiesConfig.Cities[hi].Longitude - value) ) {
					mi = lo;
				}else{
					mi = hi;
				}
				// and find out if it was really close, so it still counts as hit, or if it wasn't close enough, returning -1
				if( Mathf.Abs(MyCitiesConfig.Cities[mi].Longitude - value) < MyCityHitTolerance){
					return mi;
				}else{
					return -1;
				}
			}
			
		}
	}
	
	public static void ScreenEnterNotify(Asteroid entering){
		++num_CurrentlyOnScreen;
	}
	
	public static void ScreenExitNotify(Asteroid leaving){
		--num_CurrentlyOnScreen;
		// An empty screen can be the last condition needed to end a swarm.
		if(num_CurrentlyOnScreen == 0){
			if(SpecialSequenceInProgress || MyInGameState == InGameState.Swarm )
					CheckSwarmEnd();
		}
	}

	private static void CheckSwarmEnd(){
		int i = 0;
		// SwarmIndex is a flat index over all levels, so walk the level sizes to split it into
		// level i and member j. Example: level sizes 3 and 4 with SwarmIndex 5 give i = 1, j = 2.
		int j = SwarmIndex;
		while( j >= Singleton.GeneratorLevels[i].Members.Length ){
			j -= Singleton.GeneratorLevels[i++].Members.Length;
		}
		if(Singleton.GeneratorLevels[i].Members[j].SwarmDepleted && num_CurrentlyOnScreen == 0){
			if(Singleton.GeneratorLevels[i].Members[j].is_ON){
				Singleton.GeneratorLevels[i].Members[j].TurnOFF(false);
				--Singleton.num_CurrentlyOn;
			}
			
			Singleton.GeneratorLevels[i].Members[j].SetMode(SpawnMode.Normal );
			SpecialSequenceInProgress		= false;
			MyInGameState					= InGameState.Default;
			
			if(MyState == GameState.InGame ){
				KongregateHandler.ReportSwarmSurvival();
				KongregateHandler.ReportSwarmSize(CurrentSwarmSize);
			}
			// Each finished swarm makes the next one larger.
			CurrentSwarmSize			   += Singleton.Gameplay.SwarmIncrement;
			// If the score already reached the next power-up, a clear sky is scheduled soon so the
			// power-up can trigger.
			if(MyScore >= NextPowerUp){
				NextClearSkyTime				= Time.time + Singleton.Gameplay.ClearSkyDelay;
				Singleton.NextRandomization		= Time.time + Singleton.MyRandomizationStep;
			}
		}
	}
	
	// Every collection gets cleaned out
	private void LateUpdate(){
		// recently destroyed asteroids
		for(int i = 0; i < RDA_count; i++){
			// Emptying the pools every frame limits collision pairing to reports from the same
			// frame.
			RecentlyDestroyedAsteroids[i] = null;
		}
		RDA_count = 0;
		// recently destroyed rockets
		for(int i = 0; i < RDR_count; i++){
			RecentlyDestroyedRockets[i] = null;
		}
		RDR_count = 0;
	}	
	// ---- STATIC FUNCTIONS FOR INTER-OBJECT COMMUNICATION ---------------
	
	/// ---- SCORE AND PHYSICS ---------------
	private static bool ClearSkyApplicable(){
		return ClearSkyBonusValue() >= Singleton.Gameplay.ClearSkyThreshold;
	}
	
	private static int ClearSkyBonusValue(){
		// The cast applies before the multiplication, so the fraction is dropped first. Example:
		// intensity 9.9 gives 90, under the default threshold of 100.
		return (int) LastIntensityReached * 10;
	}
	
	public static void NotifyTrajectoryValidity(bool is_valid){
		_TrajectoryValid = is_valid;
	}
	// In-game
	
	private void InitPowerUp(){
		PowerUpType[] choices = Bonuses.PickMultiple(Gameplay.PowerUpNumberOfOptions);
		if(choices[0] == PowerUpType.None)
			return;
		
		MyInGameState = InGameState.PowerUp;
		++num_Upgrades;
		
		int clearskybonus = ClearSkyBonusValue();
		if(clearskybonus >= Gameplay.ClearSkyThreshold ){
			SetScore( MyScore + clearskybonus );
			CurrentIntensityThreshold += Gameplay.IntensityThresholdIncrement;
			LastIntensityReached = 0;
			MyHUD.NotifyReward(new RewardNotification(RewardType.ClearSky, clearskybonus, Vector2.zero), null);
			MyMenu.GoToPowerUpChoice(choices, true, false);
		}else{
			MyMenu.GoToPowerUpChoice(choices, false, false);
		}
		
		CurrentTimeWarp = Gameplay.PowerUpSelectTimeWarp;
		for(int i = 0; i < GeneratorLevels.Length; i++){ // Not checking for what level they are on because they all go down
			for(int j = 0; j < GeneratorLevels[i].Members.Length;j++){
				GeneratorLevels[i].Members[j].TurnOFF(false); // turn off everything for now
			}
		}
		num_CurrentlyOn = 0;
	}
	
	public void NotifyPowerUpInitiated(){
		MyLauncher.Pause();
	}
	
	public void ReturnPowerUpChoice(PowerUpType choice){
		if(MyState == GameState.InGame){
			
			MyLastPowerUp = MyNextPowerUp;
			// Prices grow with upgrades taken. With the defaults of 2500 and 2500, the first is at
			// 2500; with num_Upgrades 1 the next is 2500 + 2500 + 2500 = 7500, then 7500 + 2500 +
			// 5000 = 15000.
			MyNextPowerUp += Scoring.PowerUpInitialPrice + (num_Upgrades * Scoring.PowerUpPriceIncrement);
			
			if(Bonuses.GrantPowerUp(choice)){
				ProcessPowerUpChoice(choice);
			}
			
			// But each one can give more than one
			if(MyScore >= MyNextPowerUp){
				// If the score already covers the new price, another choice is offered straight
				// away and the state stays PowerUp with the launcher still paused.
				PowerUpType[] choices = Bonuses.PickMultiple(Gameplay.PowerUpNumberOfOptions);
				if(choices[0] != PowerUpType.None){
					++num_Upgrades;
					MyMenu.GoToPowerUpChoice(choices, false, true);
					return;
				}
			}
	
			MyInGameState				   = InGameState.PostPowerUp; 		// Time for a clear sky
			// Set slightly in the past so the clear-sky timer is already due. PostPowerUp runs its
			// own slowed end sequence and then returns to Default.
			NextClearSkyTime			   = Time.time - 0.01f;
			ClearSkyBonusEndTime 		   = Time.time + Gameplay.ClearSkyDuration;
			ClearSkyBackToNormalTime	   = ClearSkyBonusEndTime + Gameplay.ClearSkyEndSequenceDuration;
			CurrentTimeWarp				   = Gameplay.ClearSkyTimeWarp;
			
			MyLauncher.UnPause();
		}
	}
	
	private void ProcessPowerUpChoice(PowerUpType choice){
		switch(choice){
		case PowerUpType.DoubleWarhead:
			CurrentNumberOfWarheads = 2;
			break;
		case PowerUpType.TripleWarhead:
			CurrentNumberOfWarheads = 3;
			break;
		case PowerUpType.QuadrupleWarhead:
			CurrentNumberOfWarheads = 4;
			break;
		case PowerUpType.QuintupleWarhead:
			CurrentNumberOfWarheads = 5;
			break;
		case PowerUpType.FastCooldown:
		case PowerUpType.FasterCooldown:
		case PowerUpType.FastestCooldown:
			MyLauncher.UpgradeCooldown();
			break;
		case PowerUpType.FastReload:
		case PowerUpType.FasterReload:
			MyLauncher.UpgradeReload();
			break;
		case PowerUpType.Satellite_1:
			AddSatellite();
			break;
		case PowerUpType.MaxRocketsGood:
		case PowerUpType.MaxRocketsBetter:
		case PowerUpType.MaxRocketsBest:
			MyLauncher.UpgradeMaxRockets();
			break;
		case PowerUpType.Shield:
		case PowerUpType.ShieldCharge:
			MyShield.AddCharge();
			break;
		}
	}
	
	private static bool SetScore(int new_value){
		MyScore = new_value;
		if(MyScore > MyHighScore ){
			MyHighScore = MyScore;
			return true;
		}
		return false;
	}
	
	// Basic, memo-less, data-less operations do not require a parameter
	private static void ApplyScore(RewardType reward_type){
		if(reward_type == RewardType.ClearSky ){
			int clearskybonus = ClearSkyBonusValue();
			SetScore( MyScore + clearskybonus );
			Singleton.MyHUD.NotifyReward(new RewardNotification(RewardType.ClearSky, clearskybonus, Vector2.zero), null);
		}
	}
	
	// Scores an asteroid destroyed at the given position
	private static void ApplyScore(Vector3 position, float angle, bool isSmall, bool isSwarm, bool isPenalty){
		RewardNotification nf;
		RewardNotification[] nfexc = null;
		
		// kill counter is to know where the player is the intensity scale
		++KillCounter;
		if(CurrentDifficulty < Singleton.DifficultyLevels.Length - 1){ // There are more difficulties, proceed to them when the time comes
			// Difficulty rises at most one level per kill, when KillCounter reaches the next
			// level's Threshold. Its MaxLevelAllowed becomes the number of generator levels
			// Randomize walks, so it must not exceed GeneratorLevels.Length.
			if(KillCounter >= Singleton.DifficultyLevels[CurrentDifficulty + 1].Threshold ) {
				++CurrentDifficulty;
				CurrentGeneratorLevel = Singleton.DifficultyLevels[CurrentDifficulty].MaxLevelAllowed;
			}
		}
		
		if(isPenalty){
			SetScore(Singleton.Scoring.PenaltyTargetTokenReward + MyScore); // which means that if you do it fast enough, you could easily recover the city
			nf = new RewardNotification(RewardType.Penalty, Singleton.Scoring.PenaltyTargetTokenReward,  1, new Vector2(position.x,position.y));
		}else{
			// A combo counts hits within ComboSequenceMaxSpread seconds of the previous one.
			// Penalty targets neither extend nor reset it.
			if(Time.time <= LastHitTime + Singleton.Gameplay.ComboSequenceMaxSpread ){ // This adds on continuously the next ones that are hit in quick succession.
				++ComboMeter;
				// ---- STATS TRACKING ----
				KongregateHandler.ReportComboLength(ComboMeter,  _isDangerLow, _isDangerMax);
			}else{
				ComboMeter = 1; // reset the consecution multiplier
			}
			LastHitTime = Time.time;
			
			
			Vector2 new_position2 = new Vector2(position.x, position.y);
			// Zones are tested from the rarest down and the first match wins. The base value is
			// multiplied by the combo. Example: a third chained orbital hit at the default 200
			// scores 600.
			if(Vector2.Angle(position, MyCity.transform.position) >= Singleton.Scoring.AntipodeAngle){ 		// antipodal is rare, and gives the highest score but it can come with a combo multiplier too
				SetScore(MyScore + (Singleton.Scoring.Antipodal * ComboMeter) );
				nf = new RewardNotification(RewardType.Antipodal, Singleton.Scoring.Antipodal, ComboMeter, new Vector2(position.x,position.y));
			}else
			if(IsInHighOrbit (new_position2)){ // is a little rarer
				SetScore(MyScore + (Singleton.Scoring.HighOrbit  * ComboMeter) );
				nf = new RewardNotification(RewardType.HighOrbit, Singleton.Scoring.HighOrbit, ComboMeter, new Vector2(position.x,position.y));
			}else
			if(!IsInAtmosphere (new_position2)){
				SetScore(MyScore + (Singleton.Scoring.Orbital  * ComboMeter) );
				nf = new RewardNotification(RewardType.Orbital, Singleton.Scoring.Orbital, ComboMeter, new Vector2(position.x,position.y));
			}else
			if(!IsCloseCall (new_position2)){ // just a regular Atmospheric hit
				SetScore( MyScore + (Singleton.Scoring.Atmospheric * ComboMeter) );
				nf = new RewardNotification(RewardType.Atmospheric, Singleton.Scoring.Atmospheric, ComboMeter, new Vector2(position.x,position.y));
			}else 	{
				SetScore(MyScore + (Singleton.Scoring.CloseCall  * ComboMeter) );
				nf = new RewardNotification(RewardType.CloseCall, Singleton.Scoring.CloseCall, ComboMeter,  new Vector2(position.x,position.y));
			}
			
			if(SpecialSequenceInProgress || MyInGameState == InGameState.Swarm){
				if(isSwarm){
					//do not do ComboMeter's work,  ComboMeter's notion of "combo" involves the immediacy that is non-inherent with Swarm Killing
					++numSwarmPiecesDestroyed;
					// The swarm bonus grows with each piece: 100, then 200, then 300 with the
					// default increment.
					SetScore( MyScore + Singleton.Scoring.SwarmIncrement * numSwarmPiecesDestroyed);
					// An angle of at most 60 degrees between the rocket and asteroid velocities
					// counts as a chase.
					if(angle <= 60){
						SetScore( MyScore + Singleton.Scoring.Chase ); 
						nfexc = new RewardNotification[] {	new RewardNotification(RewardType.Swarm, Singleton.Scoring.SwarmIncrement * numSwarmPiecesDestroyed, 1,  Vector2.zero), 
															new RewardNotification(RewardType.Chase, Singleton.Scoring.Chase, 1, Vector2.zero)	};
					}else{
						nfexc = new RewardNotification[] {	new RewardNotification(RewardType.Swarm, Singleton.Scoring.SwarmIncrement * numSwarmPiecesDestroyed, 1,  Vector2.zero)}; 
					}
				}
			}else{
				if(isSmall){
					SetScore(MyScore + Singleton.Scoring.SmallTarget );
					if(angle <= 60){
						SetScore( MyScore + Singleton.Scoring.Chase ); 
						nfexc = new RewardNotification[] {	new RewardNotification(RewardType.SmallTarget, Singleton.Scoring.SmallTarget, 1,  Vector2.zero), 
															new RewardNotification(RewardType.Chase, Singleton.Scoring.Chase, 1, Vector2.zero)	};
					}else{
						nfexc = new RewardNotification[] {	new RewardNotification(RewardType.SmallTarget, Singleton.Scoring.SmallTarget, 1,  Vector2.zero)};
					}
				}else
				if(angle <= 60){
					SetScore( MyScore + Singleton.Scoring.Chase );
					nfexc = new RewardNotification[] {	new RewardNotification(RewardType.Chase, Singleton.Scoring.Chase, 1,  Vector2.zero)};
				}		
			}
		}
		
		Singleton.MyHUD.NotifyReward(nf,nfexc);
	}
	
	public static bool IsInHighOrbit(Vector2 position){
		return MyEarth.IsInHighOrbit(position);
	}
	
	public static bool IsInAtmosphere(Vector2 position){
		return MyEarth.IsInAtmosphere(position);
	}
	
	public static bool IsInsidePlanet(Vector2 position){
		return MyEarth.IsInsidePlanet(position);
	}
	
	public static bool IsHot(Vector2 position){
		return MyEarth.IsInsideHeatZone(position);
	}
	
	public static bool IsHittingCity(Vector2 position){
		// take the distance between the city's center and the position provided, and if smaller than the danger radius, count it as a hit
		return (position.x - CityPosition.x)*(position.x - CityPosition.x) + (position.y - CityPosition.y)*(position.y - CityPosition.y) <= CityDangerRadius_sq;
	}
	
	public static bool IsCloseCall(Vector2 position){
		return (position.x - CityPosition.x)*(position.x - CityPosition.x) + (position.y - CityPosition.y)*(position.y - CityPosition.y) <= Singleton.Scoring.CloseCallDistance * Singleton.Scoring.CloseCallDistance;
	}
	
	public static bool IsOnScreen(Vector3 position){
		return MyScreenBoundary.collider2D.bounds.Contains( position );
	}
	
	public static bool IsInPlay(Vector3 position){
		return MyPlayArea.collider2D.bounds.Contains( position );
	}
	
	public static void Explosion(Vector3 position, ExplosionType type){
		if(type == ExplosionType.Circle){
			if( IsOnScreen(position) ){
				if( IsInHighOrbit(position) ){
					ExplosionFactory.Boom(position, Quaternion.identity, true, false, 1);
				}else{
					ExplosionFactory.Boom(position, Quaternion.identity, true, false, 0);
				}
			}else{
				ExplosionFactory.Boom(position, Quaternion.identity, true, false, 2);
			}
		}else if(type == ExplosionType.Mushroom){
			if(Vector3.Distance(position, MyCity.transform.position ) < 3f ){ // close to the city
				ExplosionFactory.Boom(position, Quaternion.LookRotation(Vector3.forward, position), false, true, 0);
			}else{
				ExplosionFactory.Boom(position, Quaternion.LookRotation(Vector3.forward, position), false, true, 1);
			}
		}else if(type == ExplosionType.Circle_Ground){
			if(Vector3.Distance(position, MyCity.transform.position ) < 3f ){ // also going on the city
				ExplosionFactory.Boom(position, Quaternion.identity, true, true, 0);
			}else
			if(IsHot(position)){
				ExplosionFactory.Boom(position, Quaternion.identity, true, true, 2);
			}else{
				ExplosionFactory.Boom(position, Quaternion.identity, true, true, 1);
			}
		}
	}
	
	// ---- SCORE AND PHYSICS ---------------
	
	// ---- ESSENTIALLY PUBLIC STATIC FUNCTIONS (BUT SEPARATED TO ALLOW FUTURE REFACTORING ON INTERFACE GROUNDS) ---------------
	
	// Without allowing the menu system direct access to the mechanics, the MenuSystem can't see what the mechanics are doing, and therefore can't initialize the states in which new games begin. For this reason, a separate function is used for the sake of semantics.
	public static void NotifyGameStart(){
		Singleton.Init();
	}
	
	// The menu system calls these methods like a button's effect.
	// MenuSystem MUST notify this, since this class does not set itself up as an observer to that class.
	public void MenuNotify_MainMenu(){
		if(MyState != GameState.GameOver)
			return;
		MyState = GameState.MainMenu;
		DeInit();
	}
	
	public void MenuNotify_TryAgain(){
		if(MyState != GameState.GameOver)
			return;
		DeInit();
		// DeInit runs before Init so generators, bursts and city explosions from the last game are
		// stopped first.
		Init(); // Just a preferential breakup of tasks so things are setup as they should
	}
	
	public void MenuNotifyDangerChange(float new_timewarp, bool is_low, bool is_max){
		MasterTimeWarp = new_timewarp;
		_isDangerLow = is_low;
		_isDangerMax = is_max;
	}
	
	public static bool CheckCondition(PowerUpCondition condition){ // true if it should pass through to the player's Power Ups
		switch(condition){
		case PowerUpCondition.None:
			return true;
		case PowerUpCondition.SatellitesDamaged:
			return ! Singleton.Satellites.SatellitesFull;
		}
		return false;
	}
	
	public static void NotifyShieldDischarged(){
		DestroyTwoCities();
	}
	
	public static Rect CurrentDisplaySize(){
		return Singleton.MyHUD.CurrentDisplay;
	}
	
	
	// ---- ESSENTIALLY PUBLIC STATIC FUNCTIONS (BUT SEPARATED TO ALLOW FUTURE REFACTORING ON INTERFACE GROUNDS) ---------------
	
}
