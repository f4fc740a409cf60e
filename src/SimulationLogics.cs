// The game's SimulationLogics class: queries over the crew list (team 0 is ours, GROUP 10 the captain, GROUP 15 first mates, AGE the level).
using System.Collections.Generic;

public class SimulationLogics
{
    /// <summary>
    /// How many of the crew list are on our team.
    /// </summary>
    public int GetCrewSize()
    {
        return GetCrewIndexesIncCaptain(0).Count;
    }

    /// <summary>
    /// Our captain's level, 0 when there is no captain.
    /// </summary>
    public int GetCaptainLevel()
    {
        BetterList<Pirate> crew = Engine.instance.OurShipDATA.Crew;
        for (int i = 0; i < crew.size; i++)
        {
            if (crew[i] != null && crew[i].STATS.TEAM == 0 && crew[i].STATS.GROUP == 10)
            {
                return (int)crew[i].STATS.AGE;
            }
        }
        return 0;
    }

    /// <summary>
    /// The crew indexes of everyone on the team, the captain included.
    /// </summary>
    public List<int> GetCrewIndexesIncCaptain(int team)
    {
        List<int> indexes = new List<int>();
        BetterList<Pirate> crew = Engine.instance.OurShipDATA.Crew;
        for (int i = 0; i < crew.size; i++)
        {
            if (crew[i] != null && crew[i].STATS.TEAM == team)
            {
                indexes.Add(i);
            }
        }
        return indexes;
    }

    /// <summary>
    /// The crew indexes of the team's first mates (GROUP 15).
    /// </summary>
    public List<int> GetFirstMates(int team)
    {
        List<int> indexes = new List<int>();
        BetterList<Pirate> crew = Engine.instance.OurShipDATA.Crew;
        for (int i = 0; i < crew.size; i++)
        {
            if (crew[i] != null && crew[i].STATS.TEAM == team && crew[i].STATS.GROUP == 15)
            {
                indexes.Add(i);
            }
        }
        return indexes;
    }

    /// <summary>
    /// The sum of our crew's LUCK.
    /// </summary>
    public int GetAllLuck()
    {
        float luck = 0f;
        List<int> ours = GetCrewIndexesIncCaptain(0);
        for (int i = 0; i < ours.Count; i++)
        {
            luck += Engine.instance.OurShipDATA.Crew[ours[i]].STATS.LUCK;
        }
        return (int)luck;
    }

    /// <summary>
    /// The average level of our crew, 0 when we have none.
    /// </summary>
    public float OurAvgLevels()
    {
        List<int> ours = GetCrewIndexesIncCaptain(0);
        if (ours.Count == 0)
        {
            return 0f;
        }
        return (float)GetCombinedLevels() / ours.Count;
    }

    /// <summary>
    /// The sum of our crew's levels.
    /// </summary>
    public int GetCombinedLevels()
    {
        float levels = 0f;
        List<int> ours = GetCrewIndexesIncCaptain(0);
        for (int i = 0; i < ours.Count; i++)
        {
            levels += Engine.instance.OurShipDATA.Crew[ours[i]].STATS.AGE;
        }
        return (int)levels;
    }

    /// <summary>
    /// The sum of our crew's levels in the skill.
    /// </summary>
    public int GetCombinedAbilityLevels(string skill)
    {
        int levels = 0;
        List<int> ours = GetCrewIndexesIncCaptain(0);
        for (int i = 0; i < ours.Count; i++)
        {
            levels += Engine.instance.OurShipDATA.Crew[ours[i]].STATS.GetSkillLV(skill);
        }
        return levels;
    }

    /// <summary>
    /// The crew index of the one who writes our notes: the first of our first mates, else our
    /// captain, else -1.
    /// </summary>
    public int GetQuarterINDEX()
    {
        List<int> mates = GetFirstMates(0);
        if (mates.Count > 0)
        {
            return mates[0];
        }

        BetterList<Pirate> crew = Engine.instance.OurShipDATA.Crew;
        for (int i = 0; i < crew.size; i++)
        {
            if (crew[i] != null && crew[i].STATS.TEAM == 0 && crew[i].STATS.GROUP == 10)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The buying price: the base cost over 1 + 5 % per combined MERCHANT level (the rate the
    /// town shop's selling uses). Cost 100 with 10 levels gives 66.
    /// </summary>
    public int GetFinalShopPrice(int cost)
    {
        int merchantskill = GetCombinedAbilityLevels("MERCHANT") * 5;
        return (int)(cost * 100f / (100f + merchantskill));
    }

    /// <summary>
    /// The selling price: half the buying price, so always below it.
    /// </summary>
    public int GetFinalShopSellPrice(int cost)
    {
        return GetFinalShopPrice(cost) / 2;
    }
}
