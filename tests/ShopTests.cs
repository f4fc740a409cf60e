using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Boot;

/// <summary>J37–J38: the town shop of Simulation, opened by pausing near a merchant, and the ShopSystem list opened from a shop's sign.</summary>
public class ShopTests
{
    /// <summary>A new random world, the fade over: the captain's ship lies at the home town. Prices at their
    /// base: the captain's trade skill, which some classes bring, set to none.</summary>
    static void NewGame()
    {
        Boot.Start();
        Program.Command("send STATE RestartRandomGame");
        Program.Command("wait 6");
        Captain.STATS.AddSkill("MERCHANT", 0);
    }

    /// <summary>Puts the captain beside the town's merchant of that kind (the walk there is J22's) and lets the clock tick.
    /// The island's hostile animals go first (the fight is J25's): no shop while enemies are about.</summary>
    static void StandBy(string kind)
    {
        Pirate captain = Captain, merchant = null;
        for (int i = Ship.Crew.size - 1; i >= 0; i--)
        {
            if (Ship.Crew[i].STATS.ABILITY1 == "Merchant" && Ship.Crew[i].STATS.ABILITY2 == kind) merchant = Ship.Crew[i];
            if (Ship.Crew[i].STATS.TEAM == 2 && !Engine.instance.Pirates[Ship.Crew[i].prefab_index].passive) Ship.KillPirate(Ship.Crew[i]);
        }
        // Set down there as a player's order leaves him: his walk dropped, the simulation's own orders held off.
        captain.prefab.transform.position = merchant.prefab.transform.position;
        captain.path = null;
        captain.blocksimulation = Time.time + 60;
        Program.Command("wait 2");
        Assert.Equal(kind, Simulation.instance.selected_shop);
    }

    /// <summary>The names of the town shop's row buttons, as ShopBuy/ShopSell name them (kind_category_index_price).</summary>
    static List<string> Buttons()
    {
        var names = new List<string>();
        foreach (Transform entry in GameObject.Find("SHOP.POINT").transform.Find("POINT"))
            names.Add(entry.Find("BUY").GetChild(0).name);
        return names;
    }

    static int Price(string button)
    {
        return int.Parse(button.Split('_')[3]);
    }

    static ShopActivator Sign(string kind)
    {
        return Engine.instance.shop_activators.Find(a => a.data.StartsWith(kind));
    }

    static void ClickAt(Vector3 p)
    {
        Program.Command("mouse " + p.x + " " + p.y);
        Program.Command("click");
    }

    [Fact]
    public void AMerchantBesideTheCaptainLightsTheHintAndThePauseOpensHisShopWhereRowsBuyAndSell()
    {
        NewGame();
        StandBy("Weapon");
        Assert.Equal(Vector3.one, GameObject.Find("SHOP.INFO").transform.localScale);
        Program.Command("key Space");
        Assert.Equal(Vector3.one, GameObject.Find("SHOP.POINT").transform.localScale);
        // The stock is drawn: two rows, each a melee (buy_wep) or ranged (buy_rwep) weapon.
        string first = Buttons()[0], second = Buttons()[1];
        int gold = Ship.GOLD, items = Ship.ITEMS.size;

        Program.Command("send Engine ShopTransaction " + first);
        Program.Command("send Engine ShopTransaction " + second);
        Assert.Equal(gold - Price(first) - Price(second), Ship.GOLD);
        Assert.Equal(Ship.GOLD.ToString(), STATE.instance.ui_golddisplay.text);
        Assert.Equal(first.StartsWith("buy_wep_") ? "wep" : "r wep", Ship.ITEMS[items].category);
        Assert.Equal(second.StartsWith("buy_wep_") ? "wep" : "r wep", Ship.ITEMS[items + 1].category);
        Assert.Equal(Price(second), (int)Engine.instance.Equips.ITEMS[Ship.ITEMS[items + 1].index].PRICE);

        // One coin short: refused.
        Ship.GOLD = Price(second) - 1;
        Program.Command("send Engine ShopTransaction " + second);
        Assert.Equal(Price(second) - 1, Ship.GOLD);
        Assert.Equal(items + 2, Ship.ITEMS.size);

        // The sell list prices the weapon at half what was paid.
        Program.Command("send Engine ShopSell SHOP.SELL");
        string sell = "sell_" + second.Split('_')[1] + "_" + (items + 1) + "_" + Price(second) / 2;
        Assert.Contains(sell, Buttons());
        Program.Command("send Engine ShopTransaction " + sell);
        Assert.Equal(Price(second) - 1 + Price(second) / 2, Ship.GOLD);
        Assert.Equal(items + 1, Ship.ITEMS.size);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void TavernHiresAtTheListedPriceAndAKickedHandReturnsForHireAtAPriceRebuiltFromHisWorth()
    {
        NewGame();
        StandBy("Tavern");
        Program.Command("key Space");
        string hire = Buttons()[0];
        int index = int.Parse(hire.Split('_')[2]);
        Pirate hand = Ship.Crew[index];
        float salary = hand.STATS.SALARY;
        bool banker = Engine.instance.LIBRARY.bio_past[hand.STATS.BIO_PAST].Contains("BANKER");
        Ship.GOLD = Price(hire);

        Program.Command("send Engine ShopTransaction " + hire);
        Assert.Equal(0, hand.STATS.TEAM);
        Assert.Equal(0, Ship.GOLD);
        Assert.Equal(banker ? salary : salary / 2f, hand.STATS.SALARY);
        Assert.DoesNotContain(hire, Buttons());

        // Kicking lists our hands but never the captain.
        Program.Command("send Engine ShopSell SHOP.SELL");
        string kick = "sell_tavern_" + index;
        Assert.Equal(new List<string> { kick }, Buttons());
        Program.Command("send Engine ShopTransaction " + kick);
        Assert.Equal(3, hand.STATS.TEAM);
        Assert.Equal(9, hand.STATS.GROUP);
        Assert.Equal((int)(hand.STATS.EXP() * 2) + hand.STATS.ABILITIES.Count * 100, hand.STATS.SALARY);
        Assert.Empty(Buttons());
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void SellListShowsTwentyThreeEntriesAPageAndMerchantSkillRaisesWhatASaleFetches()
    {
        NewGame();
        Program.Command("key L+P");
        StandBy("Food");
        Program.Command("key Space");
        Program.Command("send Engine ShopSell SHOP.SELL");
        Transform point = GameObject.Find("SHOP.POINT").transform.Find("POINT");
        Assert.Equal(24, point.childCount);
        Assert.Equal("SHOP_NEXT(Clone)", point.GetChild(23).name);

        // Later pages hold 22 beside the back button: the third starts at entry 45.
        Program.Command("send Engine SellPage buy");
        Assert.Equal("SHOP_PREV(Clone)", point.GetChild(0).name);
        Assert.StartsWith("sell_tile_23_", Buttons()[1]);
        Assert.StartsWith("sell_tile_44_", Buttons()[22]);
        Program.Command("send Engine SellPage buy");
        Assert.StartsWith("sell_tile_45_", Buttons()[1]);
        Program.Command("send Engine PrewPage buy");
        Program.Command("send Engine PrewPage buy");
        Assert.StartsWith("sell_tile_0_", Buttons()[0]);

        // Two MERCHANT levels in the crew: 5% more a level on the listed price.
        Captain.STATS.AddSkill("MERCHANT", 2);
        Program.Command("send Engine ShopSell SHOP.SELL");
        string sell = Buttons().Find(b => Price(b) >= 20);
        int gold = Ship.GOLD;
        Program.Command("send Engine ShopTransaction " + sell);
        Assert.Equal(gold + Price(sell) + (int)(Price(sell) / 100f * 10), Ship.GOLD);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void AShopSignOpensTheListWhoseRowsBuySellAndScrollAndASecondClickClosesIt()
    {
        NewGame();
        // The captain's trade skill lowers the prices shown, and what is paid.
        Captain.STATS.AddSkill("MERCHANT", 4);
        ShopActivator sign = Sign("weapon_shop");
        ClickAt(sign.transform.position);
        Assert.True(sign.open);
        Assert.Equal(1, Engine.instance.Opens());
        Assert.Equal(Vector3.one, ShopSystem.instance.transform.localScale);
        Assert.Equal("BUY", ShopSystem.instance.INFO.text);
        Assert.Equal(sign.data.Split(new[] { '<' }, System.StringSplitOptions.RemoveEmptyEntries).Length - 1, ShopSystem.instance.ShopItems.Count);
        Program.Command("wait 1");

        ShopItem row = ShopSystem.instance.ShopItems[0];
        int gold = Ship.GOLD, items = Ship.ITEMS.size, price = int.Parse(row.PRICE.text);
        ClickAt(row.BUY.transform.position);
        Assert.Equal(gold - price, Ship.GOLD);
        Assert.Equal(items + 1, Ship.ITEMS.size);
        ShopItem ranged = ShopSystem.instance.ShopItems.Find(r => Engine.instance.Equips.RangedWeapons.Exists(w => w.TAG == r.INFO.text));
        int shown = int.Parse(ranged.PRICE.text);
        ClickAt(ranged.BUY.transform.position);
        Assert.Equal(gold - price - shown, Ship.GOLD);

        // Dragging the background 4 up scrolls the rows 1.5 times the travel after the first step.
        float y = row.transform.position.y;
        Vector3 back = ShopSystem.instance.BACK.transform.position;
        Program.Command("drag " + (back.x - 5) + " " + (back.y - 4) + " " + (back.x - 5) + " " + back.y);
        Assert.Equal(y + 5.4f, row.transform.position.y, 2);

        Program.Command("send ShopSystem OpenShopSell SELL");
        Program.Command("wait 1");
        Assert.Equal("出售", ShopSystem.instance.INFO.text);
        ShopItem bought = ShopSystem.instance.ShopItems[items];
        int sale = int.Parse(bought.PRICE.text);
        ClickAt(bought.BUY.transform.position);
        Assert.Equal(gold - price - shown + sale, Ship.GOLD);
        Assert.Equal(items + 1, Ship.ITEMS.size);

        ClickAt(sign.transform.position);
        Assert.False(sign.open);
        Assert.Equal(0, Engine.instance.Opens());
        Assert.True(ShopSystem.instance.transform.localScale.x < 0.01f);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void TheListHiresKicksAndStacksGoodsAndOnlyTheLastSignClickedStaysOpen()
    {
        NewGame();
        ShopActivator tavern = Sign("tavern_shop"), food = Sign("food_shop");
        ClickAt(tavern.transform.position);
        Assert.Equal("雇佣", ShopSystem.instance.INFO.text);
        Program.Command("wait 1");
        ShopItem row = ShopSystem.instance.ShopItems[0];
        Pirate hand = Ship.Crew[int.Parse(row.name)];
        float salary = hand.STATS.SALARY;
        int listed = ShopSystem.instance.ShopItems.Count;
        Ship.GOLD = (int)salary;
        ClickAt(row.BUY.transform.position);
        Assert.Equal(0, hand.STATS.TEAM);
        Assert.Equal(salary / (hand.STATS.HasAbility("贪婪") ? 2.5f : 3.5f), hand.STATS.SALARY);
        Assert.Equal(listed - 1, ShopSystem.instance.ShopItems.Count);

        // Broke now: the next hand stays in the tavern.
        Program.Command("wait 1");
        Pirate next = Ship.Crew[int.Parse(ShopSystem.instance.ShopItems[0].name)];
        ClickAt(ShopSystem.instance.ShopItems[0].BUY.transform.position);
        Assert.Equal(3, next.STATS.TEAM);

        // Two of us: the kick list holds the hand alone, never the captain.
        Program.Command("send ShopSystem OpenShopSell SELL");
        Assert.Equal("踢走", ShopSystem.instance.INFO.text);
        Assert.Single(ShopSystem.instance.ShopItems);
        Program.Command("wait 1");
        ClickAt(ShopSystem.instance.ShopItems[0].BUY.transform.position);
        Assert.Equal(3, hand.STATS.TEAM);
        Assert.Empty(ShopSystem.instance.ShopItems);

        // Another sign closes the tavern; its goods stack in one entry.
        ClickAt(food.transform.position);
        Assert.False(tavern.open);
        Assert.True(food.open);
        Program.Command("wait 1");
        row = ShopSystem.instance.ShopItems[0];
        Ship.GOLD = 1000;
        int items = Ship.ITEMS.size;
        ClickAt(row.BUY.transform.position);
        ClickAt(row.BUY.transform.position);
        Item goods = Ship.ITEMS[Ship.ITEMS.size - 1];
        Assert.Equal(items + 1, Ship.ITEMS.size);
        Assert.Equal(2, goods.amount);
        Assert.Equal(row.INFO.text, Engine.instance.Tiles[goods.index].NAME);
        Assert.Equal(0, Host.exceptions);
    }

    [Fact]
    public void TheCaptainOfAContinuedTownIsLeftOffTheKickList()
    {
        // A story game without the drunk sailor, saved and continued: the captain comes first in the crew.
        Boot.Start();
        Program.Command("send STATE SelectSlot 1");
        Program.Command("send STATE StartNewGame");
        Program.Command("send STATE StartNewGame");
        foreach (string a in new[] { "1", "1", "1", "1", "2", "1", "1", "1", "1" }) Program.Command("send STORY Answer answer" + a);
        Program.Command("wait 8");
        STATE playing = STATE.instance;
        Simulation.instance.PauseManual();
        Program.Command("send STATE ReturnToMainMenu");
        for (int i = 0; i < 60 && STATE.instance == playing; i++) Program.Command("frames 10");
        Program.Command("send STATE SelectSlot 1");
        Program.Command("send STATE ContinueGame");
        Program.Command("wait 8");
        Assert.Equal(STATE.instance.captain_name, Ship.Crew[0].name);

        // A tavern hand hired, then the kick list opened with its button.
        ClickAt(Sign("tavern_shop").transform.position);
        Program.Command("wait 1");
        Pirate hand = Ship.Crew[int.Parse(ShopSystem.instance.ShopItems[0].name)];
        Ship.GOLD = (int)hand.STATS.SALARY;
        ClickAt(ShopSystem.instance.ShopItems[0].BUY.transform.position);
        Program.Command("send ShopSystem OpenShopSell SELL");
        Assert.Equal("踢走", ShopSystem.instance.INFO.text);
        Assert.Equal(hand.name, Assert.Single(ShopSystem.instance.ShopItems).INFO.text);
    }
}
