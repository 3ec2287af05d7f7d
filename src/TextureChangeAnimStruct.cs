// A texture an animation event swaps in, and how long it stays.
using UnityEngine;

/// <summary>
/// Serializable, so Unity shows and saves its fields in the inspector.
/// </summary>
[System.Serializable]
public struct TextureChangeAnimStruct
{
    public Texture _texture;
    public float _bufferTime;
}
