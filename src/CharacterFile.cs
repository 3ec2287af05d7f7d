/// <summary>
/// Fields are serialized by name, so renaming one loses its value in existing character saves.
/// </summary>
[System.Serializable]
public class CharacterFile
{
    public string _nickName;
    public int _currency;
    public PlayerAppearance_Profile _appearanceProfile;
    public PlayerStats_Profile _statsProfile;
    public PlayerCasting_SkillsProfile _skillsProfile;
    public ItemData[] _inventoryProfile;

    public bool _isAltWeaponEquipped;


    public bool _isEmptySlot;

    /// <summary>
    /// Stores names of items equipped to each quick item slot on character file save.
    /// </summary>
    public string[] _quickItemSlotProfile = new string[5];
}
