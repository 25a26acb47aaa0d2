/*
 * Draws every menu screen with Unity's immediate-mode GUI and turns mouse and keyboard events on
 * those screens into state changes and calls on the GameLogic component of the same GameObject.
 * Most layout values in the serializable definition classes are fractions of a 4:3 area fitted
 * inside the window. UpdateDisplay turns them into cached pixel positions, and it redoes that only
 * when the window size changes. OnGUI picks one Process method from the current MenuState, or the
 * pause overlay while paused, and that method draws its screen, trims its hit rectangles by
 * margins and reacts to the current event. The public GoTo methods let callers switch screens,
 * while the screens move among themselves and keep volume and danger level in PlayerPrefs.
 */
using UnityEngine;

public class MenuSystem : MonoBehaviour {
	
	/// <summary>
	/// Tints shared by the screens. Clickable colours names and text buttons, Information colours
	/// scores, values and titles, Highlight marks the just-entered high score, and Disabled colours
	/// the version and footer text.
	/// </summary>
	[System.Serializable]
	public class ColorDefinition {
		public Color Clickable;
		public Color Information;
		public Color Highlight;
		public Color Disabled;
	}
	
	/// <summary>
	/// Clips played with PlayOneShot, and only when an AudioSource is attached. Ack marks small
	/// interactions such as slider grabs and typed characters, Confirm marks screen changes, Deny
	/// marks a full name, and the two power-up clips mark the choice appearing and a pick.
	/// </summary>
	[System.Serializable]
	public class SoundDefinition {
		public AudioClip	Ack;
		public AudioClip	Confirm;
		public AudioClip	Deny;
		public AudioClip	PowerUpGranted;
		public AudioClip	PowerUpConfirm;
	}
	
	/// <summary>
	/// These styles are shared and changed while drawing. Screens assign fontSize and
	/// normal.textColor just before measuring with CalcSize or drawing, so a screen that does not
	/// set them uses whatever earlier code left on the style.
	/// </summary>
	[System.Serializable]
	public class TextStyleDefinition {
		public GUIStyle	Title;
		public GUIStyle Big;
		public GUIStyle Regular;
		public GUIStyle	Small;
	}
	
	/// <summary>
	/// Main menu layout. TitleYPosition, CreditsYPosition and LogoPosition are fractions of the 4:3
	/// area, while the margins, Interline, MenuItemsYOffset and VersionNumberSize are pixels. The X
	/// and Y margins shrink each button's clickable rectangle inside its texture.
	/// </summary>
	[System.Serializable]
	public class MainMenuDefinition {
		public int YMargin;

		public Texture2D Title;
		public float TitleYPosition;
		
		public float MenuItemsYOffset;
		public int MenuItemSize;
		
		public Texture2D StartTexture;
		public int StartXMargin;
		
		public Texture2D HowToPlayTexture;
		public int HTPXMargin;
		
		public Texture2D HighScoreListTexture;
		public int HSLXMargin;
		
		public Texture2D OptionsTexture;
		public int OptionsXMargin;
		
		public int Interline;
		
		public Texture2D CreditsTexture;
		public float CreditsYPosition;
		public int CreditsXMargin;

		public Texture2D Logo;
		public Vector2 LogoPosition;
		public float LogoHeight;
		
		public int VersionNumberSize;
	}
	
	/// <summary>
	/// How-to-play layout. Screens are shown one at a time in array order below the title.
	/// DonePosition is a fraction of the 4:3 area, while LMargin, DoneRMargin and YMargin trim the
	/// Done button's hit area in pixels.
	/// </summary>
	[System.Serializable]
	public class HowToPlayDefinition {
		public int YMargin;
		public int LMargin;
	
		public Texture2D Title;
		public float TitleYPosition;
	
		public Texture2D[] Screens;
	
		public Texture2D DoneTexture;
		public int DoneRMargin;
		
		public Texture2D NextTexture;
		public int NextRMargin;
		
		public Vector2 DonePosition;
		
		public Texture2D SkipTexture;
		public int SkipRMargin;
		public Vector2 SkipPosition;
	}

	/// <summary>
	/// High score list layout. The title, first-score and button positions are fractions of the 4:3
	/// area. NameXPosition and ScoreXPosition are fractions of its width measured from the screen's
	/// middle, and sizes and Interline are pixels. MainMenuPosition and TryAgainPosition are used
	/// only after a new name has been entered.
	/// </summary>
	[System.Serializable]
	public class HighScoreDefinition {
		public string	TitleString;
		public int	TitleStringSize;
		public Texture2D Title;
		public float TitleYPosition;
		
		public float FirstScoreYOffset;
		public float NameXPosition;	// Right side edge of name from middle of screen
		public float ScoreXPosition;	// Left side edge of score from middle of screen
		
		public int	TopScoreSize;
		public int RegularScoreSize;
		
		public int Interline;
		
		public string	Back;
		public int 	BackSize;
		public Vector2	BackPosition;
		
		public Vector2	MainMenuPosition;
		public Vector2	TryAgainPosition;
	}

	/// <summary>
	/// Options layout. Positions and meter widths are fractions of the 4:3 area. Each meter is
	/// drawn MeterWidth wide, but its slider only travels over the centred MeterActiveWidth part.
	/// SliderScale multiplies the slider texture's pixel size, and Sound and Danger are the scales
	/// the sliders edit.
	/// </summary>
	[System.Serializable]
	public class OptionsDefinition {
		public Texture2D Title;
		public Texture2D DangerMeter;
		public Texture2D SoundMeter;
		public Texture2D Slider;
		public Texture2D DangerTexture;
		public Texture2D SoundTexture;
		
		public float	SliderScale;
		
		public float TitleYPosition;
		public float OptionXAlign;
		
		public float MeterXAlign;
		public float MeterWidth;
		public float MeterActiveWidth;

		public float DangerYPosition;
		public float SoundYPosition;
		
		public Vector2	BackPosition;
		
		public Texture2D Chelyabinsk;
		public Texture2D Lubyanka;
		public Texture2D DefaultTexture;
		
		public SlidingScale	Sound;
		public SlidingScale	Danger;
		
		public int	ValueSize;
	}
	
	/// <summary>
	/// Game-over layout. When textures are not used, TitleString is split on spaces into stacked
	/// lines. ProcessGameOver reads only the Y of MainMenuPosition and TryAgainPosition, as each
	/// button's vertical centre. The MainMenu and TryAgain strings also label the high score
	/// screen's text buttons.
	/// </summary>
	[System.Serializable]
	public class GameOverDefinition {
		public string TitleString;
		public int	TitleStringSize;
		public int TitleInterline;
		public Texture2D Title;
		public float TitleYPosition;

		public int	OptionSize;
		
		public string	MainMenu;
		public Texture2D MainMenuTexture;
		public Vector2 MainMenuPosition;
		
		public string	TryAgain;
		public Texture2D TryAgainTexture;
		public Vector2 TryAgainPosition;
	}
	
	/// <summary>
	/// Power-up choice layout. PictureWidth, PicturesXSpacing and PictureMargin.x are fractions of
	/// the 4:3 width, and PictureMargin.y is a fraction of its height. The two delays are seconds
	/// added to Time.time before the screen appears: one for the clear-sky bonus and one for a
	/// repeated choice.
	/// </summary>
	[System.Serializable]
	public class PowerUpChoiceDefinition {
		public string	TitleString;
		public Texture2D Title;
		public float TitleYPosition;

		public float PicturesYOffset;
		public float PicturesXSpacing;
		public float PictureWidth;
		public Vector2 PictureMargin;
		
		public float	PowerUpDelay;
		public float	RepeatedChoiceDelay;

		/// <summary>
		/// One picture per power-up level. AssignPowerUpTexture maps each PowerUpType onto these,
		/// and the three satellite levels share SatelliteV1.
		/// </summary>
		[System.Serializable]
		public class PowerUpTextures {
			public Texture2D WarheadX2;
			public Texture2D WarheadX3;
			public Texture2D WarheadX4;
			public Texture2D WarheadX5;
			
			public Texture2D CooldownV2;
			public Texture2D CooldownV3;
			public Texture2D CooldownV4;
			
			public Texture2D ReloadV2;
			public Texture2D ReloadV3;
			
			public Texture2D SatelliteV1;
			
			public Texture2D MaxRocketsGood;
			public Texture2D MaxRocketsBetter;
			public Texture2D MaxRocketsBest;
			
			public Texture2D Shield;
			public Texture2D ShieldCharge;
		}
		public PowerUpTextures PowerUpPictures;
	}
	
	/// <summary>
	/// Pause overlay layout. The plain textures are drawn at first. Once Quit has been clicked, the
	/// Background variants replace them, and Confirm, Yes and No are drawn on top at positions
	/// given as fractions of the 4:3 area.
	/// </summary>
	[System.Serializable]
	public class PausedDefinition {
		public Texture2D Title;
		public Texture2D TitleBackground;
		public float TitleYPosition;
		
		public Texture2D QuitTexture;
		public Texture2D QuitBackgroundTexture;
		
		public Texture2D ContinueTexture;
		public Texture2D ContinueBackgroundTexture;
		
		public int OptionsOffset;
		
		public Texture2D ConfirmTexture;
		public Vector2	ConfirmPosition;
		
		public Texture2D ConfirmYesTexture;
		public Vector2	ConfirmYesPosition;

		public Texture2D ConfirmNoTexture;
		public Vector2	ConfirmNoPosition;

		public int Interline;
	}
	
	/// <summary>
	/// Name entry layout. MaxNameLength caps the typed name and also sizes the space the prompt
	/// sits beside, as that many 'W' characters wide. PromptOffset is in pixels.
	/// </summary>
	[System.Serializable]
	public class EnterNameDefinition {
		public string	TitleString;
		public int	TitleStringSize;
		public Texture2D Title;
		
		public Texture2D Prompt;
		
		public float TitleYPosition;
		public Vector2 PromptOffset;
		
		public int	NameSize;
		public int 	MaxNameLength;	// In characters
		public float NameYPosition;
		public float SlotMarkerOffset;
	}

	/// <summary>
	/// One credits category. Its name comes from the texture and is drawn left of the names in
	/// PeopleNames, which are listed one below another.
	/// </summary>
	[System.Serializable]
	public class EntryCategoryDefinition {
		public string	CategoryName;
		public Texture2D CategoryNameTexture;
		public string[]	PeopleNames;
	}
	
	/// <summary>
	/// Credits layout. With UseCategories, entries from EntryCategories are laid out around a
	/// vertical line at EntryAlign. Otherwise WholeListTexture is drawn as one picture at
	/// WholeListPosition.
	/// </summary>
	[System.Serializable]
	public class CreditsDefinition {
		public string	TitleString;
		public int	TitleStringSize;
		public Texture2D TitleTexture;
		public float TitleYPosition;
		
		public float FirstEntryYPosition;
		public float EntryAlign;	// Relative to display width. From middle + this. Right align text.
		public int	EntryOffset;	// Absolute pixels
		public int	EntrySize;
		public int	Interline;			// Same for category change
		public int	CategoryNameYOffset;
		
		public EntryCategoryDefinition[] EntryCategories;
		public bool	UseCategories;
		
		// Only use if old credits without categories
		public Texture2D	WholeListTexture;
		public Vector2	WholeListPosition;
		
		public string	Back;
		public Vector2	BackPosition;
	}
	
	private const float BLINK_SPEED = 0.7f;
	/// <summary>
	/// Seconds between toggles of the name-entry prompt, so it is shown for one period and hidden
	/// for the next.
	/// </summary>
	private const float BLINK_SHOW_PERIOD = 0.5f;
	
	/// <summary>
	/// Chooses between texture and text titles on the high score, game-over and power-up screens;
	/// the other screens always draw their title textures.
	/// </summary>
	public bool	UseTitleTextures = true;
	
	/// <summary>
	/// OnGUI switches this object's renderer on for how-to-play, high score, name entry, options,
	/// credits and pause, and off for Off, main menu, game-over and power-up choice.
	/// </summary>
	public GameObject	Shade;
	/// <summary>
	/// Back button texture shared by the options and credits screens.
	/// </summary>
	public Texture2D	BackTexture;

	public ColorDefinition			Colors;
	public SoundDefinition			Sounds;
	public TextStyleDefinition 		MenuFonts;
	
	public MainMenuDefinition		MainMenu;
	
	/// <summary>
	/// Main menu pixel positions cached by UpdateDisplay; they change only when the window size
	/// changes.
	/// </summary>
	private float	_currMM_TitleYPosition;
	private Vector2	_currMM_LogoPosition;
	private float	_currMM_CreditsYPosition;
	/// <summary>
	/// Drawing height of the logo, taken from the texture's own height, so the logo keeps its
	/// native size.
	/// </summary>
	private int		_currMM_LogoHeight;
	
	public HowToPlayDefinition	HowToPlay;

	/// <summary>
	/// How-to-play pixel positions, rebuilt in UpdateDisplay.
	/// </summary>
	private float _currHTP_TitleYPosition;
	private Vector2 _currHTP_DonePosition = new Vector2(0, 0);
	private Vector2 _currHTP_SkipPosition = new Vector2(0, 0);
	
	/// <summary>
	/// Index of the how-to-play slide on show. It is reset to 0 on entering the screen and advanced
	/// by Done, which returns to the main menu once the index reaches Screens.Length.
	/// </summary>
	private int _SlideNum;
	
	public HighScoreDefinition	HighScoreList;
	
	/// <summary>
	/// High-score layout in pixels. The name and score X values are offsets from the screen's
	/// middle, so they carry no display offset.
	/// </summary>
	private float _currHSL_TitleYPosition;
	private float _currHSL_FirstScoreYOffset;
	private float _currHSL_NameXPosition;
	private float _currHSL_ScoreXPosition;
	private Vector2	_currHSL_BackPosition;	
	private Vector2 _currHSL_EnterNamePosition;
	
	private Vector2	_currHSL_MainMenuPosition;
	private Vector2	_currHSL_TryAgainPosition;

	/// <summary>
	/// Set once a name is entered. The high score screen then highlights the entry at the returned
	/// index and offers Main Menu and Try Again instead of Back. It is cleared when leaving that
	/// screen and when opening it from the main menu.
	/// </summary>
	private bool _DoneNewHSEntry;
	
	public OptionsDefinition	Options;
	
	/// <summary>
	/// Options layout in pixels. _currO_OptionXAlign and the meter values are scaled by the 4:3
	/// width without the display's X offset.
	/// </summary>
	private float _currO_TitleYPosition;
	private float _currO_OptionXAlign;
	
	private float _currO_MeterXAlign;
	private float _currO_MeterWidth;
	private float _currO_MeterActiveWidth;

	private float _currO_DangerYPosition;
	private float _currO_SoundYPosition;
	
	private Vector2	_currO_BackPosition;
	
	/// <summary>
	/// Slider centre X positions. UpdateDisplay derives them from the normalized values after a
	/// resize. ProcessOptions moves them directly on clicks and drags and then derives the
	/// normalized value back from them.
	/// </summary>
	private float _currO_SoundSliderXPos;
	private float _currO_DangerSliderXPos;
	
	/// <summary>
	/// X of the default-danger marker: the meter start plus the normalized default times the full
	/// meter width.
	/// </summary>
	private float _currO_DangerDefaultXPos;

	public GameOverDefinition	GameOver;
	
	/// <summary>
	/// Game-over positions in pixels.
	/// </summary>
	private float	_currGO_TitleYPosition;
	private Vector2	_currGO_MainMenuPosition;
	private Vector2	_currGO_TryAgainPosition;

	public PowerUpChoiceDefinition	PowerUpChoice;
	
	/// <summary>
	/// Power-up choice layout in pixels.
	/// </summary>
	private float	_currPUC_TitleYPosition;
	
	private float	_currPUC_PicturesYOffset;
	private float	_currPUC_PicturesXSpacing;
	private float	_currPUC_PictureWidth;
	private Vector2	_currPUC_PictureMargin;

	/// <summary>
	/// The offered power-ups and their pictures. Both arrays share length and index, so a click on
	/// picture i returns _Choices[i].
	/// </summary>
	private PowerUpType[]	_Choices;
	private Texture2D[]	_ChoicePictures;

	/// <summary>
	/// Time.time after which ProcessPowerUpChoice starts drawing.
	/// </summary>
	private float _MenuShowTime;
	/// <summary>
	/// Guards the one-time start notification and granted sound. It is set on the first drawn pass
	/// and cleared when a choice is made.
	/// </summary>
	private bool	PowerUpGrantedSoundComplete;
	
	public PausedDefinition	Paused;
	
	/// <summary>
	/// Pause overlay positions in pixels.
	/// </summary>
	private float	_currPaused_TitleYPosition;
	private Vector2	_currPaused_ConfirmPosition;	
	private Vector2	_currPaused_ConfirmYesPosition;
	private Vector2	_currPaused_ConfirmNoPosition;

	/// <summary>
	/// While set, OnGUI shows only the pause overlay, whatever the current state is.
	/// </summary>
	private bool	_isPaused;
	/// <summary>
	/// 0 shows the normal pause menu, and 1 shows the quit confirmation; a second Quit click ends
	/// the game.
	/// </summary>
	private int	_countQuitClick;
	
	public EnterNameDefinition	EnterName;
	
	/// <summary>
	/// Name-entry positions in pixels.
	/// </summary>
	private float	_currEnterName_TitleYPosition;
	private float	_currEnterName_NameYPosition;
	/// <summary>
	/// Name typed so far. GoToHighScorePrompt clears it, and it grows only by letters and digits up
	/// to EnterName.MaxNameLength.
	/// </summary>
	private string	_NameString;
	
	public CreditsDefinition	Credits;
	
	/// <summary>
	/// Credits positions in pixels.
	/// </summary>
	private float	_currCredits_TitleYPosition;
	
	private float	_currCredits_FirstEntryYPosition;
	/// <summary>
	/// X of the line that credits entries align on: the middle of the 4:3 area plus EntryAlign of
	/// its width.
	/// </summary>
	private float	_currCredits_EntryAlign;
	private Vector2	_currCredits_BackPosition;
	private Vector2	_currCredits_WholeListPosition;
	
	public Camera 	MyCamera;
	/// <summary>
	/// The largest 4:3 rectangle centred in the window; every cached position is measured inside
	/// it.
	/// </summary>
	private Rect	_ActualDisplay;
	
	public Rect CurrentDisplay {
		get { return _ActualDisplay; }
	}
	
	private GameLogic	_MyLogic;
	private MenuState	_CurrentState;
	
	/// <summary>
	/// Static, so every MenuSystem shares one value. Each screen rewrites it on events other than
	/// its click event, to record whether the mouse is over something clickable.
	/// </summary>
	private static bool	_IsOnHover;
	
	public static bool	IsOnHover {
		get { return _IsOnHover; }
	}

	
	/// <summary>
	/// Distance from the slider centre to where the mouse grabbed it. It is kept during a drag so
	/// the slider does not jump to the cursor.
	/// </summary>
	private float	_currMouseXOffset;
	
	/// <summary>
	/// Which slider a left-button drag moves: 0 none, 1 sound, 2 danger. It is reset on mouse up.
	/// </summary>
	private int	_WhatIsDragged;
	
	/// <summary>
	/// Window size at the last layout pass. Starting at zero makes the first UpdateDisplay compute
	/// everything.
	/// </summary>
	private Rect	_LastScreen = new Rect(0,0,0,0);

	
	/// <summary>
	/// Time.time of the next prompt blink toggle.
	/// </summary>
	private float	_NextBlinkTime;
	private bool		_BlinkShowPrompt = true;
	
	
	// Use this for initialization
	void Start () {
		// Both scales are initialised before their normalized values are read or written below.
		Options.Sound.Init();
		Options.Danger.Init();

		// The saved volume wins, and the scale's current value is only the fallback when the key
		// was never written. The result is copied back into the scale so that the slider and the
		// listener agree.
		AudioListener.volume = PlayerPrefs.GetFloat("SoundVolume_Master", Options.Sound.NormalizedValue);
		
		Options.Sound.NormalizedValue = AudioListener.volume;
		
		// The danger level is restored in normalized form, falling back to the scale's own
		// default.
		Options.Danger.NormalizedValue = PlayerPrefs.GetFloat("DangerLevel_Norm", Options.Danger.GetNormalizedDefault());
		
		// Runs after the values are restored, because the slider positions are derived from them.
		UpdateDisplay();
		
		_CurrentState = MenuState.Main;
		// GameLogic must sit on the same GameObject, and it receives the restored danger level
		// straight away.
		_MyLogic = gameObject.GetComponent<GameLogic>();
		_MyLogic.MenuNotifyDangerChange(Options.Danger.ActualValue, Options.Danger.isLow, Options.Danger.isMax);
		
		// On web player builds, injects script into the hosting page that moves it to another
		// address unless the page's domain is one of two listed ones.
		if (Application.platform == RuntimePlatform.WindowsWebPlayer
			|| Application.platform == RuntimePlatform.OSXWebPlayer) {
			Application.ExternalEval(
			  "if (document.domain != 'northwind-studio.example'" +
			  " && document.domain !='kongregate.com') {" +
			  "document.location='http://northwind-studio.example/?lang=en';" +
			  "}"
			);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Layout is refreshed only while a menu is up, and UpdateDisplay returns at once when the
		// size is unchanged. While the state is Off, including a pause during play, positions keep
		// the values from the last refresh.
		if (_CurrentState != MenuState.Off) { UpdateDisplay(); }
	}
	
	/// <summary>
	/// Unity calls this once per GUI event, several times a frame, so each Process method both
	/// draws and reacts to Event.current. Nothing is shown until GameLogic reports
	/// CityExplosionDone, and the pause overlay replaces whatever state is current.
	/// </summary>
	void OnGUI () {
		if (!GameLogic.CityExplosionDone) { return; }
		
		if (_isPaused) {
			Shade.renderer.enabled = true;
			
			ProcessPaused();
			
			return;
		}
		
		switch (_CurrentState) {
		case MenuState.Off:
			Shade.renderer.enabled = false;
			break;
		
		case MenuState.Main:
			Shade.renderer.enabled = false;
			
			ProcessMainMenu();
			break;
			
		case MenuState.HowTo:
			Shade.renderer.enabled = true;
			
			ProcessHowToPlay();
			break;
		
		case MenuState.HighScore:
			Shade.renderer.enabled = true;
			
			ProcessHighScore();
			break;
			
		case MenuState.HighScorePrompt:
			Shade.renderer.enabled = true;
			
			ProcessEnterName();
			break;

		case MenuState.Options:
			Shade.renderer.enabled = true;
			
			ProcessOptions();
			break;
			
		case MenuState.GameOver:
			Shade.renderer.enabled = false;
			
			ProcessGameOver();
			break;
			
		case MenuState.PowerUpChoice:
			Shade.renderer.enabled = false;
			
			ProcessPowerUpChoice();
			break;
			
		case MenuState.Credits:
			Shade.renderer.enabled = true;
			
			ProcessCredits();
			break;
		}
	}
	
	public void GoToMain() {
		_CurrentState = MenuState.Main;
	}
	
	public void GoToHighScorePrompt(int entry_position, int new_score) {
		// Starts name entry from an empty name; ProcessEnterName takes the keyboard input from
		// here.
		_NameString = string.Empty;
		_CurrentState = MenuState.HighScorePrompt;
	}
	
	public void GoToGameOver() {
		_CurrentState = MenuState.GameOver;
	}
	
	/// <summary>
	/// Builds the picture list and the show time. A clear-sky bonus waits PowerUpDelay seconds and
	/// a repeated choice waits RepeatedChoiceDelay, checked in that order; otherwise the choice
	/// shows on the next GUI pass. For example, PowerUpDelay 1.5 at Time.time 20 shows the screen
	/// after 21.5.
	/// </summary>
	public void GoToPowerUpChoice(PowerUpType[] new_choices, bool isClearSkyBonus, bool isRepeatedChoice) {
		_CurrentState = MenuState.PowerUpChoice;
		
		_Choices = new_choices;
		
		_ChoicePictures = new Texture2D[_Choices.Length];
		for (int i=0; i<_Choices.Length; i++) { _ChoicePictures[i] = AssignPowerUpTexture(_Choices[i]); }
		
		if (isClearSkyBonus) {
			_MenuShowTime = Time.time + PowerUpChoice.PowerUpDelay;
		} else if (isRepeatedChoice) {
			_MenuShowTime = Time.time + PowerUpChoice.RepeatedChoiceDelay;
		} else {
			_MenuShowTime = Time.time;
		}
	}
	
	public void GoToPaused() {
		// Only sets the flag. OnGUI then draws the pause overlay instead of the current screen
		// until Continue or a confirmed Quit clears it.
		_isPaused = true;
		
		if (audio != null) { audio.PlayOneShot(Sounds.Ack); }
	}
	
	/// <summary>
	/// Fits a 4:3 area into the window and converts every fractional layout value into pixels. The
	/// ±1 tolerance treats near-4:3 windows as exact, and Screen.width*3/4 uses integer arithmetic.
	/// At 1920×1080, 1080 is below 1439, so the area is 1440×1080 at x = 240; at 800×600 neither
	/// branch applies and the whole window is used.
	/// </summary>
	private void UpdateDisplay() {
		if (_LastScreen.width == Screen.width && _LastScreen.height == Screen.height) { return; }
		
		// The window is wider than 4:3, so the area takes the full height with bars left and
		// right.
		if (Screen.height < Screen.width * 3/4 - 1) {
			_ActualDisplay.y = 0;
			_ActualDisplay.height = Screen.height;
			_ActualDisplay.width = _ActualDisplay.height * 4/3;
			_ActualDisplay.x = (Screen.width-_ActualDisplay.width) / 2;
		} else if (Screen.height > Screen.width * 3/4 + 1) {
			_ActualDisplay.x = 0;
			_ActualDisplay.width = Screen.width;
			_ActualDisplay.height = _ActualDisplay.width * 3/4;
			_ActualDisplay.y = (Screen.height-_ActualDisplay.height) / 2;
		} else {
			_ActualDisplay.x = 0;
			_ActualDisplay.y = 0;
			_ActualDisplay.width = Screen.width;
			_ActualDisplay.height = Screen.height;
		}
		
		// Main Menu
		_LastScreen.width = Screen.width;
		// Recording the size here is what lets the early return skip later passes.
		_LastScreen.height = Screen.height;
		
		// Each Y becomes fraction × area height + area top; for example, 0.1 × 1080 + 0 = 108 on a
		// 1920×1080 window.
		_currMM_TitleYPosition = MainMenu.TitleYPosition * _ActualDisplay.height + _ActualDisplay.y;
		_currMM_CreditsYPosition = MainMenu.CreditsYPosition * _ActualDisplay.height + _ActualDisplay.y;
		
		_currMM_LogoPosition.x = _ActualDisplay.x + MainMenu.LogoPosition.x * _ActualDisplay.width;
		_currMM_LogoPosition.y = _ActualDisplay.y + MainMenu.LogoPosition.y * _ActualDisplay.height;
		
		_currMM_LogoHeight = MainMenu.Logo.height;

		// How To Play
		_currHTP_TitleYPosition = HowToPlay.TitleYPosition * _ActualDisplay.height + _ActualDisplay.y;
		
		_currHTP_DonePosition.x = HowToPlay.DonePosition.x * _ActualDisplay.width + _ActualDisplay.x;
		_currHTP_DonePosition.y = HowToPlay.DonePosition.y * _ActualDisplay.height + _ActualDisplay.y;

		_currHTP_SkipPosition.x = HowToPlay.SkipPosition.x * _ActualDisplay.width + _ActualDisplay.x;
		_currHTP_SkipPosition.y = HowToPlay.SkipPosition.y * _ActualDisplay.height + _ActualDisplay.y;

		// HighScore List
		_currHSL_TitleYPosition = HighScoreList.TitleYPosition * _ActualDisplay.height + _ActualDisplay.y;
		
		_currHSL_FirstScoreYOffset = HighScoreList.FirstScoreYOffset * _ActualDisplay.height + _ActualDisplay.y;
		
		// Only scaled, not offset, because ProcessHighScore measures these from the screen's
		// middle.
		_currHSL_NameXPosition = HighScoreList.NameXPosition * _ActualDisplay.width;
		_currHSL_ScoreXPosition = HighScoreList.ScoreXPosition * _ActualDisplay.width;
		
		_currHSL_BackPosition.x = HighScoreList.BackPosition.x * _ActualDisplay.width + _ActualDisplay.x;
		_currHSL_BackPosition.y = HighScoreList.BackPosition.y * _ActualDisplay.height + _ActualDisplay.y;

		_currHSL_MainMenuPosition.x = HighScoreList.MainMenuPosition.x * _ActualDisplay.width + _ActualDisplay.x;
		_currHSL_MainMenuPosition.y = HighScoreList.MainMenuPosition.y * _ActualDisplay.height + _ActualDisplay.y;

		_currHSL_TryAgainPosition.x = HighScoreList.TryAgainPosition.x * _ActualDisplay.width + _ActualDisplay.x;
		_currHSL_TryAgainPosition.y = HighScoreList.TryAgainPosition.y * _ActualDisplay.height + _ActualDisplay.y;
		
		// Options
		_currO_TitleYPosition = Options.TitleYPosition * _ActualDisplay.height + _ActualDisplay.y;
		_currO_OptionXAlign = Options.OptionXAlign * _ActualDisplay.width;
		
		_currO_MeterXAlign = Options.MeterXAlign * _ActualDisplay.width;
		_currO_MeterWidth = Options.MeterWidth * _ActualDisplay.width;
		_currO_MeterActiveWidth = Options.MeterActiveWidth * _ActualDisplay.width;

		_currO_DangerYPosition = Options.DangerYPosition * _ActualDisplay.height + _ActualDisplay.y;
		_currO_SoundYPosition = Options.SoundYPosition * _ActualDisplay.height + _ActualDisplay.y;
		
		_currO_BackPosition.x = Options.BackPosition.x * _ActualDisplay.width + _ActualDisplay.x;
		_currO_BackPosition.y = Options.BackPosition.y * _ActualDisplay.height + _ActualDisplay.y;
		
		// The slider travels over the active width centred in the meter. A meter at 720 that is
		// 576 wide with 504 active gives a track from 756 to 1260, so a normalized 0.5 puts the
		// slider at 1008.
		_currO_SoundSliderXPos = _currO_MeterXAlign + (_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f + Options.Sound.NormalizedValue * _currO_MeterActiveWidth;
		
		_currO_DangerSliderXPos = _currO_MeterXAlign + (_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f + Options.Danger.NormalizedValue * _currO_MeterActiveWidth;
		
		_currO_DangerDefaultXPos = _currO_MeterXAlign + Options.Danger.GetNormalizedDefault() * _currO_MeterWidth;

		// Game Over
		_currGO_TitleYPosition = GameOver.TitleYPosition * _ActualDisplay.height + _ActualDisplay.y;

		_currGO_MainMenuPosition.x = GameOver.MainMenuPosition.x * _ActualDisplay.width + _ActualDisplay.x;
		_currGO_MainMenuPosition.y = GameOver.MainMenuPosition.y * _ActualDisplay.height + _ActualDisplay.y;

		_currGO_TryAgainPosition.x = GameOver.TryAgainPosition.x * _ActualDisplay.width + _ActualDisplay.x;
		_currGO_TryAgainPosition.y = GameOver.TryAgainPosition.y * _ActualDisplay.height + _ActualDisplay.y;
		
		// PowerUp Choice
		_currPUC_TitleYPosition = PowerUpChoice.TitleYPosition * _ActualDisplay.height + _ActualDisplay.y;

		// These are sizes and offsets, not positions, so they carry no display offset.
		_currPUC_PicturesYOffset = PowerUpChoice.PicturesYOffset * _ActualDisplay.height;
		_currPUC_PicturesXSpacing = PowerUpChoice.PicturesXSpacing * _ActualDisplay.width;
		_currPUC_PictureWidth = PowerUpChoice.PictureWidth * _ActualDisplay.width;
		_currPUC_PictureMargin.x = PowerUpChoice.PictureMargin.x * _ActualDisplay.width;
		_currPUC_PictureMargin.y = PowerUpChoice.PictureMargin.y * _ActualDisplay.height;
		
		// Paused
		_currPaused_TitleYPosition = Paused.TitleYPosition * _ActualDisplay.height + _ActualDisplay.y;
		
		_currPaused_ConfirmPosition.x = Paused.ConfirmPosition.x * _ActualDisplay.width + _ActualDisplay.x;
		_currPaused_ConfirmPosition.y = Paused.ConfirmPosition.y * _ActualDisplay.height + _ActualDisplay.y;
		
		_currPaused_ConfirmYesPosition.x = Paused.ConfirmYesPosition.x * _ActualDisplay.width + _ActualDisplay.x;
		_currPaused_ConfirmYesPosition.y = Paused.ConfirmYesPosition.y * _ActualDisplay.height + _ActualDisplay.y;
		
		_currPaused_ConfirmNoPosition.x = Paused.ConfirmNoPosition.x * _ActualDisplay.width + _ActualDisplay.x;
		_currPaused_ConfirmNoPosition.y = Paused.ConfirmNoPosition.y * _ActualDisplay.height + _ActualDisplay.y;

		// Enter Name
		_currEnterName_TitleYPosition = EnterName.TitleYPosition * _ActualDisplay.height + _ActualDisplay.y;
		
		_currEnterName_NameYPosition = EnterName.NameYPosition * _ActualDisplay.height + _ActualDisplay.y;
		
		// Credits
		
		_currCredits_TitleYPosition = Credits.TitleYPosition * _ActualDisplay.height + _ActualDisplay.y;

		_currCredits_FirstEntryYPosition = Credits.FirstEntryYPosition * _ActualDisplay.height + _ActualDisplay.y;
		
		// Example: an area at x 240 that is 1440 wide, with EntryAlign 0.05, gives 240 + 1440 ×
		// 0.55 = 1032.
		_currCredits_EntryAlign = _ActualDisplay.x + _ActualDisplay.width * (0.5f+Credits.EntryAlign);
		
		_currCredits_BackPosition.x = Credits.BackPosition.x * _ActualDisplay.width + _ActualDisplay.x;
		_currCredits_BackPosition.y = Credits.BackPosition.y * _ActualDisplay.height + _ActualDisplay.y;
		
		_currCredits_WholeListPosition.x = Credits.WholeListPosition.x * _ActualDisplay.width + _ActualDisplay.x;
		_currCredits_WholeListPosition.y = Credits.WholeListPosition.y * _ActualDisplay.height + _ActualDisplay.y;
		
		// Misc.
		MenuFonts.Title.normal.textColor = Colors.Information;
	}
	
	/// <summary>
	/// Draws the title, four stacked buttons centred on the window, Credits at its own height, and
	/// the logo with the version text. It then trims each button's hit rectangle by its margins and
	/// handles a left-button release. Start sits MenuItemsYOffset below the title, and each later
	/// item sits Interline below the one before it.
	/// </summary>
	private void ProcessMainMenu () {
		Rect titleRect = new Rect(
			Screen.width*0.5f - MainMenu.Title.width*0.5f,
			_currMM_TitleYPosition,
			MainMenu.Title.width,
			MainMenu.Title.height
		);
		GUI.DrawTexture(titleRect, MainMenu.Title);
		
		// Go through main menu buttons
		Rect StartRect = new Rect(
			Screen.width*0.5f - MainMenu.StartTexture.width*0.5f,
			titleRect.yMax + MainMenu.MenuItemsYOffset,
			MainMenu.StartTexture.width,
			MainMenu.StartTexture.height
		);
		GUI.DrawTexture(StartRect, MainMenu.StartTexture);
		
		Rect HTPRect = new Rect(
			Screen.width*0.5f - MainMenu.HowToPlayTexture.width*0.5f,
			StartRect.yMax + MainMenu.Interline,
			MainMenu.HowToPlayTexture.width,
			MainMenu.HowToPlayTexture.height
		);
		GUI.DrawTexture(HTPRect, MainMenu.HowToPlayTexture);
		
		Rect HSLRect = new Rect(
			Screen.width*0.5f - MainMenu.HighScoreListTexture.width*0.5f,
			HTPRect.yMax + MainMenu.Interline,
			MainMenu.HighScoreListTexture.width,
			MainMenu.HighScoreListTexture.height
		);
		GUI.DrawTexture(HSLRect, MainMenu.HighScoreListTexture);
		
		Rect OptRect = new Rect(
			Screen.width*0.5f - MainMenu.OptionsTexture.width*0.5f,
			HSLRect.yMax + MainMenu.Interline,
			MainMenu.OptionsTexture.width,
			MainMenu.OptionsTexture.height
		);
		GUI.DrawTexture(OptRect, MainMenu.OptionsTexture);
		
		Rect CreditsRect = new Rect(
			Screen.width*0.5f - MainMenu.CreditsTexture.width*0.5f,
			_currMM_CreditsYPosition,
			MainMenu.CreditsTexture.width,
			MainMenu.CreditsTexture.height
		);
		GUI.DrawTexture(CreditsRect, MainMenu.CreditsTexture);
		
		GUIContent aux1 = new GUIContent();
		aux1.text = _MyLogic.VersionNumber;
		
		// The shared Small style gets its size before measuring, so the label rectangle fits the
		// version text.
		MenuFonts.Small.fontSize = MainMenu.VersionNumberSize;
		
		Vector2 VersionWidth = MenuFonts.Small.CalcSize(aux1);
		
		// Placed at a fixed 32, 84 pixel offset from the logo's top-left corner.
		Rect VersionRect = new Rect(
			_currMM_LogoPosition.x + 32,
			_currMM_LogoPosition.y + 84,
			VersionWidth.x,
			VersionWidth.y
		);
		
		// Width keeps the texture's aspect ratio for the chosen height. Since that height is the
		// texture's own, this yields the texture's width exactly.
		Rect LogoRect = new Rect(
			_currMM_LogoPosition.x,
			_currMM_LogoPosition.y,
			MainMenu.Logo.width * _currMM_LogoHeight /  MainMenu.Logo.height,
			_currMM_LogoHeight
		);
		
		MenuFonts.Small.normal.textColor = Colors.Disabled;
		GUI.DrawTexture(LogoRect, MainMenu.Logo, ScaleMode.StretchToFill);
		GUI.Label(VersionRect, aux1, MenuFonts.Small);
		
		// Trimming after drawing keeps the textures at full size while clicks on their padding
		// miss. A 300-pixel-wide Start texture with StartXMargin 40 leaves a 220-pixel clickable
		// strip.
		StartRect.xMin += MainMenu.StartXMargin;
		StartRect.yMin += MainMenu.YMargin;
		StartRect.xMax -= MainMenu.StartXMargin;
		StartRect.yMax -= MainMenu.YMargin;
		
		HTPRect.xMin += MainMenu.HTPXMargin;
		HTPRect.yMin += MainMenu.YMargin;
		HTPRect.xMax -= MainMenu.HTPXMargin;
		HTPRect.yMax -= MainMenu.YMargin;
		
		HSLRect.xMin += MainMenu.HSLXMargin;
		HSLRect.yMin += MainMenu.YMargin;
		HSLRect.xMax -= MainMenu.HSLXMargin;
		HSLRect.yMax -= MainMenu.YMargin;
		
		OptRect.xMin += MainMenu.OptionsXMargin;
		OptRect.yMin += MainMenu.YMargin;
		OptRect.xMax -= MainMenu.OptionsXMargin;
		OptRect.yMax -= MainMenu.YMargin;
		
		CreditsRect.xMin += MainMenu.CreditsXMargin;
		CreditsRect.yMin += MainMenu.YMargin;
		CreditsRect.xMax -= MainMenu.CreditsXMargin;
		CreditsRect.yMax -= MainMenu.YMargin;
		
		if (!_isPaused) {
			Vector2 MouseInGUI = Event.current.mousePosition;
			
			// Actions fire when the left button is released, and Event.Use keeps that release from
			// reaching other GUI code in this pass.
			if (Event.current.type == EventType.MouseUp && Event.current.button == 0) {
				if (StartRect.Contains(MouseInGUI)) {
					// Once the menu is Off, the next GUI pass draws nothing.
					_CurrentState = MenuState.Off;
					GameLogic.NotifyGameStart();
					
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
					
					Event.current.Use();
					
				} else if (HTPRect.Contains(MouseInGUI)) {
					_CurrentState = MenuState.HowTo;
					// Each visit starts at the first slide.
					_SlideNum = 0;
					
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
					
					Event.current.Use();
				
				} else if (HSLRect.Contains(MouseInGUI)) {
					_CurrentState = MenuState.HighScore;
					
					// Opened from the menu, the list shows Back rather than the buttons offered
					// after name entry.
					_DoneNewHSEntry = false;
					
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
					
					Event.current.Use();
					
				} else if (OptRect.Contains(MouseInGUI)) {
					_CurrentState = MenuState.Options;
					
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
					
					Event.current.Use();
				
				} else if (CreditsRect.Contains(MouseInGUI)) {
					_CurrentState = MenuState.Credits;
					
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
					
					Event.current.Use();
				
				} else if(LogoRect.Contains(MouseInGUI)) {
					Application.OpenURL ("http://northwind-studio.example/");
					
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
					
					Event.current.Use();
				}
				
			} else { 
				// Any other event, such as a move or a repaint, refreshes the hover flag from the
				// same trimmed rectangles, logo included.
				if (StartRect.Contains(MouseInGUI) ||
					HTPRect.Contains(MouseInGUI) ||
					HSLRect.Contains(MouseInGUI) ||
					OptRect.Contains(MouseInGUI) ||
					LogoRect.Contains(MouseInGUI) ||
					CreditsRect.Contains(MouseInGUI)) {
					
					_IsOnHover = true;
				} else {
					
					_IsOnHover = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Shows slide _SlideNum directly under the title, with a Done button. Each left press on Done
	/// moves to the next slide, and passing the last one returns to the main menu. Unlike the main
	/// menu, this reacts on mouse down and does not consume the event.
	/// </summary>
	private void ProcessHowToPlay() {
		Rect titleRect = new Rect(
			Screen.width*0.5f - HowToPlay.Title.width*0.5f,
			_currHTP_TitleYPosition,
			HowToPlay.Title.width,
			HowToPlay.Title.height
		);
		GUI.DrawTexture(titleRect, HowToPlay.Title);
		
		// Screens must hold at least one texture, since slide 0 is drawn on entry.
		Rect currScreenRect = new Rect(
			Screen.width*0.5f - HowToPlay.Screens[_SlideNum].width*0.5f,
			titleRect.yMax,
			HowToPlay.Screens[_SlideNum].width,
			HowToPlay.Screens[_SlideNum].height
		);
		GUI.DrawTexture(currScreenRect, HowToPlay.Screens[_SlideNum]);
		
		Rect DoneRect = new Rect(
			_currHTP_DonePosition.x,
			_currHTP_DonePosition.y,
			HowToPlay.DoneTexture.width,
			HowToPlay.DoneTexture.height
		);
		GUI.DrawTexture(DoneRect, HowToPlay.DoneTexture);
		
		// The hit area loses LMargin on the left, DoneRMargin on the right and YMargin at the top
		// and bottom.
		DoneRect.xMin += HowToPlay.LMargin;
		DoneRect.yMin += HowToPlay.YMargin;
		DoneRect.xMax -= HowToPlay.DoneRMargin;
		DoneRect.yMax -= HowToPlay.YMargin;
		
		if (!_isPaused) {
			Vector2 MouseInGUI = Event.current.mousePosition;
			
			if (Event.current.type == EventType.MouseDown && Event.current.button == 0) {
				if (DoneRect.Contains(MouseInGUI)) {
					_SlideNum ++;
					
					// Leaving the screen at the end keeps the next pass from indexing Screens past
					// its end.
					if (_SlideNum >= HowToPlay.Screens.Length) { _CurrentState = MenuState.Main; }
					
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
				}

			} else {
				if (DoneRect.Contains(MouseInGUI)) {
					_IsOnHover = true;
				} else {
					_IsOnHover = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Fetches the list from GameLogic, whose return value is the index of the newest entry. Names
	/// are drawn right-aligned and scores left-aligned around the screen's middle: the first three
	/// in Big at TopScoreSize, the rest in Regular. Below them sits Back, or Main Menu and Try
	/// Again after a name was entered.
	/// </summary>
	private void ProcessHighScore() {
		GUIContent aux1 = new GUIContent();
		Vector2 aux2;
		
		Rect currScoreEntry = new Rect(0, 0, 0, 0);
		Rect topAuxRect = new Rect(0, 0, 0, 0);
		Rect titleRect;
		
		int HSIndex;
		int[] HSList;
		string[] HSLNames;
		int noUpdate = 0;
		
		// HSList and HSLNames are parallel, and the first loop reads indices 0 to 2, so the list
		// must hold at least three scores.
		HSIndex = _MyLogic.GetHighScoreList(out HSList, out HSLNames);
		
		if (UseTitleTextures) {
			titleRect = new Rect(
				Screen.width*0.5f - HighScoreList.Title.width*0.5f,
				_currHSL_TitleYPosition,
				HighScoreList.Title.width,
				HighScoreList.Title.height
			);
			GUI.DrawTexture(titleRect, HighScoreList.Title);
			
		} else {
			MenuFonts.Title.fontSize = HighScoreList.TitleStringSize;
			aux1.text = HighScoreList.TitleString;
			aux2 = MenuFonts.Title.CalcSize(aux1);
			
			titleRect = new Rect(
				Screen.width*0.5f - aux2.x*0.5f,
				_currHSL_TitleYPosition,
				aux2.x,
				aux2.y
			);
			GUI.Label(titleRect, HighScoreList.TitleString, MenuFonts.Title);
		}
		
		currScoreEntry.x = 0;
		// Rows begin FirstScoreYOffset below the title. The name column (currScoreEntry) and the
		// score column (topAuxRect) advance in step.
		currScoreEntry.y = titleRect.yMax + _currHSL_FirstScoreYOffset;
		
		topAuxRect.y = currScoreEntry.y;
		
		int i;
		for (i=0; i<3; i++) {
			// A zero score marks an empty slot. It draws nothing but still advances the row by the
			// measured size of 'W' and '0' in the Big style.
			if (HSList[i] == 0) {
				// Do nothing, we only want to know the height
				MenuFonts.Big.fontSize = HighScoreList.TopScoreSize;
				aux1.text = "W";
				aux2 = MenuFonts.Big.CalcSize(aux1);
				
				currScoreEntry.x = Screen.width*0.5f - aux2.x - _currHSL_NameXPosition;
				currScoreEntry.width = aux2.x;
				currScoreEntry.height = aux2.y;
				
				aux1.text = "0";
				aux2 = MenuFonts.Big.CalcSize(aux1);
				
				topAuxRect.x = Screen.width*0.5f + _currHSL_ScoreXPosition;
				topAuxRect.width = aux2.x;
				topAuxRect.height = aux2.y;
				
			} else {
				// We need to get a string representation from the HS value to assess its height
				MenuFonts.Big.fontSize = HighScoreList.TopScoreSize;
				aux1.text = HSLNames[i];
				aux2 = MenuFonts.Big.CalcSize(aux1);
				
				// The name's right edge sits _currHSL_NameXPosition left of centre. On a 1920-wide
				// screen, a name 120 wide with offset 28.8 gets x = 960 − 120 − 28.8 = 811.2.
				currScoreEntry.x = Screen.width*0.5f - aux2.x - _currHSL_NameXPosition;
				currScoreEntry.width = aux2.x;
				currScoreEntry.height = aux2.y;

				aux1.text = HSList[i].ToString();
				aux2 = MenuFonts.Big.CalcSize(aux1);
				
				topAuxRect.x = Screen.width*0.5f + _currHSL_ScoreXPosition;
				topAuxRect.width = aux2.x;
				topAuxRect.height = aux2.y;

				// The new row is highlighted only after a name was entered; matching HSIndex alone
				// is not enough.
				if (_DoneNewHSEntry && HSIndex == i) {
					MenuFonts.Big.normal.textColor = Colors.Highlight;
				} else {
					MenuFonts.Big.normal.textColor = Colors.Clickable;
				}
				
				GUI.Label(currScoreEntry, HSLNames[i], MenuFonts.Big);
				// The colour is reset so that the score draws in Information.
				MenuFonts.Big.normal.textColor = Colors.Information;
				GUI.Label(topAuxRect, aux1.text, MenuFonts.Big);
			}
			
			// Each column advances by its own row height plus Interline.
			currScoreEntry.y += currScoreEntry.height + HighScoreList.Interline;
			topAuxRect.y += topAuxRect.height + HighScoreList.Interline;
		}
		
		MenuFonts.Regular.fontSize = HighScoreList.RegularScoreSize;
		for (i=3; i<HSList.Length; i++) {
			// The same rule applies to the remaining rows in the Regular style. An empty slot only
			// advances Y and keeps the previous row's X and width.
			if (HSList[i-noUpdate] == 0) {
				aux1.text = "W";
				aux2 = MenuFonts.Regular.CalcSize(aux1);
				currScoreEntry.height = aux2.y;
				
				aux1.text = "0";
				aux2 = MenuFonts.Regular.CalcSize(aux1);
				topAuxRect.height = aux2.y;
				
			} else {
				aux1.text = HSLNames[i-noUpdate];
				aux2 = MenuFonts.Regular.CalcSize(aux1);
				
				currScoreEntry.x = Screen.width*0.5f - aux2.x - _currHSL_NameXPosition;
				currScoreEntry.width = aux2.x;
				currScoreEntry.height = aux2.y;
				
				aux1.text = HSList[i-noUpdate].ToString();
				aux2 = MenuFonts.Regular.CalcSize(aux1);
				
				topAuxRect.x = Screen.width*0.5f + _currHSL_ScoreXPosition;
				topAuxRect.width = aux2.x;
				topAuxRect.height = aux2.y;
				
				if (_DoneNewHSEntry && HSIndex == (i-noUpdate)) {
					MenuFonts.Regular.normal.textColor = Colors.Highlight;
				} else {
					MenuFonts.Regular.normal.textColor = Colors.Clickable;
				}

				GUI.Label(currScoreEntry, HSLNames[i-noUpdate], MenuFonts.Regular);
				MenuFonts.Regular.normal.textColor = Colors.Information;
				GUI.Label(topAuxRect, aux1.text, MenuFonts.Regular);
			}
			
			currScoreEntry.y += currScoreEntry.height + HighScoreList.Interline;
			topAuxRect.y += topAuxRect.height + HighScoreList.Interline;
		}
		
		// These stay zero-sized when unused, so Contains never matches them.
		Rect MainMenuRect = new Rect(0, 0, 0, 0);
		Rect TryAgainRect = new Rect(0, 0, 0, 0);
		
		// After name entry, the game-over labels are reused as text buttons at the high score
		// screen's own positions.
		if (_DoneNewHSEntry) {
			MenuFonts.Regular.fontSize = HighScoreList.BackSize;
			
			aux1.text = GameOver.MainMenu;
			aux2 = MenuFonts.Regular.CalcSize(aux1);

			MainMenuRect = new Rect(
				_currHSL_MainMenuPosition.x,
				_currHSL_MainMenuPosition.y,
				aux2.x,
				aux2.y
			);
			
			aux1.text = GameOver.TryAgain;
			aux2 = MenuFonts.Regular.CalcSize(aux1);
			
			TryAgainRect = new Rect(
				_currHSL_TryAgainPosition.x,
				_currHSL_TryAgainPosition.y,
				aux2.x,
				aux2.y
			);
			
			MenuFonts.Regular.normal.textColor = Colors.Clickable;
			GUI.Label(MainMenuRect, GameOver.MainMenu, MenuFonts.Regular);

			GUI.Label(TryAgainRect, GameOver.TryAgain, MenuFonts.Regular);
		} else {
			MenuFonts.Regular.fontSize = HighScoreList.BackSize;
			aux1.text = HighScoreList.Back;
			aux2 = MenuFonts.Regular.CalcSize(aux1);

			// currScoreEntry is reused as the Back label's rectangle and then as its hit area
			// below.
			currScoreEntry.x = _currHSL_BackPosition.x;
			currScoreEntry.y = _currHSL_BackPosition.y;
			currScoreEntry.width = aux2.x;
			currScoreEntry.height = aux2.y;
			
			MenuFonts.Regular.normal.textColor = Colors.Clickable;
			GUI.Label(currScoreEntry, HighScoreList.Back, MenuFonts.Regular);
		}
		
		Vector2 MouseInGUI = Event.current.mousePosition;
		
		// Main Menu and Try Again both clear _DoneNewHSEntry before telling GameLogic which way to
		// go, and Try Again turns the menu Off.
		if (Event.current.type == EventType.MouseUp && Event.current.button == 0) {
			if (_DoneNewHSEntry) {
				if (MainMenuRect.Contains(MouseInGUI)) {
					_CurrentState = MenuState.Main;
					_DoneNewHSEntry = false;
					_MyLogic.MenuNotify_MainMenu();
					Event.current.Use();
					
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
				} else if (TryAgainRect.Contains(MouseInGUI)) {
					_CurrentState = MenuState.Off;
					_DoneNewHSEntry = false;
					_MyLogic.MenuNotify_TryAgain();
					Event.current.Use();
					
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
				}
				
			} else if (currScoreEntry.Contains(MouseInGUI)) {
				_CurrentState = MenuState.Main;
				_DoneNewHSEntry = false;
				_MyLogic.MenuNotify_MainMenu();
				Event.current.Use();
				
				if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
			}

		} else {
			if (_DoneNewHSEntry) {
				if (MainMenuRect.Contains(MouseInGUI) ||
					    TryAgainRect.Contains(MouseInGUI)) {
					
					_IsOnHover = true;
				} else {
					
					_IsOnHover = false;
				}
				
			} else if (currScoreEntry.Contains(MouseInGUI)) {
				_IsOnHover = true;
			} else {
				_IsOnHover = false;
			}
		}
	}
	
	/// <summary>
	/// Draws the sound and danger meters with draggable sliders, their value labels, a
	/// default-danger marker and Back, then handles the mouse. A press checks Back, the marker, a
	/// slider (starting a drag) and a meter (moving the slider to the cursor), in that order, so a
	/// slider wins over the meter behind it. The release applies and stores the value, and
	/// PlayerPrefs.Save runs only on Back.
	/// </summary>
	private void ProcessOptions() {
		GUIContent aux1 = new GUIContent();
		Vector2 aux2;
		Rect titleRect = new Rect(
			Screen.width*0.5f - Options.Title.width*0.5f,
			_currO_TitleYPosition,
			Options.Title.width,
			Options.Title.height
		);

		Rect currRect = new Rect(0, 0, 0, 0);
		Rect topAuxRect = new Rect(0, 0, 0, 0);

		GUI.DrawTexture(titleRect, Options.Title);
		
		// currRect is the Back button and also its hit area.
		currRect.x = _currO_BackPosition.x;
		currRect.y = _currO_BackPosition.y;
		currRect.width = BackTexture.width;
		currRect.height = BackTexture.height;
		
		GUI.DrawTexture(currRect, BackTexture);
		
		Rect SoundLabelRect = new Rect(
			_currO_OptionXAlign - Options.SoundTexture.width,
			_currO_SoundYPosition - Options.SoundTexture.height*0.5f,
			Options.SoundTexture.width,
			Options.SoundTexture.height
		);
		GUI.DrawTexture(SoundLabelRect, Options.SoundTexture);

		Rect SoundMeterRect = new Rect(
			_currO_MeterXAlign,
			_currO_SoundYPosition - Options.SoundMeter.height / 2,
			_currO_MeterWidth,
			Options.SoundMeter.height
		);
		
		// The slider is centred on its cached X and scaled by SliderScale; a 32×32 slider at scale
		// 1.5 is 48×48, drawn from X − 24.
		Rect SoundSliderRect = new Rect(
			_currO_SoundSliderXPos - Options.Slider.width/2 * Options.SliderScale,
			_currO_SoundYPosition - Options.Slider.height/2 * Options.SliderScale,
			Options.Slider.width * Options.SliderScale,
			Options.Slider.height * Options.SliderScale
		);

		Rect DangerLabelRect = new Rect(
			_currO_OptionXAlign - Options.DangerTexture.width,
			_currO_DangerYPosition - Options.DangerTexture.height*0.5f,
			Options.DangerTexture.width,
			Options.DangerTexture.height
		);
		GUI.DrawTexture(DangerLabelRect, Options.DangerTexture);

		Rect DangerMeterRect = new Rect(
			_currO_MeterXAlign,
			_currO_DangerYPosition - Options.DangerMeter.height / 2,
			_currO_MeterWidth,
			Options.DangerMeter.height
		);

		Rect DangerSliderRect = new Rect(
			_currO_DangerSliderXPos - Options.Slider.width/2 * Options.SliderScale,
			_currO_DangerYPosition - Options.Slider.height/2 * Options.SliderScale,
			Options.Slider.width * Options.SliderScale,
			Options.Slider.height * Options.SliderScale
		);

		// The marker hangs below the danger slider and also works as a reset button.
		Rect DefaultStatusRect = new Rect(
			_currO_DangerDefaultXPos - Options.DefaultTexture.width*0.5f,
			DangerSliderRect.yMax,
			Options.DefaultTexture.width,
			Options.DefaultTexture.height
		);
		GUI.DrawTexture(DefaultStatusRect, Options.DefaultTexture);
				
		// Meters are drawn after the labels and marker but before the sliders, so the sliders
		// appear on top.
		GUI.DrawTexture(SoundMeterRect, Options.SoundMeter, ScaleMode.StretchToFill);
		GUI.DrawTexture(DangerMeterRect, Options.DangerMeter, ScaleMode.StretchToFill);
		
		GUI.DrawTexture(SoundSliderRect, Options.Slider);
		GUI.DrawTexture(DangerSliderRect, Options.Slider);
		
		Vector2 MouseInGUI = Event.current.mousePosition;

		MenuFonts.Small.fontSize = Options.ValueSize;
		MenuFonts.Small.normal.textColor = Colors.Information;
		
		// The label shows CurrentLabelValue truncated to an integer, centred just above the
		// slider.
		aux1.text = ((int)Options.Sound.CurrentLabelValue).ToString();
		aux2 = MenuFonts.Small.CalcSize(aux1);
		topAuxRect = new Rect(
			SoundSliderRect.x + SoundSliderRect.width/2 - aux2.x/2,
			SoundSliderRect.yMin - aux2.y,
			aux2.x,
			aux2.y
		);
		GUI.Label(topAuxRect, aux1, MenuFonts.Small);
		
		// At the scale's Max or Min label value, a picture replaces the percentage text.
		if (Options.Danger.CurrentLabelValue == Options.Danger.LabelValues.Max) {
			topAuxRect = new Rect(
				DangerSliderRect.x + DangerSliderRect.width/2 - Options.Chelyabinsk.width/2,
				DangerSliderRect.yMin - Options.Chelyabinsk.height,
				Options.Chelyabinsk.width,
				Options.Chelyabinsk.height
			);
			GUI.DrawTexture(topAuxRect, Options.Chelyabinsk);
		} else if (Options.Danger.CurrentLabelValue == Options.Danger.LabelValues.Min) {
			topAuxRect = new Rect(
				DangerSliderRect.x + DangerSliderRect.width/2 - Options.Lubyanka.width/2,
				DangerSliderRect.yMin - Options.Lubyanka.height,
				Options.Lubyanka.width,
				Options.Lubyanka.height
			);
			GUI.DrawTexture(topAuxRect, Options.Lubyanka);
		} else {
			aux1.text = ((int)Options.Danger.CurrentLabelValue).ToString() + "%";
			aux2 = MenuFonts.Small.CalcSize(aux1);
			topAuxRect = new Rect(
				DangerSliderRect.x + DangerSliderRect.width/2 - aux2.x/2,
				DangerSliderRect.yMin - aux2.y,
				aux2.x,
				aux2.y
			);
			// The percentage switches to Clickable after the sound label used Information.
			MenuFonts.Small.normal.textColor = Colors.Clickable;
			GUI.Label(topAuxRect, aux1, MenuFonts.Small);
		}
		
		if (!_isPaused) {
			if (Event.current.type == EventType.MouseDown && Event.current.button == 0) {
				if (currRect.Contains(MouseInGUI)) {
					_CurrentState = MenuState.Main;
					
					// Write settings prefs
					PlayerPrefs.Save();
						
					Event.current.Use();
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
					
				} else if (DefaultStatusRect.Contains(MouseInGUI)) {
					// Resetting also recomputes the slider position, notifies GameLogic and stores
					// both danger keys, as a drag release does.
					Options.Danger.SetDefault();
					_currO_DangerSliderXPos = _currO_MeterXAlign + (_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f + Options.Danger.NormalizedValue * _currO_MeterActiveWidth;
					_MyLogic.MenuNotifyDangerChange(Options.Danger.ActualValue, Options.Danger.isLow, Options.Danger.isMax);
					
					PlayerPrefs.SetFloat("DangerLevel", Options.Danger.ActualValue);
					PlayerPrefs.SetFloat("DangerLevel_Norm", Options.Danger.NormalizedValue);
					
					if (audio != null) { audio.PlayOneShot(Sounds.Ack); }
				} else if (SoundSliderRect.Contains(MouseInGUI)) {
					// Grab offset from the slider centre. Pressing 6 pixels right of centre keeps
					// the slider 6 pixels left of the cursor while dragging.
					_currMouseXOffset = MouseInGUI.x - (SoundSliderRect.xMin + SoundSliderRect.xMax)*0.5f;
					_WhatIsDragged = 1;
					
					if (audio != null) { audio.PlayOneShot(Sounds.Ack); }
				} else if (DangerSliderRect.Contains(MouseInGUI)) {
					_currMouseXOffset = MouseInGUI.x - (DangerSliderRect.xMin + DangerSliderRect.xMax)*0.5f;
					_WhatIsDragged = 2;
					
					if (audio != null) { audio.PlayOneShot(Sounds.Ack); }
				} else if (SoundMeterRect.Contains(MouseInGUI)) {
					_currMouseXOffset = 0;
					_WhatIsDragged = 1;
					
					// The cursor X is clamped to the active track and then mapped back to 0..1.
					// With a track from 756 to 1260, a click at 1300 clamps to 1260 and gives 1.0;
					// a click at 882 gives (882 − 756) / 504 = 0.25.
					_currO_SoundSliderXPos = Mathf.Min(Mathf.Max(_currO_MeterXAlign+(_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f, MouseInGUI.x), _currO_MeterXAlign+(_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f+_currO_MeterActiveWidth);
					Options.Sound.NormalizedValue = (_currO_SoundSliderXPos-_currO_MeterXAlign-(_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f) / _currO_MeterActiveWidth;
					
					// A press on the meter applies and stores the volume at once. It also sets
					// _WhatIsDragged, so the release that follows stores it again.
					AudioListener.volume = Options.Sound.NormalizedValue;
					
					PlayerPrefs.SetFloat("SoundVolume_Master", Options.Sound.NormalizedValue);
				} else if (DangerMeterRect.Contains(MouseInGUI)) {
					_currMouseXOffset = 0;
					_WhatIsDragged = 2;
					
					_currO_DangerSliderXPos = Mathf.Min(Mathf.Max(_currO_MeterXAlign+(_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f, MouseInGUI.x), _currO_MeterXAlign+(_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f+_currO_MeterActiveWidth);
					Options.Danger.NormalizedValue = (_currO_DangerSliderXPos-_currO_MeterXAlign-(_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f) / _currO_MeterActiveWidth;
					// The danger level is only notified here; the release that follows, with
					// _WhatIsDragged at 2, writes it to PlayerPrefs.
					_MyLogic.MenuNotifyDangerChange(Options.Danger.ActualValue, Options.Danger.isLow, Options.Danger.isMax);
				}
				
			} else if (Event.current.type == EventType.MouseDrag && Event.current.button == 0) {
				// During a drag only the slider and its normalized value move; the volume and
				// danger level are applied on release.
				if (_WhatIsDragged == 1) {
					_currO_SoundSliderXPos = Mathf.Min(Mathf.Max(_currO_MeterXAlign+(_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f, MouseInGUI.x - _currMouseXOffset), _currO_MeterXAlign+(_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f + _currO_MeterActiveWidth);
					Options.Sound.NormalizedValue = (_currO_SoundSliderXPos-_currO_MeterXAlign-(_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f) / _currO_MeterActiveWidth;
				} else if (_WhatIsDragged == 2) {
					_currO_DangerSliderXPos = Mathf.Min(Mathf.Max(_currO_MeterXAlign+(_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f, MouseInGUI.x - _currMouseXOffset), _currO_MeterXAlign+(_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f + _currO_MeterActiveWidth);
					Options.Danger.NormalizedValue = (_currO_DangerSliderXPos-_currO_MeterXAlign-(_currO_MeterWidth-_currO_MeterActiveWidth)*0.5f) / _currO_MeterActiveWidth;
				}
				
			} else if (Event.current.type == EventType.MouseUp && Event.current.button == 0) {
				if (_WhatIsDragged == 2) {
					_MyLogic.MenuNotifyDangerChange(Options.Danger.ActualValue, Options.Danger.isLow, Options.Danger.isMax);
					
					PlayerPrefs.SetFloat("DangerLevel", Options.Danger.ActualValue);
					PlayerPrefs.SetFloat("DangerLevel_Norm", Options.Danger.NormalizedValue);
					
					if (audio != null) { audio.PlayOneShot(Sounds.Ack); }
				} else if (_WhatIsDragged == 1) {
					AudioListener.volume = Options.Sound.NormalizedValue;
					
					PlayerPrefs.SetFloat("SoundVolume_Master", Options.Sound.NormalizedValue);
					
					if (audio != null) { audio.PlayOneShot(Sounds.Ack); }
				}
				
				_WhatIsDragged = 0;
			} else {
				// The hover check covers Back, both sliders and the marker, but not the meters.
				if (currRect.Contains(MouseInGUI) ||
					    SoundSliderRect.Contains(MouseInGUI) ||
					    DangerSliderRect.Contains(MouseInGUI) ||
					    DefaultStatusRect.Contains(MouseInGUI)) {
					
					_IsOnHover = true;
				} else {
					
					_IsOnHover = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Draws the title and two buttons centred horizontally. On a left-button release it either
	/// returns to the main menu or restarts with the menu Off, and tells GameLogic which.
	/// </summary>
	private void ProcessGameOver(){
		GUIContent aux1 = new GUIContent();
		Vector2 aux2;
		if (UseTitleTextures) {
			Rect titleRect = new Rect(
				Screen.width*0.5f - GameOver.Title.width*0.5f,
				_currGO_TitleYPosition,
				GameOver.Title.width,
				GameOver.Title.height
			);
			GUI.DrawTexture(titleRect, GameOver.Title);
			
		} else {
			MenuFonts.Title.fontSize = GameOver.TitleStringSize;
			// Each space-separated word becomes its own centred line. 'A B' gives two lines, the
			// second starting at the first's bottom plus TitleInterline.
			string[] lines = GameOver.TitleString.Split(' ');
			
			aux1.text = lines[0];
			aux2 = MenuFonts.Title.CalcSize(aux1);
			
			Rect titleRect = new Rect(
				Screen.width*0.5f - aux2.x*0.5f,
				_currGO_TitleYPosition,
				aux2.x,
				aux2.y
			);
			GUI.Label(titleRect, aux1.text, MenuFonts.Title);
			
			for (int i=1; i<lines.Length; i++) {
				aux1.text = lines[i];
				aux2 = MenuFonts.Title.CalcSize(aux1);
				
				titleRect = new Rect(
					Screen.width*0.5f - aux2.x*0.5f,
					titleRect.yMax + GameOver.TitleInterline,
					aux2.x,
					aux2.y
				);
				GUI.Label(titleRect, aux1.text, MenuFonts.Title);
			}
		}
		
		// The cached Y is the button's vertical centre, so half the height is subtracted.
		Rect MMRect = new Rect(
			Screen.width*0.5f - GameOver.MainMenuTexture.width*0.5f,
			_currGO_MainMenuPosition.y - GameOver.MainMenuTexture.height*0.5f,
			GameOver.MainMenuTexture.width,
			GameOver.MainMenuTexture.height
		);
		GUI.DrawTexture(MMRect, GameOver.MainMenuTexture);
		
		Rect TryAgainRect = new Rect(
			Screen.width*0.5f - GameOver.TryAgainTexture.width*0.5f,
			_currGO_TryAgainPosition.y - GameOver.TryAgainTexture.height*0.5f,
			GameOver.TryAgainTexture.width,
			GameOver.TryAgainTexture.height
		);
		GUI.DrawTexture(TryAgainRect, GameOver.TryAgainTexture);
		
		if (!_isPaused) {
			Vector2 MouseInGUI = Event.current.mousePosition;
			
			if (Event.current.type == EventType.MouseUp && Event.current.button == 0) {
				if (MMRect.Contains(MouseInGUI)) {
					_CurrentState = MenuState.Main;
					_MyLogic.MenuNotify_MainMenu();
					Event.current.Use();
					
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
				} else if (TryAgainRect.Contains(MouseInGUI)) {
					_CurrentState = MenuState.Off;
					_MyLogic.MenuNotify_TryAgain();
					Event.current.Use();
					
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
				}
				
			} else {
				if (MMRect.Contains(MouseInGUI) ||
					    TryAgainRect.Contains(MouseInGUI)) {
					
					_IsOnHover = true;
				} else {
					
					_IsOnHover = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Any PowerUpType without a case here gets null.
	/// </summary>
	private Texture2D AssignPowerUpTexture(PowerUpType choice) {
		switch (choice) {
		case PowerUpType.DoubleWarhead: return PowerUpChoice.PowerUpPictures.WarheadX2;
		case PowerUpType.TripleWarhead: return PowerUpChoice.PowerUpPictures.WarheadX3;
		case PowerUpType.QuadrupleWarhead: return PowerUpChoice.PowerUpPictures.WarheadX4;
		case PowerUpType.QuintupleWarhead: return PowerUpChoice.PowerUpPictures.WarheadX5;
		
		case PowerUpType.FastCooldown: return PowerUpChoice.PowerUpPictures.CooldownV2;
		case PowerUpType.FasterCooldown: return PowerUpChoice.PowerUpPictures.CooldownV3;
		case PowerUpType.FastestCooldown: return PowerUpChoice.PowerUpPictures.CooldownV4;
		
		case PowerUpType.FastReload: return PowerUpChoice.PowerUpPictures.ReloadV2;
		case PowerUpType.FasterReload: return PowerUpChoice.PowerUpPictures.ReloadV3;
		
		case PowerUpType.Satellite_1: return PowerUpChoice.PowerUpPictures.SatelliteV1;
		case PowerUpType.Satellite_2: return PowerUpChoice.PowerUpPictures.SatelliteV1;
		case PowerUpType.Satellite_3: return PowerUpChoice.PowerUpPictures.SatelliteV1;
		
		case PowerUpType.MaxRocketsGood: return PowerUpChoice.PowerUpPictures.MaxRocketsGood;
		case PowerUpType.MaxRocketsBetter: return PowerUpChoice.PowerUpPictures.MaxRocketsBetter;
		case PowerUpType.MaxRocketsBest: return PowerUpChoice.PowerUpPictures.MaxRocketsBest;
		
		case PowerUpType.Shield: return PowerUpChoice.PowerUpPictures.Shield;
		case PowerUpType.ShieldCharge: return PowerUpChoice.PowerUpPictures.ShieldCharge;
			
		default: return null;
		}
	}
	
	/// <summary>
	/// Waits until _MenuShowTime. On the first drawn pass it notifies GameLogic and plays the
	/// granted sound, then lays the pictures out in a row below the title and returns the clicked
	/// power-up to GameLogic. Every mouse press is consumed, and so is every left release, whether
	/// or not it lands on a picture.
	/// </summary>
	private void ProcessPowerUpChoice() {
		if (Time.time <= _MenuShowTime) { return; }
		
		if (!PowerUpGrantedSoundComplete) {
			_MyLogic.NotifyPowerUpInitiated();
			
			if (audio != null) { audio.PlayOneShot(Sounds.PowerUpGranted); }
			
			PowerUpGrantedSoundComplete = true;
		}
		
		GUIContent aux1 = new GUIContent();
		Vector2 aux2;
		
		Rect titleRect;
		
		// Hit rectangles are kept per picture, so the input below uses the same layout as the
		// drawing.
		Rect[] currRects = new Rect[_ChoicePictures.Length];
		
		if (UseTitleTextures) {
			titleRect = new Rect(
				Screen.width*0.5f - PowerUpChoice.Title.width*0.5f,
				_currPUC_TitleYPosition,
				PowerUpChoice.Title.width,
				PowerUpChoice.Title.height
			);
		} else {
			aux1.text = PowerUpChoice.TitleString;
			// Title's fontSize is not assigned here, so the string is measured at the size last
			// set on that shared style.
			aux2 = MenuFonts.Title.CalcSize(aux1);
			
			titleRect = new Rect(
				Screen.width*0.5f - aux2.x*0.5f,
				_currPUC_TitleYPosition,
				aux2.x,
				aux2.y
			);
		}
		
		// Let's lay out the textures
		int next;
		// A slot is one picture plus half the spacing, in whole pixels. With width 200 and spacing
		// 40 a slot is 220. Three pictures sit at −320, −100 and 120 from the centre, with the
		// middle one centred; two pictures sit at −220 and 0.
		int FluffyWidth = ((int)_currPUC_PictureWidth) + (int)_currPUC_PicturesXSpacing/2;
		if (_ChoicePictures.Length%2 == 0) {
			next = Screen.width/2 - FluffyWidth;
		} else {
			next = Screen.width/2 - (int)(_currPUC_PictureWidth/2);
		}
		next -= FluffyWidth * ((_ChoicePictures.Length-1)/2);
		
		for (int i=0; i<_ChoicePictures.Length; i++) {
			// Height keeps each picture's aspect ratio at the common width; a 256×128 texture at
			// width 200 is 100 high.
			currRects[i] = new Rect(
				next,
				titleRect.yMax + _currPUC_PicturesYOffset,
				_currPUC_PictureWidth,
				_currPUC_PictureWidth * _ChoicePictures[i].height / _ChoicePictures[i].width
			);
			
			next += FluffyWidth;
		}
		
		if (UseTitleTextures) {
			GUI.DrawTexture(titleRect, PowerUpChoice.Title);
		} else {
			GUI.Label(titleRect, PowerUpChoice.TitleString, MenuFonts.Title);
		}
		
		for (int i=0; i<_ChoicePictures.Length; i++) {
			GUI.DrawTexture(currRects[i], _ChoicePictures[i]);
			
			// Margins trim the hit area after drawing, as on the main menu.
			currRects[i].xMin += _currPUC_PictureMargin.x;
			currRects[i].xMax -= _currPUC_PictureMargin.x;
			currRects[i].yMin += _currPUC_PictureMargin.y;
			currRects[i].yMax -= _currPUC_PictureMargin.y;
		}
		
		if (!_isPaused) {
			Vector2 MouseInGUI = Event.current.mousePosition;
			
			// Presses of any button are swallowed so they go no further while the player is
			// choosing.
			if (Event.current.type == EventType.MouseDown) {
				Event.current.Use();
				
			} else if (Event.current.type == EventType.MouseUp && Event.current.button == 0) {
				for (int i=0; i<_ChoicePictures.Length; i++) {
					if (currRects[i].Contains(MouseInGUI)) {
						// Choosing turns the menu Off and re-arms the one-time granted
						// notification for the next choice.
						_CurrentState = MenuState.Off;
						_MyLogic.ReturnPowerUpChoice(_Choices[i]);
						
						if (audio != null) { audio.PlayOneShot(Sounds.PowerUpConfirm); }
						
						PowerUpGrantedSoundComplete = false;
					}
				}
				
				Event.current.Use();
				
			} else {	// Check for hover
				_IsOnHover = false;
				for (int i=0; i<_ChoicePictures.Length; i++) {
					if (currRects[i].Contains(MouseInGUI)) {
						_IsOnHover = true;
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Draws the pause menu or, after one Quit click, the dimmed menu with a confirmation. In the
	/// confirm branch optionRect and quitRect are reassigned, so they then hold No and Yes. No
	/// cancels the confirmation and Yes ends the game. Every left-button release is consumed so it
	/// goes no further in this GUI pass.
	/// </summary>
	private void ProcessPaused() {
		Rect titleRect;
		Rect optionRect;
		Rect quitRect;
		
		// 0 means there has been no Quit click yet.
		if (_countQuitClick == 0) {
			titleRect = new Rect(
				Screen.width*0.5f - Paused.Title.width*0.5f,
				_currPaused_TitleYPosition,
				Paused.Title.width,
				Paused.Title.height
			);
			GUI.DrawTexture(titleRect, Paused.Title);
			
			optionRect = new Rect(
				Screen.width*0.5f - Paused.ContinueTexture.width*0.5f,
				titleRect.yMax + Paused.OptionsOffset,
				Paused.ContinueTexture.width,
				Paused.ContinueTexture.height
			);
			GUI.DrawTexture(optionRect, Paused.ContinueTexture);
			
			quitRect = new Rect(
				Screen.width*0.5f - Paused.QuitTexture.width*0.5f,
				optionRect.yMax + Paused.Interline,
				Paused.QuitTexture.width,
				Paused.QuitTexture.height
			);
			GUI.DrawTexture(quitRect, Paused.QuitTexture);
		} else {
			titleRect = new Rect(
				Screen.width*0.5f - Paused.TitleBackground.width*0.5f,
				_currPaused_TitleYPosition,
				Paused.TitleBackground.width,
				Paused.TitleBackground.height
			);
			GUI.DrawTexture(titleRect, Paused.TitleBackground);
			
			optionRect = new Rect(
				Screen.width*0.5f - Paused.ContinueBackgroundTexture.width*0.5f,
				titleRect.yMax + Paused.OptionsOffset,
				Paused.ContinueBackgroundTexture.width,
				Paused.ContinueBackgroundTexture.height
			);
			GUI.DrawTexture(optionRect, Paused.ContinueBackgroundTexture);
			
			quitRect = new Rect(
				Screen.width*0.5f - Paused.QuitBackgroundTexture.width*0.5f,
				optionRect.yMax + Paused.Interline,
				Paused.QuitBackgroundTexture.width,
				Paused.QuitBackgroundTexture.height
			);
			GUI.DrawTexture(quitRect, Paused.QuitBackgroundTexture);
			
			// Draw confirm stuff now
			optionRect = new Rect(
				Screen.width*0.5f - Paused.ConfirmTexture.width*0.5f,
				_currPaused_ConfirmPosition.y,
				Paused.ConfirmTexture.width,
				Paused.ConfirmTexture.height
			);
			GUI.DrawTexture(optionRect, Paused.ConfirmTexture);
			
			quitRect = new Rect(
				_currPaused_ConfirmYesPosition.x,
				_currPaused_ConfirmYesPosition.y,
				Paused.ConfirmYesTexture.width,
				Paused.ConfirmYesTexture.height
			);
			GUI.DrawTexture(quitRect, Paused.ConfirmYesTexture);
			
			optionRect = new Rect(
				_currPaused_ConfirmNoPosition.x,
				_currPaused_ConfirmNoPosition.y,
				Paused.ConfirmNoTexture.width,
				Paused.ConfirmNoTexture.height
			);
			GUI.DrawTexture(optionRect, Paused.ConfirmNoTexture);
		}
		
		Vector2 MouseInGUI = Event.current.mousePosition;
			
		if (Event.current.type == EventType.MouseUp && Event.current.button == 0) {
			// With the confirmation up, this rectangle is No and resets the counter. Otherwise it
			// is Continue, which tells GameLogic that the pause ended and closes the overlay.
			if (optionRect.Contains(MouseInGUI)) {
				if (_countQuitClick > 0) {
					_countQuitClick = 0;
					if (audio != null) { audio.PlayOneShot(Sounds.Ack); }
					
				} else  {
					GameLogic.NotifyPauseEnd();
					
					_isPaused = false;
					_countQuitClick = 0;
					
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
				}
				
			} else if (quitRect.Contains(MouseInGUI)) {
				// The first click shows the confirmation. The second, on Yes, tells GameLogic to
				// quit and returns to the main menu. Ack plays on both clicks.
				_countQuitClick ++;
				if (_countQuitClick > 1) {
					GameLogic.NotifyPauseQuit();
					
					_isPaused = false;
					_CurrentState = MenuState.Main;
					_countQuitClick = 0;
					
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
				}
				
				if (audio != null) { audio.PlayOneShot(Sounds.Ack); }
			}
			
			Event.current.Use();
		} else {
			if (optionRect.Contains(MouseInGUI) || quitRect.Contains(MouseInGUI)) {
				_IsOnHover = true;
			} else {
				_IsOnHover = false;
			}
		}
	}
	
	/// <summary>
	/// Shows the title, a blinking prompt and the name typed so far, centred on the screen, and
	/// edits the name from key-down events. Enter hands the name to GameLogic and opens the high
	/// score list with the new entry highlighted.
	/// </summary>
	private void ProcessEnterName() {
		GUIContent aux1 = new GUIContent();
		Vector2 aux2;
		Rect currRect;

		Rect titleRect = new Rect(
			Screen.width*0.5f - EnterName.Title.width*0.5f,
			_currEnterName_TitleYPosition,
			EnterName.Title.width,
			EnterName.Title.height
		);
		GUI.DrawTexture(titleRect, EnterName.Title);
		
		// Toggles every BLINK_SHOW_PERIOD seconds. Since _NextBlinkTime starts at 0 and the flag
		// starts true, the first pass hides the prompt.
		if (Time.time >= _NextBlinkTime) {
			_BlinkShowPrompt = !_BlinkShowPrompt;
			_NextBlinkTime = Time.time + BLINK_SHOW_PERIOD;
		}
		
		if (_BlinkShowPrompt) {
			// Draw prompt
			MenuFonts.Regular.normal.textColor = Colors.Information;
		
			MenuFonts.Title.fontSize = EnterName.NameSize;
			MenuFonts.Regular.fontSize = EnterName.NameSize;

			aux1.text = "W";
			aux2 = MenuFonts.Regular.CalcSize(aux1);
			
			// The prompt sits left of a box as wide as MaxNameLength 'W' characters centred on the
			// screen, and is vertically centred on the name line. With 10 characters and 'W' 30
			// wide, its right edge lands at centre − 150 + PromptOffset.x.
			currRect = new Rect(
				Screen.width*0.5f - EnterName.MaxNameLength*0.5f*aux2.x - EnterName.Prompt.width + EnterName.PromptOffset.x,
				_currEnterName_NameYPosition + aux2.y*0.5f - EnterName.Prompt.height*0.5f + EnterName.PromptOffset.y,
				EnterName.Prompt.width,
				EnterName.Prompt.height
			);
			GUI.DrawTexture(currRect, EnterName.Prompt);
		}
		
		// Now, on to the name itself
		MenuFonts.Regular.normal.textColor = Colors.Clickable;
		MenuFonts.Regular.fontSize = EnterName.NameSize;

		aux1.text = _NameString;
		aux2 = MenuFonts.Regular.CalcSize(aux1);
		
		// The name is centred horizontally, so it grows in both directions as characters are
		// added.
		currRect = new Rect(
			Screen.width*0.5f - aux2.x*0.5f,
			_currEnterName_NameYPosition + aux2.y/6.0f,
			aux2.x,
			aux2.y
		);
		GUI.Label(currRect, _NameString, MenuFonts.Regular);
		
		// Finally, input manager
		if (!_isPaused && Event.current.type == EventType.KeyDown) {
			if (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter) {
				_MyLogic.AssignScoreToName(_NameString);
				_DoneNewHSEntry = true;
				_CurrentState = MenuState.HighScore;
				
				if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
			} else {
				// Backspace and Delete are checked before the length limit, so a full name can
				// still be shortened. With an empty name the check falls through and adds nothing.
				if ((Event.current.keyCode == KeyCode.Backspace || Event.current.keyCode == KeyCode.Delete) && _NameString.Length > 0) {
					_NameString = _NameString.Substring(0, _NameString.Length-1);
					
					if (audio != null) { audio.PlayOneShot(Sounds.Ack); }
				} else if (_NameString.Length < EnterName.MaxNameLength) {
					// Only letters and digits are added; below the limit, other keys are ignored
					// without a sound.
					string typed_character = Event.current.character.ToString();
					
					if (char.IsLetter(typed_character, 0) ||
					    char.IsDigit(typed_character, 0)) {	// We probably should filter more
					
						_NameString += typed_character;
						
						if (audio != null) { audio.PlayOneShot(Sounds.Ack); }
					}
					
				} else {	// Limit reached
					// Once the name is full, any other key plays Deny.
					if (audio != null) { audio.PlayOneShot(Sounds.Deny); }
				}
			}
			
			// Every key-down is consumed, whichever branch ran.
			Event.current.Use();
		}
	}
	
	/// <summary>
	/// Draws the title, the entries by category or as one picture, Back, and a footer line in the
	/// bottom-left of the 4:3 area. A left press on Back returns to the main menu and saves
	/// PlayerPrefs.
	/// </summary>
	private void ProcessCredits() {
		int i, j;
		GUIContent aux1 = new GUIContent();
		Vector2 aux2;

		Rect currRect, auxRect;
		
		
		// Title
		currRect = new Rect(
			Screen.width*0.5f - Credits.TitleTexture.width*0.5f,
			_currCredits_TitleYPosition,
			Credits.TitleTexture.width,
			Credits.TitleTexture.height
		);
		GUI.DrawTexture(currRect, Credits.TitleTexture);
		
		// Entries
		if (Credits.UseCategories) {
			MenuFonts.Regular.fontSize = Credits.EntrySize;
			MenuFonts.Regular.normal.textColor = Colors.Clickable;
			
			float next_entry = _currCredits_FirstEntryYPosition;
			
			// Each category texture is right-aligned EntryOffset left of the align line, level
			// with its first name, and names are left-aligned EntryOffset right of it. next_entry
			// grows by each name's height plus Interline, with no extra gap between categories. A
			// category with no names shares its Y with the next one.
			for (i=0; i<Credits.EntryCategories.Length; i++) {
				currRect = new Rect(
					_currCredits_EntryAlign - Credits.EntryOffset - Credits.EntryCategories[i].CategoryNameTexture.width,
					next_entry + Credits.CategoryNameYOffset,
					Credits.EntryCategories[i].CategoryNameTexture.width,
					Credits.EntryCategories[i].CategoryNameTexture.height
				);
				GUI.DrawTexture(currRect, Credits.EntryCategories[i].CategoryNameTexture);
				
				for (j=0; j<Credits.EntryCategories[i].PeopleNames.Length; j++) {
					aux1.text = Credits.EntryCategories[i].PeopleNames[j];
					
					aux2 = MenuFonts.Regular.CalcSize(aux1);
					
					currRect = new Rect(
						_currCredits_EntryAlign + Credits.EntryOffset,
						next_entry,
						aux2.x,
						aux2.y
					);
					
					GUI.Label(currRect, aux1, MenuFonts.Regular);
					next_entry += aux2.y + Credits.Interline;
				}
			}
		} else {
			GUI.DrawTexture(
				new Rect(
					_currCredits_WholeListPosition.x,
					_currCredits_WholeListPosition.y,
					Credits.WholeListTexture.width,
					Credits.WholeListTexture.height
				),
				Credits.WholeListTexture
			);
		}

		// Back
		auxRect = new Rect(
			_currCredits_BackPosition.x,
			_currCredits_BackPosition.y,
			BackTexture.width,
			BackTexture.height
		);
		GUI.DrawTexture(auxRect, BackTexture);

		// Version
		aux1.text = "Chelyabinsk by Northwind Studio, Springfield 2014";
		MenuFonts.Small.fontSize = MainMenu.VersionNumberSize;
		MenuFonts.Small.normal.textColor = Colors.Disabled;
		aux2 = MenuFonts.Small.CalcSize(aux1);
		
		// The footer sits 6 pixels in from the area's left edge and 4 pixels above its bottom.
		currRect = new Rect(
			_ActualDisplay.x+6,
			_ActualDisplay.y + _ActualDisplay.height - aux2.y-4,
			aux2.x,
			aux2.y
		);
		
		GUI.Label(currRect, aux1, MenuFonts.Small);
		
		if (!_isPaused) {
			Vector2 MouseInGUI = Event.current.mousePosition;
			
			if (Event.current.type == EventType.MouseDown && Event.current.button == 0) {
				if (auxRect.Contains(MouseInGUI)) {
					_CurrentState = MenuState.Main;
					
					// Write settings prefs
					PlayerPrefs.Save();
					
					Event.current.Use();
					if (audio != null) { audio.PlayOneShot(Sounds.Confirm); }
				}

			} else {
				if (auxRect.Contains(MouseInGUI)) {
					_IsOnHover = true;
				} else {
					_IsOnHover = false;
				}
			}
		}
	}
}
