/*
 * Turns each configured Sound entry into its own AudioSource on this object during Awake, then
 * plays or stops those sources by name. When flagged global, the first instance becomes the shared
 * static instance and survives scene loads. Later global copies destroy their object before
 * creating any sources.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    //----SINGLETON-----//
    public static AudioManager instance;



    //Holds the list of all Sounds
    public bool isGlobalAudioManager = false;
    public Sound[] sounds;

    //Awake
    void Awake()
    {
        if (isGlobalAudioManager)
        {
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(this);
            }
            else
            {
                Destroy(gameObject);
                return;
            }
        }       

        // Creates one AudioSource per Sound and copies its settings onto it; Play, Stop and
        // StopAllLoops all rely on s.source being set here.
        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.playOnAwake = false;
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
            s.source.priority = s.priority;
            s.source.spatialBlend = s.spatialBlend;
            s.source.minDistance = s.minDistance;
            s.source.maxDistance = s.maxDistance;
            s.source.rolloffMode = s.rollOff;
            s.source.dopplerLevel = 0;
        }
    }

    /// <summary>
    /// Array.Find returns the first Sound whose name matches, so with duplicate names only the
    /// first one plays; an unknown name logs a warning and does nothing.
    /// </summary>
    public void Play (string name)
    {
        //Find the sound - where the sound argument name is equal to this sound name
        Sound s = Array.Find(sounds, sound => sound.name == name);

        if(s == null)
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            return;
        }

        s.source.Play();
    }

    public void Stop (string name)
    {
        //Find the sound - where the sound argument name is equal to this sound name
        Sound s = Array.Find(sounds, sound => sound.name == name);

        if(s == null)
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            return;
        }

        s.source.Stop();
    }

    public void StopAllLoops()
    {
        foreach(Sound s in sounds)
        {
            if (s.loop) s.source.Stop();
        }
    }
}
