/// <summary>
/// Lists the three phases the game can be in: main menu, playing, and over.
/// </summary>
public enum GameState {
	MainMenu, InGame, GameOver
}
