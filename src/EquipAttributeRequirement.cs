// The points in a stat attribute a piece of equipment requires.
[System.Serializable]
public class EquipAttributeRequirement
{
    public ScriptableStatAttribute _scriptAttribute = null;
    /// <summary>
    /// The tooltip shows this in red when the player's attribute value is lower.
    /// </summary>
    public int _requiredAttributePoints = 0;
}
