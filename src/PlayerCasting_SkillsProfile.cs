// The saved skills of a character.
[System.Serializable]
public class PlayerCasting_SkillsProfile
{
    /// <summary>
    /// Starts as an empty array rather than null, so a new profile can be iterated before anything
    /// is saved.
    /// </summary>
    public SkillStruct[] _skillStructs = new SkillStruct[0];
}
