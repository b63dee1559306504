/*
 * Asset describing one sound effect: its clip, a lookup identifier and a volume from 0 to 1.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Sound Effect", menuName = "General Resources/Sound effect", order = 1)]
public class SoundEffectData : ScriptableObject
{
    public AudioClip clipToPlay;
    public string clipIdentifier;
    [Range(0f, 1f)] public float effectVolume = 1f;
}
