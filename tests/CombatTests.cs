/*
 * Drives the game headlessly through Boot and Program.Command to check combat and crew control end
 * to end. Most tests start from NewGame, which restarts a random game, waits for it to accept
 * input and removes every team 2 crew member, so only the pirates a test adds can fight. Input
 * goes in as console commands. Mouse moves the pointer and lets two frames pass, Click adds a
 * button command, and Add spawns a pirate just above the given point. Many tests end by requiring
 * Host.exceptions to be 0, so an exception logged anywhere during the run fails them.
 */
using UnityEngine;
using Xunit;
using static Boot;

public class CombatTests
{
    /// <summary>A new random world, once it takes orders, with the captain on the home island; its wild beasts are gone so they fight nobody.</summary>
    static Pirate NewGame()
    {
        Boot.Start();
        Program.Command("send STATE RestartRandomGame");
        // The loop stops once the menu is closed, the fader is fully transparent and
        // afterdeathdelay is 0. The cap of 1200 frames keeps a stuck start from hanging the test;
        // the later asserts then fail instead.
        for (int i = 0; i < 1200 && (Simulation.instance.menu || STATE.instance.FaderTweener.alpha > 0f || Simulation.instance.afterdeathdelay != 0f); i++) Boot.Frames(1);
        // Counting down from the end keeps the indices still to visit valid if KillPirate shrinks
        // Ship.Crew.
        for (int i = Ship.Crew.size - 1; i >= 0; i--)
            if (Ship.Crew[i].STATS.TEAM == 2) Ship.KillPirate(Ship.Crew[i]);
        Program.Command("frames 2");
        return Captain;
    }

    /// <summary>
    /// Compares by reference; the tests use it to tell whether a pirate has left the crew after
    /// dying.
    /// </summary>
    static bool InCrew(Pirate pi)
    {
        foreach (Pirate c in Ship.Crew) if (c == pi) return true;
        return false;
    }

    static void Mouse(Vector3 p)
    {
        // Game-world coordinates go straight into the mouse command. Only x and y are sent.
        Program.Command("mouse " + p.x + " " + p.y);
        Program.Command("frames 2");
    }

    static void Click(Vector3 p, string button)
    {
        Mouse(p);
        Program.Command(button);
    }

    /// <summary>Whether the pirate is sent towards x within a second (the move order's delay), before its own business takes it on.</summary>
    static bool Sent(Pirate pi, float x)
    {
        for (int i = 0; i < 60; i++)
        {
            Boot.Frames(1);
            if (Mathf.Abs(pi.goingto.x - x) < 0.5f) return true;
        }
        return false;
    }

    static Pirate Add(string name, int kind, int team, Vector3 p)
    {
        // Spawns 0.3 above the given point at z = -2, whatever the point's own z.
        Pirate pi = Ship.AddCrew(name, kind, team, new Vector3(p.x, p.y + 0.3f, -2f), true);
        Program.Command("frames 2");
        return pi;
    }

    /// <summary>A row of our ship's parts, placed as the ship editor places them, and the A* graph rescanned.</summary>
    static void BuildDeck(int from, int to, int y, int tile)
    {
        // Both ends are included, so BuildDeck(-18, -13, ...) places six tiles at x = -18 to -13.
        // Scan runs once per row, after all its tiles are placed.
        for (int x = from; x <= to; x++)
            Engine.instance.ConstructTile(new Vector3(x, y, Engine.instance.Tiles[tile].LAYER), tile, false, false);
        AstarPath.active.Scan();
    }

    [Fact]
    public void LeftClickWalksTheCaptainThereByPathAndTargetsTheEnemyClicked()
    {
        Pirate cap = NewGame();
        Vector3 p = cap.prefab.transform.position;

        // Four units right of the captain. A path must exist at once, and after 3 seconds he must
        // stand within half a unit of the spot.
        Click(p + new Vector3(4f, 0f, 0f), "click");
        Assert.NotNull(cap.path);
        Program.Command("wait 3");
        Assert.InRange(cap.prefab.transform.position.x, p.x + 3.5f, p.x + 4.5f);

        Pirate crab = Add("Crab", 9, 2, p + new Vector3(-2f, 0f, 0f));
        // Clicking on an enemy must make it the captain's target, not merely a place to walk to.
        Click(crab.prefab.transform.position, "click");
        Assert.Same(crab, cap.STATS.TARGET);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void RightClickRadialMenuAndCommandBarOrderTheCrew()
    {
        Pirate cap = NewGame();
        Vector3 p = cap.prefab.transform.position;
        Pirate mate = Add("水手", 0, 0, p + new Vector3(1f, 0f, 0f));

        // A right click moves the crew, so the mate is checked, not the captain.
        Click(p + new Vector3(5f, 0f, 0f), "rclick");
        Assert.True(Sent(mate, p.x + 5f));

        // After command_move is selected, the next left click must send the mate as well.
        Program.Command("send Engine SelectGeneralCommand command_move");
        Click(p + new Vector3(2f, 0f, 0f), "click");
        Assert.True(Sent(mate, p.x + 2f));

        Program.Command("send RADIAL OPEN ORDERS");
        // The ORDERS radial must open at its parent's origin.
        Assert.Equal(Vector3.zero, GameObject.Find("ORDERS").transform.localPosition);
        Pirate local = Add("村民", 0, 1, p + new Vector3(-6f, 0f, 0f));
        Mouse(local.prefab.transform.position);
        // Opening 敌对 over the hovered team 1 pirate must move it to team 2.
        Program.Command("send RADIAL OPEN 敌对");
        Assert.Equal(2, local.STATS.TEAM);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void OrdersAreRefusedOnTheSeaWhileParalysedAndByALowMoraleMate()
    {
        Pirate cap = NewGame();
        Vector3 p = cap.prefab.transform.position;
        Pirate mate = Add("水手", 0, 0, p + new Vector3(1f, 0f, 0f));
        // Morale at 30% of its maximum is expected to make the mate refuse orders.
        mate.STATS.MORALE = mate.STATS.MORALE_MAX * 0.3f;

        // y = -8 is off the island. With precision 0 both values are rounded to whole units, so
        // goingto.x must not round to the clicked x.
        Click(new Vector3(p.x + 3f, -8f, 0f), "click");
        Assert.NotEqual(p.x + 3f, cap.goingto.x, 0);
        Click(p + new Vector3(4f, 0f, 0f), "rclick");
        Assert.False(Sent(mate, p.x + 4f));

        // Once paralysed, even a click on the island must leave goingto unchanged.
        cap.STATS.AddCondition("paralyze", 3);
        Click(p + new Vector3(3f, 0f, 0f), "click");
        Assert.NotEqual(p.x + 3f, cap.goingto.x, 0);
    }

    [Fact]
    public void TacticalDragWhilePausedSendsThePirateOrSetsTheEnemyDroppedOn()
    {
        Pirate cap = NewGame();
        Vector3 p = cap.prefab.transform.position;
        Pirate crab = Add("Crab", 9, 2, p + new Vector3(-4f, 0f, 0f));
        // The index is read before pausing; the tactical command name is built from it, as in
        // "3_attack_tactical".
        int index = Engine.instance.selected_pirate;
        Program.Command("key Space");
        Assert.True(Simulation.instance.pause);

        Mouse(p + new Vector3(3f, 0f, 0f));
        // While paused, the same command sends the pirate to empty ground under the pointer, or
        // targets the enemy under it.
        Program.Command("send Engine SelectTacticalCommand " + index + "_attack_tactical");
        Assert.Equal(p.x + 3f, cap.goingto.x, 0);

        Mouse(crab.prefab.transform.position);
        Program.Command("send Engine SelectTacticalCommand " + index + "_attack_tactical");
        Assert.Same(crab, cap.STATS.TARGET);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void TheCaptainKillsAnEnemyThatLeavesACorpseOnTheIslandAndItsLoot()
    {
        Pirate cap = NewGame();
        Vector3 p = cap.prefab.transform.position;
        Pirate enemy = Add("敌人", 0, 2, p + new Vector3(3f, 0f, 0f));
        // One life, so the first hit kills.
        enemy.STATS.LIFE = 1f;
        // The captain outlasts whatever weapon the enemy was dealt.
        cap.STATS.LIFE_MAX = cap.STATS.LIFE = 1000f;
        int gold = Ship.GOLD;

        Click(enemy.prefab.transform.position, "click");
        // Waits up to 300 frames for the enemy to leave the crew.
        for (int i = 0; i < 300 && InCrew(enemy); i++) Boot.Frames(1);
        Assert.Equal(1, cap.STATS.KILLS);
        Assert.False(InCrew(enemy));
        // The corpse must not carry ShipItemData.
        Assert.Null(enemy.prefab.GetComponent<ShipItemData>());
        // The loot must include at least one dropped item whose name starts with Coin_.
        Assert.Contains(Engine.instance.DroppedItems, d => d != null && d.name.StartsWith("Coin_"));

        // A death before the selected pirate in the crew list keeps the selection on him.
        Pirate before = Add("敌人", 0, 2, p + new Vector3(3f, 0f, 0f)), mate = Add("水手", 0, 0, p);
        // Points the selection at mate, the last crew member. The enemy added just before him is
        // then killed, and Captain must still be mate.
        Engine.instance.selected_pirate = Ship.Crew.size - 1;
        Ship.TakeDamage(before, 1000, false);
        Assert.Same(mate, Captain);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void AParryComesFromTheVictimsOwnWeapon()
    {
        // No NewGame here, so the two pirates are added straight into the booted world.
        Boot.Start();
        Pirate attacker = Add("甲", 0, 2, new Vector3(20f, -5.5f, 0f));
        Pirate victim = Add("乙", 0, 1, new Vector3(20.3f, -5.5f, 0f));
        // With no second weapon and Ranged off, the attack is expected to use EQUIP1.
        attacker.STATS.EQUIP2 = -1;
        attacker.STATS.Ranged = false;
        // A chance of 100 makes the parry certain once it applies.
        WeaponBoost parry = new WeaponBoost { index = "parry", chance = 100 };
        // The victim's weapon parries by the test's boost alone.
        Engine.instance.Equips.ITEMS[victim.STATS.EQUIP1].Boost.Clear();

        // A parry boost on the attacker's own weapon must not stop the victim being hurt.
        Engine.instance.Equips.ITEMS[attacker.STATS.EQUIP1].Boost.Add(parry);
        float life = victim.STATS.LIFE;
        Ship.TakeDamage(victim, attacker);
        Assert.True(victim.STATS.LIFE < life);

        Engine.instance.Equips.ITEMS[victim.STATS.EQUIP1].Boost.Add(parry);
        life = victim.STATS.LIFE;
        // Clears AttackDelay before the second attack, so that this delay cannot be what makes it
        // do no damage.
        attacker.STATS.AttackDelay = 0f;
        Ship.TakeDamage(victim, attacker);
        Assert.Equal(life, victim.STATS.LIFE);
    }

    [Fact]
    public void AThrownSpearFliesToItsTargetAndHurtsIt()
    {
        Pirate cap = NewGame();
        cap.STATS.LIFE = cap.STATS.LIFE_MAX = 1000f;
        Vector3 p = cap.prefab.transform.position;
        Pirate tribal = Add("部落", 1, 2, p + new Vector3(5f, 0f, 0f));
        // No order is given. Within 3 seconds the tribal must hurt the captain by itself.
        tribal.STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, 1, 0, 5);

        Program.Command("wait 3");
        Assert.True(cap.STATS.LIFE < 1000f);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void ARevolverCannonShotDamagesTheHullAndTheCrewAroundIt()
    {
        Boot.Start();
        BuildDeck(-18, -13, -7, 1);
        Program.Command("frames 10");
        // Deck tiles are children of OurShip named x_y_z. "-15_-7_0" is the middle plank of the
        // row built above.
        ShipItemData plank = Engine.instance.OurShip.transform.Find("-15_-7_0").GetComponent<ShipItemData>();
        float hp = plank.HP;
        Pirate enemy = Add("敌人", 0, 2, new Vector3(-15f, -6f, 0f));
        float life = enemy.STATS.LIFE;

        Ship.SpawnCannon(new Vector3(-25f, -3f, 0f), new Vector3(-15f, -6.5f, 0f), true, 4, 4.5f);
        Assert.True(plank.HP < hp);
        // The enemy counts as hit if it lost life or left the crew.
        Assert.True(enemy.STATS.LIFE < life || !InCrew(enemy));

        // A lethal blast on a pirate whose passive keeps him at 1 life hits him once.
        Pirate lucky = Add("幸运", 0, 2, new Vector3(-15f, -6f, 0f));
        // Appending the equipment makes its index Count - 1.
        Engine.instance.Equips.ITEMS.Add(new PirateEquip { passive = 1 });
        lucky.STATS.EQUIP3 = Engine.instance.Equips.ITEMS.Count - 1;
        lucky.STATS.LIFE = 5f;
        var blast = new GameObject("blast");
        blast.transform.position = lucky.prefab.transform.position;
        // Blasting at the pirate's position with 5 life left must leave him in the crew at exactly
        // 1 life.
        Ship.DamageHull(blast, 0.5f, 20);
        Assert.True(InCrew(lucky));
        Assert.Equal(1f, lucky.STATS.LIFE);
    }

    [Fact]
    public void TheCaptainGrapplesFromTheIslandToOurShipAndBack()
    {
        Pirate cap = NewGame();
        BuildDeck(-18, -13, -7, 1);
        cap.path = null;
        // Clearing the path keeps an earlier walk from pulling him off the island centre.
        cap.prefab.transform.position = Ship.IslandCenter(0.03f);

        Click(new Vector3(-15f, -6.3f, 0f), "click");
        Program.Command("wait 6");
        // Boarding must parent the captain to the ship, and he must land within half a unit of the
        // deck's x = -18 to -13.
        Assert.Same(Ship.transform, cap.prefab.transform.parent);
        Assert.InRange(cap.prefab.transform.position.x, -18.5f, -12.5f);

        Click(new Vector3(10f, -5.5f, 0f), "click");
        Program.Command("wait 6");
        // Back on the island he must be unparented again.
        Assert.Null(cap.prefab.transform.parent);
        Assert.True(cap.prefab.transform.position.x > 0f);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void AWalkerClimbsALadderToTheUpperDeckButCannotWalkFromShipToIsland()
    {
        Pirate cap = NewGame();
        BuildDeck(-18, -11, -7, 1);
        BuildDeck(-18, -14, -4, 2);
        // Tile 23 is stacked from y = -6 to -3 at x = -13, joining the lower deck (y = -7) to the
        // upper one (y = -4).
        for (int y = -6; y <= -3; y++) Engine.instance.ConstructTile(new Vector3(-13, y, Engine.instance.Tiles[23].LAYER), 23, false, false);
        AstarPath.active.Scan();
        cap.path = null;
        // blocksimulation is set 60 seconds ahead, before the captain is moved onto the deck.
        cap.blocksimulation = Time.time + 60f;
        cap.prefab.transform.position = new Vector3(-17f, -6f, -2f);
        Program.Command("wait 1");

        // No path may lead from the deck to the island.
        Assert.False(cap.CanTravelTo(new Vector3(10f, -5.5f, 0f)));
        cap.GOTO(new Vector3(-16f, -3f, 0f));
        Assert.NotNull(cap.path);
        Program.Command("wait 5");
        // The upper deck target is y = -3, and half a unit either way is accepted.
        Assert.InRange(cap.prefab.transform.position.y, -3.5f, -2.5f);
    }

    [Fact]
    public void CameraKeysHoverCardsSheetRemarksAndRename()
    {
        Pirate cap = NewGame();
        Vector3 p = cap.prefab.transform.position;
        Camera main = Engine.instance.MainCamera;
        float zoom = main.orthographicSize;
        // Q must shrink orthographicSize (zoom in), and E must grow it.
        Program.Command("key Q");
        Assert.True(main.orthographicSize < zoom);
        zoom = main.orthographicSize;
        Program.Command("key E");
        Assert.True(main.orthographicSize > zoom);
        float x = Engine.instance.CAMERA_HOLDER.transform.localPosition.x;
        Program.Command("key D");
        Program.Command("frames 10");
        Assert.True(Engine.instance.CAMERA_HOLDER.transform.localPosition.x > x);

        Pirate crab = Add("Crab", 9, 2, p + new Vector3(-3f, 0f, 0f));
        Mouse(crab.prefab.transform.position);
        // Hovering the crab must show its name on the hover card while the sheet still shows the
        // captain.
        Assert.Equal("Crab", Engine.instance.CharOverlay2.GetComponent<Overlay>().Nimi.text);
        Assert.Equal(cap.name, Engine.instance.CharSheet.GetComponent<CharSheet>().Nimi.text);

        cap.STATS.LIFE = cap.STATS.LIFE_MAX;
        Program.Command("frames 30");
        // Maps the UI element to the screen through NGUICamera, then back into the world with the
        // main camera at depth 10. The mouse command can then land over the sheet's life icon.
        Vector3 screen = Engine.instance.NGUICamera.WorldToScreenPoint(Engine.instance.CharSheet.transform.Find("CREW SHEET/life").position);
        Vector3 world = main.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 10f));
        Mouse(world);
        // At full life the remark must be this exact text.
        Assert.Equal("I am in great condition!", Engine.instance.InfoLabelCharSheet.text);
        // Resting on a weapon slot, its panel pops up to full size.
        screen = Engine.instance.NGUICamera.WorldToScreenPoint(Engine.instance.CharSheet.transform.Find("CREW SHEET/equip1").position);
        Mouse(main.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 10f)));
        Program.Command("frames 90");
        Assert.Equal(Vector3.one, Engine.instance.CharSheet.transform.Find("CREW SHEET/EQUIP INFO").localScale);

        BuildDeck(-18, -13, -7, 1);
        Program.Command("frames 10");
        Mouse(new Vector3(-15f, -7f, 0f));
        // Hovering the plank at x = -15 must place the hull overlay at x = -11, compared in whole
        // units.
        Assert.Equal(-11f, Engine.instance.HullOverlay.transform.position.x, 0);

        // Setting lastindex to the selected pirate makes OnChangeName rename the captain, both on
        // the pirate and on the sheet.
        PauseMenu.instance.lastindex = Engine.instance.selected_pirate;
        Program.Command("send Engine OnChangeName 黑胡子");
        Program.Command("frames 2");
        Assert.Equal("黑胡子", cap.name);
        Assert.Equal("黑胡子", Engine.instance.CharSheet.GetComponent<CharSheet>().Nimi.text);
        Assert.Equal(0, Host.exceptions);
    }
}
