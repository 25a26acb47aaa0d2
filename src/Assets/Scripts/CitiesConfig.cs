/*
 * Serialized configuration of cities with their scoring and destruction state, plus the forms of
 * one grammar-sensitive word.
 */
using System;
using UnityEngine;

public class CitiesConfig : MonoBehaviour
{
	[Serializable]
	public class GrammarSensitiveWord
	{
		public string[] Forms = new string[7];
	}

	[Serializable]
	public class CityEntry
	{
		public string Name;

		public int GrammarForm;

		public CityStatus Status;

		public int PointValue;

		public float Longitude;

		public bool Destroyed;
	}

	public const float CHELYABINSK_LONGITUDE = 61f;

	public const string CHELYABINSK_NAME = "Chelyabinsk";

	public const int MAX_GRAMMAR_FORMS = 7;

	public const int CHELYABINSK_GRAMMAR_FORM = 0;

	public CitiesConfig.GrammarSensitiveWord Destroyed;

	public CitiesConfig.CityEntry[] Cities;

	[NonSerialized]
	public int numDestroyed;

	/// <summary>
	/// Clears every city's Destroyed flag and zeroes numDestroyed, which is excluded from
	/// serialization so only runtime code sets it.
	/// </summary>
	public void Reset()
	{
		for (int i = this.Cities.Length - 1; i >= 0; i--)
		{
			this.Cities[i].Destroyed = false;
		}
		this.numDestroyed = 0;
	}
}
