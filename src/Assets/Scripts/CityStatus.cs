/// <summary>
/// Names three standings a city can have: enemy, neutral or friend.
/// </summary>
public enum CityStatus {
	Enemy,
	Neutral,
	Friend
}
