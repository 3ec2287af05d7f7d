// One action bar slot of the player's skill loadout.
[System.Serializable]
public class SkillLoadOutSlot
{
    /// <summary>
    /// Pairs the skill asset with its library entry for this action bar slot.
    /// </summary>
    public ScriptableSkill _scriptSkill = null;
    public SkillStruct _skillStruct;
}
