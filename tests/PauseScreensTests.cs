/*
 * Opens pause menu screens with the same send Engine commands the buttons issue, and checks them
 * through the labels they build, read by transform path. Each test starts from NewGamePaused. Most
 * tests end by asserting that Host counted no exceptions while the screens were rebuilt. Roster
 * cards are children of PauseMenu.instance.POINT, named by the pirate's crew index. Ship parts are
 * children of the ship, named x_y_layer.
 */
using UnityEngine;
using Xunit;

/// <summary>J39–J41: the pause menu's crew roster and pirate card, the ship parts and editor, the sheet's command labels.</summary>
public class PauseScreensTests
{
    /// <summary>A new random world, the fade over, paused with Space.</summary>
    static void NewGamePaused()
    {
        Boot.Start();
        Program.Command("send STATE RestartRandomGame");
        // The six-second wait lets the fade end before Space is pressed.
        Program.Command("wait 6");
        Program.Command("key Space");
        Assert.True(Simulation.instance.pause);
    }

    static System.Collections.Generic.List<Item> Items()
    {
        var items = new System.Collections.Generic.List<Item>();
        foreach (Item i in Engine.instance.OurShipDATA.ITEMS) items.Add(i);
        return items;
    }

    static string Text(string path)
    {
        // The path is relative to the roster root; a missing path makes Find return null, and
        // GetComponent on that null then throws.
        return PauseMenu.instance.POINT.transform.Find(path).GetComponent<UILabel>().text;
    }

    [Fact]
    public void RosterSlotOpensTheCardWhereTalentPointsAITogglesAndPayAreSpent()
    {
        NewGamePaused();
        Program.Command("send Engine ShowTab \"PIRATE CREW\"");
        int cap = Engine.instance.selected_pirate;
        Assert.NotNull(PauseMenu.instance.POINT.transform.Find(cap.ToString()));
        Pirate pi = Engine.instance.OurShipDATA.Crew[cap];
        // With one talent point the boost leaves 0, and morale 10 is below the maximum that paying
        // restores.
        pi.STATS.TP = 1;
        pi.STATS.MORALE = 10;
        float str = pi.STATS.STR;
        int gold = Engine.instance.OurShipDATA.GOLD;
        int money = pi.STATS.TOTAL_MONEY;

        Program.Command("send Engine SelectCrew " + cap);
        Program.Command("send Engine Boost boost_str");
        Program.Command("send Engine ToggleAI ai.grapple");
        // Short of the salary, pay changes nothing.
        Engine.instance.OurShipDATA.GOLD = (int)pi.STATS.SALARY - 1;
        Program.Command("send Engine Pay " + cap + "_pay");
        Assert.Equal(10, pi.STATS.MORALE);
        // Restoring the gold lets the second pay go through and deduct the salary once.
        Engine.instance.OurShipDATA.GOLD = gold;
        Program.Command("send Engine Pay " + cap + "_pay");

        Assert.Equal(str + 1, pi.STATS.STR);
        Assert.Equal(0, pi.STATS.TP);
        Assert.Equal(1, pi.STATS.AI_GRAPPLE);
        Assert.Equal(gold - (int)pi.STATS.SALARY, Engine.instance.OurShipDATA.GOLD);
        Assert.Equal(pi.STATS.MORALE_MAX, pi.STATS.MORALE);
        Assert.Equal(money + (int)pi.STATS.SALARY, pi.STATS.TOTAL_MONEY);
        // The card is rebuilt after each change: STR is shown truncated to an int, and the AI
        // toggle is shown in colour markup.
        Assert.Equal(((int)pi.STATS.STR).ToString(), Text(cap + "/stat_STR/txt_value"));
        Assert.Equal("[55FF55]YES", Text(cap + "/ai.grapple/INFO"));
        // No talent point left: the rebuilt card has no boost buttons.
        Assert.Null(PauseMenu.instance.POINT.transform.Find(cap + "/boost_str"));
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void EquipSlotsListOwnedItemsAndSwapTheHeldOneBackIntoTheShipsItems()
    {
        NewGamePaused();
        int cap = Engine.instance.selected_pirate;
        Pirate pi = Engine.instance.OurShipDATA.Crew[cap];
        int held = pi.STATS.EQUIP1;
        // Owned as the shop leaves them: a weapon in Equips.ITEMS, a stack of two passive items.
        int sword = Engine.instance.Equips.GenerateWeapon(true, 1, 0, 0);
        Item charm = new Item { index = 5, category = "passive", amount = 2 };
        Engine.instance.OurShipDATA.ITEMS.Add(new Item { index = sword, category = "wep", amount = 1 });
        Engine.instance.OurShipDATA.ITEMS.Add(charm);
        // The list of items for the melee slot is built under ITEM_POINTER of STATE.MeleeEquip.
        Transform pointer = STATE.instance.MeleeEquip.transform.Find("ITEM_POINTER");

        Program.Command("send Engine SelectCrew " + cap);
        Program.Command("send Engine EquipSlot " + cap + "_1");
        // The rows are named by their index in the ship's ITEMS.
        Assert.NotNull(pointer.Find((Engine.instance.OurShipDATA.ITEMS.size - 2).ToString()));
        Assert.Null(pointer.Find((Engine.instance.OurShipDATA.ITEMS.size - 1).ToString()));
        Program.Command("send Engine EquipItem " + (Engine.instance.OurShipDATA.ITEMS.size - 2));

        Assert.Equal(sword, pi.STATS.EQUIP1);
        // The swap puts the previously held weapon back into the ship's items and takes the sword
        // out of them.
        Assert.Contains(Items(), i => i.category == "wep" && i.index == held);
        Assert.DoesNotContain(Items(), i => i.category == "wep" && i.index == sword);
        Assert.Equal(Engine.instance.Equips.ITEMS[sword].WEAPON_NAME.ToUpper(), Text(cap + "/" + cap + "_1/NAME"));

        // A passive item goes into Equips.ITEMS; the card names it through PassiveID.
        Program.Command("send Engine EquipSlot " + cap + "_3");
        // The swap changed ITEMS, so the charm's index is looked up afresh; equipping one from the
        // stack of two leaves one.
        Program.Command("send Engine EquipItem " + Items().IndexOf(charm));
        Assert.Equal(5, pi.STATS.PassiveID());
        Assert.Equal(1, charm.amount);
        Assert.Equal(Engine.instance.Equips.PassiveItems[5].TAG.ToUpper(), Text(cap + "/" + cap + "_3/NAME"));
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void ShipEditorPlacesAPickedPartRotatesItAndRemovesItWithRefund()
    {
        NewGamePaused();
        Program.Command("send Engine ShowTab \"SHIP SYSTEM\"");
        Item hull = Items().Find(i => i.category == "tiles" && i.index == 1);
        int owned = hull.amount;
        // The hull tile, index 1, has a row in the part list.
        Assert.NotNull(STATE.instance.SHIPITEMPOINTER.transform.Find("1"));

        Program.Command("send Engine SelectTile 1");
        // Mouse positions are ship grid cells; each click places one plank named x_y_0 and takes
        // one from the owned stack.
        Program.Command("mouse -17 -7");
        Program.Command("click");
        Program.Command("mouse -16 -7");
        Program.Command("click");
        Transform part = Engine.instance.OurShip.transform.Find("-17_-7_0");
        Assert.NotNull(part);
        Assert.NotNull(Engine.instance.OurShip.transform.Find("-16_-7_0"));
        Assert.Equal(owned - 2, hull.amount);

        // Clicking a placed part turns it.
        Program.Command("mouse -17 -7");
        Program.Command("click");
        // The rotation is compared to one decimal place.
        Assert.Equal(90f, part.eulerAngles.z, 1);

        // A right click at the same cell removes the part and refunds one: two placed, one
        // returned, so owned - 1 remain.
        Program.Command("rclick");
        Assert.Null(Engine.instance.OurShip.transform.Find("-17_-7_0"));
        Assert.Equal(owned - 1, hull.amount);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void ShipEditorRefusesAFifthSailAndAFloatingItemAndPutsFoodIntoABarrel()
    {
        NewGamePaused();
        // L+P supplies the parts that the builds below use.
        Program.Command("key L+P");
        Program.Command("send Engine ShowTab \"SHIP SYSTEM\"");
        Program.Command("send Engine SelectTile 1");
        // Six planks go down in a row at y -7, from x -18 to -13.
        foreach (int x in new[] { -17, -16, -15, -14, -13, -18 })
        {
            Program.Command("mouse " + x + " -7");
            Program.Command("click");
        }
        // Tiles 10 and 16 are placed ten times in all along y -6; SailsAmount stops at 4, and the
        // cell at x -14 stays empty.
        foreach (int tile in new[] { 10, 16 })
        {
            Program.Command("send Engine SelectTile " + tile);
            for (int x = -18; x <= -14; x++)
            {
                Program.Command("mouse " + x + " -6");
                Program.Command("click");
            }
        }
        Assert.Equal(4, Engine.instance.SailsAmount());
        Assert.Null(Engine.instance.OurShip.transform.Find("-14_-6_-1"));

        Program.Command("send Engine SelectCategory special");
        Program.Command("send Engine SelectTile 11");
        // At -17 -8, below the plank row, the barrel is refused; at -13 -6, above the plank at -13
        // -7, it is placed with no food.
        Program.Command("mouse -17 -8");
        Program.Command("click");
        Assert.Null(Engine.instance.OurShip.transform.Find("-17_-8_-1"));
        Program.Command("mouse -13 -6");
        Program.Command("click");
        ShipItemData barrel = Engine.instance.OurShip.transform.Find("-13_-6_-1").GetComponent<ShipItemData>();
        Assert.Equal(0, barrel.FOOD);

        Program.Command("send Engine SelectCategory food");
        Assert.NotNull(STATE.instance.SHIPITEMPOINTER.transform.Find("33"));
        Program.Command("send Engine SelectTile 33");
        // The click reuses the last mouse cell, which holds the barrel: food tile 33 fills it to 6
        // and is recorded as FOODSTOCK 33.
        Program.Command("click");
        Assert.Equal(6, barrel.FOOD);
        Assert.Equal(33, barrel.FOODSTOCK);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void CharacterSheetLabelsTheCommandsOfThePiratesGroup()
    {
        NewGamePaused();
        int cap = Engine.instance.selected_pirate;
        // The selected pirate's sheet shows a grapple command in the first slot and - in the
        // second.
        Assert.Equal("抓钩", UICommands.instance.Commands[0].text);
        Assert.Equal("grapple", UICommands.instance.Commands[0].transform.parent.name);
        Assert.Equal("-", UICommands.instance.Commands[1].text);

        // A cook's sheet.
        Engine.instance.OurShipDATA.Crew[cap].STATS.GROUP = 3;
        Engine.instance.OurShipDATA.ShowFullCharCard(cap);
        // The group is put back at once; the labels keep the group 3 commands because the card is
        // not rebuilt again.
        Engine.instance.OurShipDATA.Crew[cap].STATS.GROUP = 10;
        Assert.Equal("烹饪", UICommands.instance.Commands[1].text);
        Assert.Equal("cook", UICommands.instance.Commands[1].transform.parent.name);
        Assert.Equal("first_aid", UICommands.instance.Commands[2].transform.parent.name);
    }

    [Fact]
    public void WorldMapSightAddsTheMapSkillsOfTheRoster()
    {
        NewGamePaused();
        int cap = Engine.instance.selected_pirate;
        // The skill goes to a crew member other than index 0.
        Assert.NotEqual(0, cap);
        Engine.instance.OurShipDATA.Crew[cap].STATS.AddSkill("MAP AWARENESS", 3);

        // With 3 levels, max is 35 + 15 = 50, so the ring tweens to 50 / 6, about 8.33, which is
        // matched within 0.01.
        Program.Command("send Engine ShowTab \"WORLD MAP\"");

        // The sight ring on our marker tweens to max/6, max = 35 + 5 per level.
        Assert.Contains(PauseMenu.instance.POINT2.GetComponentsInChildren<TweenScale>(), t => Mathf.Abs(t.to.x - 50f / 6f) < 0.01f);
    }
}
