/*
 * Runs the game from fixture saves. Continue copies one over 0.save in a temp directory, makes
 * that the current directory and continues slot 0 as the player does. Each test then advances
 * frames and checks crew found by name, labels found by GameObject name, and ship parts named
 * x_y_layer. Crew lookups return null once a pirate is gone, and the loops use that to stop
 * waiting.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The running game (J14–J21), each from a save of tests/saves/ continued as the player does: slot 0,
/// CONTINUE. The saves are the game's own format (STATE.SaveGame): a ship of hull planks on the open sea
/// (or the arena), the crew and ship parts each job needs.
/// </summary>
public class RunningGameTests
{
    static void Continue(string save)
    {
        Boot.Start();
        string dir = Path.Combine(Path.GetTempPath(), "pirates-tests-running");
        Directory.CreateDirectory(dir);
        // The copy overwrites the previous test's 0.save, and later saves are written to this
        // directory too.
        File.Copy(Path.Combine(Data.Root, "tests", "saves", save), Path.Combine(dir, "0.save"), true);
        Directory.SetCurrentDirectory(dir);
        Program.Command("send STATE SelectSlot 0");
        Program.Command("send STATE ContinueGame");
        // Runs up to 100 steps of 10 frames, until the menu has closed and the fader is fully
        // transparent.
        for (int i = 0; i < 100 && (Simulation.instance.menu || STATE.instance.FaderTweener.alpha > 0f); i++) Boot.Frames(10);
        Assert.False(Simulation.instance.menu);
    }

    static Pirate Crew(string name)
    {
        BetterList<Pirate> crew = Engine.instance.OurShipDATA.Crew;
        for (int i = 0; i < crew.size; i++)
            if (crew[i].name == name) return crew[i];
        return null;
    }

    static string Text(string label)
    {
        return GameObject.Find(label).GetComponent<UILabel>().text;
    }

    static ShipItemData Part(string name)
    {
        return GameObject.Find(name).GetComponent<ShipItemData>();
    }

    [Fact]
    public void ClockRollsTheCalendarOverAtMidnightAndTheNightDarkensTheView()
    {
        Continue("night.save");
        Boot.Frames(30);

        // After 30 frames the clock reads just past midnight, with the calendar rolled to
        // 01.01.0002.
        Assert.StartsWith("00:0", Text("TIME_LABEL"));
        Assert.Equal("01.01.0002", Text("DATE_LABEL"));
        Assert.True(Simulation.instance.night);
        Assert.Equal(0.5f, Engine.instance.MAINCAMERA_PHOTOFILTER.density);
        Assert.Equal(Color.blue, Engine.instance.MAINCAMERA_PHOTOFILTER.color);
        Assert.Equal(0.3f, Simulation.instance.Night.renderer.material.GetColor("_TintColor").a, 3);
        string before = Text("TIME_LABEL");
        Boot.Frames(60);
        // The clock keeps moving: 60 frames later the label differs.
        Assert.NotEqual(before, Text("TIME_LABEL"));
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void AContinuedWorldKeepsItsTwoWordTags()
    {
        Continue("needs.save");

        Assert.Equal(new List<string> { "brave", "morale_easy" }, STATE.instance.WorldDescription);
    }

    [Fact]
    public void CrewGetHungryAndGloomyStarveHealAndAnUnhappySailorDefects()
    {
        Continue("needs.save");
        Boot.Frames(60);

        Pirate captain = Crew("船长"), hungry = Crew("饿汉"), hurt = Crew("伤员"), gloomy = Crew("郁闷"), traitor = Crew("叛徒");
        Assert.True(captain.STATS.HUNGER < 900f && captain.STATS.MORALE < 869f && captain.STATS.DRINK < 900f);
        // This hour's regeneration (1 + VIT 4 / 20), then starving costs a life point and resets hunger to 1.
        Assert.Equal(20.2f, hungry.STATS.LIFE, 3);
        Assert.InRange(hungry.STATS.HUNGER, 0f, 1f);
        Assert.Equal(11.2f, hurt.STATS.LIFE, 3);
        // The gloomy and hurt pirates change group, and the unhappy one goes over to team 2 with
        // an announcement.
        Assert.Equal(6, gloomy.STATS.GROUP);
        Assert.Equal(5, hurt.STATS.GROUP);
        Assert.Equal(2, traitor.STATS.TEAM);
        Assert.Contains("叛徒[-]背叛了你！", Text("ACCUIRE"));
    }

    [Fact]
    public void CrewPickTheShipJobsAndDoThem()
    {
        Continue("ship.save");
        var stations = new HashSet<string>();
        // Sixteen rounds of 30 frames record the tile name of every pirate's current job target.
        for (int i = 0; i < 16; i++)
        {
            Boot.Frames(30);
            foreach (Pirate pi in Engine.instance.OurShipDATA.Crew)
                if (pi.SimulationTarget != null) stations.Add(Engine.instance.Tiles[pi.SimulationTarget.TILE_INDEX].NAME);
        }

        // Medicine, rum and food each go to the one who needs them.
        Assert.True(Crew("药罐").STATS.LIFE > 5f);
        Assert.True(Crew("酒鬼").STATS.MORALE > 100f);
        Assert.True(Crew("饿鬼").STATS.HUNGER > 100f);
        Assert.True(Part("-17_-6_-1").HP > 0f);
        Assert.Equal(1, Part("-15_-6_-1").CANNONS);
        Assert.Equal(9, Part("-13_-6_-1").CANNONS);
        Assert.True(Crew("清洁工").STATS.ABILITIES_XP[1] > 0);
        // The toilet cycle: XP and a restarted counter (the crap he left is the cleaner's next job).
        Assert.True(Crew("大力士").STATS.XP >= 50f && Crew("大力士").STATS.crap < 11);
        // Assert.Subset checks that the five listed stations all lie within those visited, so each
        // of them was used at least once.
        Assert.Subset(stations, new HashSet<string> { "训练假人", "牌桌", "GRIND WHEEL", "STASH OF BOOKS", "HAND WEIGHT" });
        // The catch lands first in ITEMS, as a tile flagged FISHING.
        Item caught = Engine.instance.OurShipDATA.ITEMS[0];
        Assert.True(caught.category == "tiles" && Engine.instance.Tiles[caught.index].FISHING);
        Assert.Contains("渔夫", Text("ACCUIRE"));
    }

    [Fact]
    public void AManCannonFiresAtAnEnemyBeyondTenUnitsAndTheShotFliesToIt()
    {
        Continue("cannon.save");
        // Waits in 15-frame steps until the cannon at -7_-6_-1 has no ball left, then keeps the
        // shot and the enemy's x.
        for (int i = 0; i < 60 && Part("-7_-6_-1").CANNONS > 0; i++) Boot.Frames(15);
        GameObject shot = GameObject.Find("cannon_ball(Clone)");
        // (enemy - 7) / 2 is the midpoint between the cannon's x, -7, and the enemy's x.
        float enemy = Crew("敌人").prefab.transform.position.x;
        Boot.Frames(120);

        Assert.Equal(0, Part("-7_-6_-1").CANNONS);
        Assert.True(Crew("炮手").STATS.ABILITIES_XP[1] > 0);
        // The flight takes 0.55 * 4.5 seconds: two seconds after the shot it is past halfway.
        Assert.True(shot.transform.position.x > (enemy - 7f) / 2f);
    }

    [Fact]
    public void TrainingLevelsTheCaptainUpAndCookingRaisesTheCooksSkill()
    {
        Continue("levels.save");
        Pirate captain = Crew("船长"), cook = Crew("厨子");
        Assert.Equal(2, cook.STATS.GetSkillLV("COOKING"));
        // Training goes on in 30-frame steps until the captain's AGE leaves 2, for at most 40
        // steps.
        for (int i = 0; i < 40 && captain.STATS.AGE == 2f; i++) Boot.Frames(30);

        // 590 XP of the 2 * (279 + 2 * 10) that level 2 needs, and a training round gives 10 or more.
        Assert.Equal(3f, captain.STATS.AGE);
        Assert.Equal(4, captain.STATS.TP);
        Assert.Equal(3, cook.STATS.GetSkillLV("COOKING"));
    }

    [Fact]
    public void QuarterShowsEachHintOnceAndAccuireAnnouncesTheFirstMateAsCaptainWhenTheCaptainDrowns()
    {
        Continue("arena.save");
        Boot.Frames(60);

        string quarter = Text("QUARTER");
        // Each hint appears once: exactly one quarter line mentions 船只系统.
        Assert.Single(quarter.Split('\n'), line => line.Contains("船只系统"));
        Assert.Contains("[FFFF77]大副[-]: 按", quarter);
        Assert.Contains("[FFFF77]竞技场[-]: [FFFF55]1[-] 敌人来了！", quarter);
        // Waits until the captain is gone, then 90 frames for the announcement and for 大副 to be
        // promoted to group 10, with no game over.
        for (int i = 0; i < 40 && Crew("船长") != null; i++) Boot.Frames(30);
        Boot.Frames(90);

        Assert.Null(Crew("船长"));
        Assert.Contains("你有了一位新的船长！", Text("ACCUIRE"));
        Assert.Equal(10, Crew("大副").STATS.GROUP);
        Assert.Equal(0f, Simulation.instance.gameover);
    }

    [Fact]
    public void TheLastCaptainsDeathEndsTheGameAndSpaceNoLongerPauses()
    {
        Continue("starving.save");
        for (int i = 0; i < 40 && Simulation.instance.gameover == 0f; i++) Boot.Frames(15);

        Assert.Equal(0, Engine.instance.OurShipDATA.Crew.size);
        Assert.True(Simulation.instance.gameover > 0f);
        Boot.Frames(60);
        Assert.True(GameObject.Find("GAMEOVER").GetComponent<UILabel>().alpha > 0.5f);
        Assert.True(GameObject.Find("GAMEOVER.INFO").GetComponent<UILabel>().alpha > 0.5f);
        // After game over, Space no longer pauses.
        Program.Command("key Space");
        Assert.False(Simulation.instance.pause);
    }

    [Fact]
    public void TheArenaSendsAWaveAndHealsAndLevelsTheCrewWhenItIsBeaten()
    {
        Continue("arena.save");
        Boot.Frames(30);

        // The arena's wave arrives at 04:00 with one enemy.
        Assert.Equal("04:00", Text("TIME_LABEL"));
        Assert.Equal(1, Engine.instance.OurShipDATA.enemies);
        Assert.NotNull(Crew("敌人"));
        // Once the enemy is gone and 120 frames pass, the mate is level 3 at full life and round 2
        // begins.
        for (int i = 0; i < 80 && Crew("敌人") != null; i++) Boot.Frames(30);
        Boot.Frames(120);

        Pirate mate = Crew("大副");
        Assert.Equal(3f, mate.STATS.AGE);
        Assert.Equal(mate.STATS.LIFE_MAX, mate.STATS.LIFE);
        Assert.Contains("回合 [FFFF55]2[-] 开始", Text("QUARTER"));
        // Four seconds later the story announces the won round, and answering it closes the story.
        Program.Command("wait 4");
        Assert.Contains("竞技场第 [FFFF55]1[-] 回合获胜！", STATE.instance.story.label.text);
        Program.Command("send STORY Answer answer1");
        Boot.Frames(2);
        Assert.False(STATE.instance.story.writing);
    }

    [Fact]
    public void SpacePausesTheGameWithTacticalOverlaysAndSpaceAgainResumes()
    {
        Continue("levels.save");
        Program.Command("key Space");
        Boot.Frames(20);

        Assert.True(Simulation.instance.pause);
        Assert.Equal(0f, Time.timeScale);
        // Pausing stops time, shows two tactical HP overlays and freezes the clock for 120 frames.
        Assert.Equal(2, Simulation.instance.TacticalHps.Count);
        Assert.Equal("1", Text("DAY"));
        string clock = Text("TIME_LABEL");
        Boot.Frames(120);
        Assert.Equal(clock, Text("TIME_LABEL"));

        // A second Space restores time scale 1 and clears the overlays.
        Program.Command("key Space");
        Boot.Frames(20);
        Assert.False(Simulation.instance.pause);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Simulation.instance.TacticalHps);
    }
}
