// The main menu: the UI root with the NGUI objects the scripts find by name, and the menu's scripts
// (SFX, TextLibrary, STATE with its StoryWriter, TranslateLabel, Greenlight) with their inspector fields.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scene
{
    // The UI root, buttons whose target is STATE's object and labels that TranslateLabel relabels, for BuildMenu.
    static GameObject menuRoot;
    static readonly List<UIButtonMessage> menuStateButtons = new List<UIButtonMessage>();
    static readonly List<UILabel> menuTranslated = new List<UILabel>();

    static void BuildUI()
    {
        // The lists are static and outlive a build, so they are emptied before a new UI fills
        // them. Otherwise BuildMenu would also target and translate the widgets of an earlier UI.
        menuStateButtons.Clear();
        menuTranslated.Clear();
        // NGUI draws with its own camera; the root sits far from the play field so world rays miss its colliders.
        GameObject root = menuRoot = Obj("UI Root", null, new Vector3(0f, -100000f, 0f));

        // FADER waits invisible with a 0 to 1 fade ready, and FADER2 starts opaque, playing its
        // fade out at once. FADER3 and ACCUIRE start at alpha 0 with paused 1 to 0 fades;
        // ACCUIRE's lasts 5 seconds.
        Fade(Widget<UISprite>("FADER", root, 0f), 0f, 1f, false);
        Fade(Widget<UISprite>("FADER2", root, 1f), 1f, 0f, true);
        Fade(Widget<UISprite>("FADER3", root, 0f), 1f, 0f, false);
        Fade(Widget<UILabel>("ACCUIRE", root, 0f), 1f, 0f, false).duration = 5f;
        GameObject gameover = Fade(MenuText("GAMEOVER", root, "GAME OVER"), 0f, 1f, false).gameObject;
        // Alpha is forced to 0 so the game-over text stays hidden until its fade plays; RESTART
        // hangs under it.
        gameover.GetComponent<UILabel>().alpha = 0f;
        MenuButton("RESTART", gameover, "RestartRandomGame", "NEW RANDOM WORLD");
        Fade(MenuText("GAMEOVER.INFO", root, "PRESS R TO TRY AGAIN, ESC FOR THE MAIN MENU"), 0f, 1f, false).GetComponent<UILabel>().alpha = 0f;

        // The first-voyage hint pops in when a new game begins (FinnishStartingGame).
        UILabel hint = MenuText("教学", root, "SPACE PAUSES THE GAME: MANAGE YOUR CREW");
        // The scale is set before the tween reads it, so the pop grows from this near-zero size.
        // The object's name must match the one BuildMenu looks up.
        hint.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        TweenScale pop = hint.gameObject.AddComponent<TweenScale>();
        pop.from = hint.transform.localScale;
        pop.to = new Vector3(1f, 0.603f, 0.603f);
        pop.enabled = false;

        GameObject story = Obj("STORY", Obj("STORY.ANCHOR", root));
        // The story panel waits 1500 units below its place until its slide is enabled.
        Slide(story, new Vector3(0f, -1500f, 0f), false);
        Label("label", story, "");
        // The answer buttons get a UILabel for BuildMenu to hand to StoryWriter. They have no
        // target until BuildMenu points them at the STORY object.
        Button("answer1", story, null, "Answer").gameObject.AddComponent<UILabel>();
        Button("answer2", story, null, "Answer").gameObject.AddComponent<UILabel>();

        GameObject menu = Obj("MENU.ANCHOR", root);
        Fade(Widget<UISprite>("LOGO", menu, 1f), 1f, 0f, false);
        Render(Obj("LOGOPLASMA", menu));
        MenuText("INTRO", menu, "A PIRATE'S LIFE AWAITS");
        // An empty caption is not registered for translation, so the LANGUAGE button gets no
        // TranslateLabel.
        MenuButton("LANGUAGE", menu, "SetLanguage", "");
        GameObject social = Obj("Twitter Button", menu);
        // These three have no target here; WireMenu later points them at the Engine object.
        CaptionButton("twitter", social, "socialmedia", "TWITTER");
        CaptionButton("fb", social, "socialmedia", "FACEBOOK");
        CaptionButton("iki", social, "socialmedia", "WIKI");
        // This is not a STATE button: its VOTE message stays on its own object, where BuildMenu
        // adds Greenlight.
        CaptionButton("Greenlight Button", menu, "VOTE", "VOTE FOR US ON GREENLIGHT");

        GameObject main = Obj("main_menu", menu);
        // Only main_menu slides in at start, from 1500 units left; the slot panel waits 1500 units
        // to the right.
        Slide(main, new Vector3(-1500f, 0f, 0f), true);
        Render(Obj("TUTORIAL.SCENE", main));
        Label("TutorialLabel", main, "");
        MenuButton("NEXT", main, "TutorialNext", "NEXT");
        MenuButton("BACK", main, "TutorialBack", "BACK");
        MenuButton("CREDITS", main, "Credits", "CREDITS");
        MenuButton("QUIT", main, "Close", "QUIT");

        GameObject slots = Obj("customgame_slots", menu);
        Slide(slots, new Vector3(1500f, 0f, 0f), false);
        // Slot buttons are named 0, 1 and 2, with captions SLOT 1 to SLOT 3.
        for (int i = 0; i < 3; i++) MenuButton(i.ToString(), slots, "SelectSlot", "SLOT " + (i + 1));
        Label("CAPTAIN.NAME", slots, "无名船长");
        Label("WORLD.NAME", slots, "新世界");
        MenuButton("NEW GAME", slots, "StartNewGame", "NEW GAME");
        MenuButton("CONTINUE", slots, "ContinueGame", "CONTINUE");
        // Two buttons are named BACK; Part tells them apart only by their parent's path.
        MenuButton("BACK", slots, "TutorialBack", "BACK");

        // The in-game anchors (STATE.InGameAnchors) are hidden in the menu; index 4 holds the pause panel.
        GameObject[] hud = { Obj("HUD.TOPLEFT", root), Obj("HUD.BOTTOM", root), Obj("HUD.LEFT", root), Obj("HUD.RIGHT", root), Obj("HUD.CENTER", root) };
        UILabel gold = Label("GOLD", hud[0], "0");
        gold.gameObject.AddComponent<TweenScale>().enabled = false;
        gold.gameObject.AddComponent<TweenColor>().enabled = false;
        Obj("COMMANDS", hud[1]).AddComponent<TweenScale>().enabled = false;
        // Slide returns the tween, so .gameObject is the panel, and the pointer is made as its
        // child.
        Obj("ITEM_POINTER", Slide(Obj("MELEE.EQUIP", hud[2]), new Vector3(-600f, 0f, 0f), false).gameObject);
        for (int i = 1; i <= 3; i++) Slide(Obj("SEPERATOR" + i, hud[3]), new Vector3(600f, 0f, 0f), false);
        Obj("SHIPITEMPOINTER", Slide(Obj("SHIPSYSTEM.PANEL", hud[3]), new Vector3(600f, 0f, 0f), false).gameObject);
        MenuButton("MAIN MENU", Slide(Obj("PAUSE.PANEL", hud[4]), new Vector3(0f, 600f, 0f), false).gameObject, "ReturnToMainMenu", "MAIN MENU");
        // Anchors are hidden only after everything under them is built and placed.
        foreach (GameObject anchor in hud) anchor.SetActive(false);
    }

    /// <summary>
    /// Needs the UI from BuildUI: menuRoot for Part and the two lists. Part fails on any path
    /// missing under the UI root.
    /// </summary>
    static void BuildMenu()
    {
        SFX sfx = Obj("SFX", null).AddComponent<SFX>();
        // Sound records come from data/sfx.txt in the FIELD=value format that Data.Records reads.
        sfx.CLIP = Data.Records<SoundFile>("sfx.txt");
        sfx.SoundSourceFileTemplate = Prefab("SOUND");

        TextLibrary library = Obj("TextLibrary", null).AddComponent<TextLibrary>();
        library.Prefab_FirstNames = Data.Text("names_first.txt");
        library.Prefab_FirstNamesFemale = Data.Text("names_first_female.txt");
        library.Prefab_SurrNames = Data.Text("names_surname.txt");
        library.Prefab_TownsNames = Data.Text("names_town.txt");
        library.Prefab_IslandNames = Data.Text("names_island.txt");
        library.Prefab_CrewNames = Data.Text("names_crew.txt");
        library.Prefab_PI_past = Data.Text("bio_past.txt");
        library.Prefab_PI_attitude = Data.Text("bio_attitude.txt");
        library.Prefab_PI_build = Data.Text("bio_build.txt");

        GameObject stateObject = Obj("STATE", null);
        STATE state = stateObject.AddComponent<STATE>();
        // STATE's buttons can only be given a target once STATE exists, so they are wired here.
        foreach (UIButtonMessage b in menuStateButtons) b.target = stateObject;

        GameObject storyObject = Part("STORY.ANCHOR/STORY");
        StoryWriter story = storyObject.AddComponent<StoryWriter>();
        story.label = Part("STORY.ANCHOR/STORY/label").GetComponent<UILabel>();
        story.answer1 = Part("STORY.ANCHOR/STORY/answer1").GetComponent<UILabel>();
        story.answer2 = Part("STORY.ANCHOR/STORY/answer2").GetComponent<UILabel>();
        // The answers message the STORY object, where StoryWriter has just been added.
        story.answer1.GetComponent<UIButtonMessage>().target = storyObject;
        story.answer2.GetComponent<UIButtonMessage>().target = storyObject;
        state.story = story;

        state.ui_captainname = Part("MENU.ANCHOR/customgame_slots/CAPTAIN.NAME").GetComponent<UILabel>();
        state.ui_worldname = Part("MENU.ANCHOR/customgame_slots/WORLD.NAME").GetComponent<UILabel>();
        state.ui_golddisplay = Part("HUD.TOPLEFT/GOLD").GetComponent<UILabel>();
        state.COMMANDS = Part("HUD.BOTTOM/COMMANDS").GetComponent<TweenScale>();
        state.LogoTween = Part("MENU.ANCHOR/LOGO").GetComponent<TweenAlpha>();
        state.FaderTweener = Part("FADER").GetComponent<TweenAlpha>();
        state.FaderTweener2 = Part("FADER2").GetComponent<TweenAlpha>();
        state.Seperator1 = Part("HUD.RIGHT/SEPERATOR1").GetComponent<TweenPosition>();
        state.Seperator2 = Part("HUD.RIGHT/SEPERATOR2").GetComponent<TweenPosition>();
        state.Seperator3 = Part("HUD.RIGHT/SEPERATOR3").GetComponent<TweenPosition>();
        state.ShipSystem = Part("HUD.RIGHT/SHIPSYSTEM.PANEL").GetComponent<TweenPosition>();
        state.MeleeEquip = Part("HUD.LEFT/MELEE.EQUIP").GetComponent<TweenPosition>();
        state.SHIPITEMPOINTER = Part("HUD.RIGHT/SHIPSYSTEM.PANEL/SHIPITEMPOINTER");
        state.SHIPITEM_PREFAB = ShipItemPrefab();
        state.MenuRain = Obj("MenuRain", null).AddComponent<ParticleSystem>();
        state.MenuRain.Play();
        state.MenuAnchors.Add(Part("MENU.ANCHOR"));
        foreach (string anchor in new[] { "HUD.TOPLEFT", "HUD.BOTTOM", "HUD.LEFT", "HUD.RIGHT", "HUD.CENTER" }) state.InGameAnchors.Add(Part(anchor));
        state.StoryAnchors.Add(Part("STORY.ANCHOR"));
        state.TutorialNames = Data.Lines("tutorial.txt");
        // Blank gets tutorial0, tutorial1 and so on, one per line, keeping both lists the same
        // length. An empty tutorial.txt makes the next line throw.
        for (int i = 0; i < state.TutorialNames.Count; i++) state.TutorialPictures.Add(Blank("tutorial" + i));
        Part("MENU.ANCHOR/main_menu/TutorialLabel").GetComponent<UILabel>().text = state.TutorialNames[0];
        // The menu opens on the first tutorial caption and picture.
        Part("MENU.ANCHOR/main_menu/TUTORIAL.SCENE").renderer.material.SetTexture("_MainTex", state.TutorialPictures[0]);

        // Runs after every label is registered; only labels with English text get a
        // TranslateLabel.
        foreach (UILabel label in menuTranslated) label.gameObject.AddComponent<TranslateLabel>();
        Part("MENU.ANCHOR/Greenlight Button").AddComponent<Greenlight>();
        // The hint is looked up by the same name BuildUI gave it. Its DestroyAfterSomeTime is
        // added disabled, with del set to 30.
        DestroyAfterSomeTime hintEnd = Part("教学").AddComponent<DestroyAfterSomeTime>();
        hintEnd.del = 30f;
        hintEnd.enabled = false;
    }

    /// <summary>
    /// Separate from BuildMenu, this needs an object named Engine; until it runs, the social
    /// buttons have no target.
    /// </summary>
    static void WireMenu()
    {
        foreach (string name in new[] { "twitter", "fb", "iki" })
            Part("MENU.ANCHOR/Twitter Button/" + name).GetComponent<UIButtonMessage>().target = Find("Engine");
    }

    /// <summary>A row of the ship-part list (PauseMenu.DisplayCategory): button, tile icon, backdrop and count.</summary>
    static GameObject ShipItemPrefab()
    {
        // The row itself is the button: DisplayCategory names the row by tile index.
        GameObject item = Prefab("SHIPITEM");
        // The collider lets the row take clicks, which its UIButtonMessage answers with
        // SelectTile.
        item.AddComponent<BoxCollider>();
        item.AddComponent<UIButtonMessage>().functionName = "SelectTile";
        item.AddComponent<UIButtonSound>().audioClip = new AudioClip("click");
        GameObject icon = Obj("icon", item);
        Render(icon);
        icon.AddComponent<AnimateTiledTexture>();
        Obj("backdrop", item).AddComponent<UISprite>();
        Label("amount", item, "");
        return item;
    }

    static GameObject Part(string path)
    {
        // Paths are relative to the UI root, so FADER is found directly under it and LOGO as
        // MENU.ANCHOR/LOGO.
        return menuRoot.transform.Find(path).gameObject;
    }

    static T Widget<T>(string name, GameObject parent, float alpha) where T : UIWidget
    {
        T w = Obj(name, parent).AddComponent<T>();
        w.alpha = alpha;
        return w;
    }

    static TweenAlpha Fade(UIWidget widget, float from, float to, bool play)
    {
        TweenAlpha t = widget.gameObject.AddComponent<TweenAlpha>();
        t.from = from;
        t.to = to;
        // A tween that is not played is added disabled and waits to be enabled.
        t.enabled = play;
        return t;
    }

    /// <summary>A panel that slides in from an offset to where it stands; one not playing waits at the offset.</summary>
    static TweenPosition Slide(GameObject go, Vector3 offset, bool play)
    {
        TweenPosition t = go.AddComponent<TweenPosition>();
        // from is taken from the current place, so the object must already be parented and
        // positioned. At (0,0,0) with offset (1500,0,0) it goes from (1500,0,0) to (0,0,0), and if
        // not playing it stands at 1500 meanwhile.
        t.from = go.transform.localPosition + offset;
        t.to = go.transform.localPosition;
        t.enabled = play;
        if (!play) go.transform.localPosition = t.from;
        return t;
    }

    /// <summary>A label whose English text TranslateLabel turns into the chosen language.</summary>
    static UILabel MenuText(string name, GameObject parent, string english)
    {
        UILabel l = Label(name, parent, english);
        menuTranslated.Add(l);
        return l;
    }

    /// <summary>A button with its caption on it; with no target it sends to itself until one is set.</summary>
    static UIButtonMessage CaptionButton(string name, GameObject parent, string function, string english)
    {
        UIButtonMessage b = Button(name, parent, null, function);
        UILabel l = b.gameObject.AddComponent<UILabel>();
        l.text = english;
        if (english.Length > 0) menuTranslated.Add(l);
        return b;
    }

    /// <summary>A captioned button sending its message to STATE.</summary>
    static UIButtonMessage MenuButton(string name, GameObject parent, string function, string english)
    {
        UIButtonMessage b = CaptionButton(name, parent, function, english);
        // Registered so BuildMenu can target it at STATE once STATE exists.
        menuStateButtons.Add(b);
        return b;
    }
}
