// A skill of the player's skill library: its library index, rank and action bar (loadout) slot.
[System.Serializable]
public struct SkillStruct
{
    public int _skillLibraryIndex;
    /// <summary>
    /// Zero means not learned. Ranks count from 1, so rank N reads _skillRanks[N - 1].
    /// </summary>
    public int _rank;
    public int _loadoutIndex;
    public bool _isAppliedToLoadout;
}
