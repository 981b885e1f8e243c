/*
 * Plays FMOD sounds for the menu. The singleton plays the hover event and mutes the music bus,
 * while SoundPlayer plays one-shot events and keeps looping ones by GUID until they are stopped.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class SoundManagerDralaLio : SingletonMB<SoundManagerDralaLio>
{
    public SoundPlayer soundPlayer = new SoundPlayer();
    public EventReference hoverSound;

    [SerializeField] private string musicBusPath = "bus:/Music";

    public void PlayOnHover()
    {
        soundPlayer.PlaySound(hoverSound.Guid, false);
    }

    public void MuteMusic(bool mute)
    {
        // Muting the bus silences every event routed through it.
        RuntimeManager.GetBus(musicBusPath).setMute(mute);
    }
}

public class SoundPlayer
{
    public bool mute;

    private readonly Dictionary<FMOD.GUID, EventInstance> continuousSounds = new Dictionary<FMOD.GUID, EventInstance>();

    public void PlaySound(FMOD.GUID soundGUID, bool ignoreMute)
    {
        if (mute && !ignoreMute)
        {
            return;
        }
        EventInstance instance = RuntimeManager.CreateInstance(soundGUID);
        instance.start();
        // Releasing straight after start lets FMOD free the instance once it finishes playing.
        instance.release();
    }

    public void PlayContiniousSound(FMOD.GUID soundGUID, bool ignoreMute)
    {
        // At most one instance per GUID: a request while one is already kept is ignored.
        if ((mute && !ignoreMute) || continuousSounds.ContainsKey(soundGUID))
        {
            return;
        }
        EventInstance instance = RuntimeManager.CreateInstance(soundGUID);
        instance.start();
        // Kept unreleased so StopContiniousSoundNoFadeout can end it later.
        continuousSounds[soundGUID] = instance;
    }

    public void StopContiniousSoundNoFadeout(FMOD.GUID soundGUID)
    {
        if (continuousSounds.TryGetValue(soundGUID, out EventInstance instance))
        {
            // Stops at once with no fade, frees the instance and forgets it, so the same GUID can
            // play again.
            instance.stop(STOP_MODE.IMMEDIATE);
            instance.release();
            continuousSounds.Remove(soundGUID);
        }
    }
}
