using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On Engine's object: the crew command labels (each label's parent is named after its command
/// key, see ShipData.ShowFullCharCard), the upgrade sound, HideInfo for the info panels, and the
/// receivers of the pause-menu buttons the code targets at Engine's object.
/// </summary>
public class UICommands : MonoBehaviour
{
    public static UICommands instance;

    public List<UILabel> Commands = new List<UILabel>();
    public AudioClip upgrade_clip;
    // One row of the owned-item list under MeleeEquip's ITEM_POINTER: a button with a NAME label.
    public GameObject ItemPrefab;

    private void Awake()
    {
        instance = this;
    }

    public void HideInfo(Transform caller)
    {
        PauseMenu.instance.HideInfo(caller);
    }

    /// <summary>
    /// The pause-menu tabs, named after the screen they open.
    /// </summary>
    public void ShowTab(Transform caller)
    {
        STATE.instance.CloseSeperators();
        Engine.instance.ClearAllowedAreas();
        PauseMenu.instance.ClearPoint();
        PauseMenu.instance.menu = caller.name;
        if (caller.name == "PIRATE CREW")
        {
            PauseMenu.instance.ShowCrew();
        }
        else if (caller.name == "WORLD MAP")
        {
            PauseMenu.instance.ShowWorldMap();
        }
        else if (caller.name == "SHIP SYSTEM")
        {
            STATE.instance.ShipSystem.Play(true);
            Engine.instance.SetAllowedAreas();
            PauseMenu.instance.ShipSystem();
        }
    }

    /// <summary>
    /// A roster slot, named by crew index, opens that pirate's card.
    /// </summary>
    public void SelectCrew(Transform caller)
    {
        ShowCard(int.Parse(caller.name));
    }

    /// <summary>
    /// "&lt;crew index&gt;_pay": pays the pirate's salary into his own money, which lifts morale to its maximum.
    /// Without the gold nothing changes.
    /// </summary>
    public void Pay(Transform caller)
    {
        int index = int.Parse(caller.name.Split('_')[0]);
        Pirate pi = Engine.instance.OurShipDATA.Crew[index];
        if (Engine.instance.OurShipDATA.GOLD >= (int)pi.STATS.SALARY)
        {
            Engine.instance.OurShipDATA.GOLD -= (int)pi.STATS.SALARY;
            pi.STATS.TOTAL_MONEY += (int)pi.STATS.SALARY;
            pi.STATS.MORALE = pi.STATS.MORALE_MAX;
        }
        ShowCard(index);
    }

    /// <summary>
    /// "boost_str" and the others spend one talent point of the shown pirate on that stat.
    /// </summary>
    public void Boost(Transform caller)
    {
        Stats stats = Engine.instance.OurShipDATA.Crew[PauseMenu.instance.lastindex].STATS;
        stats.TP--;
        switch (caller.name)
        {
            case "boost_str": stats.STR++; break;
            case "boost_dex": stats.DEX++; break;
            case "boost_agi": stats.AGI++; break;
            case "boost_vit": stats.VIT++; break;
            case "boost_int": stats.INT++; break;
            case "boost_luck": stats.LUCK++; break;
        }
        ShowCard(PauseMenu.instance.lastindex);
    }

    /// <summary>
    /// "ability_&lt;name&gt;" shows the skill's description in the stats info panel.
    /// </summary>
    public void Ability(Transform caller)
    {
        string skill = caller.name.Substring("ability_".Length);
        for (int i = 0; i < Engine.instance.SKILLS.Count; i++)
        {
            if (Engine.instance.SKILLS[i].Name == skill)
            {
                PauseMenu.instance.info.text = "[FFFF66]" + skill + "[-]\n" + Engine.instance.SKILLS[i].Info;
                PauseMenu.instance.ShowStatsInfo.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// "ai.grapple" / "ai.cannon" switch the shown pirate's AI_GRAPPLE / AI_CANNON between 1 and 0.
    /// </summary>
    public void ToggleAI(Transform caller)
    {
        Stats stats = Engine.instance.OurShipDATA.Crew[PauseMenu.instance.lastindex].STATS;
        if (caller.name == "ai.grapple")
        {
            stats.AI_GRAPPLE = 1 - stats.AI_GRAPPLE;
        }
        else
        {
            stats.AI_CANNON = 1 - stats.AI_CANNON;
        }
        ShowCard(PauseMenu.instance.lastindex);
    }

    /// <summary>
    /// "&lt;crew index&gt;_&lt;slot&gt;": lists the owned items that fit the slot (1 melee, 2 ranged,
    /// 3 passive) under MeleeEquip's ITEM_POINTER, each row named by its index in the ship's ITEMS.
    /// </summary>
    public void EquipSlot(Transform caller)
    {
        string category = new string[] { "wep", "r wep", "passive" }[int.Parse(caller.name.Split('_')[1]) - 1];
        Transform pointer = STATE.instance.MeleeEquip.transform.FindChild("ITEM_POINTER");
        for (int i = 0; i < pointer.childCount; i++)
        {
            Destroy(pointer.GetChild(i).gameObject);
        }
        int row = 0;
        for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
        {
            Item item = Engine.instance.OurShipDATA.ITEMS[i];
            if (item.category == category)
            {
                GameObject OBJ = (GameObject)Instantiate(ItemPrefab);
                OBJ.transform.parent = pointer;
                OBJ.transform.localPosition = new Vector3(0, -row * 40, 0);
                OBJ.name = i.ToString();
                OBJ.GetComponent<UIButtonMessage>().target = gameObject;
                if (category == "passive")
                {
                    OBJ.transform.FindChild("NAME").GetComponent<UILabel>().text = Engine.instance.Equips.PassiveItems[item.index].TAG.ToUpper() + " x" + item.amount;
                }
                else
                {
                    OBJ.transform.FindChild("NAME").GetComponent<UILabel>().text = Engine.instance.Equips.ITEMS[item.index].WEAPON_NAME.ToUpper();
                }
                row++;
            }
        }
        STATE.instance.MeleeEquip.Play(true);
    }

    /// <summary>
    /// A row of the owned-item list: the shown pirate equips it, and what the slot held goes back
    /// to the ship's items. A passive item is taken from its stack into Equips.ITEMS.
    /// </summary>
    public void EquipItem(Transform caller)
    {
        Stats stats = Engine.instance.OurShipDATA.Crew[PauseMenu.instance.lastindex].STATS;
        Item item = Engine.instance.OurShipDATA.ITEMS[int.Parse(caller.name)];
        Item old = new Item();
        old.category = item.category;
        old.amount = 1;
        if (item.category == "wep")
        {
            old.index = stats.EQUIP1;
            stats.EQUIP1 = item.index;
        }
        else if (item.category == "r wep")
        {
            old.index = stats.EQUIP2;
            stats.EQUIP2 = item.index;
        }
        else
        {
            old.index = stats.PassiveID();
            stats.EQUIP3 = Engine.instance.Equips.GeneratePassiveItem(item.index);
        }
        item.amount--;
        if (item.amount <= 0)
        {
            Engine.instance.OurShipDATA.ITEMS.Remove(item);
        }
        if (old.index != -1)
        {
            Engine.instance.OurShipDATA.ITEMS.Add(old);
        }
        ShowCard(PauseMenu.instance.lastindex);
    }

    /// <summary>
    /// The ship-part categories of the ship system panel, named after the category.
    /// </summary>
    public void SelectCategory(Transform caller)
    {
        STATE.instance.SHIPITEMS_category = caller.name;
        PauseMenu.instance.DisplayCategory();
    }

    /// <summary>
    /// A ship-part button, named by tile index, becomes the ship editor's brush.
    /// </summary>
    public void SelectTile(Transform caller)
    {
        Engine.instance.tile_index = int.Parse(caller.name);
    }

    private void ShowCard(int index)
    {
        PauseMenu.instance.ClearPoint();
        PauseMenu.instance.ShowPirateCard(index);
    }
}
