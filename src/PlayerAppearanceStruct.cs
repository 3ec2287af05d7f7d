// A player's look as synced to everyone (PlayerVisual._playerAppearanceStruct).
[System.Serializable]
public struct PlayerAppearanceStruct
{
    /// <summary>
    /// Holds the same values as PlayerAppearance_Profile. The _set* ints there appear here under
    /// *ID names, and _setTexture appears as _textureID.
    /// </summary>
    public string _setRaceTag;
    public int _eyeID;
    public int _mouthID;
    public int _hairStyleID;
    public int _earID;
    public int _tailID;
    public int _miscID;
    public bool _displayBoobs;
    public float _voicePitch;
    public int _helmDyeIndex;
    public int _chestDyeIndex;
    public int _legsDyeIndex;
    public int _capeDyeIndex;
    public float _headWidth;
    public float _muzzleWeight;
    public float _heightWeight;
    public float _widthWeight;
    public float _torsoWeight;
    public float _armWeight;
    public float _boobWeight;
    public float _bellyWeight;
    public float _bottomWeight;
    public int _textureID;
    /// <summary>
    /// Where the profile keeps a ColorAdjustShader_Profile, these four floats carry the body color.
    /// They match the parameters of RenderModify.Apply_ColorAdjustShaderParams: hue, saturation,
    /// brightness and contrast.
    /// </summary>
    public float _bodyColorHue;
    public float _bodyColorBrightness;
    public float _bodyColorContrast;
    public float _bodyColorSaturation;
    public float _hairStyleHue;
    public float _miscHue;
}
