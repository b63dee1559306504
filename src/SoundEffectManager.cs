using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a random effect of a named sound effect bank.
/// </summary>
public class SoundEffectManager : MonoBehaviour
{
    public static SoundEffectManager instance;

    [SerializeField] private List<SoundEffectBankData> soundEffectBanks;
    [SerializeField] private AudioSource effectSource;

    private void Awake()
    {
        instance = this;
    }

    public void PlaySoundEffectBank(string identifier)
    {
        var bank = soundEffectBanks.Find(x => x.clipIdentifier == identifier);
        // An unknown identifier and an empty bank both leave nothing to play.
        var soundEffect = bank != null ? bank.GetRandomSoundEffect() : null;
        if (soundEffect == null)
        {
            Debug.LogWarning($"no sound effect to play for: {identifier}");
            return;
        }

        effectSource.clip = soundEffect.clipToPlay;
        effectSource.volume = soundEffect.effectVolume;
        effectSource.Play();
    }
}
