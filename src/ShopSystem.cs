/*
 * Builds and runs an in-game shop panel. It turns a '<'-separated stock string, or the ship's own
 * inventory and crew, into scrollable rows, then handles clicks that buy, sell, hire or dismiss.
 * OpenShop and OpenShopSell each destroy the current rows and rebuild them. TAG, which is set only
 * when a buy list is built, decides whether the sell view shows crew or items. While any shop
 * activator is open, Update hands each frame to ShopBuyLogic, which raycasts the mouse, sends a
 * click on a row's BUY collider to a handler chosen by the INFO label's text, and scrolls the rows
 * on drag.
 */
using System.Collections.Generic;
using System;
using System.Security.Cryptography;

using UnityEngine;

/// <summary>
/// A Unity component that owns the shop rows as child objects and keeps them in ShopItems, so the
/// rows can be destroyed, scrolled and looked up by click.
/// </summary>
public class ShopSystem
	: MonoBehaviour
{
#pragma warning disable
	/// <summary>
	/// Singleton reference, assigned in Start, so it is null until this component's Start has run.
	/// </summary>
	public static
		ShopSystem instance;
#pragma warning restore
    /// <summary>
    /// Gold label; ShopBuyLogic rewrites its text every frame, and its TweenScale component is
    /// replayed after each trade.
    /// </summary>
    public UILabel OWN_GOLD;

    public GameObject BACK; // повторение прокрутки фона

    /// <summary>
    /// Every prefab clone must carry a ShopItem and a TweenPosition component, because the list
    /// builders fetch both from each clone.
    /// </summary>
    public GameObject ShopItemPrefab; // пункты магазина

    public GameObject ShopOwnItemPrefab; // пункты владений

    public GameObject PiratePrefab;

    public GameObject OwnPiratePrefab;

    public // местный ассортимент
		List<ShopItem> ShopItems = new List<ShopItem>();

#pragma warning disable
    /// <summary>
    /// Its text is both the panel heading and the mode switch: ShopBuyLogic compares it with "出售",
    /// "踢走" and "雇佣" to choose which handler a click goes to.
    /// </summary>
    public UILabel INFO;
#pragma warning restore

    /// <summary>
    /// Shop kind taken from the first segment of the stock string. ShopOwnList and TryToBuy read
    /// it, so OpenShopSell depends on an earlier OpenShop having set it.
    /// </summary>
    internal string TAG;

    /// <summary>
    /// Last mouse hit point used as the drag anchor; firsted marks that the anchor was taken for
    /// the current press on the background.
    /// </summary>
    Vector3 first;
    bool firsted;

    // Use this for initialization
    void Start()
	{
		// Assigned here rather than in Awake, so other components' Awake code cannot rely on it.
		instance = this;
	}

    /// <summary>
    /// Rebuilds the buy view from a string such as "weapon_shop&lt;3&lt;1003&lt;": the shop kind
    /// first, then item ids, or just "tavern_shop&lt;" for hiring.
    /// </summary>
    public void OpenShop(string Items)
    {
        ClearCurrentItems();
        ShopBuyList(Items);
	}

    public void OpenShopSell()
    {
        ClearCurrentItems();
        ShopOwnList();
    }

    /// <summary>
    /// Destroys each row's GameObject before emptying the list, so no row outlives its entry.
    /// </summary>
    void ClearCurrentItems()
    {
        for (int i = 0; i < ShopItems.Count; i++)
        {
            GameObject.Destroy(ShopItems[i].gameObject);
        }
        ShopItems.Clear();
    }

    /// <summary>
    /// Sets INFO and TAG from the first segment, then creates one row per item id, or one per crew
    /// member available for hire in the tavern.
    /// </summary>
    void ShopBuyList(string Items)
    {
        // With RemoveEmptyEntries, "weapon_shop<3<1003<" becomes ["weapon_shop","3","1003"]. The
        // string must have at least one non-empty segment, because index 0 is read right away.
        string[] cut_item = Items.Split(new char[] { '<' }, StringSplitOptions.RemoveEmptyEntries);
        
        // Any other tag leaves INFO with its previous text, which still decides the click mode
        // later.
        if (cut_item[0] == "weapon_shop" ||
            cut_item[0] == "food_shop" ||
            cut_item[0] == "goods_shop" ||
            cut_item[0] == "ships_shop")
            INFO.text = "BUY";
        if (cut_item[0] == "tavern_shop")
            INFO.text = "雇佣";
        TAG = cut_item[0];

        if (TAG == "tavern_shop")
        {
            int cur = 0;
            // Crew whose TEAM is 3 are the members offered for hire; TryToKick sets TEAM to 3 and
            // the hire handler sets it back to 0.
            for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
            {
                if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 3)
                {
                    GameObject ShopItem_ = GameObject.Instantiate(PiratePrefab) as GameObject;
                    ShopItem_.transform.parent = this.transform;
                    ShopItem_.transform.localPosition = Vector3.zero;
                    ShopItem_.transform.localScale = new Vector3(1, 1, 1);

                    ShopItem ShopItemChef_ = ShopItem_.GetComponent<ShopItem>();
                    // Setting a component's name renames its GameObject. The crew index stored
                    // here is parsed back by ShopBuyLogic and passed to TryToBuy as data1.
                    ShopItemChef_.name = i.ToString();
                    
                    TweenPosition TWEEN = ShopItem_.GetComponent<TweenPosition>();
                    // cur counts only the rows actually shown, so rows stack two units apart (0,
                    // -2, -4, …) without gaps for skipped crew.
                    TWEEN.to = Vector3.zero + new Vector3(0, -2 * cur, 0);
                    TWEEN.Play(true);

                    ShopItemChef_.INFO.text = Engine.instance.OurShipDATA.Crew[i].name;
                    // Salary is a float and is truncated for display, so 42.9 shows as "42".
                    ShopItemChef_.PRICE.text = ((int)Engine.instance.OurShipDATA.Crew[i].STATS.SALARY).ToString();
                    ShopItemChef_.DESC1.text = "LV " + Engine.instance.OurShipDATA.Crew[i].STATS.AGE + "\n" + Engine.instance.ClassNames[Engine.instance.OurShipDATA.Crew[i].STATS.BASE_GROUP];
                    ShopItemChef_.DESC2.text = Engine.instance.OurShipDATA.Crew[i].STATS.ABILITY1 + "\n" + Engine.instance.OurShipDATA.Crew[i].STATS.ABILITY2;
                    cur++;

                    ShopItems.Add(ShopItemChef_);
                }
            }
        }
        else
        {
            // Starts at 1 to skip the shop kind; row i is placed at y = -2·(i-1), so the first
            // item sits at zero.
            for (int i = 1; i < cut_item.Length; i++)
            {
                GameObject item = GameObject.Instantiate(ShopItemPrefab) as GameObject;
                item.transform.parent = this.transform;
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = new Vector3(1, 1, 1);

                ShopItem sh_item = item.GetComponent<ShopItem>();

                TweenPosition TWEEN = item.GetComponent<TweenPosition>();
                TWEEN.to = Vector3.zero + new Vector3(0, -2 * (i - 1), 0);
                TWEEN.Play(true);

                if (cut_item[0] == "weapon_shop")
                {
                    // Ids of 1000 and above select ranged weapons after subtracting 1000, so
                    // "1003" shows RangedWeapons[3]; lower ids index Weapons directly.
                    if (int.Parse(cut_item[i]) >= 1000)
                    {
                        // Shown speed is (35 − 3·DELAY)/10, so a DELAY of 5 gives (35 − 15)/10 =
                        // 2.00.
                        float attack_speed = (35 - (Engine.instance.Equips.RangedWeapons[int.Parse(cut_item[i]) - 1000].DELAY[0] * 3)) / 10.0f;

                        sh_item.INFO.text = Engine.instance.Equips.RangedWeapons[int.Parse(cut_item[i]) - 1000].TAG;
                        sh_item.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.RangedWeapons[int.Parse(cut_item[i]) - 1000].COST).ToString();
                        // "[FFFF35]…[-]" is NGUI colour markup around each value. Range is divided
                        // by 100, so a RANGE of 250 shows as "2.50".
                        sh_item.DESC1.text = "伤害 [" + "FFFF35" + "]" + Engine.instance.Equips.RangedWeapons[int.Parse(cut_item[i]) - 1000].DAMAGE[0] + "[-]" +
                                                 "\n射程 [" + "FFFF35" + "]" + string.Format("{0:0.00}", Engine.instance.Equips.RangedWeapons[int.Parse(cut_item[i]) - 1000].RANGE[0] / 100.0f) + "[-]";
                        sh_item.DESC2.text =     "速度 [" + "FFFF35" + "]" + string.Format("{0:0.00}", attack_speed) + "[-]" +
                                                 "\n敲打 [" + "FFFF35" + "]" + string.Format("{0:0.00}", Engine.instance.Equips.RangedWeapons[int.Parse(cut_item[i]) - 1000].KNOK[0] / 100.0f) + "[-]";
                    }
                    else
                    {
                        float attack_speed = (35 - (Engine.instance.Equips.Weapons[int.Parse(cut_item[i])].DELAY[0] * 3)) / 10.0f;

                        sh_item.INFO.text = Engine.instance.Equips.Weapons[int.Parse(cut_item[i])].TAG;
                        sh_item.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.Weapons[int.Parse(cut_item[i])].COST).ToString();
                        sh_item.DESC1.text = "伤害 [" + "FFFF35" + "]" + Engine.instance.Equips.Weapons[int.Parse(cut_item[i])].DAMAGE[0] + "[-]" +
                                                 "\n射程 [" + "FFFF35" + "]" + string.Format("{0:0.00}", Engine.instance.Equips.Weapons[int.Parse(cut_item[i])].RANGE[0] / 100.0f) + "[-]";
                        sh_item.DESC2.text = "速度 [" + "FFFF35" + "]" + string.Format("{0:0.00}", attack_speed) + "[-]" +
                                                 "\n敲打 [" + "FFFF35" + "]" + string.Format("{0:0.00}", Engine.instance.Equips.Weapons[int.Parse(cut_item[i])].KNOK[0] / 100.0f) + "[-]";
                    }
                }
                else if (cut_item[0] == "food_shop")
                {
                    // Food, goods and ship ids all index the shared Tiles list; only food shows a
                    // second stat.
                    sh_item.INFO.text = Engine.instance.Tiles[int.Parse(cut_item[i])].NAME;
                    sh_item.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[int.Parse(cut_item[i])].COST).ToString();
                    sh_item.DESC1.text = "食物价值 [" + "FFFF35" + "]" + Engine.instance.Tiles[int.Parse(cut_item[i])].FOOD + "[-]";
                    sh_item.DESC2.text = string.Empty;
                }
                else if (cut_item[0] == "goods_shop")
                {
                    sh_item.INFO.text = Engine.instance.Tiles[int.Parse(cut_item[i])].NAME;
                    sh_item.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[int.Parse(cut_item[i])].COST).ToString();
                    sh_item.DESC1.text = string.Empty;
                    sh_item.DESC2.text = string.Empty;
                }
                else if (cut_item[0] == "ships_shop")
                {
                    sh_item.INFO.text = Engine.instance.Tiles[int.Parse(cut_item[i])].NAME;
                    sh_item.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[int.Parse(cut_item[i])].COST).ToString();
                    sh_item.DESC1.text = string.Empty;
                    sh_item.DESC2.text = string.Empty;
                }

                // Buy rows keep their prefab name, which is why TryToBuy gets 0 for data1 outside
                // the tavern.
                ShopItems.Add(sh_item);
            }
        }

    }

    /// <summary>
    /// Builds the sell view. In the tavern it lists the current crew who can be dismissed; in any
    /// other shop it lists the ship's ITEMS entries. It relies on TAG from the last buy list.
    /// </summary>
    void ShopOwnList()
    {
        INFO.text = "出售";
        if (TAG == "tavern_shop")
            INFO.text = "踢走";
        if (TAG == "tavern_shop")
        {
            int cur = 0;
            // Rows are built only when this count is above 1. Because of the pirates > cur + 1
            // test, at most pirates − 1 rows appear; with 3 it stops after two.
            int pirates = Engine.instance.OurShipDATA.Pirates(0);
            if (pirates > 1)
            {
                for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
                {
                    // Only TEAM 0 members are listed, and the member whose name matches
                    // STATE.instance.captain_name is always skipped.
                    if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 && pirates > cur + 1 && STATE.instance.captain_name != Engine.instance.OurShipDATA.Crew[i].name)
                    {
                        GameObject ShopItem_ = GameObject.Instantiate(OwnPiratePrefab) as GameObject;
                        ShopItem_.transform.parent = this.transform;
                        ShopItem_.transform.name = i.ToString();
                        ShopItem_.transform.localPosition = Vector3.zero;
                        ShopItem_.transform.localScale = new Vector3(1, 1, 1);

                        ShopItem ShopItemChef_ = ShopItem_.GetComponent<ShopItem>();
                        // The row name is the crew index, which ShopBuyLogic passes to TryToKick.
                        ShopItemChef_.name = i.ToString();

                        TweenPosition TWEEN = ShopItem_.GetComponent<TweenPosition>();
                        TWEEN.to = Vector3.zero + new Vector3(0, -2 * cur, 0);
                        TWEEN.Play(true);

                        ShopItemChef_.INFO.text = Engine.instance.OurShipDATA.Crew[i].name;
                        ShopItemChef_.PRICE.text = ((int)Engine.instance.OurShipDATA.Crew[i].STATS.SALARY).ToString();
                        ShopItemChef_.DESC1.text = "年龄" + Engine.instance.OurShipDATA.Crew[i].STATS.AGE + "\n" + "经验" + ((int)Engine.instance.OurShipDATA.Crew[i].STATS.EXP()).ToString();
                        ShopItemChef_.DESC2.text = Engine.instance.OurShipDATA.Crew[i].STATS.ABILITY1 + "\n" + Engine.instance.OurShipDATA.Crew[i].STATS.ABILITY2;
                        cur++;

                        ShopItems.Add(ShopItemChef_);
                    }
                }
            }
        }
        else
        {
            // One row per ITEMS entry; its name is the entry's index, which ShopBuyLogic passes to
            // TryToSell.
            for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
            {
                GameObject item = GameObject.Instantiate(ShopOwnItemPrefab) as GameObject;
                item.transform.parent = this.transform;
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = new Vector3(1, 1, 1);

                ShopItem sh_item = item.GetComponent<ShopItem>();
                sh_item.name = i.ToString();

                TweenPosition TWEEN = item.GetComponent<TweenPosition>();
                TWEEN.to = Vector3.zero + new Vector3(0, -2 * i, 0);
                TWEEN.Play(true);

                // This index points into Equips.ITEMS for weapons, into Tiles for "tiles", and
                // into PassiveItems for "passive"; any other category keeps the prefab's text but
                // is still added.
                int item_index = Engine.instance.OurShipDATA.ITEMS[i].index;
                if (Engine.instance.OurShipDATA.ITEMS[i].category == "wep" || Engine.instance.OurShipDATA.ITEMS[i].category == "r wep")
                {
                    // Name colours tell categories apart: reddish for weapons, green for tiles,
                    // blue for passive items.
                    sh_item.INFO.text = "[" + "FF8888" + "]" + Engine.instance.Equips.ITEMS[item_index].WEAPON_NAME + "[-]";
                    // Sell prices go through GetFinalShopSellPrice, while the buy list uses
                    // GetFinalShopPrice.
                    sh_item.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice((int)Engine.instance.Equips.ITEMS[item_index].PRICE).ToString();
                    sh_item.DESC1.text = "伤害 [" + "FFFF35" + "]" + ((int)Engine.instance.Equips.ITEMS[item_index].DAMAGE).ToString() + "[-]" +
                                                 "\n射程 [" + "FFFF35" + "]" + string.Format("{0:0.00}", Engine.instance.Equips.ITEMS[item_index].RANGE / 100.0f).ToString() + "[-]";
                    float attack_speed = (35 - (Engine.instance.Equips.ITEMS[item_index].DELAY * 3)) / 10.0f;
                    sh_item.DESC2.text =     "速度 [" + "FFFF35" + "]" + string.Format("{0:0.00}", attack_speed).ToString() + "[-]" +
                                                 "\n敲打 [" + "FFFF35" + "]" + string.Format("{0:0.00}", Engine.instance.Equips.ITEMS[item_index].KNOK / 100.0f).ToString() + "[-]";
                }
                else if (Engine.instance.OurShipDATA.ITEMS[i].category == "tiles")
                {
                    sh_item.INFO.text = "[" + "88FF88" + "]" + Engine.instance.Tiles[item_index].NAME + "[-]";
                    sh_item.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Tiles[item_index].COST).ToString();
                    sh_item.DESC1.text = "数量：" + Engine.instance.OurShipDATA.ITEMS[i].amount;
                    sh_item.DESC2.text = string.Empty;
                }
                else if (Engine.instance.OurShipDATA.ITEMS[i].category == "passive")
                {
                    sh_item.INFO.text = "[" + "8888FF" + "]" + Engine.instance.Equips.PassiveItems[item_index].TAG + "[-]";
                    sh_item.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Equips.PassiveItems[item_index].price).ToString();
                    sh_item.DESC1.text = "数量：" + Engine.instance.OurShipDATA.ITEMS[i].amount;
                    sh_item.DESC2.text = string.Empty;
                }

                ShopItems.Add(sh_item);
            }
        }
	}

    /// <summary>
    /// Shop input runs only when a main camera exists, at least one shop activator is open and the
    /// simulation is not paused.
    /// </summary>
    void Update()
    {
        if (Camera.main == null || Opens() == 0 || Simulation.instance.pause)
            return;

        ShopBuyLogic();
		
	}

    /// <summary>
    /// item is an index into the ship's ITEMS. One unit is sold: the price is added to GOLD, then
    /// the stack is decremented, or the entry is removed once it holds one or fewer.
    /// </summary>
    public void TryToSell(int item)
    {
        if (Engine.instance.OurShipDATA.ITEMS[item].category != "tiles")
        {
            // Passive items are priced from PassiveItems; "wep" and "r wep" entries are priced
            // from the stored Equips.ITEMS price, which TryToBuy sets to the price paid.
            if (Engine.instance.OurShipDATA.ITEMS[item].category == "passive")
                Engine.instance.OurShipDATA.GOLD += Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Equips.PassiveItems[Engine.instance.OurShipDATA.ITEMS[item].index].price);
            else Engine.instance.OurShipDATA.GOLD += Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice((int)Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.ITEMS[item].index].PRICE);
            // RemoveAt shifts every later entry down by one, so row names built before the sale no
            // longer match; the rebuild below renames them.
            if (Engine.instance.OurShipDATA.ITEMS[item].amount <= 1)
                Engine.instance.OurShipDATA.ITEMS.RemoveAt(item);
            else Engine.instance.OurShipDATA.ITEMS[item].amount -= 1;
        }
        else
        {
            Engine.instance.OurShipDATA.GOLD += Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Tiles[Engine.instance.OurShipDATA.ITEMS[item].index].COST);
            if (Engine.instance.OurShipDATA.ITEMS[item].amount <= 1)
                Engine.instance.OurShipDATA.ITEMS.RemoveAt(item);
            else Engine.instance.OurShipDATA.ITEMS[item].amount -= 1;
        }

        SFX.instance.PlaySound("click", false, Vector3.zero);

        OWN_GOLD.GetComponent<TweenScale>().Reset();
        OWN_GOLD.GetComponent<TweenScale>().Play(true);

        // Rebuilding keeps the sell rows in step with the changed ITEMS list and its shifted
        // indices.
        OpenShopSell();
    }

    /// <summary>
    /// Moves a crew member to TEAM 3, the value the tavern hire list looks for, so they can be
    /// hired again, and switches their group and emblem to 9.
    /// </summary>
    public void TryToKick(int index)
    {
		Engine.instance.OurShipDATA.Crew[index].STATS.TEAM = 3;
		Engine.instance.OurShipDATA.Crew[index].emblemtile._sprite = 9;
		Engine.instance.OurShipDATA.Crew[index].STATS.GROUP = 9;
		Engine.instance.OurShipDATA.Crew[index].emblemtile.ApplyOffset();
		// The same value is written when hiring, so both crew changes touch this field alike.
		Engine.instance.OurShipDATA.ourmaxhp = 0.1f;

        SFX.instance.PlaySound("click", false, Vector3.zero);
        OWN_GOLD.GetComponent<TweenScale>().Reset();
        OWN_GOLD.GetComponent<TweenScale>().Play(true);

        // The rebuilt list drops the member, who no longer has TEAM 0.
        OpenShopSell();

    }

    /// <summary>
    /// item is the row's displayed name and is matched against catalogue names; shop_item_slot
    /// indexes ShopItems for the button effects; data1 is a crew index, used only in the tavern.
    /// </summary>
    public void TryToBuy(string item, int shop_item_slot, int data1)
    {
		if (TAG == "weapon_shop")
		{
			// Neither weapon loop stops at a match, so every affordable weapon in either list
			// whose TAG equals the name is bought in this one call.
			for (int i = 0; i < Engine.instance.Equips.Weapons.Count; i++)
			{
                if (Engine.instance.Equips.Weapons[i].TAG == item)
                {
                    if (Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.Weapons[i].COST) <= Engine.instance.OurShipDATA.GOLD)
                    {
                        // The next line reads the last Equips.ITEMS entry as the weapon just
                        // created, so it relies on GenerateWeapon appending it.
                        Engine.instance.Equips.GenerateWeapon(true, 1, 0, i);


                        // Overwrites the new entry's price with the price paid, which TryToSell
                        // later turns into the sell price.
                        Engine.instance.Equips.ITEMS[Engine.instance.Equips.ITEMS.Count - 1].PRICE =  Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.Weapons[i].COST);

                        // Weapons are never stacked: each purchase adds its own ITEMS entry
                        // pointing at its own Equips.ITEMS instance.
                        Item T = new Item();
                        T.index = Engine.instance.Equips.ITEMS.Count - 1;
                        T.category = "wep";
                        T.amount = 1;
                        Engine.instance.OurShipDATA.ITEMS.Add(T);

                        // Gold is checked first and deducted after the item is added, so a
                        // purchase never leaves GOLD below zero.
                        Engine.instance.OurShipDATA.GOLD -= Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.Weapons[i].COST);

                        OWN_GOLD.GetComponent<TweenScale>().Reset();
                        OWN_GOLD.GetComponent<TweenScale>().Play(true);

                        // Replays the colour tween under the button's parent and the scale tween
                        // on the button itself.
                        ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Reset();
                        ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Play(true);

                        ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Reset();
                        ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Play(true);

                        SFX.instance.PlaySound("click", false, Vector3.zero);
                    }
                    
                }
            }

			// Ranged weapons follow the same steps with isRanged false and category "r wep".
			for (int i = 0; i < Engine.instance.Equips.RangedWeapons.Count; i++)
			{
				if (Engine.instance.Equips.RangedWeapons[i].TAG == item)
				{
					if (Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.RangedWeapons[i].COST) <= Engine.instance.OurShipDATA.GOLD)
                    {
						Engine.instance.Equips.GenerateWeapon(false, 1, 0, i);

                        Engine.instance.Equips.ITEMS[Engine.instance.Equips.ITEMS.Count - 1].PRICE = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.RangedWeapons[i].COST);

						Item T = new Item();
						T.index = Engine.instance.Equips.ITEMS.Count - 1;
						T.category = "r wep";
						T.amount = 1;
						Engine.instance.OurShipDATA.ITEMS.Add(T);
							
						Engine.instance.OurShipDATA.GOLD -= Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.RangedWeapons[i].COST);

                        OWN_GOLD.GetComponent<TweenScale>().Reset();
                        OWN_GOLD.GetComponent<TweenScale>().Play(true);

                        ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Reset();
                        ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Play(true);

                        ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Reset();
                        ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Play(true);

                        SFX.instance.PlaySound("click", false, Vector3.zero);
                    }
				}
			}				
		}
		else if (TAG == "food_shop" || TAG == "goods_shop" || TAG == "ships_shop")
		{
			// Food, goods and ships share Tiles, so one search serves all three shop kinds.
			for (int i = 0; i < Engine.instance.Tiles.Count; i++)
			{
				if (Engine.instance.Tiles[i].NAME == item)
				{
                    if (Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[i].COST) <= Engine.instance.OurShipDATA.GOLD)
					{
						// Tile purchases stack: an entry with the same Tiles index and category
						// "tiles" has its amount raised; otherwise a new entry with amount 1 is
						// added.
						bool found = false;
						for (int a = 0; a < Engine.instance.OurShipDATA.ITEMS.size; a++) 
						{
							if (Engine.instance.OurShipDATA.ITEMS[a].index == i && Engine.instance.OurShipDATA.ITEMS[a].category == "tiles")
							{
                                Debug.Log (Engine.instance.OurShipDATA.ITEMS[a].amount);
                                Debug.Log (Engine.instance.OurShipDATA.ITEMS[a].category);
                                Engine.instance.OurShipDATA.ITEMS[a].amount += 1;
                                found = true;
								break;
							}
						}
						if (!found)
						{
							Item T = new Item();
							T.index = i;
							T.category = "tiles";
							T.amount = 1;
							Engine.instance.OurShipDATA.ITEMS.Add(T);
						}
						
                        Engine.instance.OurShipDATA.GOLD -= Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[i].COST);

                        OWN_GOLD.GetComponent<TweenScale>().Reset();
                        OWN_GOLD.GetComponent<TweenScale>().Play(true);

                        ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Reset();
                        ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Play(true);

                        ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Reset();
                        ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Play(true);

                        SFX.instance.PlaySound("click", false, Vector3.zero);
                    }

                    // Stops at the first tile with a matching name, whether or not it could be
                    // afforded.
                    break;
				}
			}
		}
		else if (TAG == "tavern_shop")
		{
			// Only members still marked TEAM 3 can be hired, which ignores a second click on a row
			// already hired.
			if (Engine.instance.OurShipDATA.Crew[data1].STATS.TEAM == 3)
			{
                if (Engine.instance.OurShipDATA.Crew[data1].STATS.SALARY <= Engine.instance.OurShipDATA.GOLD)
                {
                    // Compares against the float salary but deducts it truncated, so a salary of
                    // 70.8 costs 70.
                    Engine.instance.OurShipDATA.GOLD -= (int)Engine.instance.OurShipDATA.Crew[data1].STATS.SALARY;
                    Engine.instance.OurShipDATA.Crew[data1].STATS.TEAM = 0;
                    // After hiring, salary drops to a fraction of the hiring price: 70 becomes 28
                    // with the "贪婪" ability and 20 without.
                    if (Engine.instance.OurShipDATA.Crew[data1].STATS.HasAbility("贪婪"))
                        Engine.instance.OurShipDATA.Crew[data1].STATS.SALARY = Engine.instance.OurShipDATA.Crew[data1].STATS.SALARY / 2.5f;
                    else Engine.instance.OurShipDATA.Crew[data1].STATS.SALARY = Engine.instance.OurShipDATA.Crew[data1].STATS.SALARY / 3.5f;
                    Engine.instance.OurShipDATA.Crew[data1].STATS.BOUNDTO = Vector3.zero;
                    Engine.instance.OurShipDATA.Crew[data1].STATS.BOUNDTO_RANGE = 0;
                    // Clears the member's bound area and sends them to the island centre, clearing
                    // goingto before GOTO and setting it to the target afterwards.
                    Vector3 tp = Engine.instance.OurShipDATA.IslandCenter();
                    Engine.instance.OurShipDATA.Crew[data1].goingto = Vector3.zero;
                    Engine.instance.OurShipDATA.Crew[data1].GOTO(tp);
                    Engine.instance.OurShipDATA.Crew[data1].goingto = tp;
                    Engine.instance.OurShipDATA.Crew[data1].block_randompath = true;
                    // Restores the member's base group and matching emblem sprite, undoing the
                    // group 9 that TryToKick sets.
                    Engine.instance.OurShipDATA.Crew[data1].STATS.GROUP = Engine.instance.OurShipDATA.Crew[data1].STATS.BASE_GROUP;
                    Engine.instance.OurShipDATA.Crew[data1].emblemtile._sprite = Engine.instance.OurShipDATA.Crew[data1].STATS.GROUP;
                    Engine.instance.OurShipDATA.Crew[data1].emblemtile.ApplyOffset();
                    Engine.instance.OurShipDATA.ourmaxhp = 0.1f;

                    // Removes the hired member from the island's registry by name.
                    IslandGenerator.instance.RemovePirateFromIslandRegistery(Engine.instance.OurShipDATA.Crew[data1].name);

                    OWN_GOLD.GetComponent<TweenScale>().Reset();
                    OWN_GOLD.GetComponent<TweenScale>().Play(true);

                    ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Reset();
                    ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Play(true);

                    ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Reset();
                    ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Play(true);

                    SFX.instance.PlaySound("click", false, Vector3.zero);

                    // Rebuilding the hire list resets INFO to "雇佣" and drops the hired member,
                    // since TEAM is now 0.
                    OpenShop("tavern_shop<");
                }
			}
		}
    }

    /// <summary>
    /// Runs each frame while a shop is open: it refreshes the gold label, then raycasts the mouse
    /// up to 1000 units for clicks and drags.
    /// </summary>
    public void ShopBuyLogic()
    {
        OWN_GOLD.text = "[" + "FFFF00" + "]" + Engine.instance.OurShipDATA.GOLD.ToString() + "[-] " + "[" + "FFFFFF" + "]" + "金币" + "[-]";

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, 1000))
        {
            if (Input.GetMouseButtonDown(0))
            {
                for (int i = 0; i < ShopItems.Count; i++)
                {
                    // A click counts only when the hit collider is a row's BUY object; the row's
                    // name and INFO text then become the handler's arguments.
                    if (ShopItems[i].BUY.gameObject == hit.collider.gameObject)
                    {
                        // The heading text decides the action: the sell and kick labels go to
                        // TryToSell and TryToKick with the row's index, and any other heading
                        // buys.
                        if (INFO.text == "出售")
                            TryToSell(int.Parse(ShopItems[i].name));
                        else if (INFO.text == "踢走")
                            TryToKick(int.Parse(ShopItems[i].name));
                        else
                        {
                            if (INFO.text == "雇佣")
                                TryToBuy(ShopItems[i].INFO.text, i, int.Parse(ShopItems[i].name));
                            else TryToBuy(ShopItems[i].INFO.text, i, 0);
                        }
                        // Returning stops the drag code from also running on the same click, and
                        // leaves the loop because the handler may have rebuilt ShopItems.
                        return;
                    }
                }
            }
            
            // The background is recognised by matching BACK's position, not by object identity.
            if (hit.collider.gameObject.transform.position == BACK.transform.position)
            {
                if (Input.GetMouseButton(0))
                {

                    // On the first held frame over the background the anchor is set to the hit
                    // point, so that frame moves the rows by zero.
                    if (!firsted)
                    {
                        first = hit.point;
                        firsted = true;
                    }

                    for (int i = 0; i < ShopItems.Count; i++)
                    {
                        // Rows move by 1.5 times the vertical drag since the last frame: a hit y
                        // going from 0.2 to 0.5 shifts them by 0.45.
                        ShopItems[i].transform.position += new Vector3(0, (hit.point.y - first.y) * 1.5f, 0);
                    }

                    first = hit.point;
                }
                else firsted = false;
            }
            else
            {
                // Holding over anything else also scrolls from the last anchor, so a drag that
                // passes over rows keeps going; firsted is not reset here.
                if (Input.GetMouseButton(0))
                {
                    for (int i = 0; i < ShopItems.Count; i++)
                    {
                        ShopItems[i].transform.position += new Vector3(0, (hit.point.y - first.y) * 1.5f, 0);
                    }
                }

                // The anchor follows the hit point every frame on this branch, held or not.
                first = hit.point;
            }
        }
    }

    /// <summary>
    /// Counts the shop activators whose open flag is set; Update treats zero as "no shop open".
    /// </summary>
    public int Opens()
    {
        int sum = 0;
        for (int i = 0; i < Engine.instance.shop_activators.Count; i++)
        {
            if (Engine.instance.shop_activators[i].open)
                sum += 1;
        }

        return sum;
    }
}
