/*
 * Checks Stats and SimulationLogics rules directly, without booting the game. CrewRulesTests
 * builds a minimal Engine singleton holding new Equips and a ShipData. xUnit constructs the class
 * anew for every test, so each test starts with an empty crew. Add appends a crew member whose AGE
 * serves as the level.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StatsTests
{
    [Fact]
    public void SkillLevelsUpAtLevelPlusOneTimes350AndAnAbsentSkillIsLevelZero()
    {
        var stats = new Stats();
        Assert.Equal(0, stats.GetSkillLV("FISHING"));

        // XP accumulates: 350 in all reaches level 1, and level 2 needs 700 more, 1050 in all. So
        // 349 + 1, and then 699 + 1, each cross a threshold.
        stats.AddSkillXP("FISHING", 349);
        Assert.Equal(0, stats.GetSkillLV("FISHING"));
        stats.AddSkillXP("FISHING", 1);
        Assert.Equal(1, stats.GetSkillLV("FISHING"));
        stats.AddSkillXP("FISHING", 699);
        Assert.Equal(1, stats.GetSkillLV("FISHING"));
        stats.AddSkillXP("FISHING", 1);
        Assert.Equal(2, stats.GetSkillLV("FISHING"));

        // A skill set to 99 stays at 99 under 100000 XP.
        stats.AddSkill("SAMURAI", 99);
        stats.AddSkillXP("SAMURAI", 100000);
        Assert.Equal(99, stats.GetSkillLV("SAMURAI"));
    }

    [Fact]
    public void ConditionsAndFriendshipsAreAddedAndRemoved()
    {
        var stats = new Stats();
        stats.AddCondition("sick", 5);
        stats.AddCondition("drunk", 2);
        stats.RemoveCondition("sick");
        // CONDITION and CONDITION_DATA are parallel lists, so removing sick drops its 5 as well.
        Assert.Equal(new List<string> { "drunk" }, stats.CONDITION);
        Assert.Equal(new List<int> { 2 }, stats.CONDITION_DATA);

        Assert.Equal(0, stats.GetFriend("Anne"));
        // Friendship amounts add up in a single entry: 3 - 5 = -2.
        stats.AddFriend("Anne", 3);
        stats.AddFriend("Anne", -5);
        Assert.Equal(-2, stats.GetFriend("Anne"));
        Assert.Single(stats.FRIENDSHIP);
    }

    [Fact]
    public void HasAbilityTestsBothAbilitySlots()
    {
        var stats = new Stats { ABILITY1 = "Merchant", ABILITY2 = "Cook" };
        Assert.True(stats.HasAbility("Cook"));
        Assert.False(stats.HasAbility("Thief"));
    }
}

public class CrewRulesTests
{
    readonly Engine engine;

    public CrewRulesTests()
    {
        Host.Reset();
        var go = new GameObject("Engine");
        engine = go.AddComponent<Engine>();
        engine.Equips = new Equips();
        engine.OurShipDATA = go.AddComponent<ShipData>();
        Engine.instance = engine;
    }

    Pirate Add(int team, int group, float level)
    {
        var p = new Pirate();
        p.STATS.TEAM = team;
        p.STATS.GROUP = group;
        p.STATS.AGE = level;
        engine.OurShipDATA.Crew.Add(p);
        return p;
    }

    [Fact]
    public void CrewQueriesCountOurTeamOnly()
    {
        // Three of the four pirates are on team 0, and their levels 5 + 3 + 1 = 9 average 3. The
        // group 10 pirate gives level 5, and the team 0 group 15 pirate sits at index 1.
        Add(0, 10, 5);
        Add(0, 15, 3).STATS.AddSkill("MERCHANT", 10);
        Add(0, 0, 1);
        Add(2, 15, 9);
        SimulationLogics logic = new SimulationLogics();

        Assert.Equal(3, logic.GetCrewSize());
        Assert.Equal(5, logic.GetCaptainLevel());
        Assert.Equal(new List<int> { 1 }, logic.GetFirstMates(0));
        Assert.Equal(new List<int> { 3 }, logic.GetFirstMates(2));
        Assert.Equal(9, logic.GetCombinedLevels());
        Assert.Equal(3f, logic.OurAvgLevels());
        Assert.Equal(1, logic.GetQuarterINDEX());

        // 10 MERCHANT levels: 50 % off the markup, and selling below buying.
        Assert.Equal(66, logic.GetFinalShopPrice(100));
        Assert.True(logic.GetFinalShopSellPrice(100) < logic.GetFinalShopPrice(100));
    }

    [Fact]
    public void BoostIsFoundOnTheWeaponAndPassiveComesFromEquip3()
    {
        var sword = new PirateEquip { upgradelevel = 1, passive = 4 };
        sword.Boost.Add(new WeaponBoost { index = "crit", chance = 100, data = 10, data_upgrade = 5 });
        engine.Equips.ITEMS.Add(sword);
        var stats = new Stats();

        // The boost is data plus data_upgrade per upgrade level: 10 + 5 × 1 = 15; a boost the
        // weapon lacks gives -1.
        Assert.Equal(15, stats.GetBoost("crit", 0));
        Assert.Equal(-1, stats.GetBoost("poison", 0));
        // PassiveID is -1 until EQUIP3 points at item 0, whose passive is 4.
        Assert.Equal(-1, stats.PassiveID());
        stats.EQUIP3 = 0;
        Assert.Equal(4, stats.PassiveID());
    }
}
