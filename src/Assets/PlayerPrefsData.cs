/*
 * Holds the PlayerPrefs key GameController uses to load and save the high score.
 */
using UnityEngine;

public class PlayerPrefsData : MonoBehaviour {
	
	public static string highScore = "HighScore";
}
