/*
 * Plays background music. Menu music starts on each scene load unless it is already the current
 * clip. A level's own clip starts when the Quantum level-intro event fires in a scene whose name
 * has an entry. Volume comes from the MUSIC_VOLUME preference, read at start and again whenever
 * the settings view raises its volume-change event. Start fills the scene-name-to-clip map before
 * subscribing, so the intro handler always looks up a filled map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class MusicManager : MonoSingleton<MusicManager>
{
    [Serializable]
    public class MusicDef
    {
        public LevelDef level;
        public AudioClip clip;
    }

    public AudioSource audioSource;
    public AudioClip menuMusic;

    public List<MusicDef> levelMusics = new List<MusicDef>();

    Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    public override bool DontDestroy()
    {
        return true;
    }

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < levelMusics.Count; i++)
        {
            // Dictionary.Add throws on a repeated sceneName, which ends Start early, before the
            // volume is set and before any handler is subscribed.
            clips.Add(levelMusics[i].level.sceneName, levelMusics[i].clip);
        }

        audioSource.volume = PlayerPrefs.GetFloat("MUSIC_VOLUME", 1);
        SceneManager.sceneLoaded += OnSceneLoaded;
        SettingsViewController.OnChangeMusicVolume += OnChangeMusicVolume;


        // A scene with no entry in clips leaves whatever is already playing untouched.
        QuantumEvent.Subscribe<Quantum.EventOnLevelIntroStart>(this, (e) => {
            string name = SceneManager.GetActiveScene().name;
            if (clips.ContainsKey(name))
            {
                audioSource.clip = clips[name];
                audioSource.Play();
            }
        });



    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SettingsViewController.OnChangeMusicVolume -= OnChangeMusicVolume;
    }

    void OnChangeMusicVolume()
    {
        audioSource.volume = PlayerPrefs.GetFloat("MUSIC_VOLUME", 1);
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        // Comparing first keeps menu music that is already playing from restarting at the
        // beginning; any other clip, such as a level track, is replaced.
        if (audioSource.clip != menuMusic)
        {
            audioSource.clip = menuMusic;
            audioSource.Play();
        }

    }
}
