namespace VikingSkills.Configuration
{
    /// <summary>How skills are lowered when the player dies.</summary>
    public enum SkillLossMode
    {
        None,
        Percentage,
        FlatLevels
    }
}
