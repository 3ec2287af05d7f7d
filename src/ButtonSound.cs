/*
 * Plays a hover clip when the pointer enters and a click clip when it clicks, both from the
 * AudioSource on this object, and only while the Button on the same object is interactable and the
 * clip is assigned. Awake caches both components and stops the source from playing by itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class ButtonSound : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    private AudioSource _aSrc = null;
    private Button _button;

    public AudioClip _hoverSoundClip;
    public AudioClip _clickSoundClip;

    void Awake()
    {
        _button = GetComponent<Button>();
        _aSrc = GetComponent<AudioSource>();
        _aSrc.playOnAwake = false;
    }

    void Start()
    {
        if (!_aSrc)
            enabled = false;
    }





    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!_button.interactable)
            return;

        if (!_hoverSoundClip)
            return;

        _aSrc.PlayOneShot(_hoverSoundClip, 1f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!_button.interactable)
            return;


        if (!_clickSoundClip)
            return;

        // Click sounds play at 0.45 volume, while hover sounds play at full volume.
        _aSrc.PlayOneShot(_clickSoundClip, .45f);
    }
}
