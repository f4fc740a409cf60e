/*
 * Checks the crew's social systems in one booted random game. A shared fixture boots once, fixes
 * the random seed, restarts into a random game and runs 1000 frames. Every test then reads and
 * edits the same live crew list. Helpers find pirates by index and move one next to another, and
 * the tests then call FriendSystem methods directly. Because the tests change shared state such as
 * team, skills, money, day and friendship, each one picks a different recruit by its skip count,
 * and some undo their edits.
 */
using UnityEngine;
using Xunit;

/// <summary>One new random world for the class: the game starts in its home town, with a tavern, its recruits and the smith.</summary>
public class SocialGame
{
    public SocialGame()
    {
        Boot.Start();
        // Fixing the seed before the restart makes the generated world and crew the same on every
        // run, which the exact values asserted below depend on.
        Random.seed = 11;
        Program.Command("send STATE RestartRandomGame");
        // These frames let the town crew act on their own long enough to visit the tavern and form
        // friendships, which the first test checks.
        Boot.Frames(1000);
    }
}

public class SocialTests : IClassFixture<SocialGame>
{
    static BetterList<Pirate> Crew { get { return Engine.instance.OurShipDATA.Crew; } }
    static FriendSystem Friends { get { return Engine.instance.FRIEND; } }
    /// <summary>
    /// Tavern counters are friendship entries keyed by this index, as in "tavern" + Island, so they
    /// count separately for each island.
    /// </summary>
    static string Island { get { return IslandGenerator.instance.index.ToString(); } }

    static int Find(System.Predicate<Pirate> match)
    {
        // Returns the index of the first non-null pirate that matches, or -1 if none does.
        for (int i = 0; i < Crew.size; i++) if (Crew[i] != null && match(Crew[i])) return i;
        return -1;
    }

    static int Recruit(int skip)
    {
        // Because skip-- is evaluated last, only pirates that pass the other checks use up the
        // count. With skip 1, the first qualifying pirate sees 1 <= 0 (false) and drops it to 0,
        // and the second one then matches.
        return Find(p => p.STATS.TEAM == 3 && p.STATS.GetSkillLV("ABSTINENTS") == 0 && p.STATS.LIFE > 0 && skip-- <= 0);
    }

    /// <summary>Stands the pirate beside another one, free to act.</summary>
    static void Beside(int index, int other)
    {
        // The pirate is placed one unit along x from the other one.
        Crew[index].prefab.transform.position = Crew[other].prefab.transform.position + new Vector3(1f, 0f, 0f);
        Crew[index].pathdelay = 0f;
        Crew[index].DragObject = null;
    }

    [Fact]
    public void TownCrewDrinkAtTheTavernAndMakeFriendsThroughTheTick()
    {
        Assert.True(Find(p => p.STATS.TEAM == 3 && (p.STATS.GetFriend("tavern" + Island) > 0 || p.STATS.GetFriend("tavernfood" + Island) > 0)) != -1);
        Assert.True(Find(p => p.STATS.FRIENDSHIP.Exists(n => Find(q => q.name == n) != -1)) != -1);
    }

    [Fact]
    public void TheBullyHurtsTheOneHeTalksTo()
    {
        int bully = Recruit(0), other = Recruit(1);
        Crew[bully].STATS.TEAM = 0;
        Crew[bully].STATS.AddSkill("BULLY", 10);
        float bullyLife = Crew[bully].STATS.LIFE, otherLife = Crew[other].STATS.LIFE;

        // Talks up to 300 times and stops at the first change in either pirate's life; the asserts
        // then require that only the other pirate's life changed.
        for (int i = 0; i < 300 && Crew[bully].STATS.LIFE == bullyLife && Crew[other].STATS.LIFE == otherLife; i++) Friends.Talk(bully, other);

        Assert.True(Crew[other].STATS.LIFE < otherLife);
        Assert.Equal(bullyLife, Crew[bully].STATS.LIFE);
        // Restores the skill and team so later tests on the shared fixture find this recruit as it
        // was.
        Crew[bully].STATS.AddSkill("BULLY", 0);
        Crew[bully].STATS.TEAM = 3;
    }

    [Fact]
    public void TalkToneFollowsTheMoraleGapThenTheFriendship()
    {
        int a = Recruit(2), b = Recruit(3);
        Crew[a].STATS.MORALE = 900f;
        Crew[b].STATS.MORALE = 500f;
        // Adding the negative of the current value sets each side's friendship to zero.
        Crew[a].STATS.AddFriend(Crew[b].name, -Crew[a].STATS.GetFriend(Crew[b].name));
        Crew[b].STATS.AddFriend(Crew[a].name, -Crew[b].STATS.GetFriend(Crew[a].name));
        // With a morale gap of 400 and zero friendship, one talk is expected to lower both sides
        // to -5.
        Friends.Talk(a, b);
        Assert.Equal(-5, Crew[a].STATS.GetFriend(Crew[b].name));
        Assert.Equal(-5, Crew[b].STATS.GetFriend(Crew[a].name));

        // Sets a's friendship toward b to 45 with the same morale gap; one talk is then expected
        // to add 4, giving 49.
        Crew[a].STATS.AddFriend(Crew[b].name, 45 - Crew[a].STATS.GetFriend(Crew[b].name));
        Friends.Talk(a, b);
        Assert.Equal(49, Crew[a].STATS.GetFriend(Crew[b].name));
    }

    [Fact]
    public void TheTavernServesRumAndFoodOnceAnIslandDayAndRumAgainWhenDrinkIsLow()
    {
        int keeper = Find(p => p.STATS.ABILITY2 == "Tavern"), guest = Recruit(4);
        // A fixed day makes the four visits below fall on one island day.
        Simulation.instance.day = 2;
        int served = 0;
        for (int i = 0; i < 4; i++)
        {
            Beside(guest, keeper);
            if (Friends.SeekTavern(guest)) served++;
        }
        // Four visits on one day are expected to give two serves, leaving both counters at 2.
        Assert.Equal(2, served);
        Assert.Equal(2, Crew[guest].STATS.GetFriend("tavern" + Island));
        Assert.Equal(2, Crew[guest].STATS.GetFriend("tavernfood" + Island));

        // At 30% of the maximum, drink counts as low, so rum is served again on the same day.
        Crew[guest].STATS.DRINK = Crew[guest].STATS.DRINK_MAX * 0.3f;
        Beside(guest, keeper);
        Assert.True(Friends.SeekTavern(guest));

        Simulation.instance.day = 3;
        Beside(guest, keeper);
        Assert.True(Friends.SeekTavern(guest));
        Assert.Equal(3, Crew[guest].STATS.GetFriend("tavern" + Island));
    }

    [Fact]
    public void TheSmithUpgradesAWeaponOnceADayFor100()
    {
        int smith = Find(p => p.STATS.ABILITY1 == "Merchant" && p.STATS.ABILITY2 == "Weapon"), buyer = Recruit(5);
        PirateEquip weapon = Engine.instance.Equips.ITEMS[Crew[buyer].STATS.EQUIP1];
        // Resets the level and sets the money so the expected totals are exact: two upgrades at
        // 100 each turn 350 into 150.
        weapon.upgradelevel = 0;
        Crew[buyer].STATS.TOTAL_MONEY = 350;

        for (int day = 4; day <= 5; day++)
        {
            Simulation.instance.day = day;
            Beside(buyer, smith);
            Assert.True(Friends.SeekWeaponSmith(buyer));
            Beside(buyer, smith);
            // A second visit on the same day is refused.
            Assert.False(Friends.SeekWeaponSmith(buyer));
        }

        Assert.Equal(2, weapon.upgradelevel);
        Assert.Equal(150, Crew[buyer].STATS.TOTAL_MONEY);
    }

    [Fact]
    public void AThiefTakesOneOrTwoGoldDownToNone()
    {
        int thief = Recruit(6), victim = Engine.instance.selected_pirate;
        int liking = Crew[victim].STATS.GetFriend(Crew[thief].name);
        Engine.instance.OurShipDATA.GOLD = 10;
        Friends.SeekThief(thief, victim);
        // One or two gold is taken, so 10 becomes 8 or 9, and the victim's liking for the thief
        // drops by one.
        Assert.InRange(Engine.instance.OurShipDATA.GOLD, 8, 9);
        Assert.Equal(liking - 1, Crew[victim].STATS.GetFriend(Crew[thief].name));

        Engine.instance.OurShipDATA.GOLD = 1;
        Friends.SeekThief(thief, victim);
        // With only 1 gold, the theft stops at 0.
        Assert.Equal(0, Engine.instance.OurShipDATA.GOLD);
    }

    [Fact]
    public void SceneComponentsSinkDropsShrinkWebsAndFlashLowMorale()
    {
        GameObject ball = (GameObject)Object.Instantiate(Engine.instance.Cannons[0], new Vector3(-20f, -7.4f, 0f), Quaternion.identity);
        Boot.Frames(30);
        Assert.Equal(10f, ball.rigidbody.drag);
        Assert.NotNull(GameObject.Find("fx_splash(Clone)"));
        ball.transform.position = new Vector3(-20f, -31f, -10f);
        Boot.Frames(2);
        // Unity's bool conversion is false for a destroyed object, so this asserts the ball was
        // removed after falling to y -31.
        Assert.False(ball);

        Pirate captain = Crew[Engine.instance.selected_pirate];
        // Tile 56 placed at the captain's position is expected to shrink within 10 frames and be
        // gone within 80 more.
        GameObject web = Engine.instance.ConstructTile(captain.prefab.transform.position, 56, false, false);
        Vector3 size = web.transform.localScale;
        Boot.Frames(10);
        Assert.True(web.transform.localScale.x < size.x);
        Boot.Frames(70);
        Assert.False(web);

        // A sail on the deck (its top 4.5 above the deck's surface) rests its plank 1 above that surface.
        for (int x = -19; x <= -17; x++) Engine.instance.ConstructTile(new Vector3(x, -7, Engine.instance.Tiles[1].LAYER), 1, false, false);
        SailController sail = Engine.instance.ConstructTile(new Vector3(-18, -6, Engine.instance.Tiles[16].LAYER), 16, false, false).GetComponentInChildren<SailController>();
        Boot.Frames(2);
        Assert.Equal(-5.5f, sail.plank.transform.position.y, 3);

        UILabel morale = Engine.instance.CharSheet.GetComponent<CharSheet>().STAT_TEXT_MORALE;
        // At 20% morale, the label's percentage text (with "%" removed) must be below 30, and its
        // color tween must be running.
        captain.STATS.MORALE = captain.STATS.MORALE_MAX * 0.2f;
        Boot.Frames(2);
        Assert.True(int.Parse(morale.text.Replace("%", "")) < 30);
        Assert.True(morale.GetComponent<TweenColor>().enabled);
    }
}
