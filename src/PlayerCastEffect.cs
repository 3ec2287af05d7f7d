using UnityEngine;

// The player's casting visuals: the channel effect while casting, the cast effect and the interrupt effect.
public class PlayerCastEffect : MonoBehaviour
{
    [Header("Cast Effects")]
    [SerializeField] private ParticleSystem _channelEffect = null;
    [SerializeField] private ParticleSystem _castEffect = null;
    [SerializeField] private ParticleSystem _interruptEffect = null;

    public void Play_ChannelEffect(ScriptableSkill _skill)
    {
        _channelEffect.Play();
    }

    public void Stop_ChannelEffect()
    {
        // Called from Reset_CastConditions, so every finished or interrupted cast stops the
        // channel effect.
        _channelEffect.Stop();
    }

    public void Play_CastEffect()
    {
        _castEffect.Play();
    }

    public void Play_InterruptEffect()
    {
        _interruptEffect.Play();
    }
}
