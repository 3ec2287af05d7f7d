// One named sound of an AudioManager and the settings of the AudioSource made for it.
using UnityEngine;

[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    public float volume = 1f;
    public float pitch = 1f;
    public bool loop = false;
    /// <summary>
    /// Unity AudioSource priority: 0 is highest and 256 lowest, so 128 sits in the middle.
    /// </summary>
    public int priority = 128;
    public float spatialBlend = 0f;
    public float minDistance = 1f;
    public float maxDistance = 500f;
    public AudioRolloffMode rollOff = AudioRolloffMode.Logarithmic;
    /// <summary>
    /// Hidden from the Inspector. It holds the AudioSource made for this sound.
    /// </summary>
    [HideInInspector] public AudioSource source;
}
