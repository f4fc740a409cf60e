// Engine's part of the scene: the cameras, the Engine object with its inspector fields and data lists,
// our ship, Engine's overlays, and the prefabs Engine, ShipData and Pirate instantiate.
// Layers, as Engine's masks and the code's literals use them: 9 creatures, 10 walk-through tiles,
// 11 our ship's blocks (blocklayermask), 12 ladders, 13 loose meals and crap, 14 sails (saillayermask),
// 15 village ground and enemy ship tiles (villagelayermask; Simulation tests the sun's shadow bit
// 32768 = 1 << 15), 18 our crew while paused, 19 world-space buttons that block orders, 21 destroyed
// tiles (destroymask).
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public static partial class Scene
{
    public const int LayerPirate = 9, LayerWalkable = 10, LayerBlock = 11, LayerLadder = 12, LayerLoose = 13,
        LayerSail = 14, LayerVillage = 15, LayerPaused = 18, LayerUI = 19, LayerDestroyed = 21;

    // Built in BuildCameras, read by BuildEngine.
    static Camera mainCamera, sailCamera, pauseCamera, nguiCamera;
    static TweenPosition cameraHolder, cameraShake;
    static GameObject hitZone;

    static void BuildPrefabs()
    {
        // Creature kinds (Engine.Pirates, data/pirates.txt).
        foreach (string kind in new[] { "pirate", "tribal", "parrot", "dog", "skeleton", "boss", "spider", "bigspider", "boar", "crab", "oyster",
            "crate", "female", "cat", "klamath", "chicken", "imperial", "ghost", "tortoise", "hobo", "monkey", "butcher", "dynasty", "viking", "spanish" })
            Creature("creature_" + kind);

        // A ship tile (Engine.ConstructTile): 30 deep, so creatures (z about -2) and loose items pinned
        // at z -10 touch the decks they stand on.
        GameObject tile = Prefab("TilePrefab");
        tile.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 30f);
        Render(tile);
        tile.AddComponent<ShipItemData>();
        tile.AddComponent<AnimateTiledTexture>().enabled = false;
        Render(Prefab("prefab_WalkableTop"));
        Render(Prefab("AllowArea"));
        GameObject light = Prefab("lantern_light");
        light.AddComponent<Light2D>().LightRadius = 3f;
        light.AddComponent<RealisticLightLogic>().light = light.GetComponent<Light2D>();
        Sail();

        Emblem();
        GameObject grapple = Prefab("Graple");
        Rigidbody hook = grapple.AddComponent<Rigidbody>();
        hook.useGravity = false;
        hook.mass = 0.05f;
        grapple.AddComponent<SphereCollider>().radius = 0.2f;
        Tiled("hook", grapple, 0);
        grapple.AddComponent<Grapple>();
        GameObject coin = Prefab("Coin");
        // Drops (coins, items) come to rest near where they land, as Unity's friction would stop them.
        coin.AddComponent<Rigidbody>().drag = 3f;
        coin.AddComponent<SphereCollider>().radius = 0.2f;
        Render(coin);
        coin.AddComponent<ParticleSystem>();
        coin.AddComponent<RaycastParent>().loot = true;
        GameObject blood = Prefab("BloodCube");
        blood.AddComponent<Rigidbody>();
        Render(blood);
        Expire(blood, 3f);
        DamageText();
        MessageText("MessageText", false);
        MessageText("MessageText2", true);

        // Engine.Cannons: 0 a cannonball, 1 an explosion point, 2 a thrown weapon, 3 a fishing hook, 4 a bomb.
        // ShipData.SpawnCannon pushes shots with a drag-free path's velocity divided by one fixed step: a body
        // of that step's mass (0.02) and no air drag flies off at that velocity and lands on the target.
        GameObject ball = Prefab("cannon_ball");
        ball.AddComponent<Rigidbody>().mass = 0.02f;
        ball.AddComponent<SphereCollider>().enabled = false;
        Render(ball);
        ball.AddComponent<IfAboveThenSlow>().drag = 0f;
        Expire(Prefab("cannon_explosion"), 1f);
        GameObject thrown = Prefab("cannon_thrown");
        thrown.AddComponent<Rigidbody>().mass = 0.02f;
        thrown.AddComponent<SphereCollider>().isTrigger = true;
        Render(Obj("weapon", thrown));
        thrown.AddComponent<ProjectileCollider>();
        Expire(thrown, 4f);
        GameObject fishHook = Prefab("cannon_fishhook");
        fishHook.AddComponent<Rigidbody>().mass = 0.02f;
        Render(fishHook);
        fishHook.AddComponent<CatchFish>();
        Expire(Prefab("cannon_bomb"), 1f);
        // Engine.RangedBullets: 0 a pistol shot, 1 a knife, 2 a dart, 3 a rock; the damage is dealt at once,
        // the bullet only flies.
        foreach (string b in new[] { "bullet_shot", "bullet_knife", "bullet_dart", "bullet_rock" })
        {
            GameObject bullet = Prefab(b);
            bullet.AddComponent<Rigidbody>().useGravity = false;
            Render(bullet);
            Expire(bullet, 1f);
        }

        // Effects the code holds on to: a carried cannonball, a torch's light, the tactical overlay and marker.
        Render(Prefab("fx_carried_cannonball"));
        GameObject torch = Prefab("fx_torch_light");
        torch.AddComponent<Light2D>().LightRadius = 2f;
        torch.AddComponent<RealisticLightLogic>().light = torch.GetComponent<Light2D>();
        TacticalOverlay();
        Render(Prefab("fx_tactical_marker"));
        foreach (string list in new[] { "effects_other.txt", "effects_hit.txt", "effects_death.txt", "effects_blood.txt" })
            foreach (string name in Data.Lines(list))
                if (!Data.Assets.ContainsKey(name)) Expire(Render(Prefab(name)).gameObject, 1.5f);
        foreach (string name in Data.Lines("effects_guts.txt"))
        {
            GameObject gut = Prefab(name);
            gut.AddComponent<Rigidbody>();
            Render(gut);
            Expire(gut, 4f);
        }

        // Engine.RandomPrefabs 0..3: on a corpse, on crap, unused, on a meal; the World part adds the
        // pause menu's and shop's (Prefab_List, 10..12).
        Render(Prefab("random_corpse")).gameObject.AddComponent<ResetRotatio>();
        Render(Prefab("random_flies"));
        Prefab("random_2");
        Render(Prefab("random_cutlery"));
    }

    static void BuildCameras()
    {
        // CAMERA_HOLDER moves in units 1700 times smaller than the world's (STATE.PanCamera, Engine's pan
        // keys): its parent scales them back, placed so that a holder at x 800452.4 + 1700 x looks at
        // world x and the main camera stands at z -300, in front of everything.
        GameObject rig = Obj("CAMERA", null, new Vector3(-800452.4f / 1700f, 0f, -300f - 477.494f / 1700f));
        rig.transform.localScale = Vector3.one / 1700f;
        GameObject holder = Obj("CAMERA_HOLDER", rig, new Vector3(800452.4f, 0f, 477.494f));
        cameraHolder = Still(holder.AddComponent<TweenPosition>());
        // Obj keeps a child's world scale, so the holder's children measure in world units.
        GameObject shake = Obj("CAMERA_SHAKE", holder);
        cameraShake = Still(shake.AddComponent<TweenPosition>());
        cameraShake.duration = 0.3f;

        GameObject main = Obj("Main Camera", shake);
        main.tag = "MainCamera";
        mainCamera = main.AddComponent<Camera>();
        main.AddComponent<CC_PhotoFilter>();
        main.AddComponent<CC_Grayscale>().enabled = false;
        main.AddComponent<DepthOfField34>().enabled = false;
        main.AddComponent<MotionBlur>();
        sailCamera = Obj("MainCameraSail", shake).AddComponent<Camera>();
        GameObject pause = Obj("PauseCamera", shake);
        pauseCamera = pause.AddComponent<Camera>();
        pause.SetActive(false);

        // NGUI's camera; WireEngine puts it in the UI root. Damage and message texts are parented to
        // CenterAnochor/GameObject.
        GameObject ui = Obj("NGUICamera", null);
        nguiCamera = ui.AddComponent<Camera>();
        nguiCamera.orthographicSize = 1f;
        ui.AddComponent<UICamera>();
        Obj("GameObject", Obj("CenterAnochor", ui));

        // The "mask" behind everything catches the pointer's ray (mouse position, ship building); the
        // pause moves it to z -100, in front.
        hitZone = Obj("HITZONE", null, new Vector3(0f, 0f, 29f));
        hitZone.tag = "mask";
        hitZone.AddComponent<BoxCollider>().size = new Vector3(4000f, 4000f, 1f);
    }

    static void BuildEngine()
    {
        GameObject go = Obj("Engine", null);
        Engine e = go.AddComponent<Engine>();
        e.MainCamera = mainCamera;
        e.MainCameraSail = sailCamera;
        e.PauseCamera = pauseCamera;
        e.NGUICamera = nguiCamera;
        e.UICAMERA = nguiCamera.GetComponent<UICamera>();
        e.CAMERA_HOLDER = cameraHolder;
        e.MainCameraTweener = cameraShake;
        e.MAINCAMERA_PHOTOFILTER = mainCamera.GetComponent<CC_PhotoFilter>();
        e.HITZONE = hitZone;

        e.piratelayermask = 1 << LayerPirate;
        e.blocklayermask = 1 << LayerBlock;
        e.villagelayermask = 1 << LayerVillage;
        e.saillayermask = 1 << LayerSail;
        e.blockandvillagemask = (1 << LayerBlock) | (1 << LayerVillage);
        e.destroymask = 1 << LayerDestroyed;

        e.TileMaterial = new Material(Shader.Find("Diffuse")) { mainTexture = Blank("tiles") };
        e.TileMaterialNonBlock = new Material(e.TileMaterial);
        e.rope_material = new Material(Shader.Find("Diffuse")) { mainTexture = Blank("rope") };
        foreach (string name in new[] { "TilePrefab", "prefab_WalkableTop", "AllowArea", "BloodCube", "DamageText", "MessageText", "MessageText2", "Graple", "Coin", "Emblem" })
            typeof(Engine).GetField(name).SetValue(e, Data.Assets[name]);
        e.SAILPREFAB = (GameObject)Data.Assets["SAILPREFAB"];
        e.InnerShopActons = new List<GameObject>();
        e.Cannons = Prefabs("cannon_ball", "cannon_explosion", "cannon_thrown", "cannon_fishhook", "cannon_bomb");
        e.RangedBullets = Prefabs("bullet_shot", "bullet_knife", "bullet_dart", "bullet_rock");
        e.RandomPrefabs = Prefabs("random_corpse", "random_flies", "random_2", "random_cutlery");

        e.Tiles = Data.Records<Tile>("tiles.txt");
        e.Pirates = Data.Records<PirateTemplate>("pirates.txt");
        e.ClassNames = Data.Lines("class_names.txt");
        foreach (string c in Data.Lines("tavern_classes.txt")) e.TavernClass.Add(int.Parse(c));
        e.SKILLS = Data.Records<TemplateSkills>("skills.txt");
        e.Abilities = Data.Lines("abilities.txt");
        e.OtherEffects = EffectList("effects_other.txt");
        e.HitEffects = EffectList("effects_hit.txt");
        e.DeathEffects = EffectList("effects_death.txt");
        e.BloodEffects = EffectList("effects_blood.txt");
        e.Guts = EffectList("effects_guts.txt");

        // Our ship: tiles are children of OurShip; its parent bobs (ShipData.parent) and the root above
        // holds the tweens the return to the menu stops.
        GameObject bob = Obj("SHIP.BOB", Obj("SHIP", null));
        TweenPosition sway = Still(bob.AddComponent<TweenPosition>());
        sway.to = new Vector3(0f, -0.2f, 0f);
        sway.duration = 2f;
        TweenRotation roll = bob.AddComponent<TweenRotation>();
        roll.from = new Vector3(0f, 0f, -1f);
        roll.to = new Vector3(0f, 0f, 1f);
        roll.duration = 2f;
        roll.enabled = false;
        e.OurShip = Obj("OurShip", bob);
        e.OurShip.AddComponent<ShipData>().parent = bob;

        GameObject paint = Obj("PaintTile", null, new Vector3(10000f, 10000f, 10000f));
        Render(paint);
        paint.AddComponent<AnimateTiledTexture>();
        e.PaintTile = paint;
        e.SailParticle = Obj("SAIL.PARTICLE", null).AddComponent<ParticleSystem>();
        e.MAP = Obj("MAP", null);
        Render(e.MAP).enabled = false;
        e.MAP_LINUX = Obj("MAP_LINUX", null);
        Render(e.MAP_LINUX).enabled = false;
        // The world generator reads the map's size: 1024 pixels, 16 a cell (STATE.GenerateIslandSkeletons).
        e.MAP_LINUX_TEX = new Texture2D(1024, 1024) { name = "map" };

        // Tooltips and hover cards float in the world at z -190, parked at (1000, 1000, 1000).
        GameObject overlays = Obj("OVERLAYS", null);
        e.HullOverlay = HoverOverlay("HullOverlay", overlays, 0);
        e.CannonOverlay = HoverOverlay("CannonOverlay", overlays, 0);
        e.CannonGunOverlay = HoverOverlay("CannonGunOverlay", overlays, 0);
        e.FoodOverlay = HoverOverlay("FoodOverlay", overlays, 0);
        e.BarrelOverlay = HoverOverlay("BarrelOverlay", overlays, 0);
        e.CharOverlay = HoverOverlay("CharOverlay", overlays, 0);
        e.CharOverlay2 = HoverOverlay("CharOverlay2", overlays, 0);
        e.ShopOverlay = HoverOverlay("ShopOverlay", overlays, 0);
        e.ShipBuildTooltipOverlay = HoverOverlay("ShipBuildTooltipOverlay", overlays, 0);
        e.MapOverlay = HoverOverlay("MapOverlay", overlays, 8);
        e.CharSheet = CharacterSheet(nguiCamera.gameObject);
        e.InfoLabelCharSheet = Label("InfoLabel", e.CharSheet.gameObject, "");
    }

    static void WireEngine()
    {
        Engine e = Find("Engine").GetComponent<Engine>();
        e.LIBRARY = Find("TextLibrary").GetComponent<TextLibrary>();
        // NGUI's camera looks at the UI root, so its rays (InfoLabel, the world map) meet the UI's colliders.
        nguiCamera.transform.parent = Find("UI Root").transform;
        nguiCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
    }

    static List<GameObject> Prefabs(params string[] names)
    {
        var list = new List<GameObject>();
        foreach (string name in names) list.Add((GameObject)Data.Assets[name]);
        return list;
    }

    static List<Effects> EffectList(string file)
    {
        var list = new List<Effects>();
        foreach (string name in Data.Lines(file)) list.Add(new Effects { Effect = (GameObject)Data.Assets[name] });
        return list;
    }

    static T Still<T>(T tween) where T : UITweener
    {
        tween.enabled = false;
        var p = tween as TweenPosition;
        if (p != null) p.from = p.to = p.transform.localPosition;
        return tween;
    }

    static void Expire(GameObject go, float seconds)
    {
        go.AddComponent<DestroyAfterSomeTime>().del = seconds;
    }

    /// <summary>A child with a renderer showing frame `sprite` of a tile sheet.</summary>
    static AnimateTiledTexture Tiled(string name, GameObject parent, int sprite)
    {
        GameObject go = Obj(name, parent);
        Render(go);
        AnimateTiledTexture t = go.AddComponent<AnimateTiledTexture>();
        t._sprite = sprite;
        return t;
    }

    /// <summary>A creature (Pirate.prefab): body, "Sprite" (the first renderer, sliceable) and "Weapon" with its swing tweens.</summary>
    static void Creature(string name)
    {
        GameObject c = Prefab(name);
        c.layer = LayerPirate;
        c.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
        CapsuleCollider capsule = c.AddComponent<CapsuleCollider>();
        capsule.radius = 0.1f;
        capsule.height = 0.45f;
        c.AddComponent<TweenRotation>().enabled = false;
        c.AddComponent<PirateLadderLogic>();
        c.AddComponent<Seeker>();

        GameObject sprite = Obj("Sprite", c);
        Render(sprite);
        sprite.AddComponent<Sliceable>();
        TweenScale pop = sprite.AddComponent<TweenScale>();
        pop.from = Vector3.one * 1.2f;
        pop.duration = 0.3f;
        pop.enabled = false;

        // The weapon falls from a dead creature's hand (ShipData.KillPirate): a resting body until then.
        GameObject weapon = Obj("Weapon", c, new Vector3(0.12f, -0.02f, -0.05f));
        Render(weapon);
        weapon.AddComponent<Rigidbody>().isKinematic = true;
        weapon.AddComponent<SphereCollider>().radius = 0.05f;
        TweenPosition thrust = weapon.AddComponent<TweenPosition>();
        thrust.from = weapon.transform.localPosition;
        thrust.to = thrust.from + new Vector3(0.08f, 0f, 0f);
        thrust.duration = 0.2f;
        thrust.enabled = false;
        TweenRotation swing = weapon.AddComponent<TweenRotation>();
        swing.from = new Vector3(0f, 0f, 60f);
        swing.to = new Vector3(0f, 0f, -30f);
        swing.duration = 0.2f;
        swing.enabled = false;
    }

    /// <summary>The team/class emblem over a creature's head, with its life bar "life/value".</summary>
    static void Emblem()
    {
        GameObject emblem = Prefab("Emblem");
        emblem.layer = LayerPirate;
        AnimateTiledTexture tile = Tiled("emblem", emblem, 0);
        tile._newMaterialInstance = true;
        Obj("value", Obj("life", tile.gameObject, new Vector3(0f, -0.3f, 0f))).AddComponent<UISprite>();
    }

    /// <summary>The sail on a sail tile (SailController): its cloth and the plank that rests on the deck.</summary>
    static void Sail()
    {
        GameObject sail = Prefab("SAILPREFAB");
        sail.layer = LayerSail;
        SailController control = sail.AddComponent<SailController>();
        control.Topplank = Obj("Topplank", sail, new Vector3(0f, 4f, 0f));
        control.plank = Obj("plank", sail);
        Render(control.plank);
        GameObject cloth = Obj("Sails", sail, new Vector3(0f, 2f, 0f));
        Render(cloth);
        control.Sails = cloth.AddComponent<InteractiveCloth>();
    }

    /// <summary>A floating number (Engine.DisplayDamage): it pops, falls and is gone.</summary>
    static void DamageText()
    {
        GameObject text = Prefab("DamageText");
        text.AddComponent<Rigidbody>();
        TweenScale pop = text.AddComponent<TweenScale>();
        pop.from = Vector3.one;
        pop.to = Vector3.one * 0.5f;
        Label("Label", text, "");
        Expire(text, 1.5f);
    }

    /// <summary>A message (Engine.DisplayText); the second kind has a "message" and a "captain" line.</summary>
    static void MessageText(string name, bool withCaptain)
    {
        GameObject text = Prefab(name);
        text.AddComponent<DestroyAfterSomeTime>();
        GameObject label = Obj("Label", text);
        label.AddComponent<TweenPosition>().enabled = false;
        var lines = withCaptain ? new[] { Obj("message", label), Obj("captain", label, new Vector3(0f, 0.3f, 0f)) } : new[] { label };
        foreach (GameObject line in lines)
        {
            line.AddComponent<UILabel>();
            TweenScale grow = line.AddComponent<TweenScale>();
            grow.from = Vector3.one * 0.8f;
            grow.enabled = false;
        }
    }

    /// <summary>A crew member's tactical card while paused (OtherEffects 41): life, name, and the attack order button.</summary>
    static void TacticalOverlay()
    {
        GameObject card = Prefab("fx_tactical_hp");
        Overlay o = card.AddComponent<Overlay>();
        o.Life = Obj("life", card);
        o.Life.AddComponent<UISprite>();
        o.Hunger = Label("name", card, "").gameObject;
        o.Nimi = Label("hp", card, "");
        GameObject attack = Obj("command_attack", card);
        attack.layer = LayerUI;
        Button("attack", attack, null, "SelectTacticalCommand");
        GameObject move = Obj("command_move", card);
        move.layer = LayerUI;
        Render(move);
    }

    /// <summary>
    /// A world-space overlay (Overlay): a first label ("info"), bars Life/Hunger/Morale scaled on x that
    /// also carry a sprite and a label, the name text Nimi, and `icons` icon sprites.
    /// </summary>
    static UIPanel HoverOverlay(string name, GameObject parent, int icons)
    {
        GameObject go = Obj(name, parent, new Vector3(1000f, 1000f, 1000f));
        UIPanel panel = go.AddComponent<UIPanel>();
        go.AddComponent<TweenRotation>().enabled = false;
        Overlay o = go.AddComponent<Overlay>();
        Label("info", go, "");
        o.Life = Bar("Life", go);
        o.Hunger = Bar("Hunger", go);
        o.Morale = Bar("Morale", go);
        o.Nimi = Label("Nimi", go, "");
        for (int i = 0; i < icons; i++) o.Icons.Add(Obj("icon" + i, go).AddComponent<UISprite>());
        return panel;
    }

    static GameObject Bar(string name, GameObject parent)
    {
        GameObject bar = Obj(name, parent);
        bar.AddComponent<UISprite>();
        bar.AddComponent<UILabel>();
        return bar;
    }

    /// <summary>The selected crew member's sheet (CharSheet), sliding in from below; hidden, so its tween points back.</summary>
    static UIPanel CharacterSheet(GameObject parent)
    {
        GameObject go = Obj("CharSheet", parent);
        UIPanel panel = go.AddComponent<UIPanel>();
        TweenPosition slide = go.AddComponent<TweenPosition>();
        slide.from = new Vector3(0f, -2f, 0f);
        slide.to = Vector3.zero;
        slide.duration = 0.4f;
        slide.Play(false);
        CharSheet sheet = go.AddComponent<CharSheet>();
        foreach (System.Reflection.FieldInfo f in typeof(CharSheet).GetFields())
        {
            GameObject part = Obj(f.Name, go);
            if (f.FieldType == typeof(GameObject)) part.AddComponent<UISprite>();
            f.SetValue(sheet, f.FieldType == typeof(GameObject) ? part : part.AddComponent(f.FieldType));
        }
        // Morale and hunger flash when they fall under 30 %.
        foreach (UILabel percent in new[] { sheet.STAT_TEXT_MORALE, sheet.STAT_TEXT_HUNGER })
        {
            IfAboveTween flash = percent.gameObject.AddComponent<IfAboveTween>();
            flash.below = 30;
            flash.color = percent.gameObject.AddComponent<TweenColor>();
            flash.color.from = Color.red;
            flash.color.enabled = false;
            flash.scale = percent.gameObject.AddComponent<TweenScale>();
            flash.scale.from = Vector3.one * 1.5f;
            flash.scale.enabled = false;
        }
        return panel;
    }
}
