/*
 * Keeps the AudioSource on this GameObject at the MUSIC_VOLUME preference, in Start and on each
 * settings volume-change event.
 */
using UnityEngine;

public class MusicVolumeHelper : MonoBehaviour
{
    AudioSource audioSource;

    void Awake()
    {
        SettingsViewController.OnChangeMusicVolume += OnChangeMusicVolume;
    }

    void OnDestroy()
    {
        SettingsViewController.OnChangeMusicVolume -= OnChangeMusicVolume;
    }

    void OnChangeMusicVolume()
    {
        // Subscribing happens in Awake, so the event can arrive before Start has cached the
        // source.
        if (!audioSource) audioSource = GetComponent<AudioSource>();
        audioSource.volume = PlayerPrefs.GetFloat("MUSIC_VOLUME", 1);
    }

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.volume = PlayerPrefs.GetFloat("MUSIC_VOLUME", 1);
    }

}
