/*
 * Watches key presses for a typed code; a full match toggles the static invulnerability flag and
 * plays CheatSound when an AudioSource is attached.
 */
using UnityEngine;

public class CheatMode : MonoBehaviour
{
	public AudioClip CheatSound;

	private static string[] _Codes = new string[1];

	private static int[] _Progress = new int[1];

	private static bool _isInvulnerable = false;

	public static bool isInvulnerable
	{
		get
		{
			return CheatMode._isInvulnerable;
		}
	}

	private void Awake()
	{
		CheatMode._Codes[0] = "iddqd";
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnGUI()
	{
		if (Event.current.type == EventType.KeyDown)
		{
			// Letter KeyCodes share lowercase ASCII values, so the cast compares directly with the
			// code's characters.
			char key = (char)Event.current.keyCode;
			for (int i = 0; i < CheatMode._Codes.Length; i++)
			{
				if (key == CheatMode._Codes[i][CheatMode._Progress[i]])
				{
					CheatMode._Progress[i]++;
					if (CheatMode._Progress[i] >= CheatMode._Codes[i].Length)
					{
						CheatMode._Progress[i] = 0;
						this.FireCode(i);
					}
				}
				else
				{
					// A mismatch restarts matching, counting this key as the first character if it
					// equals it, so a repeated first letter keeps the attempt alive.
					CheatMode._Progress[i] = (key == CheatMode._Codes[i][0]) ? 1 : 0;
				}
			}
		}
	}

	private void FireCode(int index)
	{
		Debug.Log("Code no " + index + " (" + CheatMode._Codes[index] + ") fired");
		CheatMode._isInvulnerable = !CheatMode._isInvulnerable;
		if (base.audio != null)
		{
			base.audio.PlayOneShot(this.CheatSound);
		}
	}
}
