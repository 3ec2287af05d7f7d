/*
 * Serializable bundle of a creep type's sound clips and pitch; CreepBehavior picks attack clips by
 * index.
 */
using UnityEngine;

[System.Serializable]
public class GeneralCreepAudio
{
    public AudioClip _aggroSfx;
    public AudioClip[] _idleSfx = new AudioClip[1];
    public AudioClip[] _attackSfx = new AudioClip[1];
    public AudioClip _painSfx;
    public AudioClip _deathSfx;
    [Range(-3f, 3f)]
    public float _dynamicAudioPitch = 1f;

    public GeneralCreepAudio()
    {

    }
}
