/*
 * Plays one-shot sound effects through one shared 2D AudioSource and one shared 3D AudioSource,
 * choosing clips by string ID. Start copies the inspector list into the clips dictionary,
 * subscribes to Quantum simulation events for hit, jump, dash, finish and elimination, and applies
 * the saved volume. The event handlers react only for the local player. 3D sounds move the single
 * 3D source to the event position before playing, so overlapping one-shots all sound from the
 * latest position.
 */
using I2.Loc;
using Photon.Deterministic;
using Quantum;
using System.Collections.Generic;
using UnityEngine;
public class SoundManager : MonoSingleton<SoundManager>
{
    [System.Serializable]
    public class SoundDef
    {
        public string ID;
        public AudioClip clip;
    }

    public List<SoundDef> sounds = new List<SoundDef>();
    public AudioSource sound2D;
    public AudioSource sound3D;
    public Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    public override bool DontDestroy()
    {
        return true;
    }

    new void Start()
    {
        for (int i = 0; i < sounds.Count; i++)
        {
            // Dictionary.Add throws on a duplicate key, so each SoundDef ID must be unique.
            clips.Add(sounds[i].ID, sounds[i].clip);
        }

        QuantumUnityStaticDispatcherAdapter<QuantumUnityEventDispatcher, EventBase>.Subscribe<EventPlayerHit>(this, e => OnPlayerHit(e.Player, e.Position, e.Normal));
        QuantumUnityStaticDispatcherAdapter<QuantumUnityEventDispatcher, EventBase>.Subscribe<EventPlayerJump>(this, e => OnPlayerJump(e.Player, e.Position));
        QuantumUnityStaticDispatcherAdapter<QuantumUnityEventDispatcher, EventBase>.Subscribe<EventPlayerDash>(this, e => OnPlayerDash(e.Player, e.Position));

        QuantumUnityStaticDispatcherAdapter<QuantumUnityEventDispatcher, EventBase>.Subscribe<EventPlayerFinished>(this, e => OnPlayerFinished(e.Player));
        QuantumUnityStaticDispatcherAdapter<QuantumUnityEventDispatcher, EventBase>.Subscribe<EventPlayerEliminated>(this, e => OnPlayerEliminated(e.Player));

        SetVolume();
    }

    private void OnPlayerFinished(PlayerRef player)
    {
        // The finish and elimination sounds are 2D and play only for the local player's own
        // result.
        if(QuantumRunner.Default.Session.IsLocalPlayer(player))
        {
            PlaySound2D("QUALIFY");
        }
    }

    private void OnPlayerEliminated(PlayerRef player)
    {
        if (QuantumRunner.Default.Session.IsLocalPlayer(player))
        {
            PlaySound2D("ELIMINATE");
        }
    }

    public void PlaySound2D(string clipID)
    {
        // Indexing throws KeyNotFoundException for an unknown ID. The handlers here rely on HIT,
        // JUMP, DASH, LAND, QUALIFY and ELIMINATE being present in sounds.
        sound2D.PlayOneShot(clips[clipID]);
    }

    public void PlaySound3D(string clipID, Vector3 position)
    {
        sound3D.transform.position = position;
        sound3D.PlayOneShot(clips[clipID]);
    }

    private void OnPlayerHit(PlayerRef player, FPVector3 position, FPVector3 normal)
    {
        if (QuantumRunner.Default.Session.IsLocalPlayer(player))
        {
            // The fixed-point simulation position is converted to a Unity vector before the source
            // is moved.
            sound3D.transform.position = position.ToUnityVector3();
            sound3D.PlayOneShot(clips["HIT"]);
        }
    }

    private void OnPlayerJump(PlayerRef player, FPVector3 position)
    {
        if (QuantumRunner.Default.Session.IsLocalPlayer(player))
        {
            sound3D.transform.position = (position.ToUnityVector3());
            sound3D.PlayOneShot(clips["JUMP"]);
        }
    }

    private void OnPlayerDash(PlayerRef player, FPVector3 position)
    {
        if (QuantumRunner.Default.Session.IsLocalPlayer(player))
        {
            sound3D.transform.position = (position.ToUnityVector3());
            sound3D.PlayOneShot(clips["DASH"]);
        }
    }

    /// <summary>
    /// Unlike the event handlers, this has no local-player check, so callers decide when a landing
    /// is heard.
    /// </summary>
    public void OnPlayerLand(Vector3 position)
    {
        sound3D.transform.position = position;
        sound3D.PlayOneShot(clips["LAND"]);
    }

    public void SetVolume()
    {
        // Defaults to full volume (1) when SOUND_VOLUME has never been saved; both sources share
        // one level.
        float volume = PlayerPrefs.GetFloat("SOUND_VOLUME", 1);
        sound2D.volume = volume;
        sound3D.volume = volume;
    }

    /// <summary>
    /// Applies a volume without saving it to PlayerPrefs, so the next call to SetVolume() restores
    /// the stored value.
    /// </summary>
    public void SetVolume(float volume)
    {
        sound2D.volume = volume;
        sound3D.volume = volume;
    }
}
