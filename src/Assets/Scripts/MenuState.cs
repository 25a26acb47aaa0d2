/// <summary>
/// Names which menu screen is shown, with Off meaning no menu.
/// </summary>
public enum MenuState {
	Off,
	Main,
	HowTo,
	HighScore,
	HighScorePrompt,
	Options,
	GameOver,
	PowerUpChoice,
	Credits,
	SiteLock
}
