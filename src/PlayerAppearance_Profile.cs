// The saved look of a character: race, face, body weights, dyes, colors and voice.
[System.Serializable]
public class PlayerAppearance_Profile
{
    /// <summary>
    /// This is the form of a character's look written into the JSON character file, field for field
    /// alongside PlayerAppearanceStruct.
    /// </summary>
    public string _setRaceTag;
    public int _setEye;
    public int _setMouth;
    public int _setHairStyle;
    public int _setEar;
    public int _setTail;
    public int _setMisc;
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
    public int _setTexture;
    public float _hairStyleHue;
    public float _miscHue;
    /// <summary>
    /// The skin color is stored as one nested profile here, where the synced struct uses four
    /// separate _bodyColor floats.
    /// </summary>
    public ColorAdjustShader_Profile _setSkinColorProfile;
}
