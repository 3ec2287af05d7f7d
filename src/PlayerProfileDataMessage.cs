// The character file a client sends to the server when it joins.
using Mirror;

/// <summary>
/// Mirror serializes every public field, so each type here needs a Mirror reader and writer.
/// </summary>
public struct PlayerProfileDataMessage : NetworkMessage
{
    public string _sentPassword;
    public string _nickName;
    public int _currency;
    public bool _isAltWeaponEquipped;
    public PlayerAppearance_Profile _appearanceProfile;
    public PlayerStats_Profile _statsProfile;
    public PlayerCasting_SkillsProfile _skillsProfile;
    public ItemData[] _inventoryProfile;
}
