/*
 * Swaps the texture on one material slot of a renderer when ChangeTexture is called. Once the
 * chosen entry's buffer time has counted down in Update, it restores the first entry's texture.
 */
using UnityEngine;

public class TextureChangeAnimEvent : MonoBehaviour
{
    [Header("Texture Change Event")]
    [SerializeField] TextureChangeAnimStruct[] _textureStructs; 
    [SerializeField] Renderer _render = null;
    [SerializeField] int _matIndex = 0;
    float _textureBufferTime = 0f;
    bool _isTextureChanged = false;
    
    void Update()
    {
        if (_textureBufferTime > 0f) { _textureBufferTime -= Time.deltaTime; }

        if (_textureBufferTime <= 0f && _isTextureChanged)
        {
            // Renderer.materials returns a copied array, so the edited array is assigned back.
            Material[] _mats = _render.materials;
            _mats[_matIndex].mainTexture = _textureStructs[0]._texture;
            _render.materials = _mats;

            _isTextureChanged = false;
        }
    }

    public void ChangeTexture(int _value)
    {
        Material[] _mats = _render.materials;
        _mats[_matIndex].mainTexture = _textureStructs[_value]._texture;
        _render.materials = _mats;

        _textureBufferTime = _textureStructs[_value]._bufferTime;
        _isTextureChanged = true;
    }
}
