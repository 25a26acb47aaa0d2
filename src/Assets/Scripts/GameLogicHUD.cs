/*
 * Draws the game's heads-up display through OnGUI and drives a few screen effects. It fits the
 * camera to a centred 4:3 area, shows the high score, a counting-up score and a power-up bar,
 * blinks the swarm and seismic warnings, shakes the camera and flickers the trajectory markers.
 * Callers use the public methods, which mostly set timers or fill the next slot of a 24-entry
 * notification ring. Update advances the timers and OnGUI draws from that state. A new reward's
 * position comes from a best-first search that steers it clear of live notifications.
 */
using System;
using UnityEngine;

public class GameLogicHUD : MonoBehaviour
{
	/// <summary>
	/// Half-period of the warning blinks. Update counts a swarm step every 0.15 s but toggles
	/// visibility only on even counts, so the warning shows or hides for 0.3 s at a time. The text
	/// seismic alert in OnGUI toggles on every 0.15 s step.
	/// </summary>
	private const float SWARM_WARNING_BLINK_TIME = 0.15f;	
	/// <summary>
	/// Swarm blink steps per warning. InitializeSwarm starts it visible at count 0, and the toggles
	/// at counts 2, 4, …, 14 give seven flips, so it ends hidden. Count 15 parks the next step
	/// 10000 s away. A sound plays at every step.
	/// </summary>
	private const int SWARM_WARNING_MAX_BLINKS = 15;

	/// <summary>
	/// Largest random offset per axis added to the camera on each unpaused frame of a tremor. The
	/// offsets build up from frame to frame until Update snaps the camera back to the position
	/// saved in Start.
	/// </summary>
	private const float TREMOR_STRENGTH = 0.025f;			
	/// <summary>
	/// Length of a tremor in seconds. Calling Tremor again while one runs restarts this window from
	/// now.
	/// </summary>
	private const float TREMOR_DURATION = 0.15f;			

	/// <summary>
	/// Capacity of the notification ring. Live slots run from CF_first_on up to but excluding
	/// CF_first_off, so equal indices read as an empty ring.
	/// </summary>
	private const int NOTIFICATION_POOL_SIZE = 24;
	/// <summary>
	/// Upward drift of a notification in pixels per second. GUI y grows downward, so OnGUI
	/// subtracts it from Placement.y.
	/// </summary>
	private const float NOTIFICATION_Y_SPEED = 10f;
	/// <summary>
	/// Horizontal shift from a reward's projected screen point to its notification's left edge.
	/// ClearSky rewards centre on the point instead.
	/// </summary>
	private const float NOTIFICATION_X_OFFSET = -10f;
	private const float NOTIFICATION_X_SIZE  = 200f;
	private const float NOTIFICATION_Y_SIZE = 50f;

	private const float NOTIFICATION_CLEARSKY_OFFSET = 16f;

	private const int MAX_PLAYER_NAME_LENGTH = 8;
	/// <summary>
	/// Bonus lines each slot can hold. Awake preallocates this many strings per slot, and
	/// NotifyReward drops any further bonuses.
	/// </summary>
	private const int MAX_BONUSES = 4;

	/// <summary>
	/// Number of trajectory-marker toggles after a cover change. UpdateSatelliteCover picks this
	/// count or one less, by parity.
	/// </summary>
	private const int MAX_FLICKERS = 7;

	/// <summary>
	/// Node budget for FindCorrectPlacement, root included. Once it is spent, no further candidates
	/// are added, and the search ends when its queue runs dry.
	/// </summary>
	private const int REPOSITION_POOL_SIZE = 97;

	/// <summary>
	/// Camera that UpdateDisplay letterboxes and Tremor shakes. The notifiers also use it to
	/// project world positions to screen pixels.
	/// </summary>
	public Camera MyCamera;

	/// <summary>
	/// Cursor textures chosen each frame in Update; both use a hotspot of (15, 15) pixels.
	/// </summary>
	public Texture2D CursorTexture;					
	public Texture2D CursorNoShotTexture;			

	/// <summary>
	/// Prefabs handed to TrajectoryMarker in Awake, before any Start runs.
	/// </summary>
	public GameObject TrajectoryMarkerArchetype;	
	public GameObject TrajectoryLineMarkerArchetype;

	/// <summary>
	/// Scene object whose renderer UpdateSeismicAlert toggles when UseWarningTexture is set.
	/// </summary>
	public GameObject SeismicAlertSign;				
	/// <summary>
	/// Drawn in place of the description text for ClearSky rewards. Its size also sets that
	/// notification's width.
	/// </summary>
	public Texture2D ClearSkySign;					

	/// <summary>
	/// Text-mode seismic alert state. Active is the requested visibility and isOn is the current
	/// blink phase, which OnGUI flips every SWARM_WARNING_BLINK_TIME.
	/// </summary>
	private bool _SeismicAlertActive;
	private bool _SeismicAlert_isOn;
	private float _SeismicAlertNextBlinkTime;

	/// <summary>
	/// True draws warnings as textures or scene objects; false draws them as two-line text with
	/// Styles.Score.
	/// </summary>
	public bool UseWarningTexture = true;

	/// <summary>
	/// Inspector layout for the score panel. Positions are relative to the display rectangle,
	/// offsets are relative to the element drawn just before, and texture sizes set the rect sizes.
	/// </summary>
	[Serializable]
	public class ScoreConfig {
		public Vector2 HighScoreTextPosition;
		public Texture2D HighScoreTextTexture;
		public Vector2 HighScoreOffset;
		
		public Vector2 ScoreTextPosition;
		public Texture2D ScoreTextTexture;
		public Vector2 ScoreOffset;

		public Texture2D ProgressBarEmptyTexture;
		public Texture2D ProgressBarFullTexture;
		public Vector2 ProgressBarOffset;

		/// <summary>
		/// Fraction of the bar texture's width shown at zero and at full power-up progress. OnGUI
		/// interpolates between them: with 0.1 and 0.9 and progress 0.5, the clip is 0.1 + 0.8 ×
		/// 0.5 = 0.5 of the width.
		/// </summary>
		public float ProgressBarEmptyPercentage;
		public float ProgressBarFullPercentage;

		public Texture2D NextPowerUpTextTexture;
		public Vector2 NextPowerUpTextOffset;
		public Texture2D PendingTexture;
		public Vector2 PendingNumberOffset;
		public Vector2 PendingTextureOffset;
	}
	/// <summary>
	/// Screen-space copy of ScoreData. UpdateDisplay fills only its two text positions; every other
	/// value is read from ScoreData.
	/// </summary>
	private ScoreConfig curr_ScoreData = new ScoreConfig();

	[Serializable]
	public class PositionConfig {
		public Rect ScorePosition = new Rect(25, 0, 170, 25);
		public Rect HighScorePosition = new Rect(25, 0, 100, 25);

		/// <summary>
		/// x is added to the display's horizontal centre and y is subtracted from its vertical
		/// centre. On an 800×600 display at the origin, the default gives x = 400 − 128 = 272 and y
		/// = 300 − 100 = 200, a 256-wide rect centred horizontally.
		/// </summary>
		public Rect SwarmWarningPosition = new Rect(-128, 100,256, 128);
	}
	private PositionConfig curr_GUIPositions = new PositionConfig();

	/// <summary>
	/// Inspector values. Only the curr_ copies hold absolute positions; OnGUI reads sizes and
	/// offsets straight from these.
	/// </summary>
	public ScoreConfig ScoreData;
	public PositionConfig GUIPositions;

	[Serializable]
	public class TextColorData {
		/// <summary>
		/// Base colours. OnGUI copies them into locals before lowering alpha for fading
		/// notifications, so these stay at full strength.
		/// </summary>
		public Color Standard;
		public Color Score;
		public Color Highlight;
	}
	public TextColorData TextColors;

	/// <summary>
	/// Shared styles. OnGUI changes their textColor and alignment as it draws, so each draw sets
	/// the colour it needs first, and the text warnings put the alignment back to UpperLeft
	/// afterwards.
	/// </summary>
	[Serializable]
	public class TextStyleData {
		public GUIStyle Notification;
		public GUIStyle Important;
		public GUIStyle Score;
		public GUIStyle ScoreSmall;
		public GUIStyle ScoreNumber;
	}
	public TextStyleData Styles;

	/// <summary>
	/// Display strings. NotifyReward maps each RewardType to one of these.
	/// </summary>
	[Serializable]
	public class ScoreStringSet {
		// Scoring notification strings
		public string CloseCall = "Close Call!";
		public string Atmospheric = "Atmo Hit";
		public string Orbital = "Orbital Hit";
		public string HighOrbit = "High Orbit Hit";
		public string Antipodal = "Antipodal Hit";
		public string ClearSky = "Clear Sky Bonus";

		// Power-up description strings
		public string TotalScore = "Total score";
		public string NextPowerUp = "Next power-up at";
		public string SelectPowerUp = "SELECT POWER-UP";

		// Performance bonus strings
		public string Swarm = "Swarm";
		public string SmallTarget = "Small Target";
		public string Chase = "Chase Bonus";
		public string Penalty = "Clean Up";

		// Relocated from GameLogic
		public string Score = "Score: ";
		public string HighScore = "High Score:";
		public string NextPowerUpAt = "Next power-up at: ";
		public string NextPowerUpReady = "Power-up";
		public string Pending = "PENDING!";
	}
	public ScoreStringSet UnlocalizedScoreStrings;

	/// <summary>
	/// Drawn at curr_GUIPositions.SwarmWarningPosition while the swarm warning is visible in
	/// texture mode.
	/// </summary>
	public Texture2D SwarmWarningArchetype;			

	/// <summary>
	/// The letterboxed 4:3 area in screen pixels. Because it is centred, it is the same rectangle
	/// whether read with a bottom-left origin as the camera's pixelRect or a top-left origin as a
	/// GUI rect.
	/// </summary>
	public Rect CurrentDisplay {
		get {
			return ActualDisplay;
		}
	}

	/// <summary>
	/// Time of the next trajectory-marker toggle, 10000 s ahead while idle. It starts at zero, so
	/// the first Update toggles the markers once and leaves FlickersRemaining at −1.
	/// </summary>
	private float TimeNextFlicker;
	private bool hasCover = false;					// kept here for flicker purposes only -- GameLogic keeps the "true" value
	private int FlickersRemaining = 0;

	public AudioClip TrackerOffSound;
	public AudioClip TrackerOnSound;
	public AudioClip SwarmWarningSound;

	/// <summary>
	/// Found on the same GameObject in Start, and OnGUI draws nothing while it is null. Game state
	/// itself is read through GameLogic's static members.
	/// </summary>
	private GameLogic MyLogic;
	
	/// <summary>
	/// 1×1 texture of the camera background at half brightness, stretched over the bars outside the
	/// 4:3 area.
	/// </summary>
	private Texture2D BackgroundTexture;
	
	/// <summary>
	/// Starts all zero, so the first UpdateDisplay call sees a size mismatch and lays out the HUD.
	/// </summary>
	private Rect ActualDisplay;
	
	/// <summary>
	/// Tremor end time, and the camera position restored once that time passes.
	/// </summary>
	private float TremorStopTime;
	private Vector3 OriginalCameraPosition;
	private float Intensity;

	/// <summary>
	/// Seconds between marker toggles are drawn uniformly from this range.
	/// </summary>
	public float TrajectoryFlickerLow = 0.1f;
	public float TrajectoryFlickerHigh = 0.5f;
	
	/// <summary>
	/// Copied from GameLogic.Score on each OnGUI pass while the score is shown.
	/// </summary>
	private int ActualScore;
	private float LerpScore;										// LerpScore gets displayed without modulation, ActualScore is the one that gets the points
	private int DisplayedScore;										// LerpScore & DisplayedScore are lerped to give a "Score count-up" effect to the visible score
	
	/// <summary>
	/// Swarm blink schedule: the next step time, the steps taken, and whether the warning is
	/// currently drawn.
	/// </summary>
	private float NextSwarmWarningSwitch;
	private int SwarmWarning_num_Blinks = 0;
	private bool SwarmWarningOn;
	
	/// <summary>
	/// One notification slot. Placement is in GUI pixels with a top-left origin, and its size
	/// covers the whole block for clamping and overlap checks; OnGUI re-measures each line as it
	/// draws. Slots are reused, so each notifier must set every field it relies on.
	/// </summary>
	public struct HUDItem {
		public string Description;
		public Texture2D DescriptionTexture;
		public int Score;
		public int Multiplier;
		public Rect Placement;
		public string[] BonusInfo;
		public int numBonuses;
		public float ExpirationTime;
		public GUIStyle TextStyle;
		public GUIStyle HighlightedTextStyle;
	}
	/// <summary>
	/// Lifetimes in seconds. ClearSky adds its own TTL on top, 2.5 s by default, and a notification
	/// fades over the last FadeOutTime seconds.
	/// </summary>
	public float NotificationTTL = 1f;
	public float ClearSkyNotificationTTL = 1.5f;
	public float FadeOutTime = 1f;
	/// <summary>
	/// Array of structs, so slots are changed in place through the index. Copying a slot into a
	/// local and editing the copy would not update the ring.
	/// </summary>
	private HUDItem[] CurrentNotifications = new HUDItem[NOTIFICATION_POOL_SIZE];
	
	private int[] CurrentScores;
	private string[] CurrentNames;
	
	// Circular flicker pool
	private int CF_first_on = 0;
	/// <summary>
	/// Together with CF_first_on, this bounds the ring. Notifiers write at CF_first_off and advance
	/// it, while OnGUI advances CF_first_on past expired head slots. A slot that expires behind a
	/// live one stays inside the range until everything before it has expired. Until then it is
	/// skipped when drawn but still counted by overlap checks.
	/// </summary>
	private int CF_first_off = 0;

	/// <summary>
	/// Runs before any Start, so TrajectoryMarker is ready and each slot owns its BonusInfo array
	/// before a notification arrives.
	/// </summary>
	void Awake() {
		TrajectoryMarker.InitTrajectoryProjection(TrajectoryMarkerArchetype,TrajectoryLineMarkerArchetype);
		
		for(int i=0;i<NOTIFICATION_POOL_SIZE;i++) {
			CurrentNotifications[i].BonusInfo = new string[MAX_BONUSES];
		}
	}

	// Use this for initialization
	void Start () {
		MyLogic = GetComponent<GameLogic>();
		
		if(MyCamera != null) {
			// The bars beside the 4:3 area use the background colour at half brightness and full
			// opacity.
			Color BG_Color = MyCamera.backgroundColor;
			BG_Color.r *= 0.5f;
			BG_Color.g *= 0.5f;
			BG_Color.b *= 0.5f;
			BG_Color.a = 1.0f;
			
			OriginalCameraPosition = MyCamera.transform.position;
			
			BackgroundTexture = new Texture2D(1,1);
			
			BackgroundTexture.SetPixel(0,0, BG_Color);
			BackgroundTexture.Apply();
		}
		
		UpdateDisplay();

		// Parks the swarm blink far in the future until InitializeSwarm starts it.
		NextSwarmWarningSwitch = Time.time + 10000;
		
		hasCover = false;
		FlickersRemaining = 0;
	}

	// Update is called once per frame
	void Update () {
		// Checked every frame, so a window resize re-letterboxes the camera and moves the HUD.
		UpdateDisplay();

		if(CursorTexture!=null && !GameLogic.isOutOfBounds) {
			// Outside active play the cursor reflects menu hover. In play it switches to the
			// no-shot texture while the launcher is not ready or the trajectory is invalid.
			if(GameLogic.State != GameState.InGame || GameLogic.isInterrupted || GameLogic.Paused) {
				if(MenuSystem.IsOnHover) {
					Cursor.SetCursor(CursorTexture,new Vector2(15f,15f),CursorMode.Auto);
				} else {
					Cursor.SetCursor(CursorNoShotTexture,new Vector2(15f,15f),CursorMode.Auto);
				}
			} else {
				if(CursorNoShotTexture != null && (!GameLogic.LauncherReady || !GameLogic.TrajectoryValid)) {
					Cursor.SetCursor(CursorNoShotTexture,new Vector2(15f,15f),CursorMode.Auto);
				} else {
					Cursor.SetCursor(CursorTexture,new Vector2(15f,15f),CursorMode.Auto);
				}
			}
		}

		// Shake, blink and flicker all stop advancing while paused.
		if(GameLogic.Paused) {
			return;
		}
		
		if(MyCamera == null) {
			return;
		}
		
		// The timeScale check keeps the camera still when time is stopped, even inside the tremor
		// window.
		if(Time.time <= TremorStopTime && Time.timeScale > 0) {
			MyCamera.transform.position += new Vector3(UnityEngine.Random.Range(-TREMOR_STRENGTH,TREMOR_STRENGTH),UnityEngine.Random.Range(-TREMOR_STRENGTH,TREMOR_STRENGTH),0);
		} else {
			MyCamera.transform.position = OriginalCameraPosition;
		}
		
		// Each step bumps the count, flips visibility on even counts only, and schedules the next
		// step until SWARM_WARNING_MAX_BLINKS is reached.
		if(Time.time >= NextSwarmWarningSwitch) {
			SwarmWarning_num_Blinks++;
			
			if(SwarmWarning_num_Blinks % 2 ==0) {
				SwarmWarningOn = !SwarmWarningOn;
			}
			
			if(SwarmWarning_num_Blinks < SWARM_WARNING_MAX_BLINKS) {
				NextSwarmWarningSwitch = Time.time + SWARM_WARNING_BLINK_TIME;
			} else {
				NextSwarmWarningSwitch = Time.time + 10000;
			}
			
			audio.PlayOneShot(SwarmWarningSound);
		}
		
		// Toggles the markers and counts down. When the count is spent, the next toggle is parked
		// 10000 s away.
		if(Time.time >= TimeNextFlicker) {
			if(TrajectoryMarker.isEnabled) {
				TrajectoryMarker.Disable();
			} else {
				TrajectoryMarker.Enable();
			}
			
			FlickersRemaining--;
			
			if(FlickersRemaining > 0) {
				TimeNextFlicker = Time.time + UnityEngine.Random.Range(TrajectoryFlickerLow,TrajectoryFlickerHigh);
			} else {
				TimeNextFlicker = Time.time + 10000;	// far into the future
			}
		}
	}

	/// <summary>
	/// Fits a centred 4:3 area to the screen and recomputes the HUD anchors. The check compares the
	/// screen against this rect, so the work is skipped only when the 4:3 area fills the screen.
	/// Screen.width*3/4 is integer arithmetic with a one-pixel tolerance. At 1920×1080, 1080 &lt;
	/// 1439, giving height 1080, width 1440 and x = 240. At 1024×1024, 1024 &gt; 769, giving width
	/// 1024, height 768 and y = 128. At 800×600 the whole screen is used.
	/// </summary>
	private void UpdateDisplay() {
		if(ActualDisplay.width != Screen.width || ActualDisplay.height != Screen.height) {
			if(Screen.height < Screen.width*3/4 - 1) {
				ActualDisplay.y = 0;
				ActualDisplay.height = Screen.height;
				ActualDisplay.width = ActualDisplay.height * 4/3;
				ActualDisplay.x = (Screen.width - ActualDisplay.width) / 2;
				MyCamera.pixelRect = ActualDisplay;
			} else if(Screen.height > Screen.width*3/4 + 1) {
				ActualDisplay.x = 0;
				ActualDisplay.width = Screen.width;
				ActualDisplay.height = ActualDisplay.width * 3/4;
				ActualDisplay.y = (Screen.height - ActualDisplay.height) / 2;
				MyCamera.pixelRect = ActualDisplay;
			} else {
				ActualDisplay.x = 0;
				ActualDisplay.y = 0;
				ActualDisplay.width = Screen.width;
				ActualDisplay.height = Screen.height;
				MyCamera.pixelRect = ActualDisplay;
			}

			// Score text anchors to the display's top-left corner. The high-score x is measured
			// from the display's right edge, and OnGUI places that texture's right edge at this
			// point.
			curr_ScoreData.ScoreTextPosition.x = ScoreData.ScoreTextPosition.x + ActualDisplay.x;
			curr_ScoreData.ScoreTextPosition.y = ScoreData.ScoreTextPosition.y + ActualDisplay.y;
			curr_ScoreData.HighScoreTextPosition.x = ScoreData.HighScoreTextPosition.x + ActualDisplay.xMax;
			curr_ScoreData.HighScoreTextPosition.y = ScoreData.HighScoreTextPosition.y + ActualDisplay.y;


			// Texture mode offsets the inspector rect from the display centre. Text mode sizes a
			// rect to the two-line text and centres it.
			if(UseWarningTexture) {
				curr_GUIPositions.SwarmWarningPosition = GUIPositions.SwarmWarningPosition;
				curr_GUIPositions.SwarmWarningPosition.x = ActualDisplay.x + ActualDisplay.width/2 + GUIPositions.SwarmWarningPosition.x;
				curr_GUIPositions.SwarmWarningPosition.y = ActualDisplay.y + ActualDisplay.height/2 - GUIPositions.SwarmWarningPosition.y;
			}
			else {
				// intended for the non-alpha-blending version of Unity...

				GUIContent text_content = new GUIContent();
				text_content.text = "Warning\nSwarm";
				// Measured with Styles.Score, the style OnGUI uses to draw this text, so the rect
				// fits it.
				Vector2 rect_size = Styles.Score.CalcSize(text_content);

				curr_GUIPositions.SwarmWarningPosition.x = ActualDisplay.x + ActualDisplay.width/2 - rect_size.x/2;
				curr_GUIPositions.SwarmWarningPosition.y = ActualDisplay.y + ActualDisplay.height/2 - rect_size.y/2;
				curr_GUIPositions.SwarmWarningPosition.width = rect_size.x;
				curr_GUIPositions.SwarmWarningPosition.height = rect_size.y;
			}
		}
	}

	/// <summary>
	/// Draws in layers. First the high score, then in play or game-over the score, power-up bar and
	/// next threshold, then the bars, then notifications, and warnings only during play. Unity can
	/// call OnGUI several times per frame for layout, repaint and input events, and the score
	/// count-up and notification drift both advance on every call.
	/// </summary>
	void OnGUI () {
		if(MyLogic == null || GameLogic.Paused) {
			return;
		}

		int i,j;
		
		Vector2 dyn_size;
		Rect cPlacement;
		GUIContent TextContent = new GUIContent();
		
		// the next block is a game state conditional
		
		cPlacement = new Rect((curr_ScoreData.HighScoreTextPosition.x - ScoreData.HighScoreTextTexture.width),
		                      curr_ScoreData.HighScoreTextPosition.y,
		                      ScoreData.HighScoreTextTexture.width,
		                      ScoreData.HighScoreTextTexture.height);
		
		// The high-score texture's right edge sits on the anchor. The number below it is
		// right-aligned to that edge plus HighScoreOffset.
		GUI.DrawTexture(cPlacement, ScoreData.HighScoreTextTexture);
		Styles.ScoreSmall.normal.textColor = TextColors.Score;
		TextContent.text = "" + GameLogic.HighScore;
		dyn_size = Styles.ScoreSmall.CalcSize(TextContent);
		cPlacement = new Rect(cPlacement.xMax - dyn_size.x + ScoreData.HighScoreOffset.x,
		                      cPlacement.yMax + ScoreData.HighScoreOffset.y,
		                      dyn_size.x, dyn_size.y);
		GUI.Label(cPlacement, TextContent, Styles.ScoreSmall);

		if(GameLogic.State == GameState.InGame || GameLogic.State == GameState.GameOver) {
			// the next block is part of the game state conditional -- start here
			// Score is not drawn on the ready screen
			ActualScore = GameLogic.Score;	// if we just set DisplayedScore to ActualScore when it is set, the lerp falls apart and displays DisplayedScore = ActualScore only
			if(DisplayedScore < ActualScore) {
				// Each call closes 2·dt of the gap or 200 points per second, whichever is more.
				// With a 1000-point gap and dt 0.02 the step is 40; with a 50-point gap it is
				// max(2, 4) = 4. The next check clamps any overshoot, and it also snaps down at
				// once when the score falls.
				LerpScore = Mathf.Max(Mathf.Lerp(LerpScore, ActualScore, 2*Time.smoothDeltaTime),LerpScore+200f*Time.smoothDeltaTime);
				DisplayedScore = (int)LerpScore;
			}
			if(DisplayedScore > ActualScore) {
				DisplayedScore = ActualScore;
				LerpScore = ActualScore;
			}
			
			Styles.ScoreNumber.normal.textColor = TextColors.Score;
			cPlacement = new Rect(curr_ScoreData.ScoreTextPosition.x,
			                      curr_ScoreData.ScoreTextPosition.y,
			                      ScoreData.ScoreTextTexture.width,
			                      ScoreData.ScoreTextTexture.height);
			GUI.DrawTexture(cPlacement,ScoreData.ScoreTextTexture);
			TextContent.text = "" + DisplayedScore;
			dyn_size = Styles.ScoreNumber.CalcSize(TextContent);
			// The number starts at the texture's right edge, and its bottom lines up with the
			// texture's bottom plus ScoreOffset.y.
			cPlacement = new Rect(cPlacement.xMax + ScoreData.ScoreOffset.x,
			                      cPlacement.yMax + ScoreData.ScoreOffset.y-dyn_size.y,
			                      dyn_size.x, dyn_size.y);
			GUI.Label(cPlacement, TextContent, Styles.ScoreNumber);
			
			// The bar goes below the score number, because cPlacement still holds that label's
			// rect.
			cPlacement = new Rect(curr_ScoreData.ScoreTextPosition.x + ScoreData.ProgressBarOffset.x,
			                      cPlacement.yMax + ScoreData.ProgressBarOffset.y,
			                      ScoreData.ProgressBarEmptyTexture.width,
			                      ScoreData.ProgressBarEmptyTexture.height);
			
			GUI.DrawTexture(cPlacement, ScoreData.ProgressBarEmptyTexture);
			cPlacement.width *= (ScoreData.ProgressBarEmptyPercentage + (ScoreData.ProgressBarFullPercentage - ScoreData.ProgressBarEmptyPercentage)*GameLogic.PowerUpProgress);
			
			// Shrinking the group's width clips the full texture, which is drawn inside at native
			// size, so the fill is revealed rather than stretched.
			GUI.BeginGroup(cPlacement);
			
			GUI.DrawTexture(new Rect(0,0,ScoreData.ProgressBarFullTexture.width,ScoreData.ProgressBarFullTexture.height),
			                ScoreData.ProgressBarFullTexture);
			
			GUI.EndGroup();
			
			cPlacement = new Rect(curr_ScoreData.ScoreTextPosition.x + ScoreData.NextPowerUpTextOffset.x,
			                      curr_ScoreData.ScoreTextPosition.y + ScoreData.NextPowerUpTextOffset.y,
			                      ScoreData.NextPowerUpTextTexture.width,
			                      ScoreData.NextPowerUpTextTexture.height);
			GUI.DrawTexture(cPlacement, ScoreData.NextPowerUpTextTexture);
			
			// Shows the next threshold while it is above the score; otherwise the pending texture
			// takes its place.
			if(GameLogic.NextPowerUp > ActualScore) {
				TextContent.text = "" + GameLogic.NextPowerUp;
				dyn_size = Styles.ScoreSmall.CalcSize(TextContent);
				cPlacement = new Rect(cPlacement.x + ScoreData.PendingNumberOffset.x,
				                      cPlacement.yMax + ScoreData.PendingNumberOffset.y,
				                      dyn_size.x, dyn_size.y);
				GUI.Label(cPlacement, TextContent, Styles.ScoreSmall);
				
				Styles.ScoreSmall.normal.textColor = TextColors.Standard;
			} else {
				cPlacement = new Rect(cPlacement.x + ScoreData.PendingTextureOffset.x,
				                      cPlacement.yMax + ScoreData.PendingTextureOffset.y,
				                      ScoreData.PendingTexture.width,
				                      ScoreData.PendingTexture.height);
				GUI.DrawTexture(cPlacement, ScoreData.PendingTexture);
			}
		
			// score drawing ends here
		}
		
		// Covers the area outside the 4:3 display. It is drawn after the HUD, so anything spilling
		// past the edges is hidden, and the +1 widths cover fractional edges.
		if(ActualDisplay.width < Screen.width) {
			// align pillarbox color with the end of the gradient on the main background, or we can make it work with the main camera's BG color
			// if the forced ratio comes out narrower than physical ratio
			GUI.DrawTexture(new Rect(0,0, ActualDisplay.x, Screen.height), BackgroundTexture, ScaleMode.StretchToFill);
			GUI.DrawTexture(new Rect(ActualDisplay.xMax,0, Screen.width - ActualDisplay.xMax + 1, Screen.height), BackgroundTexture, ScaleMode.StretchToFill);
		} else if(ActualDisplay.height < Screen.height) {
			// if the forced ratio comes out wider / flatter than physical ratio
			GUI.DrawTexture(new Rect(0,0, Screen.width, ActualDisplay.y), BackgroundTexture, ScaleMode.StretchToFill);
			GUI.DrawTexture(new Rect(0, ActualDisplay.yMax, Screen.width, Screen.height - ActualDisplay.yMax + 1), BackgroundTexture, ScaleMode.StretchToFill);
		}
		
		// notifications
		
		for(i=CF_first_on;i!=CF_first_off;i=(i+1)%NOTIFICATION_POOL_SIZE) {
			// Expired slots are skipped and their bonuses cleared. When the expired slot is the
			// head, CF_first_on moves past it, and since i reaches the new head next, a run of
			// expired slots at the front is dropped in one pass.
			if(Time.time >= CurrentNotifications[i].ExpirationTime) {
				CurrentNotifications[i].numBonuses = 0;
				if(i == CF_first_on)
					CF_first_on = (i+1)%NOTIFICATION_POOL_SIZE;
			} else {
				Color standard_color = TextColors.Standard;
				Color score_color = TextColors.Score;
				Color highlight_color = TextColors.Highlight;
				
				// In the last FadeOutTime seconds, all three colours take the Standard alpha
				// scaled by the time left. With 0.25 s left and a 1 s fade, that is a quarter.
				if((CurrentNotifications[i].ExpirationTime - Time.time) < FadeOutTime) {
					standard_color.a *= (CurrentNotifications[i].ExpirationTime - Time.time) / FadeOutTime;
					score_color.a = standard_color.a;
					highlight_color.a = standard_color.a;
				}
				
				cPlacement = CurrentNotifications[i].Placement;
				
				// A texture description takes the texture's size. The next line's height is the
				// height of one line ("W") in the highlighted style.
				if(CurrentNotifications[i].DescriptionTexture != null) {
				
					cPlacement.width = CurrentNotifications[i].DescriptionTexture.width;
					cPlacement.height = CurrentNotifications[i].DescriptionTexture.height;
					
					GUI.DrawTexture(cPlacement, CurrentNotifications[i].DescriptionTexture);
					
					cPlacement.y += cPlacement.height;
					TextContent.text = "W";
					cPlacement.height = CurrentNotifications[i].HighlightedTextStyle.CalcHeight(TextContent,100f);
					
						
				} else {	
					TextContent.text = CurrentNotifications[i].Description;
					dyn_size = CurrentNotifications[i].TextStyle.CalcSize(TextContent);
					cPlacement.width = dyn_size.x;
					cPlacement.height = dyn_size.y;
					
					CurrentNotifications[i].TextStyle.normal.textColor = standard_color;
					GUI.Label(cPlacement, CurrentNotifications[i].Description, CurrentNotifications[i].TextStyle);
					
					cPlacement.y += cPlacement.height;
				}

				// Positive scores get a + sign, negative ones show their own minus sign, and zero
				// draws no score line. With a multiplier other than 1, the multiplier label is
				// drawn just right of the measured score text, then x is put back for the lines
				// below.
				if(CurrentNotifications[i].Score > 0) {
					if(CurrentNotifications[i].Multiplier==1) {
						CurrentNotifications[i].HighlightedTextStyle.normal.textColor = score_color;
						GUI.Label(cPlacement, "+"+CurrentNotifications[i].Score, CurrentNotifications[i].HighlightedTextStyle);

						cPlacement.y += cPlacement.height;
					} else {
						TextContent.text = "+"+CurrentNotifications[i].Score + " ";
						dyn_size = CurrentNotifications[i].HighlightedTextStyle.CalcSize(TextContent);
						
						cPlacement.width = dyn_size.x;
						CurrentNotifications[i].HighlightedTextStyle.normal.textColor = score_color;
						GUI.Label(cPlacement, TextContent.text, CurrentNotifications[i].HighlightedTextStyle);
						
						cPlacement.x += cPlacement.width;
						GUI.Label(cPlacement, " x "+CurrentNotifications[i].Multiplier, CurrentNotifications[i].HighlightedTextStyle);
						
						cPlacement.x -= cPlacement.width;
						cPlacement.y += cPlacement.height;
					}
				} else if(CurrentNotifications[i].Score < 0) {
					// this block accounts for the case where this info stream is solely for razing sats
					if(CurrentNotifications[i].Multiplier==1) {
						CurrentNotifications[i].HighlightedTextStyle.normal.textColor = score_color;
						GUI.Label(cPlacement, ""+CurrentNotifications[i].Score, CurrentNotifications[i].HighlightedTextStyle);
						
						cPlacement.y += cPlacement.height;
					} else {
						TextContent.text = ""+CurrentNotifications[i].Score + " ";
						dyn_size = CurrentNotifications[i].HighlightedTextStyle.CalcSize(TextContent);
						
						cPlacement.width = dyn_size.x;
						CurrentNotifications[i].HighlightedTextStyle.normal.textColor = score_color;
						GUI.Label(cPlacement, TextContent.text, CurrentNotifications[i].HighlightedTextStyle);
						
						cPlacement.x += cPlacement.width;
						GUI.Label(cPlacement, " x"+CurrentNotifications[i].Multiplier, CurrentNotifications[i].HighlightedTextStyle);
						
						cPlacement.x -= cPlacement.width;
						cPlacement.y += cPlacement.height;
					}
				}
				
				// Bonus lines are joined with newlines and drawn as one label in the highlight
				// colour, measured as a block.
				TextContent.text = "";
				for(j=0;j<CurrentNotifications[i].numBonuses;j++) {
					TextContent.text += CurrentNotifications[i].BonusInfo[j] + "\n";
				}
				dyn_size = CurrentNotifications[i].TextStyle.CalcSize(TextContent);
				cPlacement.width = dyn_size.x;
				cPlacement.height = dyn_size.y;
				
				CurrentNotifications[i].TextStyle.normal.textColor = highlight_color;
				GUI.Label(cPlacement, TextContent.text, CurrentNotifications[i].TextStyle);
				
				// Drift is applied to the stored slot on each OnGUI call, so the movement persists
				// between frames.
				CurrentNotifications[i].Placement.y -= NOTIFICATION_Y_SPEED * Time.smoothDeltaTime;
				
			}
		}
		
		// Warnings show only during active play.
		if(GameLogic.State != GameState.InGame) {
			return;
		}
		
		if(SwarmWarningOn) {
			if(UseWarningTexture) {
				GUI.DrawTexture(curr_GUIPositions.SwarmWarningPosition, SwarmWarningArchetype);
			}
			else {
				// Two labels share one rect. The second starts with a newline, so each word lands
				// on its own line in its own colour. Alignment goes back to UpperLeft because the
				// style is shared.
				Styles.Score.alignment = TextAnchor.UpperCenter;
				Styles.Score.normal.textColor = TextColors.Highlight;
				GUI.Label(curr_GUIPositions.SwarmWarningPosition,"Warning",Styles.Score);
				Styles.Score.normal.textColor = TextColors.Score;
				GUI.Label(curr_GUIPositions.SwarmWarningPosition,"\nSwarm",Styles.Score);
				Styles.Score.alignment = TextAnchor.UpperLeft;
			}
		}
		
		if(_SeismicAlertActive && !UseWarningTexture) {
			// The text seismic alert blinks on OnGUI's clock, not Update's.
			if(Time.time >= _SeismicAlertNextBlinkTime) {
				_SeismicAlert_isOn = !_SeismicAlert_isOn;
				_SeismicAlertNextBlinkTime = Time.time + SWARM_WARNING_BLINK_TIME;
			}
			
			if(_SeismicAlert_isOn) {
				Styles.Score.alignment = TextAnchor.UpperCenter;
				TextContent.text = ("Seismic\nAlert!");
				dyn_size = Styles.Score.CalcSize(TextContent);
				// Centred horizontally, 5 pixels below the display's top edge.
				Rect cRect = new Rect(ActualDisplay.x + ActualDisplay.width/2 - dyn_size.x/2, ActualDisplay.y + 5, dyn_size.x, dyn_size.y);
				Styles.Score.normal.textColor = TextColors.Score;
				GUI.Label(cRect,"Seismic", Styles.Score);
				Styles.Score.normal.textColor = TextColors.Highlight;
				GUI.Label(cRect,"\nAlert!", Styles.Score);
				Styles.Score.alignment = TextAnchor.UpperLeft;
			}
		}
	}
	
	/// <summary>
	/// Sets or extends the shake window; Update does the shaking.
	/// </summary>
	public void Tremor() {
		TremorStopTime = Time.time + TREMOR_DURATION;
	}

	/// <summary>
	/// Fills the slot at CF_first_off for a scored event, sizes it for its description, score and
	/// bonus lines, and moves it clear of other notifications. CF_first_off advances only at the
	/// end, so the overlap search never compares the new slot with itself. Multipliers of 5 or more
	/// use the Important style.
	/// </summary>
	public void NotifyReward(RewardNotification main_reward, RewardNotification[] bonuses) {
		int i;
		
		Vector2 dyn_size;
		GUIContent TextContent = new GUIContent();
		
		CurrentNotifications[CF_first_off].Score = main_reward.Amount;
		CurrentNotifications[CF_first_off].Multiplier = main_reward.Multiplier;
		CurrentNotifications[CF_first_off].DescriptionTexture = null;
		
		Vector3 cPos = MyCamera.WorldToScreenPoint(new Vector3(main_reward.Position.x,main_reward.Position.y,0));
		
		// WorldToScreenPoint has a bottom-left origin; Screen.height − y turns it into GUI's
		// top-left y.
		CurrentNotifications[CF_first_off].Placement = new Rect(cPos.x + NOTIFICATION_X_OFFSET, Screen.height - cPos.y, 0,0);
		CurrentNotifications[CF_first_off].ExpirationTime = Time.time + NotificationTTL;

		if(main_reward.Type==RewardType.ClearSky) {
			CurrentNotifications[CF_first_off].ExpirationTime += ClearSkyNotificationTTL;
			CurrentNotifications[CF_first_off].TextStyle = Styles.Score;
			CurrentNotifications[CF_first_off].HighlightedTextStyle = Styles.ScoreNumber;
		} else {
			if(main_reward.Multiplier < 5) {
				CurrentNotifications[CF_first_off].TextStyle = Styles.Notification;
				CurrentNotifications[CF_first_off].HighlightedTextStyle = Styles.Notification;
			} else {
				CurrentNotifications[CF_first_off].TextStyle = Styles.Important;
				CurrentNotifications[CF_first_off].HighlightedTextStyle = Styles.Important;
			}
		}
		
		switch(main_reward.Type) {
		case RewardType.CloseCall:
			CurrentNotifications[CF_first_off].Description = UnlocalizedScoreStrings.CloseCall;
			break;
		case RewardType.Atmospheric:
			CurrentNotifications[CF_first_off].Description = UnlocalizedScoreStrings.Atmospheric;
			break;
		case RewardType.Orbital:
			CurrentNotifications[CF_first_off].Description = UnlocalizedScoreStrings.Orbital;
			break;
		case RewardType.HighOrbit:
			CurrentNotifications[CF_first_off].Description = UnlocalizedScoreStrings.HighOrbit;
			break;
		case RewardType.Antipodal:
			CurrentNotifications[CF_first_off].Description = UnlocalizedScoreStrings.Antipodal;
			break;
		case RewardType.Penalty:
			CurrentNotifications[CF_first_off].Description = UnlocalizedScoreStrings.Penalty;
			break;
		case RewardType.ClearSky:
			CurrentNotifications[CF_first_off].Description = UnlocalizedScoreStrings.ClearSky;
			CurrentNotifications[CF_first_off].DescriptionTexture = ClearSkySign;
			break;
		}
		
		if(CurrentNotifications[CF_first_off].DescriptionTexture==null) {
			TextContent.text = CurrentNotifications[CF_first_off].Description;
			dyn_size = CurrentNotifications[CF_first_off].TextStyle.CalcSize(TextContent);
		} else {
			dyn_size.x = CurrentNotifications[CF_first_off].DescriptionTexture.width;
			dyn_size.y = CurrentNotifications[CF_first_off].DescriptionTexture.height;
		}
		
		// ClearSky notifications are centred on the reward point instead of being offset by
		// NOTIFICATION_X_OFFSET.
		if(main_reward.Type==RewardType.ClearSky) {
			CurrentNotifications[CF_first_off].Placement.x = cPos.x - dyn_size.x/2;
		}
		
		CurrentNotifications[CF_first_off].Placement.width = dyn_size.x;
		
		
		// Height is one description line, plus a second line when there is a score. Bonuses add
		// their lines below.
		if(main_reward.Amount !=0) {
			CurrentNotifications[CF_first_off].Placement.height = dyn_size.y*2;			// two lines for description and score
		} else {
			CurrentNotifications[CF_first_off].Placement.height = dyn_size.y;			// one line for description and score
		}
		
		if(bonuses==null) {
			CurrentNotifications[CF_first_off].numBonuses = 0;
		} else {
			// Takes at most MAX_BONUSES bonuses. Each adds its measured height, and the block is
			// as wide as its widest line.
			CurrentNotifications[CF_first_off].numBonuses = Mathf.Min(bonuses.Length,MAX_BONUSES);
			for(i=0;i<CurrentNotifications[CF_first_off].numBonuses;i++) {
				switch(bonuses[i].Type) {
				case RewardType.Swarm:
					CurrentNotifications[CF_first_off].BonusInfo[i] = UnlocalizedScoreStrings.Swarm;
					break;
				case RewardType.SmallTarget:
					CurrentNotifications[CF_first_off].BonusInfo[i] = UnlocalizedScoreStrings.SmallTarget;
					break;
				case RewardType.Chase:
					CurrentNotifications[CF_first_off].BonusInfo[i] = UnlocalizedScoreStrings.Chase;
					break;
				}
				
				CurrentNotifications[CF_first_off].BonusInfo[i] += " +" + bonuses[i].Amount;
				
				TextContent.text = CurrentNotifications[CF_first_off].BonusInfo[i];
				dyn_size = CurrentNotifications[CF_first_off].HighlightedTextStyle.CalcSize(TextContent);
				
				CurrentNotifications[CF_first_off].Placement.width = Mathf.Max(CurrentNotifications[CF_first_off].Placement.width,dyn_size.x);
				CurrentNotifications[CF_first_off].Placement.height += dyn_size.y;
			}
		}
		
		// Only a block smaller than the display is clamped into it and searched for a free spot; a
		// larger one keeps its raw position. For example, on an 800-wide display at x 0, a
		// 200-wide block at x 700 moves to x 600.
		if(CurrentNotifications[CF_first_off].Placement.width < ActualDisplay.width &&
		   CurrentNotifications[CF_first_off].Placement.height < ActualDisplay.height) {
			
			if(CurrentNotifications[CF_first_off].Placement.x < ActualDisplay.x) {
				CurrentNotifications[CF_first_off].Placement.x = ActualDisplay.x;
			} else if(CurrentNotifications[CF_first_off].Placement.xMax > ActualDisplay.xMax) {
				CurrentNotifications[CF_first_off].Placement.x = ActualDisplay.xMax - CurrentNotifications[CF_first_off].Placement.width;
			}
			if(CurrentNotifications[CF_first_off].Placement.y < ActualDisplay.y) {
				CurrentNotifications[CF_first_off].Placement.y = ActualDisplay.y;
			} else if(CurrentNotifications[CF_first_off].Placement.yMax > ActualDisplay.yMax) {
				CurrentNotifications[CF_first_off].Placement.y = ActualDisplay.yMax - CurrentNotifications[CF_first_off].Placement.height;
			}
			
			Vector2 corrected_position = FindCorrectPlacement(CurrentNotifications[CF_first_off].Placement);
			CurrentNotifications[CF_first_off].Placement.x = corrected_position.x;
			CurrentNotifications[CF_first_off].Placement.y = corrected_position.y;
		}
		
		CF_first_off = (CF_first_off+1) % NOTIFICATION_POOL_SIZE;
	}
	
	/// <summary>
	/// Adds a plain text notification centred on a world point, with its top one text line below
	/// the projected point and its height two lines. Unlike NotifyReward, it is neither clamped nor
	/// moved away from others, and a reward of 0 draws no score line.
	/// </summary>
	public void NotifyEvent(string content, int reward, Vector3 position) {
		Vector2 dyn_size;
		GUIContent TextContent = new GUIContent();
		
		CurrentNotifications[CF_first_off].Description = content;
		CurrentNotifications[CF_first_off].DescriptionTexture = null;
		CurrentNotifications[CF_first_off].Score = reward;
		CurrentNotifications[CF_first_off].Multiplier = 1;
		
		CurrentNotifications[CF_first_off].numBonuses = 0;
		
		CurrentNotifications[CF_first_off].TextStyle = Styles.Notification;
		CurrentNotifications[CF_first_off].HighlightedTextStyle = Styles.Notification;
		
		Vector3 cPos = MyCamera.WorldToScreenPoint(position);
		
		TextContent.text = content;
		dyn_size = CurrentNotifications[CF_first_off].TextStyle.CalcSize(TextContent);
		
		CurrentNotifications[CF_first_off].Placement = new Rect(cPos.x - dyn_size.x/2, Screen.height - cPos.y + dyn_size.y, dyn_size.x, dyn_size.y*2);
		CurrentNotifications[CF_first_off].ExpirationTime = Time.time + NotificationTTL;
		
		CF_first_off = (CF_first_off+1) % NOTIFICATION_POOL_SIZE;
	}

	/// <summary>
	/// Starts a swarm warning visible and resets the blink count. The sound plays now and again at
	/// each following step.
	/// </summary>
	public void InitializeSwarm() {
		NextSwarmWarningSwitch = Time.time + SWARM_WARNING_BLINK_TIME;
		SwarmWarning_num_Blinks = 0;
		SwarmWarningOn = true;
		
		audio.PlayOneShot(SwarmWarningSound);
	}
	
	/// <summary>
	/// On a real change, schedules marker flicker and plays the matching tracker sound. Choosing 7
	/// or 6 by the parity of the pending count means that, once a run finishes, the toggles since
	/// startup match the number of cover changes in parity, even when a change cuts a run short.
	/// Example: runs of 6, then 4 cut short, then 6 more give 1 + 6 + 4 + 6 = 17 toggles after
	/// three changes, both odd. C# gives −1 % 2 = −1, so the startup −1 counts as odd.
	/// </summary>
	public void UpdateSatelliteCover(bool new_value) {
		if(new_value != hasCover) {
			if(FlickersRemaining % 2 == 0) {			// tracker light starts on by default, but we need to turn the trajectory marker off...
				FlickersRemaining = MAX_FLICKERS;
			} else {
				FlickersRemaining = MAX_FLICKERS-1;
			}
			TimeNextFlicker = Time.time + UnityEngine.Random.Range(TrajectoryFlickerLow,TrajectoryFlickerHigh);
			
			if(audio!=null) {
				if(!new_value) {
					audio.PlayOneShot(TrackerOffSound);
				} else {
					audio.PlayOneShot(TrackerOnSound);
				}
			}
		}
		
		hasCover = new_value;
	}

	/// <summary>
	/// Texture mode just shows or hides the scene sign. Text mode acts only on changes: becoming
	/// visible shows the alert at once and starts the blink timer, and becoming hidden clears the
	/// phase.
	/// </summary>
	public void UpdateSeismicAlert(bool is_visible) {
		if(UseWarningTexture) {
			SeismicAlertSign.renderer.enabled = is_visible;
		}
		else {
			if(!_SeismicAlertActive && is_visible) {
				_SeismicAlertNextBlinkTime = Time.time + SWARM_WARNING_BLINK_TIME;
				_SeismicAlert_isOn = true;
			} else if(_SeismicAlertActive && !is_visible) {
				_SeismicAlert_isOn = false;
			}
			
			_SeismicAlertActive = is_visible;
		}
	}
	
	// Initial placement of notifications may become unfeasible as new notifications are added -- this will recalculate
	// any valid position if the starting one is occupied.

	// our positional grid drifts over time as we add nodes to it and claim new areas
	// similarly, going by distance from original location, rewards added at the same time can tug each other off course or go not where we intended them to
	// realistically, i envision this being called whenever a new notification gets added; don't need to recalc anything about the old ones
	private RepositionNode[] _Guesses = new RepositionNode[REPOSITION_POOL_SIZE];

	/// <summary>
	/// Best-first search for the nearest free spot. Node 0 is the clamped start, and each node in
	/// turn is returned if it overlaps no live notification. Otherwise, unless PathClear prunes it,
	/// up to four children are placed against one overlapped notification. Each child is kept only
	/// if it fits inside the display, and it is queued by squared distance from the start. The
	/// queue only moves forward over at most REPOSITION_POOL_SIZE nodes, so the search ends; if the
	/// queue runs dry, the start is returned and the overlap is accepted.
	/// </summary>
	private Vector2 FindCorrectPlacement(Rect initial_placement) {
		int alloc_pos = 1;				// next free "slot" in the Guess array -- avoids using a class
		int current_position = 0;		// slot where we're doing our main loop work
		int avoids;

		Vector2 new_guess;

		Vector2 rect_size = new Vector2(initial_placement.width, initial_placement.height);

		// Indexed by ring slot; CheckIntersections rewrites it for each node tested.
		bool[] intersection_mask = new bool[NOTIFICATION_POOL_SIZE];

		_Guesses[0].LastVisited = -1;
		_Guesses[0].NextBest = -1;
		_Guesses[0].Position = new Vector2(initial_placement.x, initial_placement.y);
		_Guesses[0].Distance_sq = 0f;

		while(current_position != -1) {
			if(CheckIntersections(_Guesses[current_position].Position, rect_size, ref intersection_mask) == 0) {
				// found a winner
				return (_Guesses[current_position].Position);
			}
			if(PathClear(out avoids, current_position, intersection_mask)) {
				// Every ancestor of a node is expanded before the node itself, so PathClear only
				// reads Avoids values written during this call.
				_Guesses[current_position].Avoids = avoids;
				// try going up
				new_guess = _Guesses[current_position].Position;
				// GUI y grows downward, so this candidate's top edge sits one pixel past the
				// blocker's bottom edge, below it on screen. The strict comparisons in
				// CheckIntersections count that gap as clear.
				new_guess.y = CurrentNotifications[avoids].Placement.yMax + 1f;
				if(alloc_pos < REPOSITION_POOL_SIZE && new_guess.x >= ActualDisplay.x && new_guess.y >= ActualDisplay.y &&
				   new_guess.x + rect_size.x <= ActualDisplay.xMax && new_guess.y + rect_size.y <= ActualDisplay.yMax) {
					_Guesses[alloc_pos].LastVisited = current_position;
					_Guesses[alloc_pos].Position = new_guess;
					// Example: start (200, 100) and candidate (200, 161) give 61² = 3721.
					_Guesses[alloc_pos].Distance_sq = (new_guess.x - initial_placement.x)*(new_guess.x - initial_placement.x) + (new_guess.y - initial_placement.y)*(new_guess.y - initial_placement.y);
					InsertGuess(current_position, alloc_pos++);
				}
				// go right
				new_guess = new Vector2(CurrentNotifications[avoids].Placement.xMax + 1f, _Guesses[current_position].Position.y);
				if(alloc_pos < REPOSITION_POOL_SIZE && new_guess.x >= ActualDisplay.x && new_guess.y >= ActualDisplay.y &&
				   new_guess.x + rect_size.x <= ActualDisplay.xMax && new_guess.y + rect_size.y <= ActualDisplay.yMax) {
					_Guesses[alloc_pos].LastVisited = current_position;
					_Guesses[alloc_pos].Position = new_guess;
					_Guesses[alloc_pos].Distance_sq = (new_guess.x - initial_placement.x)*(new_guess.x - initial_placement.x) + (new_guess.y - initial_placement.y)*(new_guess.y - initial_placement.y);
					InsertGuess(current_position, alloc_pos++);
				}
				// go left
				new_guess = new Vector2(CurrentNotifications[avoids].Placement.x - initial_placement.width - 1f, _Guesses[current_position].Position.y);
				if(alloc_pos < REPOSITION_POOL_SIZE && new_guess.x >= ActualDisplay.x && new_guess.y >= ActualDisplay.y &&
				   new_guess.x + rect_size.x <= ActualDisplay.xMax && new_guess.y + rect_size.y <= ActualDisplay.yMax) {
					_Guesses[alloc_pos].LastVisited = current_position;
					_Guesses[alloc_pos].Position = new_guess;
					_Guesses[alloc_pos].Distance_sq = (new_guess.x - initial_placement.x)*(new_guess.x - initial_placement.x) + (new_guess.y - initial_placement.y)*(new_guess.y - initial_placement.y);
					InsertGuess(current_position, alloc_pos++);
				}
				// go down
				new_guess = new Vector2(_Guesses[current_position].Position.x, CurrentNotifications[avoids].Placement.y - initial_placement.height - 1f);
				if(alloc_pos < REPOSITION_POOL_SIZE && new_guess.x >= ActualDisplay.x && new_guess.y >= ActualDisplay.y &&
				   new_guess.x + rect_size.x <= ActualDisplay.xMax && new_guess.y + rect_size.y <= ActualDisplay.yMax) {
					_Guesses[alloc_pos].LastVisited = current_position;
					_Guesses[alloc_pos].Position = new_guess;
					_Guesses[alloc_pos].Distance_sq = (new_guess.x - initial_placement.x)*(new_guess.x - initial_placement.x) + (new_guess.y - initial_placement.y)*(new_guess.y - initial_placement.y);
					InsertGuess(current_position, alloc_pos++);
				}
			}
			// Moves to the next-closest queued node; −1 ends the search.
			current_position = _Guesses[current_position].NextBest;
		}

		// if we haven't found a valid alternative box by now:
		return (new Vector2(initial_placement.x, initial_placement.y));					// bail, just return the original position and let this thing's description overlap another
	}

	/// <summary>
	/// Search node. LastVisited is the parent index (−1 at the root), NextBest is the next node in
	/// the queue, Avoids is the ring slot this node steered around when expanded, and Distance_sq
	/// is the squared distance from the start.
	/// </summary>
	public struct RepositionNode {
		public int LastVisited;
		public int NextBest;
		public Vector2 Position;			// the UL rect corner of the region we just checked in the name of finding a valid notification position.
		public int Avoids;
		public float Distance_sq;
	};

	/// <summary>
	/// Clears the mask, marks every slot in the live range whose rect overlaps the candidate, and
	/// returns the count. Comparisons are strict, so rects that only share an edge do not overlap:
	/// a candidate starting at x 300 beside a rect ending at xMax 300 is clear.
	/// </summary>
	private int CheckIntersections(Vector2 check_me, Vector2 size, ref bool[] intersections) {
		int i;

		int num_intersections = 0;

		for(i=0;i<intersections.Length;i++) {
			intersections[i] = false;
		}


		for(i=CF_first_on;i!=CF_first_off;i=(i+1)%NOTIFICATION_POOL_SIZE) {
			if(check_me.x + size.x > CurrentNotifications[i].Placement.xMin &&
			   check_me.x < CurrentNotifications[i].Placement.xMax &&
			   check_me.y + size.y > CurrentNotifications[i].Placement.yMin &&
			   check_me.y < CurrentNotifications[i].Placement.yMax) {

				intersections[i] = true;
				num_intersections++;
			}
		}
		return num_intersections;
	}

	/// <summary>
	/// Prunes a node when any ancestor's avoided notification still overlaps it, since that branch
	/// never got clear of it. Otherwise it reports the lowest-index overlapping slot as the next
	/// one to steer around. It is called only after CheckIntersections found an overlap, so a slot
	/// is always chosen. The lowest index is not necessarily the oldest notification in the ring.
	/// </summary>
	private bool PathClear(out int new_avoided, int current_node, bool[] intersection_mask) {
		// Traverse node's history back up the tree and see if it has any unavoided intersections currently unavoided
		int node_check = _Guesses[current_node].LastVisited;

		new_avoided = -1;

		while(node_check != -1) {
			if(intersection_mask[_Guesses[node_check].Avoids]) {
				return false;					// short circuit return for hitting a cached error, we can go further back but won't return anything useful
			}
			node_check = _Guesses[node_check].LastVisited;
		}
		// Otherwise, select a notification in the middle of an area we want to avoid to calculate new ones as branches... allows for effectively eliminating a colliding area
		// of any size as long as we are prepared to process enough guesses in order to do it

		for(node_check=0;node_check<intersection_mask.Length;node_check++) {
			if(intersection_mask[node_check]) {
				new_avoided = node_check;
				return true;
			}
		}

		return true;
	}

	/// <summary>
	/// Inserts new_entry into the NextBest list after root, before the first node farther away than
	/// it. The &lt;= test puts it after nodes at equal distance, so ties keep arrival order, and
	/// the list after the node being expanded stays in ascending distance.
	/// </summary>
	private void InsertGuess(int root, int new_entry) {
		int current = root;

		while(_Guesses[current].NextBest != -1) {
			if(_Guesses[_Guesses[current].NextBest].Distance_sq <= _Guesses[new_entry].Distance_sq) {
				current = _Guesses[current].NextBest;
			} else {
				_Guesses[new_entry].NextBest = _Guesses[current].NextBest;
				_Guesses[current].NextBest = new_entry;
				return;
			}
		}
		_Guesses[new_entry].NextBest = -1;
		_Guesses[current].NextBest = new_entry;
	}
}
