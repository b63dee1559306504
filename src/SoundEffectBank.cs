/*
 * Asset holding a list of sound effects under one identifier, from which a random entry can be
 * drawn.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Sound Effect List", menuName = "General Resources/Sound Effect List", order = 1)]
public class SoundEffectBankData : ScriptableObject
{
	public List<SoundEffect> soundEffectList = new List<SoundEffect>();
	public string clipIdentifier;

	internal SoundEffect GetRandomSoundEffect()
	{
		// An empty list yields null, which a caller must handle before reading the clip.
		if (soundEffectList.Count == 0)
		{
			return null;
		}
		if (soundEffectList.Count == 1)
		{
			return soundEffectList[0];
		}
		else
		{
			// The integer Random.Range excludes its upper bound, so the index is between 0 and
			// Count-1.
			return soundEffectList[Random.Range(0, soundEffectList.Count)];
		}
	}
}

[System.Serializable]
public class SoundEffect
{
	public AudioClip clipToPlay;
	[Range(0f, 1f)] public float effectVolume = 1f;
}
