/*
 * Holds the grouping, creature type and leader choices for wave generation. Copy returns a new
 * instance, so per-wave randomizing in InitPatterns leaves the template unchanged.
 */
using System;

[Serializable]
public class GenerationPatterns
{
    public WaveGroupingPattern WaveGroupingPattern;
    public CreatureTypesPattern CreatureTypesPattern;
    public EncounterLeaderPattern EncounterLeaderPattern;

    public GenerationPatterns Copy()
    {
        return new GenerationPatterns()
        {
            WaveGroupingPattern = this.WaveGroupingPattern,
            CreatureTypesPattern = this.CreatureTypesPattern,
            EncounterLeaderPattern = this.EncounterLeaderPattern,
        };
    }
}
