// The world: the clock and sky (Simulation), the crew command labels (UICommands), the pause menu
// with its roster, pirate card, world map and shops, the radial menu, the island generator with its
// tile groups, the enemy-ship library, the message log, distant wildlife, the A* graphs and the
// weapon and item catalogues (Engine.Equips).
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public static partial class Scene
{
    // Sea points lie 16 map pixels apart (STATE.FinnishStartingGame) at 0.00777 units a pixel (PauseMenu).
    const float WorldMapCell = 16f * 0.00777f;
    // The world map's own layer: the map graph's ground, out of every raycast (Unity's Ignore Raycast).
    const int WorldMapLayer = 2;

    // The UI root's part that is always shown, and the in-game anchors of the Menu part (hidden in the menu).
    static GameObject worldUI, worldHud, worldPausePanel;

    static void BuildWorld()
    {
        GameObject engineObject = Find("Engine");
        engineObject.GetComponent<Engine>().Equips = WorldEquips();
        worldUI = Obj("WORLD UI", Find("UI Root"));
        worldHud = Find("HUD.CENTER");
        worldPausePanel = Find("PAUSE.PANEL");

        Simulation sim = engineObject.AddComponent<Simulation>();
        sim.menu = true;
        WorldSky(sim);
        UICommands commands = engineObject.AddComponent<UICommands>();
        // The sheet hangs on NGUI's camera: its parts stand 5 in front of it, where its rays reach them.
        GameObject crewCommands = Obj("CREW COMMANDS", Find("CharSheet"), new Vector3(-0.4f, -0.8f, 5f));
        for (int i = 0; i < 3; i++)
        {
            GameObject button = WorldBox("null", crewCommands, new Vector3(0.35f, 0.1f, 0.1f));
            button.transform.localPosition = new Vector3(0.4f * i, 0f, 0f);
            commands.Commands.Add(Label("text", button, ""));
        }
        commands.upgrade_clip = new AudioClip("upgrade");
        // A row of the owned-item list of an equipment slot (UICommands.EquipSlot).
        commands.ItemPrefab = Prefab("EQUIP_ITEM");
        commands.ItemPrefab.AddComponent<BoxCollider>();
        commands.ItemPrefab.AddComponent<UIButtonMessage>().functionName = "EquipItem";
        Label("NAME", commands.ItemPrefab, "");
        // The ship system panel's part categories (PauseMenu.DisplayCategory).
        foreach (string c in new[] { "hull", "decor", "food", "special" })
            Label("text", Button(c, Find("SHIPITEMPOINTER").transform.parent.gameObject, engineObject, "SelectCategory").gameObject, c.ToUpper());

        Label("QUARTER", worldUI, "").gameObject.AddComponent<Quarter>();
        Wild wild = Obj("Wild", null).AddComponent<Wild>();
        foreach (string n in new[] { "WILD_GULLS", "WILD_PARROTS" }) wild.IslandWilds.Add(WorldPrefab(n, new Vector3(0f, 6f, 30f)));
        foreach (string n in new[] { "WILD_WHALE", "WILD_DOLPHINS" }) wild.SeaWilds.Add(WorldPrefab(n, new Vector3(0f, -6f, 30f)));

        WorldShops(engineObject);
        WorldPause(engineObject);
        WorldRadial(engineObject);
        WorldSheet();

        IslandGenerator islands = Obj("IslandGenerator", null, new Vector3(0f, -4.0007f, 0f)).AddComponent<IslandGenerator>();
        islands.showcaseStatus = true;
        islands.menu = true;
        islands.IslandTile = WorldIslandTiles();

        ShipLibrary library = Obj("ShipLibrary", null).AddComponent<ShipLibrary>();
        GameObject ship = Prefab("ENEMY_SHIP");
        WorldTween<TweenPosition>(ship);
        WorldTween<TweenRotation>(ship).to = new Vector3(0f, 0f, 2f);
        library.ShipPrefabs.Add(new ShipLibraryItem { TAG = "ship", Prefab = ship });

        Obj("A*", null).AddComponent<AstarPath>();
    }

    static void WireWorld()
    {
        Engine engine = Find("Engine").GetComponent<Engine>();
        engine.RadialOverlay = Find("RADIAL").GetComponent<UIPanel>();
        WorldRandomPrefab(engine, (int)Prefab_List.RANDOM_SLOT, WorldRosterSlot());
        WorldRandomPrefab(engine, (int)Prefab_List.RANDOM_LOCKED, WorldRosterMark("ROSTER_LOCKED", "LV"));
        WorldRandomPrefab(engine, (int)Prefab_List.RANDOM_EMPTY, WorldRosterMark("ROSTER_EMPTY", null));
        WorldRandomPrefab(engine, (int)Prefab_List.ABILITIES, WorldAbilityRow());
        WorldRandomPrefab(engine, 10, WorldShopEntry("SHOP_ENTRY", "ShopTransaction", true));
        WorldRandomPrefab(engine, 11, WorldShopEntry("SHOP_NEXT", "SellPage", false));
        WorldRandomPrefab(engine, 12, WorldShopEntry("SHOP_PREV", "PrewPage", false));

        GameObject bar = Find("COMMANDS");
        foreach (string key in new[] { "move", "attack", "interact", "plunder", "capture" })
        {
            UIButtonMessage b = Button("command_" + key, bar != null ? bar : worldUI, engine.gameObject, "SelectGeneralCommand");
            WorldTween<TweenScale>(b.gameObject);
            Label("text", b.gameObject, key.ToUpper());
        }

        // The play field: island ground and ship decks, half-unit nodes from x -60 to 140, y -19 to 11.
        // Walkers stand above blocks and ground, climb inside ladders and stairs, never inside a block.
        AstarPath astar = Find("A*").GetComponent<AstarPath>();
        astar.graphs.Add(new GridGraph
        {
            center = new Vector3(40f, -4f, 0f), width = 400, depth = 60, nodeSize = 0.5f,
            groundMask = (1 << LayerBlock) | (1 << LayerVillage) | (1 << LayerLadder) | (1 << LayerWalkable),
            obstacleMask = (1 << LayerBlock) | (1 << LayerVillage), probeLength = 1f
        });
        // The world map: one node on each sea point of the map texture, over the map's ground.
        // The map is drawn while paused: the pause panel slid in (its tween's to), POINT2 at its origin (PauseMenu.ClearPoint).
        int cells = (engine.MAP_LINUX_TEX != null ? engine.MAP_LINUX_TEX.width : 1024) / 16;
        Transform panel = worldPausePanel.transform;
        Vector3 origin = panel.parent.TransformPoint(panel.GetComponent<TweenPosition>().to) + new Vector3(-0.08348244f, 0.084683f, -1f);
        Vector3 centre = origin + new Vector3((cells - 1) * 0.5f * WorldMapCell, -(cells - 1) * 0.5f * WorldMapCell, 0f);
        GameObject ground = Obj("WORLD MAP GROUND", null, centre);
        ground.layer = WorldMapLayer;
        ground.AddComponent<BoxCollider>().size = new Vector3(cells * WorldMapCell, cells * WorldMapCell, 0.1f);
        astar.graphs.Add(new GridGraph
        {
            center = centre, width = cells, depth = cells, nodeSize = WorldMapCell,
            groundMask = 1 << WorldMapLayer, probeDirection = Vector3.forward, probeLength = 1f
        });
    }

    /// <summary>Engine.Equips: the art lists, weapon and item catalogues and their progressions.</summary>
    static Equips WorldEquips()
    {
        Equips equips = Data.Records<Equips>("equips.txt")[0];
        equips.Weapons = Data.Records<WeaponTemplate>("weapons.txt");
        equips.RangedWeapons = Data.Records<WeaponTemplate>("ranged_weapons.txt");
        equips.PassiveItems = Data.Records<PassiveTemplate>("passive_items.txt");
        equips.WeaponProgression = Data.Records<WeaponProgression>("weapon_progression.txt");
        equips.TileProgression = Data.Records<WeaponProgression>("tile_progression.txt");
        equips.PassiveProgression = Data.Records<WeaponProgression>("passive_progression.txt");
        return equips;
    }

    /// <summary>Sun and moon on their tweens, the light, clouds, stars and the night overlay, the comet, the clock and crew bars.</summary>
    static void WorldSky(Simulation sim)
    {
        GameObject sky = Obj("SKY", null, new Vector3(0f, 0f, 40f));
        sim.Sun = Obj("Sun", sky, new Vector3(0f, 40f, 19f)).AddComponent<Light2D>();
        sim.SunTween = WorldTween<TweenPosition>(sim.Sun.gameObject);
        sim.Moon = Obj("Moon", sky, new Vector3(0f, -40f, 23f)).AddComponent<Light2D>();
        sim.MoonTween = WorldTween<TweenPosition>(sim.Moon.gameObject);
        sim.SunLight = Obj("SunLight", sky).AddComponent<Light2D>();
        sim.SunLight.LightRadius = 200f;
        sim.Clouds = WorldTinted("Clouds", sky, 0.6f).AddComponent<ParticleSystem>();
        sim.Stars = WorldTinted("Stars", sky, 0.8f).AddComponent<ParticleSystem>();
        sim.Night = WorldTinted("Night", sky, 0.3f);
        sim.Comet = WorldPrefab("Comet", Vector3.zero);
        sim.Comet.AddComponent<Rigidbody>().useGravity = false;
        sim.Comet.AddComponent<DestroyAfterSomeTime>().del = 5f;

        GameObject clock = Obj("CLOCK", Find("HUD.TOPLEFT"));
        sim.TIME_LABEL = Label("TIME_LABEL", clock, "");
        sim.DATE_LABEL = Label("DATE_LABEL", clock, "");
        sim.OURCREW_HP = Obj("OURCREW_HP", clock);
        sim.OURCREW_HP.AddComponent<UISprite>();
        sim.ENEMYCREW_HP = Obj("ENEMYCREW_HP", clock);
        sim.ENEMYCREW_HP.AddComponent<UISprite>();
    }

    /// <summary>The town shop of Simulation (SHOP.POINT, SHOP.INFO) and the ShopSystem list with its rows.</summary>
    static void WorldShops(GameObject engineObject)
    {
        GameObject point = Obj("SHOP.POINT", worldUI);
        Obj("POINT", point);
        GameObject menu = Obj("MENU", point);
        Label("merchant", menu, "");
        Label("text", Button("SHOP.BUY", menu, engineObject, "ShopBuy").gameObject, "");
        Label("text", Button("SHOP.SELL", menu, engineObject, "ShopSell").gameObject, "");
        UILabel hint = Label("SHOP.INFO", worldHud, "暂停游戏以打开商店");
        hint.alpha = 0f;
        WorldTween<TweenColor>(hint.gameObject).to = Color.yellow;
        WorldTween<TweenScale>(hint.gameObject).from = new Vector3(0.001f, 0.001f, 0.001f);
        hint.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);

        // The list stands in front of the main camera, where ShopSystem's rays reach it; ShopActivator
        // shows it (scale 1) and shrinks it again.
        GameObject list = Obj("ShopSystem", mainCamera.gameObject, new Vector3(-12f, 8f, 50f));
        ShopSystem shop = list.AddComponent<ShopSystem>();
        shop.OWN_GOLD = Label("OWN_GOLD", list, "");
        WorldTween<TweenScale>(shop.OWN_GOLD.gameObject);
        shop.BACK = WorldBox("BACK", list, new Vector3(20f, 20f, 0.1f));
        shop.BACK.transform.localPosition = new Vector3(0f, 0f, 1f);
        shop.INFO = Label("INFO", list, "BUY");
        // Opens the list of what we own: goods to sell, or in a tavern the crew to dismiss.
        GameObject sell = Button("SELL", list, list, "OpenShopSell").gameObject;
        sell.transform.localPosition = new Vector3(5f, 3f, 0f);
        Label("text", sell, "出售 / 踢走");
        shop.ShopItemPrefab = WorldShopRow("SHOP_ROW");
        shop.ShopOwnItemPrefab = WorldShopRow("SHOP_OWN_ROW");
        shop.PiratePrefab = WorldShopRow("SHOP_PIRATE_ROW");
        shop.OwnPiratePrefab = WorldShopRow("SHOP_OWN_PIRATE_ROW");
        list.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
    }

    /// <summary>A ShopSystem row: its texts, a flashing backdrop and the BUY button the click is tested against.</summary>
    static GameObject WorldShopRow(string name)
    {
        GameObject row = Prefab(name);
        ShopItem item = row.AddComponent<ShopItem>();
        row.AddComponent<TweenPosition>().enabled = false;
        item.INFO = Label("INFO", row, "");
        item.PRICE = Label("PRICE", row, "");
        item.DESC1 = Label("DESC1", row, "");
        item.DESC2 = Label("DESC2", row, "");
        WorldTween<TweenColor>(Obj("back", row).AddComponent<UISprite>().gameObject);
        item.BUY = WorldBox("BUY", row, new Vector3(1.5f, 0.6f, 0.1f));
        WorldTween<TweenScale>(item.BUY);
        return row;
    }

    /// <summary>A row of the town shop (Engine.RandomPrefabs 10..12): its texts and the BUY/buy button.</summary>
    static GameObject WorldShopEntry(string name, string function, bool texts)
    {
        GameObject entry = Prefab(name);
        if (texts)
            foreach (string n in new[] { "value", "info", "desc" }) Label(n, entry, "");
        GameObject buy = Obj("BUY", entry);
        Button("buy", buy, null, function);
        Label("text", buy, texts ? "BUY" : name == "SHOP_NEXT" ? ">>" : "<<");
        return entry;
    }

    /// <summary>The pause menu: its stats, tabs, info panels, roster and map points, the pirate card and the world map pieces.</summary>
    static void WorldPause(GameObject engineObject)
    {
        GameObject script = Obj("PauseMenu", worldUI);
        PauseMenu pause = script.AddComponent<PauseMenu>();
        script.AddComponent<Seeker>();
        GameObject root = worldPausePanel;
        pause.panel = root.AddComponent<UIPanel>();
        pause.PauseStats = Obj("PAUSE STATS", root);
        WorldTween<TweenPosition>(pause.PauseStats).from = new Vector3(0f, 600f, 0f);
        Label("TIME", pause.PauseStats, "");
        Label("DAY", pause.PauseStats, "");
        GameObject tabs = Obj("PAUSE TABS", root, new Vector3(-0.9f, 0.9f, 0f));
        string[] names = { "PIRATE CREW", "WORLD MAP", "SHIP SYSTEM", "INVENTORY" };
        for (int i = 0; i < names.Length; i++)
        {
            GameObject tab = Button(names[i], tabs, engineObject, "ShowTab").gameObject;
            tab.transform.localPosition = new Vector3(0.45f * i, 0f, 0f);
            tab.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.08f, 0.1f);
            Label("text", tab, names[i]);
        }
        pause.ShowEquipInfo = Obj("SHOW EQUIP INFO", root);
        pause.ShowPassiveItemInfo = Obj("SHOW PASSIVE INFO", root);
        pause.ShowStatsInfo = Obj("SHOW STATS INFO", root);
        pause.ShowTacticalInfo = Obj("SHOW TACTICAL INFO", root);
        pause.SHIPBUILD_INFOLABEL = Label("SHIPBUILD_INFOLABEL", Obj("SHIPBUILD INFO", root, new Vector3(1000f, 1000f, 1000f)), "");
        pause.info = Label("INFO", root, "");
        pause.SAILPERCENT = Label("SAILPERCENT", root, "");
        pause.SAILSPEED = Label("SAILSPEED", root, "");
        pause.POINT = Obj("POINT", root, new Vector3(-0.9f, 0.8f, 0f));
        pause.POINT2 = Obj("POINT2", root, new Vector3(-0.9f, 0.8f, 0f));
        pause.MAIN_PANEL = Obj("MAIN_PANEL", root).AddComponent<UIPanel>();
        pause.MAIN_PANEL.gameObject.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.1f);
        pause.PauseText = Label("PAUSE_TEXT", root, "PAUSE").gameObject;
        pause.ActivePauseText = Label("ACTIVE_PAUSE_TEXT", root, "").gameObject;
        pause.AiCommandTextures = new List<Texture2D> { Blank("ai_on"), Blank("ai_off") };
        pause.backmat = new Material(Shader.Find("Diffuse"));

        pause.TravelPoint = WorldTrail(Prefab("TRAVEL_POINT"));
        pause.TravelDot = WorldPrefab("TRAVEL_DOT", Vector3.zero);
        pause.ActionTrail = Prefab("ACTION_TRAIL");
        WorldTrail(pause.ActionTrail);
        pause.ActionTrailEnd = Prefab("ACTION_TRAIL_END");
        TrailEnd end = pause.ActionTrailEnd.AddComponent<TrailEnd>();
        end.Trail1 = WorldTrail(Obj("trail1", pause.ActionTrailEnd));
        end.Trail2 = WorldTrail(Obj("trail2", pause.ActionTrailEnd));
        pause.MAP_BACK = WorldMapBack("MAP_BACK");
        pause.MAP_BACK2 = WorldMapBack("MAP_BACK2");
        GameObject tile = Prefab("MAP_TILE");
        WorldTween<TweenRotation>(tile).to = new Vector3(0f, 0f, 10f);
        WorldArt("icon", tile).AddComponent<AnimateTiledTexture>();
        pause.WorldMapTiles = new List<GameObject> { tile };
        pause.PirateCardPrefab = WorldPirateCard();

        // Shown while a destination is picked on the map (PauseMenu.UpdateWorldMapLogic).
        GameObject sail = Obj("MAP.SAIL", root, new Vector3(0f, -600f, 0f));
        WorldTween<TweenPosition>(sail).to = new Vector3(0f, -300f, 0f);
        Label("DISTANCE", sail, "");
        GameObject stats = Obj("WORLDMAP_STATS", root, new Vector3(-600f, 0f, 0f));
        WorldTween<TweenPosition>(stats).to = new Vector3(-400f, 0f, 0f);
        Label("RENOWN", stats, "0");
        // The sight ring copied onto the map's markers, kept out of view.
        GameObject radius = WorldArt("RADIUS", root);
        radius.transform.localPosition = new Vector3(0f, 5000f, 0f);
        radius.renderer.sharedMaterials = new[] { radius.renderer.sharedMaterial };
        WorldTween<TweenScale>(radius);
        WorldArt("ring", radius);
    }

    /// <summary>The map backdrop the NGUI ray drags and hovers (tag world_map), with its overlay as child 0;
    /// it spans the 1024-pixel map (0.00777 a pixel) from POINT's origin, where the sea points start.</summary>
    static GameObject WorldMapBack(string name)
    {
        GameObject back = Prefab(name);
        Render(back).enabled = false;
        back.tag = "world_map";
        BoxCollider box = back.AddComponent<BoxCollider>();
        box.center = new Vector3(2f, -2f, 0f);
        box.size = new Vector3(8f, 8f, 0.1f);
        WorldArt("overlay", back);
        return back;
    }

    /// <summary>The pirate card (PauseMenu.ShowPirateCard): stat bars, pay, perks, boosts, AI switches, bio and equipment slots.</summary>
    static GameObject WorldPirateCard()
    {
        GameObject card = Prefab("PIRATE_CARD");
        Label("name", card, "").gameObject.AddComponent<UIInput>().functionName = "OnChangeName";
        foreach (string s in new[] { "XP", "LV", "TP", "HUNG", "MORALE", "HP", "STR", "VIT", "LUCK", "INT", "AGI", "DEX",
            "extra_CRIT", "extra_DMG", "extra_DMGR", "extra_HPREGEN", "extra_ARMOR", "extra_DODGE", "extra_MOVE", "extra_XP", "extra_TP", "extra_EVENTS" })
        {
            GameObject stat = Obj("stat_" + s, card);
            Obj("value", stat).AddComponent<UISprite>().transform.localScale = new Vector3(4f, 0.1f, 1f);
            Label("txt_value", stat, "");
        }
        GameObject pay = Obj("pay", card);
        WorldArt("morale", pay).AddComponent<AnimateTiledTexture>();
        Label("AMOUNT", pay, "");
        Button("pay", pay, null, "Pay");
        Button("exit", card, null, "ShowCrew");
        Label("text", Obj("PERK1", card), "");
        Label("text", Obj("PERK2", card), "");
        foreach (string s in new[] { "str", "dex", "agi", "vit", "int", "luck" }) Button("boost_" + s, card, null, "Boost");
        Obj("ABILITY.POINT", card, new Vector3(-1f, -0.5f, 0f));
        foreach (string ai in new[] { "ai.grapple", "ai.cannon" }) Label("INFO", Button(ai, card, null, "ToggleAI").gameObject, "");
        Label("past", Obj("BIO", card), "");
        for (int i = 1; i <= 3; i++)
        {
            GameObject slot = Button("eq" + i, card, null, "EquipSlot").gameObject;
            Label("NAME", slot, "-");
            WorldArt("weapon", slot);
        }
        return card;
    }

    /// <summary>A roster slot (RandomPrefabs RANDOM_SLOT): the button, skill icons, rank star, sprite, texts and mood icons.</summary>
    static GameObject WorldRosterSlot()
    {
        GameObject slot = Prefab("ROSTER_SLOT");
        slot.AddComponent<BoxCollider>();
        slot.AddComponent<UIButtonMessage>().functionName = "SelectCrew";
        foreach (string n in new[] { "0", "1", "2", "3", "STAR", "SPRITE" })
        {
            GameObject icon = WorldArt(n, slot);
            icon.renderer.enabled = false;
            if (n != "SPRITE") icon.AddComponent<AnimateTiledTexture>();
        }
        foreach (string n in new[] { "NAME", "LEVEL", "HP" }) Label(n, slot, "");
        foreach (string n in new[] { "hunger", "morale" }) WorldArt(n, slot).AddComponent<AnimateTiledTexture>().enabled = false;
        return slot;
    }

    static GameObject WorldRosterMark(string name, string label)
    {
        GameObject mark = Prefab(name);
        Render(mark);
        if (label != null) Label(label, mark, "");
        return mark;
    }

    /// <summary>One ability of the pirate card: the button, its name, rank, XP bar and the ultimate badge.</summary>
    static GameObject WorldAbilityRow()
    {
        GameObject row = Prefab("ABILITY_ROW");
        row.AddComponent<BoxCollider>();
        row.AddComponent<UIButtonMessage>().functionName = "Ability";
        Label("NAME", row, "");
        Label("RANK", row, "");
        foreach (string n in new[] { "xp", "ultimate", "back", "skin" }) Obj(n, row).AddComponent<UISprite>();
        return row;
    }

    /// <summary>The radial menu: the main category and the command categories, every button sending OPEN (BACK sends MAIN).</summary>
    static void WorldRadial(GameObject engineObject)
    {
        GameObject radial = Obj("RADIAL", worldHud);
        radial.AddComponent<UIPanel>();
        RadialController controller = radial.AddComponent<RadialController>();
        controller.MainCategory = Obj("MAIN", radial);
        controller.CommandsCategories = new List<GameObject>();
        foreach (string n in new[] { "ORDERS", "SHIP", "GRAPPLE", "CHEST" }) WorldRadialButton(n, controller.MainCategory, radial, "OPEN");
        string[][] categories = { new[] { "ORDERS", "训诫", "敌对" }, new[] { "SHIP", "SAIL", "俘虏", "掠夺" } };
        foreach (string[] c in categories)
        {
            GameObject category = Obj(c[0], radial, new Vector3(100000f, 100000f, 100000f));
            for (int i = 1; i < c.Length; i++) WorldRadialButton(c[i], category, radial, "OPEN");
            WorldRadialButton("BACK", category, radial, "MAIN");
            controller.CommandsCategories.Add(category);
        }
        WorldRadialButton("SAIL", Find("MAP.SAIL"), radial, "OPEN");
    }

    static void WorldRadialButton(string name, GameObject parent, GameObject radial, string function)
    {
        GameObject b = Button(name, parent, radial, function).gameObject;
        Label("text", b, name);
        WorldTween<TweenColor>(b).from = new Color(1f, 1f, 1f, 0f);
    }

    /// <summary>The crew sheet's hover elements (InfoLabel): the weapon slots with their info panel, and the skill bars.</summary>
    static void WorldSheet()
    {
        GameObject sheet = Obj("CREW SHEET", Find("CharSheet"), new Vector3(0f, 0f, 5f));
        GameObject info = Obj("EQUIP INFO", sheet);
        WorldTween<TweenScale>(info).from = new Vector3(0.001f, 0.001f, 0.001f);
        foreach (string n in new[] { "atk_text", "spd_text", "knokback_text", "range_text" }) Label(n, info, "");
        for (int i = 1; i < 7; i++) Obj("star" + i, info).AddComponent<UISprite>();
        GameObject preview = WorldArt("WEAPON PREVIEW", info);
        string[] slots = { "equip1", "equip2" };
        for (int i = 0; i < slots.Length; i++)
        {
            InfoLabel l = WorldBox(slots[i], sheet, new Vector3(0.15f, 0.15f, 0.1f)).AddComponent<InfoLabel>();
            l.transform.localPosition = new Vector3(-0.8f + 0.2f * i, 0.5f, 0f);
            l.EquipInfoLabel = info;
            l.maWeapon = preview;
        }
        string[] bars = { "life", "combat", "guns", "morale", "sailing", "rigging", "cooking", "survival", "speech", "hunger", "carpentry" };
        CharSheet filled = Find("CharSheet").GetComponent<CharSheet>();
        for (int i = 0; i < bars.Length; i++)
        {
            GameObject bar = WorldBox(bars[i], sheet, new Vector3(0.5f, 0.06f, 0.1f));
            bar.transform.localPosition = new Vector3(0.5f, 0.6f - 0.1f * i, 0f);
            bar.AddComponent<InfoLabel>();
            // The life, morale and hunger remarks read the sheet's own bars, which ShowFullCharCard fills.
            GameObject value = bars[i] == "life" ? filled.STAT_SPRITE_LIFE.gameObject : bars[i] == "morale" ? filled.Morale : bars[i] == "hunger" ? filled.Hunger : null;
            if (value == null)
            {
                Obj("value", bar).AddComponent<UISprite>();
                continue;
            }
            value.name = "value";
            value.transform.parent = bar.transform;
            value.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>The island tile groups of island_tiles.txt, their prefabs with what the generator and the crew look for on them.</summary>
    static List<IslandTile> WorldIslandTiles()
    {
        List<IslandTile> groups = Data.Records<IslandTileNames>("island_tiles.txt").ConvertAll(g => g.Tile());
        foreach (IslandTile group in groups)
        {
            foreach (GameObject tile in group.Prefab)
            {
                Render(tile);
                if (group.TAG == "palm" || group.TAG == "flower") WorldTween<TweenRotation>(tile).from = new Vector3(0f, 0f, -4f);
                if (group.TAG == "walkable")
                {
                    tile.layer = LayerVillage;
                    tile.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 40f);
                }
                if (group.TAG == "actions")
                {
                    tile.tag = "shop_action";
                    // The button above the shopkeeper: the pointer's ray finds it, and it blocks orders.
                    tile.layer = LayerUI;
                    tile.AddComponent<BoxCollider>();
                    tile.AddComponent<ShopActivator>().data = string.Empty;
                }
            }
        }
        return groups;
    }

    /// <summary>A record of island_tiles.txt: the group's tag and the names of its prefabs, made here.</summary>
    class IslandTileNames
    {
        public string TAG = string.Empty;
        public string[] Prefab = new string[0];

        public IslandTile Tile()
        {
            var tile = new IslandTile { TAG = TAG };
            foreach (string n in Prefab) tile.Prefab.Add(Scene.Prefab(n));
            return tile;
        }
    }

    static void WorldRandomPrefab(Engine engine, int index, GameObject prefab)
    {
        while (engine.RandomPrefabs.Count <= index) engine.RandomPrefabs.Add(null);
        engine.RandomPrefabs[index] = prefab;
    }

    static GameObject WorldPrefab(string name, Vector3 position)
    {
        GameObject go = Prefab(name);
        Render(go);
        go.transform.position = position;
        return go;
    }

    static GameObject WorldArt(string name, GameObject parent)
    {
        GameObject go = Obj(name, parent);
        Render(go);
        return go;
    }

    static GameObject WorldTinted(string name, GameObject parent, float alpha)
    {
        GameObject go = WorldArt(name, parent);
        go.renderer.sharedMaterial.SetColor("_TintColor", new Color(1f, 1f, 1f, alpha));
        return go;
    }

    static TrailRenderer WorldTrail(GameObject go)
    {
        TrailRenderer t = go.AddComponent<TrailRenderer>();
        t.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
        t.sharedMaterial.SetColor("_TintColor", Color.white);
        t.time = 1f;
        return t;
    }

    static GameObject WorldBox(string name, GameObject parent, Vector3 size)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    /// <summary>A tween that waits to be played, resting where its object stands.</summary>
    static T WorldTween<T>(GameObject go) where T : UITweener
    {
        T t = go.AddComponent<T>();
        t.enabled = false;
        var pos = t as TweenPosition;
        if (pos != null) pos.from = pos.to = go.transform.localPosition;
        var scale = t as TweenScale;
        if (scale != null) scale.from = scale.to = go.transform.localScale;
        var rot = t as TweenRotation;
        if (rot != null) rot.from = rot.to = go.transform.localEulerAngles;
        var col = t as TweenColor;
        if (col != null) col.from = col.to = Color.white;
        return t;
    }
}
