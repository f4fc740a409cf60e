using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Boot;

/// <summary>J28–J36: islands and towns, scenery, chests, pick-ups, the world map, sailing, encounters, music, wildlife.</summary>
public class WorldTests
{
    static Simulation Sim { get { return Simulation.instance; } }
    static BetterList<BetterList<string>> Places { get { return IslandGenerator.instance.RawIslandData; } }

    /// <summary>A new random world, the fade over; the voyage starts at the sea point 464_464.</summary>
    static void NewGame()
    {
        Boot.Start();
        Program.Command("send STATE RestartRandomGame");
        Program.Command("wait 6");
    }

    /// <summary>Eight hull planks at the seed spot, built in the ship editor, and the captain put on them.</summary>
    static void BoardAHull()
    {
        Program.Command("key Space");
        Program.Command("send Engine ShowTab \"SHIP SYSTEM\"");
        for (int x = -17; x <= -10; x++)
        {
            // The brush empties with a stack of planks: the next stack is picked again.
            Program.Command("send Engine SelectTile 1");
            Program.Command("mouse " + x + " -7");
            Program.Command("click");
        }
        Program.Command("key Space");
        OnDeck();
        Program.Command("frames 2");
    }

    /// <summary>The captain wanders: put back on the hull before setting sail.</summary>
    static void OnDeck()
    {
        OnDeck(Captain);
    }

    static void OnDeck(Pirate pirate)
    {
        pirate.prefab.transform.position = new Vector3(-13f, -6f, pirate.prefab.transform.position.z);
    }

    /// <summary>A place next to the start (one leg away), or a map ship there when ship is set.</summary>
    static Vector2 Neighbour(bool ship)
    {
        for (int dx = -16; dx <= 16; dx += 16)
        {
            for (int dy = -16; dy <= 16; dy += 16)
            {
                if (dx == 0 && dy == 0) continue;
                var cell = new Vector2(Sim.X + dx, Sim.Y + dy);
                bool isShip = false;
                for (int i = 0; i < STATE.instance.SHIPS.size; i++) isShip |= STATE.instance.SHIPS[i].location == cell;
                if (isShip == ship) return cell;
            }
        }
        throw new System.Exception("no neighbour");
    }

    static string Name(Vector2 cell)
    {
        return (int)cell.x + "_" + (int)cell.y;
    }

    /// <summary>Pause, the map tab, the pointer on a sea point and a click.</summary>
    static void ChooseOnTheMap(Vector2 cell)
    {
        Program.Command("key Space");
        Program.Command("send Engine ShowTab \"WORLD MAP\"");
        Program.Command("wait 1");
        Program.Command("mouse " + Name(cell));
        Program.Command("frames 4");
        Program.Command("click");
    }

    static void WaitWhile(System.Func<bool> condition, int seconds)
    {
        for (int i = 0; i < seconds && condition(); i++) Program.Command("wait 1");
    }

    static bool Shown(string text)
    {
        foreach (GameObject go in Host.Objects())
        {
            UILabel l = go.GetComponent<UILabel>();
            if (l != null && go.activeInHierarchy && l.text.Contains(text)) return true;
        }
        return false;
    }

    static List<T> Lines<T>(BetterList<T> list)
    {
        var l = new List<T>();
        foreach (T t in list) l.Add(t);
        return l;
    }

    static int Held(string category, int index)
    {
        int n = 0;
        foreach (Item i in Ship.ITEMS) if (i.category == category && i.index == index) n += i.amount;
        return n;
    }

    /// <summary>Lands at a place of the record list the way a voyage's last leg does.</summary>
    static void LandAt(int place)
    {
        string[] xy = Places[place][1].Split('_');
        Sim.X = int.Parse(xy[0]);
        Sim.Y = int.Parse(xy[1]);
        Sim.SAILING = 2;
        STATE.instance.StartSailEnd();
        Program.Command("wait 5");
    }

    static void Interact()
    {
        Program.Command("send Engine SelectGeneralCommand command_interact");
        Program.Command("click");
        Program.Command("wait 0.6");
    }

    [Fact]
    public void TheTownIsBuiltFromItsRecordAndRebuiltFromMemoryAfterLeaving()
    {
        NewGame();
        IslandGenerator islands = IslandGenerator.instance;
        int town = islands.index;
        Assert.Equal("999", Places[town][5]);
        Assert.Equal("explored", Places[town][4]);
        Assert.Equal(islands.LoadedTiles.size, Places[town].size - 8);
        var built = new List<string>();
        foreach (GameObject tile in islands.LoadedTiles) built.Add(tile.name + tile.transform.position);

        Sim.SAILING = 1;
        islands.SailToArea((int)Sim.X, (int)Sim.Y);
        Program.Command("frames 2");
        Assert.Equal(0, islands.index);
        Assert.Equal(0, islands.LoadedTiles.size);

        Sim.SAILING = 2;
        islands.SailToArea((int)Sim.X, (int)Sim.Y);
        Assert.Equal(town, islands.index);
        var rebuilt = new List<string>();
        foreach (GameObject tile in islands.LoadedTiles) rebuilt.Add(tile.name + tile.transform.position);
        Assert.Equal(built, rebuilt);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void UsingAStatueBlessesTheCrewOnceADay()
    {
        NewGame();
        IslandGenerator islands = IslandGenerator.instance;
        // The generator's own way of placing a scenery tile of group 10 (3 = TRIBAL_STATUE1) by the captain.
        GameObject statue = (GameObject)Object.Instantiate(islands.IslandTile[10].Prefab[3]);
        statue.transform.position = Captain.prefab.transform.position + new Vector3(1f, 0f, 1f);
        islands.AddToRawData(10, 3, statue.transform.position, statue.transform.localScale, statue, "", "", "", "", "");
        int tp = Captain.STATS.TP;

        Interact();
        Assert.Equal(tp + 1, Captain.STATS.TP);
        Assert.True(Shown("+Tribal TP Blessing!"));
        Program.Command("wait 0.5");
        Interact();
        Assert.Equal(tp + 1, Captain.STATS.TP);
    }

    [Fact]
    public void AnOpenedChestDropsCoinsAndIsGoneWhenThePlaceIsRebuilt()
    {
        NewGame();
        BoardAHull();
        int island = -1;
        // Record 0 is taken for the open sea by SailToArea.
        for (int i = 1; i < Places.size && island == -1; i++) if (Places[i][5] == "0" && Places[i][4] == "unexplored") island = i;
        LandAt(island);
        Assert.Equal(island, IslandGenerator.instance.index);
        GameObject chest = null;
        foreach (GameObject tile in IslandGenerator.instance.LoadedTiles) if (tile.name.StartsWith("CHEST")) chest = tile;
        Vector3 spot = new Vector3(chest.transform.position.x, chest.transform.position.y, Captain.prefab.transform.position.z);
        Captain.prefab.transform.position = spot;

        int gold = Ship.GOLD;
        Interact();
        Assert.False(chest);
        // One reward: the chest is not found again by its tag.
        Assert.Single(SFX.instance.sources, s => s.isPlaying && s.clip.name == "chest");
        Assert.Contains(Engine.instance.DroppedItems, d => d != null && d.name.StartsWith("Coin_"));
        // The drops come to rest on the island, where the captain, ordered to stay by them, picks them up.
        Program.Command("send Engine SelectGeneralCommand command_move");
        Program.Command("mouse " + spot.x + " " + (spot.y + 1f));
        Program.Command("click");
        Program.Command("wait 2");
        Assert.All(Engine.instance.DroppedItems, d => Assert.True(d == null || d.transform.position.y > spot.y));
        Assert.True(Ship.GOLD > gold);
        Assert.Contains(",empty,", string.Join("/", Lines(Places[island])));

        Sim.SAILING = 1;
        IslandGenerator.instance.SailToArea((int)Sim.X, (int)Sim.Y);
        Program.Command("frames 2");
        Sim.SAILING = 2;
        IslandGenerator.instance.SailToArea((int)Sim.X, (int)Sim.Y);
        Assert.DoesNotContain(Lines(IslandGenerator.instance.LoadedTiles), t => t.name.StartsWith("CHEST"));
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void DropsBesideTheCaptainArePickedUpCoinsAsGold()
    {
        NewGame();
        BoardAHull();
        int gold = Ship.GOLD;
        int bananas = Held("passive", 18);
        Vector3 at = Captain.prefab.transform.position;
        Ship.SpawnCoin(30, at, Vector3.zero);
        IslandGenerator.instance.SpawnItem(18, at, false, "[FFFFFF]");
        Program.Command("wait 2");
        Assert.Equal(gold, Ship.GOLD);

        // Where the coin lies once it may be picked up.
        Captain.prefab.transform.position = new Vector3(Engine.instance.DroppedItems[0].transform.position.x, at.y, at.z);
        Program.Command("wait 0.5");
        Assert.Equal(gold + 30, Ship.GOLD);
        Assert.Equal(bananas + 1, Held("passive", 18));
        Assert.True(Shown("+[FFFF77]30[-] 金币"));
        Assert.Empty(Engine.instance.DroppedItems);
    }

    [Fact]
    public void TheWorldMapPathsToAChosenPlaceAndNamesALegendaryShipOnHover()
    {
        NewGame();
        Program.Command("key Space");
        Program.Command("send Engine ShowTab \"WORLD MAP\"");
        Program.Command("wait 1");
        MapShip boss = null;
        foreach (MapShip s in STATE.instance.SHIPS) if (s.dificulty > 999) boss = s;
        Program.Command("mouse " + Name(boss.location));
        Program.Command("frames 4");
        Assert.Contains("传奇敌人", Engine.instance.MapOverlay.GetComponent<Overlay>().Nimi.text);
        Assert.Equal(0, Host.exceptions);

        Vector2 place = Neighbour(false);
        Program.Command("mouse " + Name(place));
        Program.Command("frames 4");
        Program.Command("click");
        Assert.Equal(place, new Vector2(Sim.SAIL_x, Sim.SAIL_y));
        Assert.Equal(new List<string> { "464_464", Name(place) }, Sim.SAIL_PATH);
        Assert.Equal("距离 [FFFF55]2", GameObject.Find("DISTANCE").GetComponent<UILabel>().text);
    }

    [Fact]
    public void SailingWantsADestinationThenLandsAtThePlaceChosen()
    {
        NewGame();
        BoardAHull();
        Program.Command("send RADIAL OPEN SAIL");
        Assert.True(Shown(Engine.instance.LIBRARY.ActionInfos[0]));
        Assert.Equal(0, Sim.SAILING);
        Program.Command("key Space");
        Program.Command("wait 2.5");

        Vector2 place = Neighbour(false);
        ChooseOnTheMap(place);
        OnDeck();
        Program.Command("send RADIAL OPEN SAIL");
        Program.Command("wait 1.5");
        Assert.Equal(1, Sim.SAILING);
        Assert.Equal(0, IslandGenerator.instance.index);
        Assert.True(Shown("起锚出航！"));

        WaitWhile(() => Sim.SAILING != 0, 40);
        Assert.Equal(place, new Vector2(Sim.X, Sim.Y));
        int index = IslandGenerator.instance.index;
        Assert.Equal(Name(place), Places[index][1]);
        Assert.Equal("explored", Places[index][4]);
        Assert.True(Places[index].size > 8);
        Assert.Empty(Sim.SAIL_PATH);
        Assert.Equal(0, Host.exceptions);
    }

    /// <summary>A new game on a hull, a map ship put at a neighbouring place where no other is, and a voyage there (or on past it, a second leg) until the ship's story asks. Returns the captain.</summary>
    static Pirate SailToAShip(bool past)
    {
        NewGame();
        BoardAHull();
        Pirate captain = Captain;
        Vector2 at = Neighbour(false);
        STATE.instance.SHIPS.Add(new MapShip { location = at, dificulty = 1, crew_name = "海盗" });
        ChooseOnTheMap(past ? 2 * at - new Vector2(Sim.X, Sim.Y) : at);
        Assert.Equal(Name(at), Sim.SAIL_PATH[1]);
        OnDeck();
        Program.Command("send RADIAL OPEN SAIL");
        // The island sinks from under whoever walked off the hull during the fade.
        WaitWhile(() => Sim.SAILING == 0, 5);
        OnDeck(captain);
        WaitWhile(() => STATE.instance.story.answer1.text == string.Empty, 40);
        return captain;
    }

    /// <summary>迎战 to the ship's story, its crew beaten, and its hull captured from our deck while the voyage is still under way.</summary>
    static void FightBeatAndCapture(Pirate captain)
    {
        int ships = STATE.instance.SHIPS.size;
        Assert.Contains("前方出现一艘船！", STATE.instance.story.label.text);

        int crew = Ship.Crew.size;
        Program.Command("send STORY Answer answer1");
        Assert.Equal(ShipLibrary.instance.temp_ship_encounter_id, ShipLibrary.instance.SHIP_ENCOUNTER_ID);
        Assert.NotEmpty(ShipLibrary.instance.ITEMS);
        Assert.True(Ship.Crew.size > crew);
        Assert.True(SFX.instance.IsPlaying("battle_1") || Ship.enhp == 0);

        for (int i = crew; i < Ship.Crew.size; i++) Ship.Crew[i].STATS.LIFE = 0;
        WaitWhile(() => ShipLibrary.instance.SHIP_ENCOUNTER_ID != -1, 5);
        // A landing would be over by now.
        Program.Command("wait 4");
        Assert.Equal(ships - 1, STATE.instance.SHIPS.size);
        Assert.InRange(STATE.instance.Renown, 40, 50);
        Assert.True(Sim.SAILING > 0);

        // Capture waits for a ship with nobody but our own aboard: the sea's beasts too are gone.
        for (int i = Ship.Crew.size - 1; i >= 0; i--)
            if (Ship.Crew[i].STATS.TEAM != 0) Ship.KillPirate(Ship.Crew[i]);
        Engine.instance.selected_pirate = System.Array.IndexOf(Ship.Crew.buffer, captain);
        OnDeck();
        Program.Command("frames 2");
        int hull = Held("tiles", 1);
        Program.Command("send RADIAL OPEN 俘虏");
        Assert.Contains("要占领它吗", STATE.instance.story.label.text);
        Program.Command("send STORY Answer answer1");
        Assert.Empty(ShipLibrary.instance.ITEMS);
        Assert.True(Held("tiles", 1) > hull);
        Assert.True(Sim.SAILING > 0);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void AShipMetOnTheWayIsFoughtBeatenAndCaptured()
    {
        // Two legs, our ship waiting at the middle point.
        FightBeatAndCapture(SailToAShip(true));
    }

    [Fact]
    public void AShipPickedAsTheDestinationIsFoughtCapturedThenTheVoyageLands()
    {
        Pirate captain = SailToAShip(false);
        FightBeatAndCapture(captain);
        WaitWhile(() => Sim.SAILING != 0, 40);
        Assert.Equal(0, Sim.SAILING);
        Assert.True(captain.STATS.LIFE > 0);
        Assert.Equal(10, captain.STATS.GROUP);
        Assert.Equal(Ship.transform, captain.prefab.transform.parent);
    }

    [Fact]
    public void EncounterStoriesFleeAndSinkAndTheSeaEventsPayOrHurt()
    {
        NewGame();
        BoardAHull();
        Sim.SAILING = 1;
        IslandGenerator.instance.SailToArea((int)Sim.X, (int)Sim.Y);
        Program.Command("frames 2");
        ShipLibrary library = ShipLibrary.instance;
        STATE.instance.SHIPS.Add(new MapShip { location = new Vector2(Sim.X - 16, Sim.Y), dificulty = 1, crew_name = "海盗" });
        library.temp_ship_encounter_id = STATE.instance.SHIPS.size - 1;
        // Met at the end of a voyage and avoided: nothing is built and the voyage ends there.
        Sim.SAIL_PATH.AddRange(new[] { Name(new Vector2(Sim.X, Sim.Y)), Name(new Vector2(Sim.X - 16, Sim.Y)) });
        Sim.SAILING = 2;
        STATE.instance.PirateStory(1000);
        Program.Command("send STORY Answer answer2");
        Assert.Equal(-1, library.SHIP_ENCOUNTER_ID);
        Assert.Empty(library.ITEMS);
        Program.Command("wait 4");
        Assert.Equal(0, Sim.SAILING);
        Assert.Empty(Sim.SAIL_PATH);

        // Fought, its hull blasted to wreckage: it sinks, and the next landing raises the place again.
        OnDeck();
        STATE.instance.PirateStory(1000);
        int crew = Ship.Crew.size;
        Program.Command("send STORY Answer answer1");
        var blast = new GameObject("wreck");
        foreach (ShipItemData part in library.ITEMS.ToArray())
        {
            blast.transform.position = part.transform.position;
            Ship.DamageHull(blast, 0.5f, 0);
            Ship.DamageHull(blast, 0.5f, 0);
            Ship.DamageHull(blast, 0.5f, 0);
            Ship.DamageHull(blast, 0.5f, 0);
        }
        for (int i = crew; i < Ship.Crew.size; i++) Ship.Crew[i].STATS.LIFE = 0;
        Program.Command("wait 2");
        Assert.True(library.ship_sink);
        Assert.True(IslandGenerator.instance.transform.localPosition.y < -4.0007f);
        Sim.SAILING = 2;
        STATE.instance.StartSailEnd();
        Program.Command("wait 1.5");
        Assert.False(library.ship_sink);
        Assert.Equal(-4.0007f, IslandGenerator.instance.transform.localPosition.y, 3);

        Program.Command("wait 2");
        OnDeck();
        int gold = Ship.GOLD;
        STATE.instance.PirateStory(4002);
        Program.Command("send STORY Answer answer1");
        Assert.InRange(Ship.GOLD - gold, 100, 300);
        float life = Captain.STATS.LIFE, morale = Captain.STATS.MORALE;
        STATE.instance.PirateStory(4000);
        Program.Command("send STORY Answer answer2");
        Assert.True(Captain.STATS.LIFE <= life - Captain.STATS.LIFE_MAX * 0.1f + 0.01f);
        Assert.True(Captain.STATS.MORALE > morale - Captain.STATS.MORALE_MAX * 0.2f);
        Assert.False(STATE.instance.story.writing);

        STATE.instance.Encounter(-1);
        Assert.Contains(Engine.instance.LIBRARY.StopSailMessages, m => Shown(m));

        // An Order ship's crew is set on its inner deck too, not on the top deck alone.
        STATE.instance.SHIPS.Add(new MapShip { location = new Vector2(Sim.X - 16, Sim.Y), dificulty = 3, crew_name = "Order" });
        library.temp_ship_encounter_id = STATE.instance.SHIPS.size - 1;
        crew = Ship.Crew.size;
        STATE.instance.PirateStory(1000);
        Program.Command("send STORY Answer answer1");
        var decks = new HashSet<float>();
        for (int i = crew; i < Ship.Crew.size; i++) decks.Add(Mathf.Round(Ship.Crew[i].prefab.transform.position.y));
        Assert.True(decks.Count > 1);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void AtSeaTheSailAndGullLoopsPlayAndThePoolKeepsItsLimit()
    {
        NewGame();
        Sim.SAILING = 1;
        IslandGenerator.instance.SailToArea((int)Sim.X, (int)Sim.Y);
        // The island's folk leave over a few ticks (each pass skips the one after a removal); battle music plays till then.
        Program.Command("wait 2.5");
        Assert.True(SFX.instance.IsPlaying("gulls"));
        Assert.True(SFX.instance.IsPlaying("sail"));

        for (int i = 0; i < 2 * SFX.instance.MaxSourcesAllowed; i++) SFX.instance.PlaySound("click", false, Vector3.zero);
        Assert.Equal(SFX.instance.MaxSourcesAllowed, SFX.instance.sources.Count);
        Assert.True(SFX.instance.IsPlaying("gulls"));
    }

    [Fact]
    public void DistantWildlifeIsTheSeasOrTheIslandsAndReplacedOnEachArrival()
    {
        Boot.Start();
        Wild wild = Wild.instance;
        wild.SpawnNewDistant(false);
        List<GameObject> sea = new List<GameObject>(wild.SpawnedWilds);
        Assert.InRange(sea.Count, 1, 3);
        Assert.All(sea, w => Assert.True(w.name == "WILD_WHALE(Clone)" || w.name == "WILD_DOLPHINS(Clone)"));

        wild.SpawnNewDistant(true);
        Program.Command("frames 1");
        Assert.All(sea, w => Assert.False(w));
        Assert.InRange(wild.SpawnedWilds.Count, 1, 3);
        Assert.All(wild.SpawnedWilds, w => Assert.True(w.name == "WILD_GULLS(Clone)" || w.name == "WILD_PARROTS(Clone)"));
    }
}
