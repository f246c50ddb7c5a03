/*
 * Serializable record holding a name, an AudioSource, a time and a duration.
 */
using UnityEngine;

[System.Serializable]
public class SoundResourceObject {
	public string name;
	public AudioSource source;
	public float time;
	public float duration;
}
