/*
 * Builds the game's world in code: a camera, the planet with its city and shield, trigger areas
 * and signs, a set of templates under one parent, two rings of asteroid generators, and one
 * GameLogic object carrying the logic, HUD, menu, city list, explosion and ambient-sound
 * components. Small helpers give every texture only a name and size, every clip only a name and
 * length, and every sprite 100 pixels per unit. Templates are built before the objects that
 * reference them, and some values are read from objects made earlier. The Prefabs parent is never
 * switched on, so its children never run in the scene.
 */
using UnityEngine;

/// <summary>
/// The main scene, in code: creates every object with its Inspector values and prefabs, then sets them going.
/// As a scene load does, each object is built inactive and activated once its values are set.
/// The art and sounds are blank named placeholders.
/// </summary>
public static class MainScene {

	/// <summary>
	/// Radius of the planet's solid circle, MainCollision; the city and shield sit CITY_HEIGHT
	/// above the centre, 0.102 outside it.
	/// </summary>
	public const float PLANET_RADIUS = 2.048f;
	public const float CITY_HEIGHT = 2.15f;

	public static void Load() {
		GameObject prefabs = Inactive("Prefabs");

		GameObject camera = Inactive("Main Camera");
		camera.transform.position = new Vector3(0, 0, -10);
		Camera cam = camera.AddComponent<Camera>();
		// An orthographicSize of 5 shows 10 units of height, the same height as ScreenBoundary's
		// box below.
		cam.orthographicSize = 5;
		cam.backgroundColor = new Color(0.05f, 0.05f, 0.2f);
		camera.AddComponent<MouseTracker>();

		// ---- Planet, city, shield ----
		GameObject earth = Inactive("Earth");
		Texture2D planetArt = Art("Planet", 512, 512);
		// Only the planet texture gets pixels set, all 512 × 512 opaque white; the same texture is
		// handed to the planet as MainTexture.
		Color[] opaque = new Color[512 * 512];
		for (int i = 0; i < opaque.Length; i++) { opaque[i] = Color.white; }
		planetArt.SetPixels(opaque);
		SpriteRenderer planetRenderer = earth.AddComponent<SpriteRenderer>();
		// At 100 pixels per unit the 512-pixel art is 5.12 units across, radius 2.56, wider than
		// the 2.048 collider.
		planetRenderer.sprite = UnityEngine.Sprite.Create(planetArt, new Rect(0, 0, 512, 512), new Vector2(0.5f, 0.5f), 100);
		DestructiblePlanet planet = earth.AddComponent<DestructiblePlanet>();
		planet.MainRenderer = planetRenderer;
		planet.MainTexture = planetArt;
		planet.MainCollision = Child("MainCollision", earth, 0, 0);
		// Both planet circles are triggers, so they report overlaps and push nothing; the
		// atmosphere's 3.2 reaches 1.152 beyond the solid radius.
		Circle(planet.MainCollision, PLANET_RADIUS, true);
		planet.Atmosphere = Child("Atmosphere", earth, 0, 0);
		Circle(planet.Atmosphere, 3.2f, true);
		planet.HeatRadius = 1.2f;

		GameObject chelyabinsk = Inactive("Chelyabinsk");
		chelyabinsk.transform.position = new Vector3(0, CITY_HEIGHT, 0);
		Sprite(chelyabinsk, Art("City", 40, 20));
		City city = chelyabinsk.AddComponent<City>();
		city.GroundOffset = 0.1f;
		city.MainCollider = Child("CityCollision", chelyabinsk, 0, 0);
		Circle(city.MainCollider, 0.2f, false);
		// The collider sits on a child, so the CollisionNotifier there is pointed back at the City
		// through Parent; the shield below is wired the same way.
		city.MainCollider.AddComponent<CollisionNotifier>().Parent = city;
		chelyabinsk.AddComponent<AudioSource>();

		GameObject shieldObject = Inactive("Shield");
		// Same point as the city; the shield circle of radius 0.5 encloses the city's 0.2.
		shieldObject.transform.position = new Vector3(0, CITY_HEIGHT, 0);
		Sprite(shieldObject, Art("Shield", 100, 100));
		Shield shield = shieldObject.AddComponent<Shield>();
		shield.MainCollider = Child("ShieldCollision", shieldObject, 0, 0);
		Circle(shield.MainCollider, 0.5f, false);
		shield.MainCollider.AddComponent<CollisionNotifier>().Parent = shield;
		shield.InitialCharge = 0;

		GameObject playArea = Inactive("PlayArea");
		// Both areas are triggers centred on the origin: the play area spans ±10 by ±9, the screen
		// boundary ±6.67 by ±5, so every generator, 7.5 from the centre, lies off screen but
		// inside the play area; at 55° it is at (4.30, 6.14), above the screen's top at 5.
		playArea.AddComponent<BoxCollider2D>().size = new Vector2(20, 18);
		playArea.collider2D.isTrigger = true;
		GameObject screenBoundary = Inactive("ScreenBoundary");
		screenBoundary.AddComponent<BoxCollider2D>().size = new Vector2(13.34f, 10);
		screenBoundary.collider2D.isTrigger = true;

		GameObject seismicAlert = Inactive("Seismic Alert");
		seismicAlert.transform.position = new Vector3(0, 4.2f, 0);
		// The sign starts hidden; only the y parts of its wobble are non-zero, and the HUD
		// receives this object as SeismicAlertSign.
		Sprite(seismicAlert, Art("SeismicAlert", 200, 60)).enabled = false;
		Oscillator wobble = seismicAlert.AddComponent<Oscillator>();
		wobble.Frequency = new Vector2(0, 8);
		wobble.Amplitude = new Vector2(0, 0.05f);

		GameObject shade = Inactive("Shade");
		// z −1 puts the shade between the camera at −10 and the scene at 0; it starts hidden and
		// goes to the menu as Shade.
		shade.transform.position = new Vector3(0, 0, -1);
		Sprite(shade, Art("Shade", 800, 600)).enabled = false;

		// ---- Prefabs ----
		GameObject warhead = RocketPrefab("Warhead", prefabs, null);
		warhead.GetComponent<Rocket>().ActivatedBy = ActivationMode.Auto;
		warhead.GetComponent<Rocket>().FuelSupply = 0;
		GameObject rocket = RocketPrefab("Rocket", prefabs, null);
		GameObject mirv = RocketPrefab("MIRV Rocket", prefabs, warhead);

		// Fragment comes before Splitting Asteroid, which takes it as FragmentArchetype; Fragment
		// and Lava Rock are the small ones, and Lava Rock alone is a penalty.
		GameObject fragment = AsteroidPrefab("Fragment", prefabs, 0.08f);
		fragment.GetComponent<Asteroid>().isSmall = true;
		GameObject asteroid = AsteroidPrefab("Asteroid", prefabs, 0.15f);
		GameObject splitting = AsteroidPrefab("Splitting Asteroid", prefabs, 0.18f);
		splitting.GetComponent<Asteroid>().isSplitting = true;
		splitting.GetComponent<Asteroid>().FragmentArchetype = fragment;
		GameObject swarmAsteroid = AsteroidPrefab("Swarm Asteroid", prefabs, 0.1f);
		GameObject lavaRock = AsteroidPrefab("Lava Rock", prefabs, 0.08f);
		lavaRock.GetComponent<Asteroid>().isSmall = true;
		lavaRock.GetComponent<Asteroid>().isPenalty = true;

		// A template generator, not one of the generator levels: its config sets DestroyOnBurstEnd
		// and a 0.3 to 0.6 delay, and all three archetype slots hold the lava rock, so it has no
		// other kind to spawn.
		GameObject lavaBurst = Child("Lava Burst", prefabs, 0, 0);
		AsteroidGenerator burst = lavaBurst.AddComponent<AsteroidGenerator>();
		burst.Config = new AsteroidGenerator.AsteroidGeneratorConfiguration();
		burst.Config.DestroyOnBurstEnd = true;
		burst.Config.MinimumDelay = 0.3f;
		burst.Config.MaximumDelay = 0.6f;
		burst.Config.AsteroidSpeed = 1.2f;
		burst.Config.Spread = 30;
		burst.AsteroidArchetype = burst.SplittingArchetype = burst.SwarmArchetype = lavaRock;
		GameObject eruption = Child("Eruption", lavaBurst, 0, 0);
		Sprite(eruption, Art("Eruption", 40, 40));
		eruption.AddComponent<Animator>().AddClip(null, 0.5f, "AnimationFinished");
		eruption.AddComponent<PlayOnce>();

		GameObject satellite = Child("Satellite", prefabs, 0, 0);
		Sprite(satellite, Art("Satellite", 24, 24));
		satellite.AddComponent<Satellite>();
		Rotator tumble = satellite.AddComponent<Rotator>();
		tumble.Amplitude = 25;
		tumble.Frequency = 2;
		tumble.RandomizeDirection = true;
		Collision("SatelliteCollision", satellite, 0.15f).Parent = satellite.GetComponent<Satellite>();

		GameObject circle = ExplosionPrefab("Explosion Circle", prefabs, 0.5f);
		GameObject mushroom = ExplosionPrefab("Explosion Mushroom", prefabs, 0.8f);

		GameObject marker = Child("Trajectory Marker", prefabs, 0, 0);
		Sprite(marker, Art("TrajectoryMarker", 8, 8));
		GameObject line = Child("Trajectory Line", prefabs, 0, 0);
		line.AddComponent<MeshFilter>();
		line.AddComponent<MeshRenderer>();

		// ---- Launcher ----
		RocketLauncher launcher = chelyabinsk.AddComponent<RocketLauncher>();
		launcher.RocketArchetype = rocket;
		launcher.MIRVArchetype = mirv;
		// Tier names here match the bonus names below: FastCooldown to FastestCooldown, FastReload
		// and FasterReload, MaxRocketsGood to MaxRocketsBest, with silo sizes 3, 4, 5 and 6
		// rockets.
		launcher.CooldownSetup = new RocketLauncher.CooldownConfigData { Normal = 1.0f, Fast = 0.75f, Faster = 0.5f, Fastest = 0.3f };
		launcher.ReloadSetup = new RocketLauncher.ReloadConfigData { TimeNormal = 2.0f, PenaltyNormal = 0.5f, TimeFast = 1.5f, PenaltyFast = 0.35f, TimeFaster = 1.0f, PenaltyFaster = 0.25f };
		launcher.MaxRockets = new RocketLauncher.SiloConfigData { Normal = 3, Good = 4, Better = 5, Best = 6 };
		launcher.RocketIcon = Art("RocketIcon", 24, 24);
		launcher.RocketEmptyIcon = Art("RocketEmptyIcon", 24, 24);
		launcher.MIRVIcon = Art("MIRVIcon", 24, 24);
		launcher.NewRocket = Sound("NewRocket", 0.3f);
		launcher.Reloaded = Sound("Reloaded", 0.3f);
		launcher.OutOfRockets = Sound("OutOfRockets", 0.3f);
		launcher.NotReady = Sound("NotReady", 0.3f);

		// ---- Asteroid generators, two levels around the planet, pointing at it; the first one straight above the city ----
		float[][] angles = new float[][] { new float[] { 90, 20, 160 }, new float[] { 55, 125, 200, 270, 340 } };
		GameLogic.AsteroidGeneratorSet[] levels = new GameLogic.AsteroidGeneratorSet[angles.Length];
		for (int level = 0; level < levels.Length; level++) {
			levels[level] = new GameLogic.AsteroidGeneratorSet();
			levels[level].Members = new AsteroidGenerator[angles[level].Length];
			for (int i = 0; i < angles[level].Length; i++) {
				// Rotating (7.5, 0, 0) about z puts each generator 7.5 from the centre: 90° gives
				// (0, 7.5), straight above the city, and 20° gives about (7.05, 2.57).
				Vector3 where = Quaternion.AngleAxis(angles[level][i], Vector3.forward) * new Vector3(7.5f, 0, 0);
				GameObject go = Inactive("Generator " + (level + 1) + "-" + (i + 1));
				go.transform.position = where;
				// LookRotation keeps forward along z and turns the local up axis toward the
				// centre: at (0, 7.5) up becomes straight down.
				go.transform.rotation = Quaternion.LookRotation(Vector3.forward, -where);
				AsteroidGenerator generator = go.AddComponent<AsteroidGenerator>();
				// Each generator gets a config holding its defaults, unlike the lava burst's tuned
				// one.
				generator.Config = new AsteroidGenerator.AsteroidGeneratorConfiguration();
				generator.AsteroidArchetype = asteroid;
				generator.SplittingArchetype = splitting;
				generator.SwarmArchetype = swarmAsteroid;
				levels[level].Members[i] = generator;
			}
		}

		// ---- Game logic ----
		GameObject logicObject = Inactive("GameLogic");
		GameLogic logic = logicObject.AddComponent<GameLogic>();
		// Default settings objects; PhysicsSettings has to be set before the options menu below,
		// which reads its TimeWarp.
		logic.PhysicsSettings = new GameLogic.PhysicsSetup();
		logic.Gameplay = new GameLogic.GameplayParameters();
		logic.Scoring = new GameLogic.ScoringSetup();
		logic.Randomization = new GameLogic.RandomizationSettings();
		logic.VersionNumber = "v1.0";
		logic.GamePlayArea = playArea;
		logic.MainScreenBoundary = screenBoundary;
		logic.LavaBurstArchetype = lavaBurst;
		logic.GeneratorLevels = levels;
		// Thresholds rise 0, 10, 30; MaxLevelAllowed never goes past the two generator levels, and
		// MinGeneratorsOn never exceeds MaxGeneratorsOn.
		logic.DifficultyLevels = new GameLogic.DifficultySetting[] {
			new GameLogic.DifficultySetting { Threshold = 0, MinGeneratorsOn = 1, MaxGeneratorsOn = 2, MaxLevelAllowed = 1, SplittingMeteorChance = 0.2f, BaseSwarmRisk = 0 },
			new GameLogic.DifficultySetting { Threshold = 10, MinGeneratorsOn = 1, MaxGeneratorsOn = 3, MaxLevelAllowed = 2, SplittingMeteorChance = 0.3f, BaseSwarmRisk = 0.1f },
			new GameLogic.DifficultySetting { Threshold = 30, MinGeneratorsOn = 2, MaxGeneratorsOn = 4, MaxLevelAllowed = 2, SplittingMeteorChance = 0.4f, BaseSwarmRisk = 0.2f },
		};
		// Four satellites at distance 3.6 from the centre, outside the 3.2 atmosphere circle.
		logic.Satellites = new SatelliteManager { DistanceFromCenter = 3.6f, OrbitSpeed = 0.745f, NumberOfSatellites = 4, SatelliteArchetype = satellite };
		// Each entry names the one it needs first, None for a chain's start: QuintupleWarhead
		// needs Quadruple, which needs Triple, then Double, with chances falling 0.8, 0.6, 0.5,
		// 0.4 along that chain. Only the satellites and ShieldCharge are renewable, and the
		// satellite entries carry the SatellitesDamaged condition.
		logic.Bonuses = new BonusData { BonusList = new BonusData.BonusDataField[] {
			Bonus(PowerUpType.DoubleWarhead, PowerUpType.None, 0.8f),
			Bonus(PowerUpType.TripleWarhead, PowerUpType.DoubleWarhead, 0.6f),
			Bonus(PowerUpType.QuadrupleWarhead, PowerUpType.TripleWarhead, 0.5f),
			Bonus(PowerUpType.QuintupleWarhead, PowerUpType.QuadrupleWarhead, 0.4f),
			Bonus(PowerUpType.FastCooldown, PowerUpType.None, 0.8f),
			Bonus(PowerUpType.FasterCooldown, PowerUpType.FastCooldown, 0.6f),
			Bonus(PowerUpType.FastestCooldown, PowerUpType.FasterCooldown, 0.4f),
			Bonus(PowerUpType.FastReload, PowerUpType.None, 0.8f),
			Bonus(PowerUpType.FasterReload, PowerUpType.FastReload, 0.6f),
			Bonus(PowerUpType.Satellite_1, PowerUpType.None, 1.0f, PowerUpCondition.SatellitesDamaged, true),
			Bonus(PowerUpType.Satellite_2, PowerUpType.Satellite_1, 0.5f, PowerUpCondition.SatellitesDamaged, true),
			Bonus(PowerUpType.Satellite_3, PowerUpType.Satellite_2, 0.5f, PowerUpCondition.SatellitesDamaged, true),
			Bonus(PowerUpType.MaxRocketsGood, PowerUpType.None, 0.8f),
			Bonus(PowerUpType.MaxRocketsBetter, PowerUpType.MaxRocketsGood, 0.6f),
			Bonus(PowerUpType.MaxRocketsBest, PowerUpType.MaxRocketsBetter, 0.4f),
			Bonus(PowerUpType.Shield, PowerUpType.None, 0.5f),
			Bonus(PowerUpType.ShieldCharge, PowerUpType.Shield, 0.5f, PowerUpCondition.None, true),
		} };

		GameLogicHUD hud = logicObject.AddComponent<GameLogicHUD>();
		hud.MyCamera = cam;
		hud.CursorTexture = Art("Cursor", 32, 32);
		hud.CursorNoShotTexture = Art("CursorNoShot", 32, 32);
		hud.TrajectoryMarkerArchetype = marker;
		hud.TrajectoryLineMarkerArchetype = line;
		hud.SeismicAlertSign = seismicAlert;
		hud.ClearSkySign = Art("ClearSkySign", 256, 64);
		hud.ScoreData = new GameLogicHUD.ScoreConfig {
			HighScoreTextPosition = new Vector2(-20, 10), HighScoreTextTexture = Art("HighScoreText", 120, 20), HighScoreOffset = new Vector2(0, 2),
			ScoreTextPosition = new Vector2(20, 10), ScoreTextTexture = Art("ScoreText", 80, 20), ScoreOffset = new Vector2(8, 0),
			ProgressBarEmptyTexture = Art("ProgressBarEmpty", 160, 10), ProgressBarFullTexture = Art("ProgressBarFull", 160, 10),
			ProgressBarOffset = new Vector2(0, 6), ProgressBarEmptyPercentage = 0, ProgressBarFullPercentage = 1,
			NextPowerUpTextTexture = Art("NextPowerUpText", 140, 16), NextPowerUpTextOffset = new Vector2(0, 56),
			PendingTexture = Art("Pending", 100, 20), PendingNumberOffset = new Vector2(0, 2), PendingTextureOffset = new Vector2(0, 2),
		};
		hud.GUIPositions = new GameLogicHUD.PositionConfig();
		hud.TextColors = new GameLogicHUD.TextColorData { Standard = Color.white, Score = new Color(1, 0.9f, 0.3f), Highlight = new Color(1, 0.5f, 0.1f) };
		// Font only sets a size; every other GUIStyle value stays at its default.
		hud.Styles = new GameLogicHUD.TextStyleData { Notification = Font(14), Important = Font(18), Score = Font(24), ScoreSmall = Font(14), ScoreNumber = Font(20) };
		hud.UnlocalizedScoreStrings = new GameLogicHUD.ScoreStringSet();
		hud.SwarmWarningArchetype = Art("SwarmWarning", 256, 128);
		hud.TrackerOffSound = Sound("TrackerOff", 0.4f);
		hud.TrackerOnSound = Sound("TrackerOn", 0.4f);
		hud.SwarmWarningSound = Sound("SwarmWarning", 0.2f);

		MenuSystem menu = logicObject.AddComponent<MenuSystem>();
		menu.Shade = shade;
		menu.MyCamera = cam;
		menu.BackTexture = Art("BackButton", 120, 40);
		menu.Colors = new MenuSystem.ColorDefinition { Clickable = Color.white, Information = new Color(0.7f, 0.8f, 1), Highlight = new Color(1, 0.5f, 0.1f), Disabled = new Color(0.5f, 0.5f, 0.5f) };
		menu.Sounds = new MenuSystem.SoundDefinition { Ack = Sound("Ack", 0.2f), Confirm = Sound("Confirm", 0.3f), Deny = Sound("Deny", 0.3f), PowerUpGranted = Sound("PowerUpGranted", 0.8f), PowerUpConfirm = Sound("PowerUpConfirm", 0.5f) };
		menu.MenuFonts = new MenuSystem.TextStyleDefinition { Title = Font(36), Big = Font(28), Regular = Font(20), Small = Font(12) };
		menu.MainMenu = new MenuSystem.MainMenuDefinition {
			YMargin = 5, Title = Art("Title", 400, 100), TitleYPosition = 0.08f, MenuItemsYOffset = 30, MenuItemSize = 24,
			StartTexture = Art("StartButton", 200, 50), StartXMargin = 20, HowToPlayTexture = Art("HowToPlayButton", 200, 50), HTPXMargin = 10,
			HighScoreListTexture = Art("HighScoresButton", 200, 50), HSLXMargin = 10, OptionsTexture = Art("OptionsButton", 200, 50), OptionsXMargin = 20,
			Interline = 10, CreditsTexture = Art("CreditsButton", 200, 40), CreditsYPosition = 0.75f, CreditsXMargin = 20,
			Logo = Art("StudioLogo", 100, 100), LogoPosition = new Vector2(0.02f, 0.8f), LogoHeight = 100, VersionNumberSize = 12,
		};
		menu.HowToPlay = new MenuSystem.HowToPlayDefinition {
			YMargin = 5, LMargin = 5, Title = Art("HowToPlayTitle", 400, 100), TitleYPosition = 0.05f,
			Screens = new Texture2D[] { Art("HowToPlay1", 400, 250), Art("HowToPlay2", 400, 250), Art("HowToPlay3", 400, 250) },
			DoneTexture = Art("NextButton", 120, 40), DoneRMargin = 5, DonePosition = new Vector2(0.8f, 0.88f),
		};
		menu.HighScoreList = new MenuSystem.HighScoreDefinition {
			TitleString = "High Scores", TitleStringSize = 36, Title = Art("HighScoresTitle", 400, 80), TitleYPosition = 0.05f,
			FirstScoreYOffset = 0.03f, NameXPosition = 0.02f, ScoreXPosition = 0.02f, TopScoreSize = 28, RegularScoreSize = 20, Interline = 4,
			Back = "Back", BackSize = 24, BackPosition = new Vector2(0.8f, 0.88f), MainMenuPosition = new Vector2(0.3f, 0.85f), TryAgainPosition = new Vector2(0.55f, 0.85f),
		};
		// Each scale pairs labels with actual values at min, default and max: sound label 80 is
		// 0.8, and danger label 50 is whatever TimeWarp the default PhysicsSetup holds, with 0 and
		// 100 meaning 0.75 and 3.
		menu.Options = new MenuSystem.OptionsDefinition {
			Title = Art("OptionsTitle", 400, 80), DangerMeter = Art("DangerMeter", 320, 20), SoundMeter = Art("SoundMeter", 320, 20), Slider = Art("Slider", 20, 40),
			DangerTexture = Art("DangerLabel", 150, 40), SoundTexture = Art("SoundLabel", 150, 40), SliderScale = 1,
			TitleYPosition = 0.05f, OptionXAlign = 0.3f, MeterXAlign = 0.35f, MeterWidth = 0.4f, MeterActiveWidth = 0.35f,
			DangerYPosition = 0.55f, SoundYPosition = 0.35f, BackPosition = new Vector2(0.8f, 0.88f),
			Chelyabinsk = Art("ChelyabinskIcon", 60, 30), Lubyanka = Art("LubyankaIcon", 60, 30), DefaultTexture = Art("DefaultMarker", 60, 20),
			Sound = Scale(0, 80, 100, 0, 0.8f, 1), Danger = Scale(0, 50, 100, 0.75f, logic.PhysicsSettings.TimeWarp, 3), ValueSize = 16,
		};
		menu.GameOver = new MenuSystem.GameOverDefinition {
			TitleString = "Game Over", TitleStringSize = 48, TitleInterline = 4, Title = Art("GameOverTitle", 400, 100), TitleYPosition = 0.2f, OptionSize = 24,
			MainMenu = "Main Menu", MainMenuTexture = Art("MainMenuButton", 200, 50), MainMenuPosition = new Vector2(0.5f, 0.55f),
			TryAgain = "Try Again", TryAgainTexture = Art("TryAgainButton", 200, 50), TryAgainPosition = new Vector2(0.5f, 0.68f),
		};
		menu.PowerUpChoice = new MenuSystem.PowerUpChoiceDefinition {
			TitleString = "Select Power-Up", Title = Art("PowerUpTitle", 400, 80), TitleYPosition = 0.1f, PicturesYOffset = 0.05f, PicturesXSpacing = 0.05f,
			PictureWidth = 0.2f, PictureMargin = new Vector2(0.01f, 0.01f), PowerUpDelay = 1.0f, RepeatedChoiceDelay = 0.5f,
			PowerUpPictures = new MenuSystem.PowerUpChoiceDefinition.PowerUpTextures {
				WarheadX2 = Art("WarheadX2", 128, 128), WarheadX3 = Art("WarheadX3", 128, 128), WarheadX4 = Art("WarheadX4", 128, 128), WarheadX5 = Art("WarheadX5", 128, 128),
				CooldownV2 = Art("CooldownV2", 128, 128), CooldownV3 = Art("CooldownV3", 128, 128), CooldownV4 = Art("CooldownV4", 128, 128),
				ReloadV2 = Art("ReloadV2", 128, 128), ReloadV3 = Art("ReloadV3", 128, 128), SatelliteV1 = Art("SatelliteV1", 128, 128),
				MaxRocketsGood = Art("MaxRocketsGood", 128, 128), MaxRocketsBetter = Art("MaxRocketsBetter", 128, 128), MaxRocketsBest = Art("MaxRocketsBest", 128, 128),
				Shield = Art("ShieldPowerUp", 128, 128), ShieldCharge = Art("ShieldCharge", 128, 128),
			},
		};
		menu.Paused = new MenuSystem.PausedDefinition {
			Title = Art("PausedTitle", 300, 80), TitleBackground = Art("PausedTitleDim", 300, 80), TitleYPosition = 0.2f,
			QuitTexture = Art("QuitButton", 200, 50), QuitBackgroundTexture = Art("QuitButtonDim", 200, 50),
			ContinueTexture = Art("ContinueButton", 200, 50), ContinueBackgroundTexture = Art("ContinueButtonDim", 200, 50), OptionsOffset = 20,
			ConfirmTexture = Art("ConfirmQuit", 300, 50), ConfirmPosition = new Vector2(0.5f, 0.6f),
			ConfirmYesTexture = Art("YesButton", 100, 40), ConfirmYesPosition = new Vector2(0.35f, 0.72f),
			ConfirmNoTexture = Art("NoButton", 100, 40), ConfirmNoPosition = new Vector2(0.52f, 0.72f), Interline = 10,
		};
		menu.EnterName = new MenuSystem.EnterNameDefinition {
			TitleString = "New High Score", TitleStringSize = 36, Title = Art("EnterNameTitle", 400, 80), Prompt = Art("NamePrompt", 30, 30),
			TitleYPosition = 0.15f, PromptOffset = new Vector2(-10, 0), NameSize = 32, MaxNameLength = 8, NameYPosition = 0.45f,
		};
		menu.Credits = new MenuSystem.CreditsDefinition {
			TitleString = "Credits", TitleStringSize = 36, TitleTexture = Art("CreditsTitle", 400, 80), TitleYPosition = 0.05f,
			FirstEntryYPosition = 0.2f, EntryAlign = 0, EntryOffset = 10, EntrySize = 18, Interline = 4, UseCategories = true,
			EntryCategories = new MenuSystem.EntryCategoryDefinition[] {
				Credit("Design", "Northwind Studio"), Credit("Programming", "Northwind Studio"), Credit("Art", "Northwind Studio"), Credit("Sound", "Northwind Studio"),
			},
			Back = "Back", BackPosition = new Vector2(0.8f, 0.88f),
		};

		CitiesConfig cities = logicObject.AddComponent<CitiesConfig>();
		cities.Destroyed = new CitiesConfig.GrammarSensitiveWord();
		// Every one of the MAX_GRAMMAR_FORMS slots gets the same word.
		for (int i = 0; i < CitiesConfig.MAX_GRAMMAR_FORMS; i++) { cities.Destroyed.Forms[i] = "destroyed"; }
		// Apart from Chelyabinsk, whose name and longitude are CitiesConfig constants, the cities
		// run in increasing longitude from −118.2 to 139.7; the neutral ones and Chelyabinsk are
		// worth 0 points.
		cities.Cities = new CitiesConfig.CityEntry[] {
			CityEntry("Los Angeles", CityStatus.Enemy, 1000, -118.2f), CityEntry("Washington", CityStatus.Enemy, 1000, -77.0f),
			CityEntry("London", CityStatus.Enemy, 800, -0.1f), CityEntry("Berlin", CityStatus.Neutral, 0, 13.4f),
			CityEntry("Moscow", CityStatus.Friend, 2000, 37.6f), CityEntry("Kazan", CityStatus.Friend, 1000, 49.1f),
			CityEntry(CitiesConfig.CHELYABINSK_NAME, CityStatus.Friend, 0, CitiesConfig.CHELYABINSK_LONGITUDE), CityEntry("Astana", CityStatus.Neutral, 0, 71.4f),
			CityEntry("Novosibirsk", CityStatus.Friend, 1000, 82.9f), CityEntry("Beijing", CityStatus.Neutral, 0, 116.4f),
			CityEntry("Tokyo", CityStatus.Neutral, 0, 139.7f),
		};

		logicObject.AddComponent<CheatMode>().CheatSound = Sound("Cheat", 0.5f);

		ExplosionFactory explosions = logicObject.AddComponent<ExplosionFactory>();
		explosions.VisualArchetypes.Circle = circle;
		explosions.VisualArchetypes.Mushroom = mushroom;
		explosions.AudioArchetypes.SpaceNear = Sound("SpaceNear", 1);
		explosions.AudioArchetypes.SpaceFar = Sound("SpaceFar", 1);
		explosions.AudioArchetypes.SpaceFurther = Sound("SpaceFurther", 1);
		explosions.AudioArchetypes.GroundNear = Sound("GroundNear", 1);
		explosions.AudioArchetypes.GroundFar = Sound("GroundFar", 1);
		explosions.AudioArchetypes.GroundFurther = Sound("GroundFurther", 1);

		AmbientSound ambient = logicObject.AddComponent<AmbientSound>();
		// By Layer's rule the peace layer plays only in peace, after 1 s for 60 s; struggle and
		// drums play only in struggle, the drums from 5 s for 30.
		ambient.Levels = new AmbientSound.AudioLevels[] {
			Layer("AmbientPeace", logicObject, 1, 60, 0, 0),
			Layer("AmbientStruggle", logicObject, 0, 0, 0, 60),
			Layer("AmbientDrums", logicObject, 0, 0, 5, 30),
		};
		logicObject.AddComponent<AudioSource>();

		// Named so the player's login command can find it with GameObject.Find once it is active.
		GameObject apiHandler = Inactive("APIHandler");
		apiHandler.AddComponent<KongregateHandler>();

		// The scene is loaded: everything but the prefabs goes live.
		foreach (GameObject go in new GameObject[] { camera, earth, chelyabinsk, shieldObject, playArea, screenBoundary, seismicAlert, shade, logicObject, apiHandler }) {
			go.SetActive(true);
		}
		for (int level = 0; level < levels.Length; level++) {
			foreach (AsteroidGenerator generator in levels[level].Members) { generator.gameObject.SetActive(true); }
		}
	}

	/// <summary>
	/// Deactivated before any component is added, so nothing on it starts before SetActive(true) at
	/// the end of Load.
	/// </summary>
	static GameObject Inactive(string name) {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Not deactivated itself: it is live or not with its parent, so under Prefabs it never runs
	/// and under a scene object it goes on with that object.
	/// </summary>
	static GameObject Child(string name, GameObject parent, float x, float y) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>
	/// Only size and name; no pixels are set here.
	/// </summary>
	static Texture2D Art(string name, int width, int height) {
		Texture2D texture = new Texture2D(width, height);
		texture.name = name;
		return texture;
	}

	static AudioClip Sound(string name, float seconds) {
		// Mono at 44100 Hz; the sample count is truncated from seconds × 44100, so 0.3 s gives
		// 13230.
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	static SpriteRenderer Sprite(GameObject go, Texture2D art) {
		SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
		// Pivot at the centre and 100 pixels per unit, so the 40 × 20 city art is 0.4 × 0.2 units.
		renderer.sprite = UnityEngine.Sprite.Create(art, new Rect(0, 0, art.width, art.height), new Vector2(0.5f, 0.5f), 100);
		return renderer;
	}

	static GUIStyle Font(int size) {
		GUIStyle style = new GUIStyle();
		style.fontSize = size;
		return style;
	}

	static CircleCollider2D Circle(GameObject go, float radius, bool trigger) {
		CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
		collider.radius = radius;
		collider.isTrigger = trigger;
		return collider;
	}

	// The collision child of a moving entity: its collider, its body, its notifier.
	static CollisionNotifier Collision(string name, GameObject parent, float radius) {
		GameObject go = Child(name, parent, 0, 0);
		Circle(go, radius, false);
		go.AddComponent<Rigidbody2D>();
		// The notifier is returned so the caller can set its Parent.
		return go.AddComponent<CollisionNotifier>();
	}

	/// <summary>
	/// fragment is null for the plain rocket and the warhead, and is the warhead for the MIRV.
	/// </summary>
	static GameObject RocketPrefab(string name, GameObject prefabs, GameObject fragment) {
		GameObject go = Child(name, prefabs, 0, 0);
		Sprite(go, Art(name, 8, 24));
		go.AddComponent<AudioSource>();
		Rocket rocket = go.AddComponent<Rocket>();
		rocket.ActivatedBy = ActivationMode.LeftClick;
		rocket.InitialVelocity = new Vector2(0, 2.5f);
		rocket.Power = 3;
		rocket.HeatResistance = 0.3f;
		rocket.MIRV_FragmentArchetype = fragment;
		rocket.LaunchSound = Sound("Launch", 0.6f);
		rocket.SplitSound = Sound("Split", 0.4f);
		GameObject collision = Child("RocketCollision", go, 0, 0);
		BoxCollider2D box = collision.AddComponent<BoxCollider2D>();
		box.size = new Vector2(0.06f, 0.2f);
		// Offset 0.1 up, the 0.2-high box spans 0 to 0.2 above the rocket's origin, with the fire
		// child 0.15 below it.
		box.center = new Vector2(0, 0.1f);
		collision.AddComponent<Rigidbody2D>();
		collision.AddComponent<CollisionNotifier>().Parent = rocket;
		rocket.CollisionObject = collision;
		GameObject proximity = Child("Proximity", go, 0, 0);
		// A wider trigger, radius 0.4, whose notifier also reports to the rocket.
		Circle(proximity, 0.4f, true);
		proximity.AddComponent<ProximityNotifier>().Parent = rocket;
		rocket.FireObject = Child("Fire", go, 0, -0.15f);
		Sprite(rocket.FireObject, Art("Fire", 8, 12));
		rocket.FireObject.AddComponent<Animator>();
		rocket.FireObject.AddComponent<ToggleableAnimation>();
		return go;
	}

	static GameObject AsteroidPrefab(string name, GameObject prefabs, float radius) {
		GameObject go = Child(name, prefabs, 0, 0);
		// Art side is radius × 200 pixels, so at 100 pixels per unit the sprite is as wide as the
		// collider's diameter: 0.15 gives 30 pixels, 0.3 units.
		Sprite(go, Art(name, (int)(radius * 200), (int)(radius * 200)));
		// Each asteroid template gets its own 0.6 s clip on its AudioSource; the danger marker
		// starts hidden.
		go.AddComponent<AudioSource>().clip = Sound("Alarm", 0.6f);
		Asteroid asteroid = go.AddComponent<Asteroid>();
		asteroid.DangerMarker = Child("DangerMarker", go, 0, 0);
		Sprite(asteroid.DangerMarker, Art("DangerMarker", 40, 40)).enabled = false;
		Collision(name + "Collision", go, radius).Parent = asteroid;
		return go;
	}

	static GameObject ExplosionPrefab(string name, GameObject prefabs, float length) {
		GameObject go = Child(name, prefabs, 0, 0);
		Sprite(go, Art(name, 64, 64));
		go.AddComponent<Animator>().AddClip("PlayMe", length, "AnimationFinished");
		go.AddComponent<AudioSource>();
		go.AddComponent<ExplosionController>();
		return go;
	}

	/// <summary>
	/// Condition defaults to None and renewable to false, as most bonus entries use.
	/// </summary>
	static BonusData.BonusDataField Bonus(PowerUpType value, PowerUpType prerequisite, float probability, PowerUpCondition condition = PowerUpCondition.None, bool renewable = false) {
		return new BonusData.BonusDataField { Value = value, Prerequisite = prerequisite, Probability = probability, Condition = condition, Renewable = renewable };
	}

	static SlidingScale Scale(float labelMin, float labelDefault, float labelMax, float actualMin, float actualDefault, float actualMax) {
		SlidingScale scale = new SlidingScale();
		scale.LabelValues = new SlidingScale.Scale { Min = labelMin, Default = labelDefault, Max = labelMax };
		scale.ActualValues = new SlidingScale.Scale { Min = actualMin, Default = actualDefault, Max = actualMax };
		return scale;
	}

	static MenuSystem.EntryCategoryDefinition Credit(string category, params string[] names) {
		// Each category gets a 160 × 24 texture named Credits plus the category.
		return new MenuSystem.EntryCategoryDefinition { CategoryName = category, CategoryNameTexture = Art("Credits" + category, 160, 24), PeopleNames = names };
	}

	static CitiesConfig.CityEntry CityEntry(string name, CityStatus status, int points, float longitude) {
		return new CitiesConfig.CityEntry { Name = name, Status = status, PointValue = points, Longitude = longitude };
	}

	// A layer plays in peace when it has a duration there, in struggle when it has one there.
	static AmbientSound.AudioLevels Layer(string name, GameObject owner, float delay, float duration, float struggleDelay, float struggleDuration) {
		AudioSource source = Child(name, owner, 0, 0).AddComponent<AudioSource>();
		// A 30 s looping clip on its own child AudioSource; fades take 2 s in and 1 s out, up to
		// 0.8 volume.
		source.clip = Sound(name, 30);
		source.loop = true;
		return new AmbientSound.AudioLevels {
			Source = source, MaxVolume = 0.8f, Delay = delay, Duration = duration, StruggleDelay = struggleDelay, StruggleDuration = struggleDuration,
			FadeInTime = 2, FadeOutTime = 1, ActiveWhenPeaceful = duration > 0, ActiveOnStruggle = struggleDuration > 0,
		};
	}
}
