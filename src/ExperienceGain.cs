// The share of a level's experience (in percent) a creep within a level range gives, and the table of them in StatLogics.
[System.Serializable]
public class ExperienceGain
{
    public int _levelRange_floor = 1;
    public int _levelRange_ceiling = 1;
    public float _experienceGainPercentage = 100f;
}

[System.Serializable]
public class ExperienceGainTable
{
    /// <summary>
    /// The default rows cover levels 1 to 100 with no gap or overlap, and a higher level range
    /// gives a smaller share.
    /// </summary>
    public ExperienceGain[] _expGains = new ExperienceGain[]
    {
        new ExperienceGain { _levelRange_floor = 1, _levelRange_ceiling = 10, _experienceGainPercentage = 25f },
        new ExperienceGain { _levelRange_floor = 11, _levelRange_ceiling = 20, _experienceGainPercentage = 20f },
        new ExperienceGain { _levelRange_floor = 21, _levelRange_ceiling = 100, _experienceGainPercentage = 15f },
    };
}
