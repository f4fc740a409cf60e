/*
 * Plays the menu and whole sessions through Program.Command: the send, key and wait commands that
 * player input becomes. It steps frames until the game reaches the state a check needs. Every test
 * starts with Boot.Start. The tests then read the shared singletons Engine.instance,
 * STATE.instance and Simulation.instance, PlayerPrefs, and slot files such as 0.save. A slot file
 * is split on '@' into sections, and a section is split on newlines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Jobs J2–J13: the main menu, the new-game story, saves, reloads and the cheat keys, driven as a player drives them.</summary>
public class MenuSavesTests
{
    /// <summary>
    /// Checks the condition before each frame, so a condition that is already true costs no frame.
    /// If it is still false when the frame budget runs out, the final assert fails the test instead
    /// of letting it go on.
    /// </summary>
    static void Until(Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++) Host.Step();
        Assert.True(done());
    }

    /// <summary>
    /// Returns the first crew member of our ship with GROUP 10 on TEAM 0, or null while there is
    /// none. The waits below treat a non-null result as a built world.
    /// </summary>
    static Pirate Captain()
    {
        ShipData ship = Engine.instance.OurShipDATA;
        for (int i = 0; i < ship.Crew.size; i++)
            if (ship.Crew[i].STATS.GROUP == 10 && ship.Crew[i].STATS.TEAM == 0) return ship.Crew[i];
        return null;
    }

    /// <summary>
    /// BetterList offers only size and an indexer, so its first size entries are copied into a List
    /// for xUnit's collection asserts and FindAll.
    /// </summary>
    static List<T> Items<T>(BetterList<T> list)
    {
        var items = new List<T>();
        for (int i = 0; i < list.size; i++) items.Add(list[i]);
        return items;
    }

    static void NewRandomWorld()
    {
        Program.Command("send STATE RestartRandomGame");
        Until(() => Captain() != null, 3000);
        Boot.Frames(60);
    }

    /// <summary>
    /// The previous sink is restored in finally, so a run that throws still leaves Debug.output as
    /// it was for later tests.
    /// </summary>
    static List<string> Log(Action run)
    {
        var log = new List<string>();
        Action<string> output = Debug.output;
        Debug.output = log.Add;
        try { run(); } finally { Debug.output = output; }
        return log;
    }

    [Fact]
    public void LanguageCyclesThroughTheTranslationsAndRelabels()
    {
        Boot.Start();
        // The first press lands on ENGLISH, stores it in the language pref and relabels the menu;
        // the second press moves on to 中文.
        Program.Command("send STATE SetLanguage LANGUAGE");
        Assert.Equal("ENGLISH", GameObject.Find("LANGUAGE").GetComponent<UILabel>().text);
        Assert.Equal("ENGLISH", PlayerPrefs.GetString("language"));
        Assert.Equal("NEW GAME", GameObject.Find("NEW GAME").GetComponent<UILabel>().text);

        Program.Command("send STATE SetLanguage LANGUAGE");
        Assert.Equal("中文", PlayerPrefs.GetString("language"));
        Assert.Equal("新游戏", GameObject.Find("NEW GAME").GetComponent<UILabel>().text);

        // Straight on to another translation, a label is looked up by its source text again.
        var pirate = new Translation { trans = "PIRATE" };
        pirate.letter["NEW GAME"] = "NEW VOYAGE";
        List<Translation> all = Engine.instance.LIBRARY.TranslationsSystem;
        // The new translation is placed right after 中文, so the next press of the button selects
        // it.
        all.Insert(all.FindIndex(t => t.trans == "中文") + 1, pirate);
        Program.Command("send STATE SetLanguage LANGUAGE");
        Assert.Equal("NEW VOYAGE", GameObject.Find("NEW GAME").GetComponent<UILabel>().text);
    }

    [Fact]
    public void TutorialSlidesThenSlotsThenBackToTheMenu()
    {
        Boot.Start();
        int slides = STATE.instance.TutorialNames.Count;
        for (int i = 1; i < slides; i++) Program.Command("send STATE TutorialNext NEXT");
        Assert.Equal(STATE.instance.TutorialNames[slides - 1], GameObject.Find("TutorialLabel").GetComponent<UILabel>().text);

        // One press past the last slide leaves the tutorial: a second later the menu sits at x
        // -1500 and the slot list at x 0.
        Program.Command("send STATE TutorialNext NEXT");
        Program.Command("wait 1");
        Assert.Equal(-1500f, GameObject.Find("main_menu").transform.localPosition.x);
        Assert.Equal(0f, GameObject.Find("customgame_slots").transform.localPosition.x);
        Program.Command("send STATE SelectSlot 2");
        Assert.Equal(2, STATE.instance.SLOT);

        // BACK slides the menu back to x 0 and resets the tutorial label to the first slide.
        Program.Command("send STATE TutorialBack BACK");
        Program.Command("wait 1");
        Assert.Equal(0f, GameObject.Find("main_menu").transform.localPosition.x);
        Assert.Equal(STATE.instance.TutorialNames[0], GameObject.Find("TutorialLabel").GetComponent<UILabel>().text);
    }

    [Fact]
    public void NewGameStoryAsksTheCaptainAndTheWorldThenWritesTheSlot()
    {
        Boot.Start();
        Program.Command("send STATE SelectSlot 1");
        Program.Command("send STATE StartNewGame");
        Program.Command("send STATE StartNewGame");
        Assert.Equal(AnimationOrTween.Direction.Forward, STATE.instance.LogoTween.direction);
        Assert.True(STATE.instance.story.writing);
        Assert.Equal("竞技场", STATE.instance.story.answer2.text);
        // adventure, no mercy, a woman, hide, take the drunk, magic time, no ghosts, normal hunger, war
        foreach (string a in new[] { "1", "2", "2", "2", "1", "2", "1", "1", "2" })
            Program.Command("send STORY Answer answer" + a);
        Until(() => Captain() != null, 3000);

        STATE state = STATE.instance;
        Pirate cap = Captain();
        Assert.Equal("hardcore", state.HOST_ADRESS);
        Assert.Equal(new[] { "coward", "lazy", "magic", "morale_normal", "war" }, state.WorldDescription);
        Assert.Equal(12, cap.prefab_index);
        Assert.StartsWith("f_voice", cap.STATS.voice);
        Assert.Equal("无名船长", cap.name);
        Assert.Equal(500, Engine.instance.OurShipDATA.GOLD);
        Assert.Contains(Items(Engine.instance.OurShipDATA.Crew), p => p.name == "霍克" && p.STATS.TEAM == 0);
        Assert.InRange(Items(state.SHIPS).FindAll(s => s.dificulty >= 1000).Count, 1, 4);
        Assert.False(state.story.writing);
        string save = File.ReadAllText("1.save");
        // The tags are written on one line, each followed by an underscore, and the host address
        // follows between [chunk] markers. A crew entry begins with its name and prefab index,
        // here name/12/.
        Assert.Contains("\ncoward_lazy_magic_morale_normal_war_\n[chunk]hardcore[chunk]", save);
        Assert.Contains(cap.name + "/12/", save);
    }

    [Fact]
    public void MainMenuSavesAndContinueRestoresTheSame()
    {
        Boot.Start();
        NewRandomWorld();
        ShipData ship = Engine.instance.OurShipDATA;
        // Each change below must survive the save and reload: a group 15 crew member, skill XP, a
        // friendship, the L+P cheat, an event, an empire relation and a sail path step.
        ship.AddCrew("汤姆", 0, 0, ship.IslandCenter(), true).SetGroup(15);
        Captain().STATS.AddSkillXP("BASIC ATTACK", 900);
        Captain().STATS.AddFriend("汤姆", 7);
        Program.Command("key L+P");
        STATE.instance.EventSet("chest");
        STATE.instance.Relation_Empire = 7;
        Simulation.instance.SAIL_PATH.Add("3_4");
        STATE playing = STATE.instance;
        // While the game is unpaused the request is ignored: after 180 frames the same STATE
        // instance is still in place.
        Program.Command("send STATE ReturnToMainMenu");
        Boot.Frames(180);
        Assert.Same(playing, STATE.instance);

        // Paused as the pause key does once the fade has cleared (J21 tests the key itself).
        Simulation.instance.PauseManual();
        Program.Command("send STATE ReturnToMainMenu");
        Until(() => STATE.instance != playing, 600);
        Assert.True(Simulation.instance.menu);
        string[] saved = File.ReadAllText("0.save").Split('@');
        // The ninth line of the first section holds the gold, which is 80600 after L+P, as
        // CheatKeysGiveItemsAndGold also shows.
        Assert.Equal("80600", saved[0].Split('\n')[8]);

        // ContinueGame is pressed twice, yet the slot's continues counter reads 1, so the repeated
        // press is not counted again.
        Program.Command("send STATE ContinueGame");
        Program.Command("send STATE ContinueGame");
        Assert.Equal(1f, PlayerPrefs.GetFloat("0S/continues"));
        Until(() => !Simulation.instance.menu, 1200);
        STATE.instance.SaveGame();
        string[] again = File.ReadAllText("0.save").Split('@');

        // The rebuilt island's wildlife arms itself anew: its weapons follow the saved ones.
        Assert.StartsWith(saved[1], again[1]);
        again[1] = saved[1];
        // The crew stand where physics left them: positions aside.
        foreach (string[] save in new[] { saved, again }) save[2] = Regex.Replace(save[2], "(^|=)([^/=]*/[^/=]*/)[^/=]*", "$1$2");
        Assert.Equal(saved, again);
    }

    [Fact]
    public void RetryAfterGameOverContinuesTheSlot()
    {
        Boot.Start();
        Program.Command("send STATE SelectSlot 2");
        NewRandomWorld();
        string name = Captain().name;
        Engine.instance.OurShipDATA.GameOverCheck(Captain(), true);
        Boot.Frames(10);
        STATE over = STATE.instance;
        // R stores the slot to retry, 2, under RESTART.
        Program.Command("key R");
        Assert.Equal(2, PlayerPrefs.GetInt("RESTART"));

        // The retry continues that slot: the slot is the same, the captain's name is the same, and
        // RESTART is deleted once it has been used.
        Until(() => STATE.instance != over && !Simulation.instance.menu, 1800);
        Assert.Equal(2, STATE.instance.SLOT);
        Assert.Equal(name, Captain().name);
        Assert.False(PlayerPrefs.HasKey("RESTART"));
    }

    [Fact]
    public void NewRandomWorldAfterGameOverStartsAfresh()
    {
        Boot.Start();
        NewRandomWorld();
        Pirate old = Captain();
        int ships = STATE.instance.SHIPS.size;
        STATE.instance.Renown = 50;
        Simulation.instance.SAIL_PATH.Add("3_4");
        Engine.instance.OurShipDATA.GOLD = 9;
        Engine.instance.OurShipDATA.GameOverCheck(old, true);
        Boot.Frames(10);
        Program.Command("send STATE RestartRandomGame");
        // Waiting for a different captain object keeps the old world's captain from ending the
        // wait.
        Until(() => Captain() != null && Captain() != old, 3000);

        Assert.Equal(0f, Simulation.instance.gameover);
        Assert.Equal(600, Engine.instance.OurShipDATA.GOLD);
        Assert.Single(Items(Engine.instance.OurShipDATA.Crew).FindAll(p => p.STATS.TEAM == 0));
        Assert.StartsWith(Captain().name + "/", File.ReadAllText("0.save").Split('@')[2]);
        Assert.Equal(STATE.instance.captain_name, Captain().name);
        // The new world has at least one ship and at most half again the old count,
        // integer-divided: with 7 ships before, up to 10 are allowed.
        Assert.InRange(STATE.instance.SHIPS.size, 1, ships * 3 / 2);
        Assert.Equal(0, STATE.instance.Renown);
        Assert.Empty(Simulation.instance.SAIL_PATH);
    }

    [Fact]
    public void CreditsAndQuit()
    {
        Boot.Start();
        List<string> log = Log(() => Program.Command("send STATE Credits"));
        Assert.Contains("GA design event: GAME:CORE:PAGE:CREDITS", log);
        Program.Command("send STATE Close");
        Assert.True(Host.quit);
    }

    [Fact]
    public void VoteAndSocialButtonsOpenTheirAddresses()
    {
        Boot.Start();
        // Opened addresses accumulate, so the list is cleared first; indexes 0 to 3 then follow
        // the order of the commands.
        Application.openedURLs.Clear();
        Program.Command("send Engine socialmedia twitter");
        Program.Command("send Engine socialmedia fb");
        Program.Command("send Engine socialmedia iki");
        Assert.Equal(3, Application.openedURLs.Count);
        Assert.Contains("facebook", Application.openedURLs[1]);

        Program.Command("send \"Greenlight Button\" VOTE");
        Assert.Contains("197015198", Application.openedURLs[3]);
        Assert.Equal(1, PlayerPrefs.GetInt("gl"));
        Assert.Null(GameObject.Find("Greenlight Button"));

        // After the menu scene loads again, the menu is back but the button stays gone while gl is
        // set.
        Application.LoadLevel("backupnewmuutto");
        Boot.Frames(2);
        Assert.NotNull(GameObject.Find("NEW GAME"));
        Assert.Null(GameObject.Find("Greenlight Button"));
    }

    [Fact]
    public void CheatKeysGiveItemsAndGold()
    {
        Boot.Start();
        NewRandomWorld();
        ShipData ship = Engine.instance.OurShipDATA;
        int items = ship.ITEMS.size;
        int tp = Captain().STATS.TP;
        Program.Command("key P");
        Assert.Equal(items, ship.ITEMS.size);

        // L+P adds one tiles item per Engine.Tiles entry, brings gold to 80600, gives 150 talent
        // points and fills EQUIP2; L+O then adds 5000 gold.
        Program.Command("key L+P");
        Assert.Equal(items + Engine.instance.Tiles.Count, Items(ship.ITEMS).FindAll(i => i.category == "tiles").Count);
        Assert.Equal(80600, ship.GOLD);
        Assert.Equal(tp + 150, Captain().STATS.TP);
        Assert.NotEqual(-1, Captain().STATS.EQUIP2);
        Program.Command("key L+O");
        Assert.Equal(85600, ship.GOLD);
    }
}
