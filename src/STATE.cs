/*
 * Drives a play session from the menu into the game and back: tutorial paging, language cycling,
 * new world creation, saving to and loading from a per-slot text file, and returning to the menu.
 * SaveGame turns ship, crew, island, map and event state into ten '@'-terminated sections.
 * SaveFinal puts a newline-separated header and a "[chunk]"-wrapped mode string in front and
 * writes "<SLOT>.save". Loading reads the same layout back in the same order, so a field added on
 * one side must be added at the same place on the other. State is shared through the static
 * instance and singletons such as Engine and Simulation.
 */
using System.Collections;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using UnityEngine;

// STATE 类作为游戏状态管理核心，负责协调游戏启动、存档、读档、界面过渡、语言切换等一系列顶层生命周期操作
public class STATE : MonoBehaviour {
    
    // 以下为公开字段，多由 Inspector 或其他脚本灌入
    public UILabel ui_captainname;
    /// <summary>
    /// StartNewGame reads the name labels for the new captain and world names, and SaveFinal reads
    /// them again for the header. The header therefore holds the label text with newlines removed,
    /// not the captain_name and world_name fields.
    /// </summary>
    public UILabel ui_worldname;
    public UILabel ui_golddisplay;
    public TweenScale COMMANDS;
    public UITweener LogoTween;
    public TweenAlpha FaderTweener;
    public TweenAlpha FaderTweener2;
    public TweenPosition Seperator1;
    public TweenPosition Seperator2;
    public TweenPosition Seperator3;
    public TweenPosition ShipSystem;
    public TweenPosition MeleeEquip;
    /// <summary>
    /// World tags; this class tests for "lazy", "coward", "brave" and "war". SaveFinal writes them
    /// joined by '_' as header line twelve, and Loading appends them back.
    /// </summary>
    public List<string> WorldDescription = new List<string>();
    public ParticleSystem MenuRain;
    // 静态单例实例
    public static STATE instance;
    /// <summary>
    /// Loading and GenerateIslandSkeletons deactivate every MenuAnchors entry and activate every
    /// InGameAnchors entry once a game is ready. FinnishStartingGame pushes the StoryAnchors to
    /// local x 1000.
    /// </summary>
    public List<GameObject> MenuAnchors = new List<GameObject>();
    public List<GameObject> InGameAnchors = new List<GameObject>();
    public List<GameObject> StoryAnchors = new List<GameObject>();
    /// <summary>
    /// TutorialNames and TutorialPictures are read with the same index, so TutorialNames needs at
    /// least as many entries as TutorialPictures.
    /// </summary>
    public List<string> TutorialNames = new List<string>();
    public List<Texture2D> TutorialPictures = new List<Texture2D>();
    public GameObject SHIPITEMPOINTER;
    public GameObject SHIPITEM_PREFAB;
    public StoryWriter story;

    // 游戏记忆与状态
    internal int Relation_Empire;
    internal int Relation_Dynasty;
    internal int Relation_Republic;
    internal int Relation_Order;
    /// <summary>
    /// Renown and the four Relation_ fields form the tenth save section, in the order Empire,
    /// Dynasty, Republic, Order, Renown. RestartRandomGame sets all five to zero.
    /// </summary>
    internal int Renown;
    internal int tutorial_stage;
    internal bool tutorial;
    internal string captain_name;
    internal string world_name;
    /// <summary>
    /// played_time is the seconds from earlier sessions as read from the save.
    /// this_session_played_time is the Time.time when the current session began, and SaveFinal adds
    /// the time elapsed since that moment.
    /// </summary>
    internal float played_time;
    internal float this_session_played_time;
    internal float commandsshowdelay;
    /// <summary>
    /// Each entry has the form "X/Y/event/day". EventSet writes these entries and EventCan reads
    /// them, and SaveGame stores them as the ninth section.
    /// </summary>
    internal List<string> eventsOccured = new List<string>();
    /// <summary>
    /// Mode string saved between the two "[chunk]" markers. In "casual" mode an unclean return to
    /// the menu keeps the slot file and a new game starts with 600 gold; any other value wipes the
    /// file and starts with 500. "arena" also shrinks three panels and removes the tutorial object.
    /// </summary>
    internal string HOST_ADRESS = "casual";
    internal List<GameObject> ShipItemsList = new List<GameObject>();
    internal string SHIPITEMS_category;
    /// <summary>
    /// GenerateIslandSkeletons adds one SeaPoints entry per map grid cell. SHIPS holds the map
    /// encounters, each with location, difficulty and crew name.
    /// </summary>
    internal BetterList<Vector2> SeaPoints = new BetterList<Vector2>();
    internal BetterList<MapShip> SHIPS = new BetterList<MapShip>();
    /// <summary>
    /// SelectSlot sets this slot number. It names the file "&lt;SLOT&gt;.save", which resolves
    /// against the working directory, and it prefixes the PlayerPrefs key for continue counts.
    /// </summary>
    internal int SLOT;
    private bool _continue;
    /// <summary>
    /// True while the Loading coroutine runs; SaveNewGame polls it to learn when a load has ended.
    /// </summary>
    private bool loading;
    private bool generated;
    internal int TutorialStage;

    // 游戏初始化，播放开场特效并存储全局实例
    private void Start() {
        // 播放主菜单音效
        SFX.instance.PlaySound2("adventure", true, Vector3.zero, 1.0F);
        // Sets the static instance that this class and the other scripts use, before the logo
        // coroutine starts.
        instance = this;
        // 开始Logo淡入动画协程
        StartCoroutine(logodelay(0));
    }

    /// <summary>
    /// Moves LIBRARY.LANGUAGE to the next entry of TranslationsSystem, wrapping from the last entry
    /// to the first. It stores the choice under the "language" PlayerPref and shows it on the
    /// caller's label. The first pass finds the current language case-insensitively and marks the
    /// next index; if that index falls off the end, i becomes -1 so the loop restarts at 0. Example
    /// with [EN, FR, DE]: EN selects FR, while DE gives 3, wraps and selects EN. If no entry
    /// matches, nothing is changed or stored.
    /// </summary>
    public void SetLanguage(Transform caller) {
        // 全局设定语言本地化，轮换内置语言包
        int is_current = -1;
        for (int i = 0; i < Engine.instance.LIBRARY.TranslationsSystem.Count; i++) {
            // The "is_current == -1" test stops a second match once the next index is known. After
            // a wrap, index 0 goes to the else branch and is selected.
            if ((Engine.instance.LIBRARY.TranslationsSystem[i].trans.ToUpper() == Engine.instance.LIBRARY.LANGUAGE.ToUpper()) && is_current == -1) {
                is_current = i + 1;
                if (is_current >= Engine.instance.LIBRARY.TranslationsSystem.Count) {
                    i = -1;
                    is_current = 0;
                }
            } else if (i == is_current) {
                // 激活新语言
                Engine.instance.LIBRARY.LANGUAGE = Engine.instance.LIBRARY.TranslationsSystem[i].trans;
                PlayerPrefs.SetString("language", Engine.instance.LIBRARY.LANGUAGE);
                break;
            }
        }
        // 更新UI显示当前语言文本
        caller.GetComponent<UILabel>().text = Engine.instance.LIBRARY.LANGUAGE;
        Debug.Log("Language (totals:" + Engine.instance.LIBRARY.TranslationsSystem.Count + " / " + is_current + ") -> " + Engine.instance.LIBRARY.LANGUAGE);
    }

    /// <summary>
    /// Steps the tutorial back one picture. Going below the first picture clamps the stage to 0,
    /// shows that picture and toggles the slot panel and main menu tweens. This also happens from
    /// the -1 that TutorialNext leaves after finishing.
    /// </summary>
    public void TutorialBack(Transform caller) {
        // 教程后退按钮
        TutorialStage--;
        if (TutorialStage < 0) {
            // 低于最小阶段，归零

            TutorialStage = 0;
            GameObject.Find("TUTORIAL.SCENE").renderer.material.SetTexture("_MainTex", TutorialPictures[TutorialStage]);
            GameObject.Find("TutorialLabel").GetComponent<UILabel>().text = TutorialNames[TutorialStage];

            GameObject.Find("customgame_slots").GetComponent<TweenPosition>().Toggle();
            GameObject.Find("main_menu").GetComponent<TweenPosition>().Toggle();
        } else {
            // 正常切换图片
            GameObject.Find("TUTORIAL.SCENE").renderer.material.SetTexture("_MainTex", TutorialPictures[TutorialStage]);
            GameObject.Find("TutorialLabel").GetComponent<UILabel>().text = TutorialNames[TutorialStage];
            Debug.Log("Tutorial Back");
        }
    }

    /// <summary>
    /// Steps the tutorial forward. Past the last picture (with three pictures, stage 2 becomes 3)
    /// it shows picture 0 again and toggles the slot and main menu panels.
    /// </summary>
    public void TutorialNext(Transform caller) {
        // 教程前进按钮
        TutorialStage++;
        if (TutorialPictures.Count <= TutorialStage) {
            // 若超出范围，恢复到最开始并切换界面
            TutorialStage = 0;
            GameObject.Find("TUTORIAL.SCENE").renderer.material.SetTexture("_MainTex", TutorialPictures[TutorialStage]);
            GameObject.Find("TutorialLabel").GetComponent<UILabel>().text = TutorialNames[TutorialStage];

            GameObject.Find("customgame_slots").GetComponent<TweenPosition>().Toggle();
            GameObject.Find("main_menu").GetComponent<TweenPosition>().Toggle();

            // -1 rather than 0 because the next call increments before showing, so it lands on
            // picture 0.
            TutorialStage = -1;
        } else {
            // 正常切换教程图片
            GameObject.Find("TUTORIAL.SCENE").renderer.material.SetTexture("_MainTex", TutorialPictures[TutorialStage]);
            GameObject.Find("TutorialLabel").GetComponent<UILabel>().text = TutorialNames[TutorialStage];
            Debug.Log("Tutorial Next");
        }
    }

    /// <summary>
    /// Switches both main cameras on, off and on again in 0.25 second steps. About a second after
    /// Start it destroys the second fader's object.
    /// </summary>
    private IEnumerator logodelay(float waitTime) {
        // 主菜单初始化延时动画
        yield return new WaitForSeconds(0.25f);
        Engine.instance.MainCamera.enabled = true;
        Engine.instance.MainCamera.gameObject.SetActive(true);
        Engine.instance.MainCameraSail.enabled = true;
        Engine.instance.MainCameraSail.gameObject.SetActive(true);
        Debug.Log("Initialize Logo");
        yield return new WaitForSeconds(0.25f);
        Engine.instance.MainCamera.enabled = false;
        Engine.instance.MainCamera.gameObject.SetActive(false);
        Engine.instance.MainCameraSail.enabled = false;
        Engine.instance.MainCameraSail.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.25f);
        Engine.instance.MainCamera.enabled = true;
        Engine.instance.MainCamera.gameObject.SetActive(true);
        Engine.instance.MainCameraSail.enabled = true;
        Engine.instance.MainCameraSail.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        Destroy(FaderTweener2.gameObject);
    }

    /// <summary>
    /// Plays back only the panels currently set to play forward, so a panel that is already closed
    /// is not toggled open. Then it clears the pause menu's current menu name.
    /// </summary>
    public void CloseSeperators() {
        // 收起UI分隔面板
        if (Seperator1.direction == AnimationOrTween.Direction.Forward) Seperator1.Play(false);
        if (Seperator2.direction == AnimationOrTween.Direction.Forward) Seperator2.Play(false);
        if (Seperator3.direction == AnimationOrTween.Direction.Forward) Seperator3.Play(false);
        if (instance.ShipSystem.direction == AnimationOrTween.Direction.Forward) instance.ShipSystem.Play(false);
        PauseMenu.instance.menu = string.Empty;
    }

    /// <summary>
    /// Serialises the session into ten sections, each a run of '='-terminated entries followed by
    /// '@', and passes the result to SaveFinal. Inside an entry, fields are split by '/' and
    /// sub-values by '_'. Text values such as names, categories and weapon names must not contain
    /// the separator of their own level, or Loading reads shifted fields. Each stage logs the
    /// elapsed milliseconds.
    /// </summary>
    public void SaveGame() {
        // 保存当前全部游戏状态数据
        PlayerPrefs.DeleteKey("RESTART");
        // Deleting "RESTART" above clears the flag set by ReturnToMainMenuCourotineNoSave.
        Stopwatch timer = new Stopwatch();
        timer.Start();

        UnityEngine.Debug.Log("保存游戏 0%");

        string data_delimeter1 = "@";
        string data = string.Empty;
        string i_string = string.Empty;

        // 物品存储
        i_string = string.Empty;
        // Items section: one "index/category/amount=" entry per item, read back by the first block
        // of Loading.
        for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++) {
            Item item = Engine.instance.OurShipDATA.ITEMS[i];
            i_string += string.Empty + item.index;
            i_string += "/" + item.category;
            i_string += "/" + item.amount;
            i_string += "=";
        }
        data += (i_string + data_delimeter1);

        UnityEngine.Debug.Log("保存游戏进程 1 -> 已用时间：" + timer.ElapsedMilliseconds + "ms");
        i_string = string.Empty;

        // 武器存储
        {
        // Equipment section: twelve '/'-separated fields, then the boosts as one field of five
        // '_'-separated values per boost, each value followed by '_'. With no boosts the entry
        // ends in a bare '/', which Loading drops, so it sees exactly twelve fields. With two
        // boosts the last field splits into eleven pieces, the last one empty, and 11 / 5 gives
        // two.
        for (int i = 0; i < Engine.instance.Equips.ITEMS.Count; i++) {
            PirateEquip item = Engine.instance.Equips.ITEMS[i];
            i_string += string.Empty + item.DAMAGE + "/" + item.DELAY + "/" + item.DELAY_DAMAGE + "/" + item.KNOK + "/" + item.SKIN + "/" + item.WEAPON_NAME + "/" + item.RANGE + "/" + item.PRICE + "/" + item.passive + "/" + item.upgradelevel + "/" + item.ammo_max + "/" + item.ammo;
            string upgrades = string.Empty;
            for (int u = 0; u < item.Boost.Count; u++) {
                upgrades += (string.Empty + item.Boost[u].index + "_" + item.Boost[u].chance + "_" + item.Boost[u].chance_upgrade + "_" + item.Boost[u].data + "_" + item.Boost[u].data_upgrade + "_");
            }
            i_string += "/" + upgrades;
            i_string += "=";
        }
        }

        data += (i_string + data_delimeter1);

        UnityEngine.Debug.Log("保存游戏进程 2 -> 已用时间：" + timer.ElapsedMilliseconds + "ms");
        i_string = string.Empty;

        // 船员存储
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
            Pirate crew = Engine.instance.OurShipDATA.Crew[i];
            // 只保存我方、被镣铐锁住的或在船上的海盗
            if (crew.STATS.TEAM == 0 || crew.STATS.shacklepos != Vector3.zero || crew.prefab.transform.parent == Engine.instance.OurShipDATA.transform)
            {
                i_string += (GeneratePirateBlueprint(crew, "/"));
                i_string += "=";
            }
        }

        data += (i_string + data_delimeter1);

        UnityEngine.Debug.Log("保存游戏进程 3 -> 已用时间：" + timer.ElapsedMilliseconds + "ms");
        i_string = string.Empty;

        // 岛屿数据存储
        if (IslandGenerator.instance.index > 0) IslandGenerator.instance.OptimizedIslandData[IslandGenerator.instance.index] = string.Empty;
        for (int i = 0; i < IslandGenerator.instance.RawIslandData.size; i++) {
            if (IslandGenerator.instance.OptimizedIslandData[i] != string.Empty) i_string += IslandGenerator.instance.OptimizedIslandData[i];
            else
            {
                for (int isIn = 0; isIn < IslandGenerator.instance.RawIslandData[i].size; isIn++)
                {
                    i_string += (IslandGenerator.instance.RawIslandData[i][isIn] + "/");
                }      
            }
            i_string += "=";
        }

        data += (i_string + data_delimeter1);

        UnityEngine.Debug.Log("保存游戏进程 4 -> 已用时间：" + timer.ElapsedMilliseconds + "ms");
        i_string = string.Empty;

        // 船结构件存储
        for (int i = 0; i < Engine.instance.OurShipDATA.ShipItems.Length; i++) {
            // GeneratePirateShipBlueprintPart returns an empty string for a null slot, and such
            // slots are skipped, so this section lists only parts that are present.
            string item = GeneratePirateShipBlueprintPart(Engine.instance.OurShipDATA.ShipItems[i], "/");
                if (item != string.Empty)
                {
                    i_string += (item);
                    i_string += "=";
                }
        }

        data += (i_string + data_delimeter1);

        UnityEngine.Debug.Log("保存游戏进程 5 -> 已用时间：" + timer.ElapsedMilliseconds + "ms");
        i_string = string.Empty;

        // 海域坐标数据
        for (int i = 0; i < SeaPoints.size; i++) {
            // Sea points are stored as "x_y" and parsed back by ConvertStringToV2.
            i_string += string.Empty + SeaPoints[i].x + "_" + SeaPoints[i].y;
            i_string += "=";
        }


        data += (i_string + data_delimeter1);

        UnityEngine.Debug.Log("保存游戏进程 6 -> 已用时间：" + timer.ElapsedMilliseconds + "ms");
        i_string = string.Empty;

        // 航行路径数据
        for (int i = 0; i < Simulation.instance.SAIL_PATH.Count; i++) {
            i_string += Simulation.instance.SAIL_PATH[i];
            i_string += "=";
        }


        data += (i_string + data_delimeter1);

        UnityEngine.Debug.Log("保存游戏进程 7 -> 已用时间：" + timer.ElapsedMilliseconds + "ms");
        i_string = string.Empty;

        // 船只遇敌数据
        for (int i = 0; i < SHIPS.size; i++) {
            // Map ships are stored as "x_y/difficulty/crew_name". The crew name must not be empty,
            // because Loading drops empty pieces and then reads index 2.
            i_string += string.Empty + SHIPS[i].location.x + "_" + SHIPS[i].location.y + "/" + SHIPS[i].dificulty + "/" + SHIPS[i].crew_name;
            i_string += "=";
        }

        data += (i_string + data_delimeter1);

        UnityEngine.Debug.Log("保存游戏进程 8 -> 已用时间：" + timer.ElapsedMilliseconds + "ms");
        i_string = string.Empty;

        // 事件发生历史
        for (int i = 0; i < eventsOccured.Count; i++) {
            i_string += eventsOccured[i];
            i_string += "=";
        }

        data += (i_string + data_delimeter1);

        UnityEngine.Debug.Log("保存游戏进程 9 -> 已用时间：" + timer.ElapsedMilliseconds + "ms");
        i_string = string.Empty;

        // 派系关系与声望
        i_string += Relation_Empire;
        i_string += "=";
        i_string += Relation_Dynasty;
        i_string += "=";
        i_string += Relation_Republic;
        i_string += "=";
        i_string += Relation_Order;
        i_string += "=";
        i_string += Renown;
        i_string += "=";

        data += (i_string + data_delimeter1);

        UnityEngine.Debug.Log("保存游戏进程 10 -> 已用时间：" + timer.ElapsedMilliseconds + "ms");
        i_string = string.Empty;

        // 最后打包写文件
        SaveFinal(data);
        // SaveFinal has already put the header in front of the core and overwritten the slot file.
        timer.Stop();

        UnityEngine.Debug.Log("保存游戏 100% -> 已用时间：" + timer.ElapsedMilliseconds + "ms");
        Simulation.instance.AddAccuire("游戏已保存");
    }

    /// <summary>
    /// Removes a named menu button and starts Loading for the current SLOT. SaveNewGame also calls
    /// this on an empty slot file, relying on Loading to fade and clean up while parsing nothing.
    /// </summary>
    public void LoadGame() {
        // 重新载入存档
        Destroy(GameObject.Find("Twitter Button"));
        StartCoroutine(Loading());
    }

    public void Credits() {
        GA.API.Design.NewEvent("GAME:CORE:PAGE:CREDITS");
    }

    public void ContinueGame() {
        // 继续已有存档
        if (_continue) {
            return;
        }
        _continue = true;
        // A per-slot float under "<SLOT>S/continues" counts continues. It reads 0 when the key is
        // absent, so the first continue records 1, and the count is sent with
        // GA.API.Design.NewEvent.
        float num = PlayerPrefs.GetFloat((SLOT) + "S/continues") + 1f;
        PlayerPrefs.SetFloat((SLOT) + "S/continues", num);
        GA.API.Design.NewEvent("GAME:CORE:CONTINUE:" + num);
        Destroy(GameObject.Find("Greenlight Button"));
        Destroy(GameObject.Find("Twitter Button"));
        StartCoroutine(Loading());
    }

    /// <summary>
    /// Rebuilds a session from "&lt;SLOT&gt;.save"; the file must exist, since File.ReadAllText
    /// throws otherwise. After a one-second fade it clears the event log and island state, splits
    /// the text on "[chunk]" into header, mode and core, and fills state section by section in
    /// SaveGame's order. An empty file yields no chunks, so only the fade, the cleanup and the
    /// final loading = false take place; SaveNewGame depends on this.
    /// </summary>
    private IEnumerator Loading() {
        // 读档过程，重建所有数据
        PlayerPrefs.DeleteKey("RESTART");

        // 性能时间记录
        var timer = new Stopwatch();
        timer.Start();
        Simulation.instance.gameover = 0.0F;
        GameObject game_intro = GameObject.Find("INTRO");
        if (game_intro != null) Destroy(game_intro);

        // Set before the first yield, so the flag is already true when StartCoroutine returns to a
        // caller such as SaveNewGame.
        loading = true;
        // The logo tween is played forward when its sprite is fully transparent or fully opaque.
        // At any alpha in between it is left as it is.
        if (LogoTween.GetComponent<UISprite>().alpha == 0F) {
            LogoTween.enabled = true;
            LogoTween.Play(true);
        } else if (LogoTween.GetComponent<UISprite>().alpha == 1F) {
            LogoTween.enabled = true;
            LogoTween.Play(true);
        }
        // Fades in only from fully clear. If the fader was last aimed at 0.8, the value the
        // menu-return coroutines leave, it now runs from 0.8 to 1.
        if (FaderTweener.GetComponent<UISprite>().alpha == 0F) {
            // 遮罩淡入
            if (FaderTweener.to == 0.8F) {
                FaderTweener.from = 0.8F;
                FaderTweener.to = 1F;
            } else {
                FaderTweener.to = 1F;
            }
            FaderTweener.Reset();
            FaderTweener.Play(true);
        }
        // The one-second wait lets the fade cover the screen before state is cleared and rebuilt.
        yield return new WaitForSeconds(1F);
        // clear prior event to load new ones.
        eventsOccured.Clear();
        IslandGenerator.instance.CleanGameStateForNewGame();

        UnityEngine.Debug.Log("载入游戏 0%");

        // SaveFinal writes "header[chunk]mode[chunk]\ncore", so raw[0] is the header, raw[1] the
        // mode and raw[2] the core with a leading newline. RemoveEmptyEntries turns an empty file
        // into an empty array.
        string[] raw = File.ReadAllText(string.Empty + SLOT + ".save").Split(new string[] { "[chunk]" }, System.StringSplitOptions.RemoveEmptyEntries);

        if (raw.Length > 0) {
            // 解包时间/金钱等基础数值
            string[] values = raw[0].Split('\n');
            // Header lines in order: captain, world, date, played seconds, SAIL_x, SAIL_y,
            // SAILING, MINUTES_SAIL_CURRENT, gold, X, Y and the world tags.
            captain_name = values[0];
            world_name = values[1];
            ui_captainname.text = captain_name;
            ui_worldname.text = world_name;

            // The date is "minute_hour_day_month_year"; for example "30_7_1_1_1" loads 07:30 on
            // day 1 of month 1, year 1.
            string[] date = values[2].Split(new char[1] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
            Simulation.instance.minute = int.Parse(date[0]);
            Simulation.instance.hour = int.Parse(date[1]);
            Simulation.instance.day = int.Parse(date[2]);
            Simulation.instance.month = int.Parse(date[3]);
            Simulation.instance.year = int.Parse(date[4]);

            // Read with int.Parse, which matches SaveFinal writing the played seconds truncated to
            // an int.
            played_time = int.Parse(values[3]);
            // SAIL_x and SAIL_y are saved as floats.
            Simulation.instance.SAIL_x = float.Parse(values[4]);
            Simulation.instance.SAIL_y = float.Parse(values[5]);
            Simulation.instance.SAILING = int.Parse(values[6]);
            Simulation.instance.MINUTES_SAIL_CURRENT = int.Parse(values[7]);
            Engine.instance.OurShipDATA.GOLD = int.Parse(values[8]);
            Simulation.instance.X = int.Parse(values[9]);
            Simulation.instance.Y = int.Parse(values[10]);

            // 世界描述标签解析
            {
            // The tags are written with a trailing "_"; the empty entries are dropped, and "morale" is
            // joined again with the piece after it ("morale_easy"). The list is
            // not cleared first, so loading again in the same scene adds the tags a second time.
            string[] meta = values[11].Split(new char[1] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < meta.Length; i++) {
                    instance.WorldDescription.Add(meta[i] == "morale" && i + 1 < meta.Length ? meta[i] + "_" + meta[++i] : meta[i]);
                }
            }
            HOST_ADRESS = raw[1];

            // Splitting the core on '@' gives the ten sections plus an empty one after the last
            // '@'. Each block below checks the array length, so a shorter core still loads the
            // sections it has.
            string data = raw[2];
            // unpack data
            string[] categorized = data.Split(new char[1] { '@' });

            // Map贴图补充切换
            if (!SystemInfo.graphicsDeviceVersion.Contains("OpenGL")) {
                // The noise offset's z is the world name's hash divided by 100000 in integers and
                // made positive. A hash of -123456789 gives 1234, so the same world name gives the
                // same offset within one runtime.
                Engine.instance.MAP.renderer.enabled = true;
                Engine.instance.MAP.renderer.material.SetVector("_NoiseOffset", new Vector4(0.0F, 0.0F, Mathf.Abs(world_name.GetHashCode() / 100000), 0.0F));
            } else {
                Engine.instance.MAP_LINUX.renderer.enabled = true;
                Engine.instance.MAP.renderer.material.SetVector("_NoiseOffset", new Vector4(0.0F, 0.0F, Mathf.Abs(world_name.GetHashCode() / 100000), 0.0F));
            }
            UnityEngine.Debug.Log("数据长度：" + data.Length);
            // data_unpack

            string[] game_data;
            // 物品池还原
            if (categorized.Length > 0) {
                // Trim removes the newline that follows the second "[chunk]" from the first items
                // entry.
                game_data = categorized[0].Split(new char[1] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < game_data.Length; i++) {
                    game_data[i] = game_data[i].ToString().Trim();
                    if (game_data[i].Length > 0) {
                        string[] parsed = game_data[i].Split(new char[1] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
                        Item item = new Item();
                        item.index = int.Parse(parsed[0]);
                        item.category = parsed[1];
                        item.amount = int.Parse(parsed[2]);
                        Engine.instance.OurShipDATA.ITEMS.Add(item);
                    }
                }
            }

            // 武器池
            if (categorized.Length > 1) {
                // Equipment entries need more than one character. Fields 0 to 11 are fixed. Field
                // 12, when present, holds boosts in groups of five, and the integer division
                // ignores an incomplete group at the end.
                game_data = categorized[1].Split(new char[1] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < game_data.Length; i++) {
                    game_data[i] = game_data[i].ToString().Trim();
                    if (game_data[i].Length > 1) {
                        string[] parsed = game_data[i].Split(new char[1] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
                        PirateEquip item = new PirateEquip();
                        item.DAMAGE = float.Parse(parsed[0]);
                        item.DELAY = float.Parse(parsed[1]);
                        item.DELAY_DAMAGE = float.Parse(parsed[2]);
                        item.KNOK = float.Parse(parsed[3]);
                        item.SKIN = int.Parse(parsed[4]);
                        item.WEAPON_NAME = parsed[5];
                        item.RANGE = float.Parse(parsed[6]);
                        item.PRICE = float.Parse(parsed[7]);
                        item.passive = int.Parse(parsed[8]);
                        item.upgradelevel = int.Parse(parsed[9]);
                        item.ammo_max = int.Parse(parsed[10]);
                        item.ammo = int.Parse(parsed[11]);
                        if (parsed.Length > 12) {
                            string[] upgrades = parsed[12].ToString().Split(new char[1] { '_' });
                            for (int u = 0; u < upgrades.Length / 5; u++) {
                                WeaponBoost wb = new WeaponBoost();
                                wb.index = upgrades[(u * 5)];
                                wb.chance = int.Parse(upgrades[(u * 5) + 1]);
                                wb.chance_upgrade = int.Parse(upgrades[(u * 5) + 2]);
                                wb.data = int.Parse(upgrades[(u * 5) + 3]);
                                wb.data_upgrade = int.Parse(upgrades[(u * 5) + 4]);
                                item.Boost.Add(wb);
                            }
                        }
                        Engine.instance.Equips.ITEMS.Add(item);
                        item = null;
                    }
                }
            }

            // Spreads the load across frames while the fader still covers the screen.
            yield return new WaitForSeconds(1F);

            // 船员池
            if (categorized.Length > 2) {
                // LoadPirate rebuilds each crew entry by adding the member to the ship. Entries of
                // one character or less are only logged.
                game_data = categorized[2].Split(new char[1] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                UnityEngine.Debug.Log("海盗：" + game_data.Length);

                for (int i = 0; i < game_data.Length; i++) {
                    game_data[i] = game_data[i].ToString().Trim();
                    if (game_data[i].Length > 1) {
                        LoadPirate(game_data[i], "/");
                    } else {
                        UnityEngine.Debug.Log("海盗已删除");
                    }
                }
            }

            // 载岛
            if (categorized.Length > 3) {
                // OptimizedIslandData is first filled with one empty slot per saved island so the
                // indexed writes below stay in range. Each entry is then stored as its optimized
                // string and also split on '/' into a new RawIslandData list. New lists are
                // addressed as RawIslandData.size - 1, so their indices match game_data only if
                // RawIslandData starts empty.
                game_data = categorized[3].Split(new char[1] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                IslandGenerator.instance.OptimizedIslandData.Clear();
                for (int i = 0; i < game_data.Length; i++) {
                    IslandGenerator.instance.OptimizedIslandData.Add(string.Empty);
                }
                for (int i = 0; i < game_data.Length; i++) {
                    IslandGenerator.instance.OptimizedIslandData[i] = game_data[i];
                    IslandGenerator.instance.RawIslandData.Add(new BetterList<string>());
                    string[] parsed = game_data[i].Split(new char[1] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
                    int count = IslandGenerator.instance.RawIslandData.size - 1;
                    for (int x = 0; x < parsed.Length; x++) {
                        IslandGenerator.instance.RawIslandData[count].Add(parsed[x]);
                    }
                        
                }
                    // The island memory around the saved X and Y is built only after all islands
                    // are in place.
                    IslandGenerator.instance.GenerateIslandMemory((int) Simulation.instance.X, (int) Simulation.instance.Y);
            }

            // 装载船
            if (categorized.Length > 4) {
                game_data = categorized[4].Split(new char[1] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < game_data.Length; i++) {
                    // LoadPirateShipPart turns each entry into a ship tile; empty entries were
                    // already dropped by the split.
                    LoadPirateShipPart(game_data[i], "/");
                }
            }

            // 装载海域坐标
            if (categorized.Length > 5) {
                game_data = categorized[5].Split(new char[1] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                SeaPoints.Clear();
                for (int i = 0; i < game_data.Length; i++) {
                    SeaPoints.Add(ConvertStringToV2(game_data[i]));
                }
                
            }

            // 加载线路
            if (categorized.Length > 6) {
                game_data = categorized[6].Split(new char[1] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                Simulation.instance.SAIL_PATH.Clear();
                for (int i = 0; i < game_data.Length; i++) {
                    Simulation.instance.SAIL_PATH.Add(game_data[i]);
                }
                
            }

            // 加载船只列表
            if (categorized.Length > 7) {
                // Map ships are cleared and rebuilt, and each entry must carry all three
                // '/'-separated fields.
                SHIPS.Clear();
                game_data = categorized[7].Split(new char[1] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < game_data.Length; i++) {
                    string[] parsed = game_data[i].Split(new char[1] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
                    MapShip ship = new MapShip();
                    ship.location = ConvertStringToV2(parsed[0]);
                    ship.dificulty = int.Parse(parsed[1]);
                    ship.crew_name = parsed[2];
                    SHIPS.Add(ship);
                }
            }

            // 加载事件记录
            if (categorized.Length > 8) {
                // Events are appended without a clear here because this coroutine cleared the list
                // before parsing.
                game_data = categorized[8].Split(new char[1] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < game_data.Length; i++)
                {
                    eventsOccured.Add(game_data[i]);
                }
            }

            if (categorized.Length > 9)
            {
                // Exactly five values are expected, in the order SaveGame wrote them.
                game_data = categorized[9].Split(new char[1] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
                Relation_Empire = int.Parse(game_data[0]);
                Relation_Dynasty = int.Parse(game_data[1]);
                Relation_Republic = int.Parse(game_data[2]);
                Relation_Order = int.Parse(game_data[3]);
                Renown = int.Parse(game_data[4]);
            }
            yield return new WaitForSeconds(1F);

            // 加载数据的收尾工作
            _continue = false;
            // Switches the anchors from menu to in-game, toggles the ship's tweens and rescans the
            // pathfinding graph for the loaded ship. It then turns off the menu's grayscale and
            // depth-of-field camera effects. GenerateIslandSkeletons repeats these steps for a new
            // game.
            for (int i = 0; i < MenuAnchors.Count; i++) MenuAnchors[i].SetActive(false);
            for (int i = 0; i < InGameAnchors.Count; i++) InGameAnchors[i].SetActive(true);

            Engine.instance.OurShipDATA.parent.GetComponent<TweenRotation>().Toggle();
            Engine.instance.OurShipDATA.parent.GetComponent<TweenPosition>().Toggle();
            AstarPath.active.Scan();
            // 关闭菜单画面特效
            UnityEngine.Camera.mainCamera.GetComponent<CC_Grayscale>().enabled = false;
            UnityEngine.Camera.mainCamera.GetComponent<DepthOfField34>().enabled = false;
            // Restarting the session clock here means the next save adds only the time played
            // since this load.
            this_session_played_time = Time.time;
            Simulation.instance.menu = false;
            IslandGenerator.instance.menu = false;
            IslandGenerator.instance.showcaseStatus = false;
            MenuRain.Stop();
            SFX.instance.StopClip("adventure");
            loading = false;
            timer.Stop();

            UnityEngine.Debug.Log("载入游戏 100% -> 已用时间：" + timer.ElapsedMilliseconds + "ms");
            // spawn on sea
            if (Simulation.instance.SAILING > 0) {
                // SpawnNewDistant gets false while SAILING is above zero and true otherwise.
                Wild.instance.SpawnNewDistant(false);
            } else {
                Wild.instance.SpawnNewDistant(true);
            }
            // Selects the captain, pans the camera to them and fades the screen back in.
            PanCamera(true);
            FaderTweener.from = 0F;
            FaderTweener.Play(false);
        }
        // Reached after both empty and non-empty saves, so a caller polling loading always sees it
        // end.
        loading = false;
    }

    /// <summary>
    /// Builds one crew entry of 75 fields joined by parser, in the order LoadPirate reads them. The
    /// order is name, prefab index, world position "x_y_z", team, stats, two zero placeholders,
    /// equipment and looks, "r_g_b" colours, base stats, AI values and list fields. Values cast
    /// with (int), such as LIFE, lose any fraction. No field may be empty, or Loading's
    /// RemoveEmptyEntries shifts every later index.
    /// </summary>
    internal string GeneratePirateBlueprint(Pirate pi, string parser) {
        string data = string.Empty;
        
        data += (pi.name + parser + pi.prefab_index + parser + pi.prefab.transform.position.x + "_" + pi.prefab.transform.position.y + "_" + pi.prefab.transform.position.z);

        data += (parser + pi.STATS.TEAM);
        data += (parser + (int)pi.STATS.LIFE);
        data += (parser + (int)pi.STATS.LIFE_MAX);
        data += (parser + (int)pi.STATS.HUNGER);
        data += (parser + (int)pi.STATS.HUNGER_MAX);
        data += (parser + (int)pi.STATS.MORALE);
        data += (parser + (int)pi.STATS.MORALE_MAX);
        data += (parser + (int)pi.STATS.AGE);
        data += (parser + (int)pi.STATS.SALARY);
        data += (parser + (int)pi.STATS.STR);
        data += (parser + (int)pi.STATS.VIT);
        data += (parser + (int)pi.STATS.INT);
        data += (parser + (int)pi.STATS.AGI);
        data += (parser + (int)pi.STATS.DEX);
        data += (parser + (int)pi.STATS.LUCK);

        // Fields 18 and 19 are constant placeholders that LoadPirate skips.
        data += (parser + 0);
        data += (parser + 0);
        data += (parser + pi.STATS.EQUIP1);
        data += (parser + pi.STATS.EQUIP2);
        data += (parser + pi.STATS.ABILITY1);
        data += (parser + pi.STATS.ABILITY2);
        data += (parser + pi.STATS.FACE);
        data += (parser + pi.STATS.HAIR);
        data += (parser + pi.STATS.JACKET);
        data += (parser + pi.STATS.SHIRT);
        data += (parser + pi.STATS.ACC1);
        data += (parser + pi.STATS.ACC2);
        data += (parser + pi.STATS.GROUP);

        // Only red, green and blue are written; ConvertStringToColor rebuilds each colour with
        // full alpha.
        data += (parser + pi.STATS.COLOR_FACE.r + "_" + pi.STATS.COLOR_FACE.g + "_" + pi.STATS.COLOR_FACE.b);
        data += (parser + pi.STATS.COLOR_HAIR.r + "_" + pi.STATS.COLOR_HAIR.g + "_" + pi.STATS.COLOR_HAIR.b);
        data += (parser + pi.STATS.COLOR_JACKET.r + "_" + pi.STATS.COLOR_JACKET.g + "_" + pi.STATS.COLOR_JACKET.b);
        data += (parser + pi.STATS.COLOR_SHIRT.r + "_" + pi.STATS.COLOR_SHIRT.g + "_" + pi.STATS.COLOR_SHIRT.b);
        data += (parser + pi.STATS.COLOR_ACC1.r + "_" + pi.STATS.COLOR_ACC1.g + "_" + pi.STATS.COLOR_ACC1.b);
        data += (parser + pi.STATS.COLOR_ACC2.r + "_" + pi.STATS.COLOR_ACC2.g + "_" + pi.STATS.COLOR_ACC2.b);

        data += (parser + pi.STATS.SIZE);
        data += (parser + pi.STATS.BOUNDTO.x + "_" + pi.STATS.BOUNDTO.y + "_" + pi.STATS.BOUNDTO.z);
        data += (parser + pi.STATS.BOUNDTO_RANGE);
        data += (parser + pi.STATS.ANIMAL);

        data += (parser + (int)pi.STATS.BASE_STR);
        data += (parser + (int)pi.STATS.BASE_VIT);
        data += (parser + (int)pi.STATS.BASE_INT);
        data += (parser + (int)pi.STATS.BASE_AGI);
        data += (parser + (int)pi.STATS.BASE_DEX);
        data += (parser + (int)pi.STATS.BASE_LUCK);

        // 添加Base的hp 和base 的xp
        data += (parser + (int)pi.STATS.BASE_HP);
        data += (parser + (int)pi.STATS.BASE_XP);
        
        data += (parser + pi.STATS.KILLS);
        data += (parser + (int)pi.STATS.XP);
        data += (parser + pi.STATS.voice);
        data += (parser + pi.STATS.voice_pitch);
        data += (parser + pi.STATS.BASE_GROUP);
        data += (parser + pi.STATS.crap);
        data += (parser + pi.STATS.base_crap);

        data += (parser + pi.STATS.shacklepos.x + "_" + pi.STATS.shacklepos.y + "_" + pi.STATS.shacklepos.z);
        
        data += (parser + pi.STATS.AI);

        data += (parser + pi.STATS.EQUIP3);
        data += (parser + pi.STATS.AI_GRAPPLE);

        string i_string = string.Empty;
        string i2_string = string.Empty;
        string i3_string = string.Empty;

        // Each list is joined with '_' and its last '_' removed. Remove(Length - 1) throws on an
        // empty string, so each list saved this way must hold at least one value: CONDITION,
        // CONDITION_DATA, FRIENDSHIP, FRIENDSHIP_DATA and the three ABILITIES lists.
        for (int i = 0; i < pi.STATS.CONDITION.Count; i++) {
            i_string += (pi.STATS.CONDITION[i] + "_");
        }

        for (int i = 0; i < pi.STATS.CONDITION_DATA.Count; i++) {
            i2_string += (pi.STATS.CONDITION_DATA[i] + "_");
        }

        data += (parser + i_string.Remove(i_string.Length - 1));
        data += (parser + i2_string.Remove(i2_string.Length - 1));

        data += (parser + pi.STATS.DRINK);
        data += (parser + pi.STATS.DRINK_MAX);
        i_string = string.Empty;
        for (int i = 0; i < pi.STATS.FRIENDSHIP.Count; i++) {
            i_string += (pi.STATS.FRIENDSHIP[i] + "_");
        }
        i2_string = string.Empty;
        for (int i = 0; i < pi.STATS.FRIENDSHIP_DATA.Count; i++) {
            i2_string += (pi.STATS.FRIENDSHIP_DATA[i] + "_");
        }
        data += (parser + i_string.Remove(i_string.Length - 1));
        data += (parser + i2_string.Remove(i2_string.Length - 1));

        data += (parser + pi.STATS.TP);
        data += (parser + pi.STATS.BIO_BUILD);
        data += (parser + pi.STATS.BIO_PAST);
        data += (parser + pi.STATS.BIO_ATTITUDE);

        i_string = string.Empty;
        for (int i = 0; i < pi.STATS.ABILITIES.Count; i++) {
            i_string += (pi.STATS.ABILITIES[i] + "_");
        }
        i2_string = string.Empty;
        for (int i = 0; i < pi.STATS.ABILITIES_LV.Count; i++) {
            i2_string += (pi.STATS.ABILITIES_LV[i] + "_");
        }
        i3_string = string.Empty;
        for (int i = 0; i < pi.STATS.ABILITIES_XP.Count; i++) {
            i3_string += (pi.STATS.ABILITIES_XP[i] + "_");
        }
        data += (parser + i_string.Remove(i_string.Length - 1));
        data += (parser + i2_string.Remove(i2_string.Length - 1));
        data += (parser + i3_string.Remove(i3_string.Length - 1));

        data += (parser + pi.STATS.TOTAL_MONEY);
        data += (parser + pi.STATS.AI_CANNON);

        return data;
    }

    /// <summary>
    /// Builds a ship part entry of fifteen fields: tile index, original position, euler angles,
    /// current world position, then eleven numeric values. A null slot gives an empty string, which
    /// SaveGame leaves out.
    /// </summary>
    internal string GeneratePirateShipBlueprintPart(ShipItemData ship_item, string parser) {
        string data = string.Empty;
        if (ship_item != null) {
            data += (ship_item.TILE_INDEX);
            data += (parser + ship_item.ORIGINAL_POS.x + "_" + ship_item.ORIGINAL_POS.y + "_" + ship_item.ORIGINAL_POS.z);
            data += (parser + ship_item.transform.eulerAngles.x + "_" + ship_item.transform.eulerAngles.y + "_" + ship_item.transform.eulerAngles.z);
            data += (parser + ship_item.transform.position.x + "_" + ship_item.transform.position.y + "_" + ship_item.transform.position.z);

            data += (parser + ship_item.SLEEP_RECOVER);
            data += (parser + ship_item.HP);
            data += (parser + ship_item.MAXHP);
            data += (parser + ship_item.FOOD);
            data += (parser + ship_item.FOODMAX);
            data += (parser + ship_item.FOODSTOCK);
            data += (parser + ship_item.MAINTANANCED);
            data += (parser + ship_item.CANNONS);
            data += (parser + ship_item.CANNONS_MAX);
            data += (parser + ship_item.team);
            data += (parser + ship_item.SHACKLED);    
        }
       
        return data;
    }

    /// <summary>
    /// Rebuilds one ship tile; entries with fewer than two fields are logged and ignored. The
    /// position comes from field 3, the saved world position rather than field 1's original
    /// position. It is rounded to whole units and z is replaced by the tile type's LAYER, so (3.4,
    /// -1.6, 5.0) with layer 2 becomes (3, -2, 2).
    /// </summary>
    internal void LoadPirateShipPart(string data, string parser) {
        // load piece of ship
        string[] part = data.Split(new char[1] { parser[0] }, System.StringSplitOptions.RemoveEmptyEntries);
        string n = part[0];
        if (part.Length < 2) {
            UnityEngine.Debug.Log("LoadPirateShip Error: Name:" + n);
            return;
        }
        Vector3 pos_original = ConvertStringToV3(part[3]);
        Vector3 pos = new Vector3(pos_original.x, pos_original.y, 0.0F);
        pos.x = Mathf.Round(pos.x / 1F) * 1F;
        pos.y = Mathf.Round(pos.y / 1F) * 1F;
        pos.z = Mathf.Round(pos.z / 1F) * 1F + Engine.instance.Tiles[int.Parse(part[0])].LAYER;
        GameObject tile_shipitem = Engine.instance.ConstructTile(pos, int.Parse(part[0]), false, false);

        // Rotation is reset first, then only the y and z euler angles are applied, with x forced
        // to 0.
        Vector3 rot = ConvertStringToV3(part[2]);
        tile_shipitem.transform.rotation = Quaternion.identity;
        tile_shipitem.transform.localRotation = Quaternion.identity;
        tile_shipitem.transform.eulerAngles = new Vector3(0, rot.y, rot.z);


        ShipItemData s = tile_shipitem.GetComponent<ShipItemData>();
        // The rounded position becomes the new ORIGINAL_POS, so a later save writes it in field 1.
        s.ORIGINAL_POS = pos;
        s.SLEEP_RECOVER = float.Parse(part[4]);
        s.HP = float.Parse(part[5]);
        s.MAXHP = float.Parse(part[6]);
        s.FOOD = float.Parse(part[7]);
        s.FOODMAX = float.Parse(part[8]);
        s.FOODSTOCK = float.Parse(part[9]);
        s.MAINTANANCED = int.Parse(part[10]);
        s.CANNONS = int.Parse(part[11]);
        s.CANNONS_MAX = int.Parse(part[12]);
        s.team = int.Parse(part[13]);
        s.SHACKLED = int.Parse(part[14]);


    }

    /// <summary>
    /// Recreates one crew member from a GeneratePirateBlueprint entry. Fields 0 to 3 go to AddCrew,
    /// with the position raised by 0.7 on y. The stat fields up to 52 are set before Init and the
    /// rest after it. The method then calls RandomizeLook with the saved prefab index and SetGroup
    /// with field 30. Entries with fewer than two fields are logged and skipped; an entry shorter
    /// than 75 fields throws at the first missing index.
    /// </summary>
    internal void LoadPirate(string data, string parser) {
        string[] piece = data.Split(new char[1] { parser[0] }, System.StringSplitOptions.RemoveEmptyEntries);
        string name = piece[0];
        if (piece.Length < 2) {
            UnityEngine.Debug.Log("LoadPirate Error: Name:" + name);
            return;
        }
        int prefab_index = int.Parse(piece[1]);
        Vector3 position = ConvertStringToV3(piece[2]) + new Vector3(0.0F, 0.7F, 0.0F);
        Pirate pi = Engine.instance.OurShipDATA.AddCrew(name, prefab_index, int.Parse(piece[3]), position, false);
        pi.prefab_index = prefab_index;
        pi.STATS.TEAM = int.Parse(piece[3]);
        // Stats are read with int.Parse, which matches the (int) casts in GeneratePirateBlueprint.
        pi.STATS.LIFE = int.Parse(piece[4]);
        pi.STATS.LIFE_MAX = int.Parse(piece[5]);
        pi.STATS.HUNGER = int.Parse(piece[6]);
        pi.STATS.HUNGER_MAX = int.Parse(piece[7]);
        pi.STATS.MORALE = int.Parse(piece[8]);
        pi.STATS.MORALE_MAX = int.Parse(piece[9]);
        pi.STATS.AGE = int.Parse(piece[10]);
        pi.STATS.SALARY = int.Parse(piece[11]);
        pi.STATS.STR = int.Parse(piece[12]);
        pi.STATS.VIT = int.Parse(piece[13]);
        pi.STATS.INT = int.Parse(piece[14]);
        pi.STATS.AGI = int.Parse(piece[15]);
        pi.STATS.DEX = int.Parse(piece[16]);
        pi.STATS.LUCK = int.Parse(piece[17]);

        pi.STATS.EQUIP1 = int.Parse(piece[20]);
        pi.STATS.EQUIP2 = int.Parse(piece[21]);
        pi.STATS.ABILITY1 = piece[22];
        pi.STATS.ABILITY2 = piece[23];
        pi.STATS.FACE = int.Parse(piece[24]);
        pi.STATS.HAIR = int.Parse(piece[25]);
        pi.STATS.JACKET = int.Parse(piece[26]);
        pi.STATS.SHIRT = int.Parse(piece[27]);
        pi.STATS.ACC1 = int.Parse(piece[28]);
        pi.STATS.ACC2 = int.Parse(piece[29]);
        pi.STATS.GROUP = int.Parse(piece[30]);
        pi.STATS.COLOR_FACE = ConvertStringToColor(piece[31]);
        pi.STATS.COLOR_HAIR = ConvertStringToColor(piece[32]);
        pi.STATS.COLOR_JACKET = ConvertStringToColor(piece[33]);
        pi.STATS.COLOR_SHIRT = ConvertStringToColor(piece[34]);
        pi.STATS.COLOR_ACC1 = ConvertStringToColor(piece[35]);
        pi.STATS.COLOR_ACC2 = ConvertStringToColor(piece[36]);
        pi.STATS.SIZE = float.Parse(piece[37]);
        pi.STATS.BOUNDTO = ConvertStringToV3(piece[38]);
        pi.STATS.BOUNDTO_RANGE = float.Parse(piece[39]);
        pi.STATS.ANIMAL = int.Parse(piece[40]);
        pi.STATS.BASE_STR = int.Parse(piece[41]);
        pi.STATS.BASE_VIT = int.Parse(piece[42]);
        pi.STATS.BASE_INT = int.Parse(piece[43]);
        pi.STATS.BASE_AGI = int.Parse(piece[44]);
        pi.STATS.BASE_DEX = int.Parse(piece[45]);
        pi.STATS.BASE_LUCK = int.Parse(piece[46]);
        pi.STATS.BASE_HP = int.Parse(piece[47]);
        pi.STATS.BASE_XP = int.Parse(piece[48]);
        pi.STATS.KILLS = int.Parse(piece[49]);
        pi.STATS.XP = int.Parse(piece[50]);
        pi.STATS.voice = piece[51];
        pi.STATS.voice_pitch = float.Parse(piece[52]);

        pi.Init();

        // Fields from BASE_GROUP onward are assigned after Init, so saved values replace anything
        // Init sets in those fields.
        pi.STATS.BASE_GROUP = int.Parse(piece[53]);
        pi.STATS.crap = int.Parse(piece[54]);
        pi.STATS.base_crap = int.Parse(piece[55]);

        pi.STATS.shacklepos = ConvertStringToV3(piece[56]);

        pi.STATS.AI = int.Parse(piece[57]);

        pi.STATS.EQUIP3 = int.Parse(piece[58]);
        pi.STATS.AI_GRAPPLE = int.Parse(piece[59]);
        // List fields go through the converters that drop empty pieces.
        pi.STATS.CONDITION = ConvertStringToStringList(piece[60]);
        pi.STATS.CONDITION_DATA = ConvertStringToIntList(piece[61]);
        pi.STATS.DRINK = float.Parse(piece[62]);
        pi.STATS.DRINK_MAX = float.Parse(piece[63]);
        pi.STATS.FRIENDSHIP = ConvertStringToStringList(piece[64]);
        pi.STATS.FRIENDSHIP_DATA = ConvertStringToIntList(piece[65]);

        pi.STATS.TP = int.Parse(piece[66]);
        pi.STATS.BIO_BUILD = int.Parse(piece[67]);
        pi.STATS.BIO_PAST = int.Parse(piece[68]);
        pi.STATS.BIO_ATTITUDE = int.Parse(piece[69]);
        pi.STATS.ABILITIES = ConvertStringToStringList(piece[70]);
        pi.STATS.ABILITIES_LV = ConvertStringToIntList(piece[71]);
        pi.STATS.ABILITIES_XP = ConvertStringToIntList(piece[72]);

        pi.STATS.TOTAL_MONEY = int.Parse(piece[73]);
        pi.STATS.AI_CANNON = int.Parse(piece[74]);

        Engine.instance.OurShipDATA.RandomizeLook(pi, pi.prefab_index, false);
        pi.SetGroup(int.Parse(piece[30]));

    }

    /// <summary>
    /// An empty string yields Vector3.zero; any other input needs three '_'-separated floats.
    /// </summary>
    internal Vector3 ConvertStringToV3(string dat) {
        if (dat.Length == 0) {
            return Vector3.zero;
        }

        string[] part = dat.Split('_');
        return new Vector3(float.Parse(part[0]), float.Parse(part[1]), float.Parse(part[2]));
    }

    /// <summary>
    /// Needs exactly two '_'-separated floats, with no empty-string check.
    /// </summary>
    internal Vector2 ConvertStringToV2(string dat) {
        string[] part = dat.Split('_');
        return new Vector2(float.Parse(part[0]), float.Parse(part[1]));
    }

    /// <summary>
    /// Color(r, g, b) sets alpha to 1.
    /// </summary>
    internal Color ConvertStringToColor(string dat) {
        string[] part = dat.Split('_');
        return new Color(float.Parse(part[0]), float.Parse(part[1]), float.Parse(part[2]));
    }

    /// <summary>
    /// Empty pieces are skipped, so "" gives an empty list and "3_" gives [3].
    /// </summary>
    internal List<int> ConvertStringToIntList(string dat) {
        string[] parts = dat.Split('_');
        List<int> li = new List<int>();
        for (int i = 0; i < parts.Length; i++) {
            if (parts[i] != string.Empty) li.Add(int.Parse(parts[i]));
        }
        return li;
    }

    /// <summary>
    /// Splits like ConvertStringToIntList but keeps the pieces as text.
    /// </summary>
    internal List<string> ConvertStringToStringList(string dat) {
        string[] parts = dat.Split('_');
        List<string> li = new List<string>();
        for (int i = 0; i < parts.Length; i++) {
            if (parts[i] != string.Empty) li.Add(parts[i]);
        }
        return li;
    }

    public void StartNewGame() {
        // Ignored while LogoTween is enabled. Otherwise it removes the logo effect, copies both
        // names from the labels without newlines, and hands over to the story coroutine.
        if (LogoTween.enabled) {
            return;
        }
        Destroy(GameObject.Find("LOGOPLASMA"));
        world_name = ui_worldname.text.Replace("\n", string.Empty);
        captain_name = ui_captainname.text.Replace("\n", string.Empty);
        LogoTween.Toggle();
        story.Toggle();
        // begin actual game play.
        StartCoroutine(story.StartStory());
    }

    /// <summary>
    /// Acts only when the game is paused or over. Before leaving, team 0 crew who are on a hook, or
    /// off the ship while IslandGenerator.index is 0, are unhooked and moved to the ship centre
    /// while keeping their z. This way the save written by the return coroutine places them on
    /// board. If the centre is Vector3.zero they stay where they are.
    /// </summary>
    public void ReturnToMainMenu() {
        // 退回主菜单前，把挂在钩上或离船的我方船员移回船上
        if (!Simulation.instance.pause && Simulation.instance.gameover == 0) {
            return;
        }

        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            if ((Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 && (Engine.instance.OurShipDATA.Crew[i].STATS.OnHook != null)) || Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 && (Engine.instance.OurShipDATA.Crew[i].prefab.transform.parent != Engine.instance.OurShipDATA.transform) && IslandGenerator.instance.index == 0)
            {
                Engine.instance.OurShipDATA.Crew[i].STATS.OnHook = null;
                Vector3 pos = Engine.instance.OurShipDATA.ShipCenter(0.5F);
                if (pos != Vector3.zero) Engine.instance.OurShipDATA.Crew[i].prefab.transform.position = new Vector3(pos.x, pos.y, Engine.instance.OurShipDATA.Crew[i].prefab.transform.position.z);
            }
        }
        StartCoroutine(ReturnToMainMenuCourotine());
    }

    /// <summary>
    /// Goes back to the menu through the coroutine that skips saving.
    /// </summary>
    public void ReLoadGame()
    {
        StartCoroutine(ReturnToMainMenuCourotineNoSave());
    }

    /// <summary>
    /// Resets the slot for a fresh random world: wipes the file, hides the game over screens and
    /// zeroes gold. It clears map data, relations, ship parts, crew objects, wild spawns and item
    /// lists, then starts SaveNewGame. The Simulation flags at the end are reset once SaveNewGame
    /// reaches its first yield.
    /// </summary>
    public void RestartRandomGame() {
        Simulation.instance.menu = true;
        File.WriteAllText(string.Empty + SLOT + ".save", string.Empty);
        GameObject.Find("GAMEOVER").GetComponent<TweenAlpha>().Play(false);
        GameObject.Find("GAMEOVER.INFO").GetComponent<TweenAlpha>().Play(false);

        Engine.instance.OurShipDATA.GOLD = 0;
        // setup fresh state game.
        IslandGenerator.instance.ClearSceneFromEnemies();
        SeaPoints.Clear();
        IslandGenerator.instance.RawIslandData.Clear();
        SHIPS.Clear();
        Simulation.instance.SAIL_PATH.Clear();
        Relation_Empire = Relation_Dynasty = Relation_Republic = Relation_Order = Renown = 0;

        // ShipItems must not be null here, or Length throws. Its slots can be.
        for (int i = 0; i < Engine.instance.OurShipDATA.ShipItems.Length; i++) {
            if (Engine.instance.OurShipDATA.ShipItems[i] != null) Destroy(Engine.instance.OurShipDATA.ShipItems[i].gameObject);
        }
        Engine.instance.OurShipDATA.ShipItems = null;

        // Each crew member's prefab and emblem are destroyed here, because clearing the list would
        // leave those objects in the scene.
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
            Destroy(Engine.instance.OurShipDATA.Crew[i].prefab);
            Destroy(Engine.instance.OurShipDATA.Crew[i].emblem);
        }
        Engine.instance.OurShipDATA.Crew.Clear();
        Engine.instance.OurShipDATA.enemies = 0;
        Engine.instance.OurShipDATA.allies = 0;
        Engine.instance.OurShipDATA.ShipItems = null;

        for (int i = 0; i < Wild.instance.SpawnedWilds.Count; i++) {
            if (Wild.instance.SpawnedWilds[i] != null) {
                Destroy(Wild.instance.SpawnedWilds[i].gameObject);
            }
        }
        Wild.instance.SpawnedWilds.Clear();

        Engine.instance.Equips.ITEMS.Clear();
        Engine.instance.OurShipDATA.ITEMS.Clear();

        StartCoroutine(SaveNewGame());

        Simulation.instance.gameover = 0.0F;
        Simulation.instance.onceesc = false;
        Simulation.instance.menu = false;
    }

    /// <summary>
    /// Destroys the Simulation and Engine components and asks the application to quit. In the
    /// editor Quit has no effect, so the fade that follows still plays there.
    /// </summary>
    public void Close() {
        Destroy(Simulation.instance);
        Destroy(Engine.instance);
        Application.Quit();
        FaderTweener.from = 0F;
        FaderTweener.to = 1F;
        FaderTweener.Play(true);
    }

    /// <summary>
    /// Fades to black over a second and disables every UITweener under the ship's grandparent. It
    /// moves the ship parent back to the origin, waits another second, decides whether to save, and
    /// loads the menu scene.
    /// </summary>
    public IEnumerator ReturnToMainMenuCourotine() {
        // 淡出后存档并返回主菜单
        Simulation.instance.menu = true;
        Simulation.instance.pause = false;
        // WaitForSeconds uses scaled time, so the waits below would never finish with a time scale
        // of 0.
        Time.timeScale = 1;
        FaderTweener.from = 0F;
        FaderTweener.to = 1F;
        FaderTweener.Play(true);
        yield return new WaitForSeconds(1F);
        UITweener[] shiptweeners = Engine.instance.OurShipDATA.transform.parent.transform.parent.GetComponentsInChildren<UITweener>();
        for (int i = 0; i < shiptweeners.Length; i++) {
            shiptweeners[i].enabled = false;
        }

        GA.API.Design.NewEvent("GAME:CORE:TO_MAINMENU");
        LogoTween.Play(true);

        Engine.instance.OurShipDATA.parent.transform.position = Vector3.zero;
        Engine.instance.OurShipDATA.parent.transform.localPosition = Vector3.zero;
        Engine.instance.OurShipDATA.parent.transform.eulerAngles = Vector3.zero;

            yield return new WaitForSeconds(1F);

                    // Saves only when the game is not over, the ship is not sailing and no ship
                    // encounter is set. Otherwise a non-"casual" slot file is emptied, while a
                    // casual one keeps its last save.
                    if (Simulation.instance.gameover == 0.0F && Simulation.instance.SAILING == 0 && ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1) {
                        SaveGame();
                    } else {
                        // 非正常状态下退出时清空存档
                        if (HOST_ADRESS != "casual") {
                            File.WriteAllText(string.Empty + SLOT + ".save", string.Empty);
                        }

                    }
       
        Application.LoadLevel("backupnewmuutto");
        // Sets the fader's range to 0 to 0.8; Loading and SaveNewGame check for a "to" of 0.8 and
        // fade on from 0.8 to 1.
        instance.FaderTweener.from = 0F;
        instance.FaderTweener.to = 0.8F;
    }

    /// <summary>
    /// Runs the same sequence as ReturnToMainMenuCourotine without saving or wiping. The slot
    /// number goes under "RESTART", which SaveGame and Loading delete again.
    /// </summary>
    public IEnumerator ReturnToMainMenuCourotineNoSave()
    {
        // 返回主菜单但不存档，并记录需要重开的栏位
        PlayerPrefs.SetInt("RESTART", SLOT);
        Simulation.instance.menu = true;
        Simulation.instance.pause = false;
        Time.timeScale = 1;
        FaderTweener.from = 0F;
        FaderTweener.to = 1F;
        FaderTweener.Play(true);
        yield return new WaitForSeconds(1F);
        UITweener[] shiptweeners = Engine.instance.OurShipDATA.transform.parent.transform.parent.GetComponentsInChildren<UITweener>();
        for (int i = 0; i < shiptweeners.Length; i++)
        {
            shiptweeners[i].enabled = false;
        }

        GA.API.Design.NewEvent("GAME:CORE:TO_MAINMENU");
        LogoTween.Play(true);

        Engine.instance.OurShipDATA.parent.transform.position = Vector3.zero;
        Engine.instance.OurShipDATA.parent.transform.localPosition = Vector3.zero;
        Engine.instance.OurShipDATA.parent.transform.eulerAngles = Vector3.zero;

        yield return new WaitForSeconds(1F);

        Application.LoadLevel("backupnewmuutto");
        instance.FaderTweener.from = 0F;
        instance.FaderTweener.to = 0.8F;
    }

    /// <summary>
    /// Returns false when this event already happened at the current X and Y on the current day
    /// number. Matching uses Contains on "X/Y/event", and parsed[3] is the stored day. At (3, 4) on
    /// day 7, an entry "3/4/fish/7" blocks "fish", and on day 8 "fish" is allowed again. Only the
    /// day field is compared, not the month or year.
    /// </summary>
    public bool EventCan(string ev) {
        // 检查该位置的事件今天是否已经发生过
        string check = Simulation.instance.X + "/" + Simulation.instance.Y + "/" + ev;
        for (int i = 0; i < eventsOccured.Count; i++) {
            if (eventsOccured[i].Contains(check)) {
                // 看看这个事件是否发生在今天
                string[] parsed = eventsOccured[i].Split('/');
                if (Simulation.instance.day == int.Parse(parsed[3])) return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Records the event at the current X and Y with today's day. A matching entry has its day
    /// overwritten instead of being added a second time.
    /// </summary>
    public void EventSet(string ev) {
        // 设定物件(事件/位置/天数)到eventsOccured
        string make = Simulation.instance.X + "/" + Simulation.instance.Y + "/" + ev;
        for (int i = 0; i < eventsOccured.Count; i++) {
            if (eventsOccured[i].Contains(make)) {
                eventsOccured[i] = make + "/" + Simulation.instance.day;
                return;
            }
        }
        // Add if dont exist.
        eventsOccured.Add(make + "/" + Simulation.instance.day);
    }

    /// <summary>
    /// Gives a new game its starting tiles: indices 1, 2, 5 and 23 with 8, 6, 2 and 2 pieces. Every
    /// amount is scaled by m and truncated to an int, so at m = 1 the amounts are unchanged.
    /// </summary>
    public void StartingItems() {
        float m = 1F;

        Item item = new Item();
        item.index = 1;
        item.category = "tiles";
        item.amount = (int)(8F * m);
        Engine.instance.OurShipDATA.ITEMS.Add(item);

        item = new Item();
        item.index = 2;
        item.category = "tiles";
        item.amount = (int)(6F * m);
        Engine.instance.OurShipDATA.ITEMS.Add(item);

        item = new Item();
        item.index = 5;
        item.category = "tiles";
        item.amount = (int)(2F * m);
        Engine.instance.OurShipDATA.ITEMS.Add(item);

        item = new Item();
        item.index = 23;
        item.category = "tiles";
        item.amount = (int)(2F * m);
        Engine.instance.OurShipDATA.ITEMS.Add(item);
    }

    /// <summary>
    /// Test helper that adds 999 of every tile and of every passive item with tp of at least 1. It
    /// gives 100 TP to all crew, and 50 more TP and a generated weapon to the selected pirate, plus
    /// 80000 gold. selected_pirate must be a valid crew index, or the indexing throws.
    /// </summary>
    public void DevItems() {
        // 开发者测试物品
        for (int i = 0; i < Engine.instance.Tiles.Count; i++) {
            // all
            Item item = new Item();
            item.index = i;
            item.category = "tiles";
            item.amount = 999;
            Engine.instance.OurShipDATA.ITEMS.Add(item);
        }

        for (int i = 0; i < Engine.instance.Equips.PassiveItems.Count; i++) {
            if (Engine.instance.Equips.PassiveItems[i].tp >= 1) {
                Item item = new Item();
                item.index = i;
                item.category = "passive";
                item.amount = 999;
                Engine.instance.OurShipDATA.ITEMS.Add(item);
            }
        }

        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
            Engine.instance.OurShipDATA.Crew[i].STATS.TP += 100;
        }
        Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.TP += 50;

        Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.EQUIP2 = Engine.instance.Equips.GenerateWeapon(false, 1, 0, 4);
        Engine.instance.OurShipDATA.GOLD += 80000;
    }

    /// <summary>
    /// Writes the slot file as twelve newline-terminated header lines, then "[chunk]mode[chunk]\n"
    /// and the core from SaveGame. Each call overwrites the whole file.
    /// </summary>
    public void SaveFinal(string _core) {
        string data = string.Empty;
        data += (ui_captainname.text.Replace("\n", string.Empty) + "\n");
        data += (ui_worldname.text.Replace("\n", string.Empty) + "\n");
        data += (Simulation.instance.minute + "_" + Simulation.instance.hour + "_" + Simulation.instance.day + "_" + Simulation.instance.month + "_" + Simulation.instance.year + "\n");

        // Total play time in seconds, truncated: 100 saved seconds, a session that began at
        // Time.time 20 and a current time of 50 give 130.
        data += (int)(played_time + (Time.time - this_session_played_time)) + "\n";

        data += (Simulation.instance.SAIL_x + "\n");
        data += (Simulation.instance.SAIL_y + "\n");
        data += (Simulation.instance.SAILING + "\n");
        data += (Simulation.instance.MINUTES_SAIL_CURRENT + "\n");
        data += (Engine.instance.OurShipDATA.GOLD + "\n");
        data += (Simulation.instance.X + "\n");
        data += (Simulation.instance.Y + "\n");
        // Each tag is followed by '_', so the line ends in '_' and Loading drops the empty piece
        // after it.
        string meta_s = string.Empty;
        for (int i = 0; i < instance.WorldDescription.Count; i++) {
            meta_s += (instance.WorldDescription[i] + "_");
        }
        data += (meta_s + "\n");

        data += ("[chunk]" + HOST_ADRESS + "[chunk]" + "\n" + _core);

        File.WriteAllText(string.Empty + SLOT + ".save", data);
    }

    /// <summary>
    /// Starts a new game in the current slot. Emptying the file first makes the LoadGame call below
    /// fade and clean up without parsing anything. The coroutine then polls loading every 0.1
    /// seconds until Loading ends. After that it gives starting items and gold, clears island data
    /// and starts world generation. Analytics events record the new game and both names.
    /// </summary>
    public IEnumerator SaveNewGame() {
        File.WriteAllText(string.Empty + SLOT + ".save", string.Empty);
        // fresh start game.
        GA.API.Design.NewEvent("GAME:CORE:NEWGAME");
        GA.API.Design.NewEvent("GAME:CORE:WORLD_NAME:" + ui_worldname.text.Replace("\n", string.Empty));
        GA.API.Design.NewEvent("GAME:CORE:CREW_NAME:" + ui_captainname.text.Replace("\n", string.Empty));

        LogoTween.Play(true);

        // Same fader retargeting as in Loading, so the screen fades to fully black from either
        // starting range.
        if (FaderTweener.to == 0.8F) {

            FaderTweener.from = 0.8F;
            FaderTweener.to = 1F;

        } else {

            FaderTweener.to = 1F;

        }
        FaderTweener.Reset();
        FaderTweener.Play(true);
        yield return new WaitForSeconds(1F);

        // The clock starts at 07:00 on day 1, month 1, year 1, with both sail offsets at zero.
        Simulation.instance.hour = 7;
        Simulation.instance.day = 1;
        Simulation.instance.month = 1;
        Simulation.instance.year = 1;
        Simulation.instance.minute = 0;
        Simulation.instance.SAIL_x = 0.0F;
        Simulation.instance.SAIL_y = 0.0F;

        // Both locals hold the world label text, which is written back once the load ends.
        string cap = ui_worldname.text;
        string worl = ui_worldname.text;
        LoadGame();
        // Set here because Loading skips its map setup when the slot file is empty.
        Engine.instance.MAP.renderer.material.SetVector("_NoiseOffset", new Vector4(0.0F, 0.0F, Mathf.Abs(ui_worldname.text.Replace("\n", string.Empty).GetHashCode() / 100000), 0.0F));

        // loading is already true at this point, because Loading sets it before its first yield.
        while (loading) {
            yield return new WaitForSeconds(0.1F);
        }
        ui_worldname.text = cap;
        ui_worldname.text = worl;
        StartingItems();
        Simulation.instance.SAILING = 0;

        // 初始金币
        if (HOST_ADRESS != "casual") {
            Engine.instance.OurShipDATA.GOLD = 500;
        } else {
            Engine.instance.OurShipDATA.GOLD = 600;
        }
        IslandGenerator.instance.RawIslandData.Clear();
        StartCoroutine(GenerateIslandSkeletons());
    }

    /// <summary>
    /// With pan true it clears the selection and scales three panels to 0.001 in "arena" mode, or
    /// to 1 otherwise. It then selects the first crew member in group 10, the group
    /// FinnishStartingGame gives the captain, opens the character sheet if it is closed and tweens
    /// the camera holder toward them. With pan false only the selection runs, and an earlier
    /// selection stays when no group 10 member exists.
    /// </summary>
    public void PanCamera(bool pan) {
        if (pan) {
            Engine.instance.selected_pirate = -1;
            if (HOST_ADRESS == "arena") {
                GameObject.Find("SHIP SYSTEM").transform.localScale = new Vector3(0.001F, 0.001F, 0.001F);
                GameObject.Find("INVENTORY").transform.localScale = new Vector3(0.001F, 0.001F, 0.001F);
                GameObject.Find("WORLD MAP").transform.localScale = new Vector3(0.001F, 0.001F, 0.001F);
            } else {
                GameObject.Find("SHIP SYSTEM").transform.localScale = new Vector3(1F, 1F, 1F);
                GameObject.Find("INVENTORY").transform.localScale = new Vector3(1F, 1F, 1F);
                GameObject.Find("WORLD MAP").transform.localScale = new Vector3(1F, 1F, 1F);
            }
        }
        // 选中船长
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.GROUP == 10) {
                Engine.instance.selected_pirate = i;
                if (pan) if (Engine.instance.CharSheet.GetComponent<TweenPosition>().direction == AnimationOrTween.Direction.Reverse) {
                        Engine.instance.CharSheet.GetComponent<TweenPosition>().Reset();
                        Engine.instance.CharSheet.GetComponent<TweenPosition>().enabled = true;
                        Engine.instance.CharSheet.GetComponent<TweenPosition>().Play(true);
                    }
                break;
            }
        }

        if (Engine.instance.selected_pirate != -1 && pan) {
            Pirate cap = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];

            Engine.instance.CAMERA_HOLDER.from = Engine.instance.CAMERA_HOLDER.transform.localPosition;
            // The target x is derived from the captain's local x, while y and z are fixed.
            Engine.instance.CAMERA_HOLDER.to = new Vector3(cap.prefab.transform.localPosition.x * 1700F + 800452.4F, 0F, 477.494F);
            Engine.instance.CAMERA_HOLDER.Reset();
            Engine.instance.CAMERA_HOLDER.enabled = true;
            Engine.instance.CAMERA_HOLDER.Play(true);
        }

    }

    /// <summary>
    /// Finishes a new game. It adds an extra crew member for the "lazy" tag and creates the captain
    /// in group 10 from the story's choices, then saves at once. It handles the tutorial object,
    /// moves the story panels, sends date, crew size and gold events, closes the story and pans to
    /// the captain.
    /// </summary>
    public void FinnishStartingGame() {

        int quarter = 0;
        if (PlayerPrefs.HasKey("quarter")) {
            quarter = PlayerPrefs.GetInt("quarter");
        }

        Pirate pi;
        if (instance.WorldDescription.Contains("lazy")) {
            // npc recurit
            pi = Engine.instance.OurShipDATA.AddCrew("霍克", 0, 0, Vector3.zero, true);
            pi.prefab.transform.position = Engine.instance.OurShipDATA.IslandCenter();
            pi.STATS.GROUP = 6;
            pi.STATS.SALARY = UnityEngine.Random.Range(60, 110);
            pi.STATS.ABILITY1 = "懒惰";
            pi.STATS.ABILITY2 = "酒鬼";
            Engine.instance.OurShipDATA.LevelUp(pi, pi.STATS.GROUP, true);
            pi.SetGroup(pi.STATS.GROUP);
        }

        // our team pile

        for (int add = 0; add < 1; add++) {
            // The loop runs once and creates only the captain.
            pi = Engine.instance.OurShipDATA.AddCrew(captain_name, 0, 0, Vector3.zero, true);
            pi.prefab.transform.position = Engine.instance.OurShipDATA.IslandCenter();
            pi.STATS.GROUP = 10;
            pi.friendsimulatedelay = Time.time + 10;
            Engine.instance.OurShipDATA.LevelUp(pi, pi.STATS.GROUP, true);
            pi.SetGroup(pi.STATS.GROUP);

            pi.STATS.SALARY = UnityEngine.Random.Range(60, 100);
            // The "coward" tag gives the captain 15 extra TP.
            if (instance.WorldDescription.Contains("coward")) {
                pi.STATS.TP += 15;
            }

            // When story.voice is empty, the look from AddCrew and LevelUp stays. Otherwise the
            // story's looks, class, voice, abilities and name replace it before RandomizeLook
            // runs.
            if (story.voice != string.Empty) {
                pi.STATS.HAIR = story.hair;
                pi.STATS.COLOR_HAIR = story.hair2;
                pi.STATS.FACE = story.face;
                pi.STATS.COLOR_FACE = story.face2;
                pi.STATS.SHIRT = story.shirt;
                pi.STATS.COLOR_SHIRT = story.shirt2;
                pi.prefab_index = story.classindex;
                pi.STATS.JACKET = story.jacket;
                pi.STATS.COLOR_JACKET = story.jacket2;
                pi.STATS.ACC1 = story.acc;
                pi.STATS.COLOR_ACC1 = story.acc2;
                pi.STATS.voice = story.voice;
                pi.STATS.voice_pitch = story.pitch;
                pi.STATS.ABILITY1 = story.ability1;
                pi.STATS.ABILITY2 = story.ability2;
                pi.name = story.pi_name;
                Engine.instance.OurShipDATA.RandomizeLook(pi, pi.prefab_index, false);
            }

            // spec
            pi.STATS.ABILITY1 = "英雄";
            // Set after the story block, so these two abilities replace any copied from it.
            pi.STATS.ABILITY2 = "快";
            // The "brave" tag generates a weapon into EQUIP1, applies that weapon's skin texture
            // to the weapon renderer and clears Ranged.
            if (instance.WorldDescription.Contains("brave")) {
                pi.STATS.EQUIP1 = Engine.instance.Equips.GenerateWeapon(true, 0, 0, 22);
                Material mat = pi.Weapon.GetComponent<Renderer>().material;
                int skin = Engine.instance.Equips.ITEMS[pi.STATS.EQUIP1].SKIN;
                mat.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skin]);
                pi.STATS.Ranged = false;
            }
            pi.STATS.EQUIP2 = -1;
        }

        // Resetting the session clock just before saving makes the first save count play time from
        // this moment.
        this_session_played_time = Time.time;
        SaveGame();

        // The tutorial object is found by name; in "arena" mode it is destroyed right after its
        // tweens are enabled.
        GameObject finish = GameObject.Find("教学");
        if (finish != null) {
            finish.GetComponent<TweenScale>().enabled = true;
            finish.GetComponent<DestroyAfterSomeTime>().enabled = true;
            finish.transform.localScale = new Vector3(1F, 0.603F, 0.603F);
            if (instance.HOST_ADRESS == "arena") {
                Destroy(finish);
            }
        }

        for (int i = 0; i < instance.StoryAnchors.Count; i++) {
            instance.StoryAnchors[i].transform.localPosition = new Vector3(1000F, instance.StoryAnchors[i].transform.localPosition.y, instance.StoryAnchors[i].transform.localPosition.z);
        }
        GA.API.Design.NewEvent("GAME:CORE:TIME:" + Simulation.instance.year + ":" + Simulation.instance.month + ":" + Simulation.instance.day);
        GA.API.Design.NewEvent("GAME:STATS:TIME_CREWSIZE:" + Simulation.instance.year + "_" + Simulation.instance.month + "_" + Simulation.instance.day + ":" + Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewSize());
        GA.API.Design.NewEvent("GAME:STATS:TIME_GOLD:" + Simulation.instance.year + "_" + Simulation.instance.month + "_" + Simulation.instance.day + ":" + Engine.instance.OurShipDATA.GOLD);
        instance.story.Toggle();
        PanCamera(true);
        FaderTweener.from = 0F;
        FaderTweener.Play(false);
    }

    /// <summary>
    /// Generates a new world after a one-second wait, first running the same in-game switch as
    /// Loading. The map texture is walked in 16-pixel cells, and each cell becomes the spawn
    /// island, an island or a map ship, as well as a sea point. Progress shows in the story labels
    /// once per column, with a 0.01 second yield between columns. Then difficulties are recomputed,
    /// four bosses are placed and FinnishStartingGame runs.
    /// </summary>
    public IEnumerator GenerateIslandSkeletons() {
        // 生成随机岛屿、遭遇船只和Boss
        yield return new WaitForSeconds(1F);
        Engine.instance.OurShipDATA.parent.GetComponent<TweenRotation>().Toggle();
        Engine.instance.OurShipDATA.parent.GetComponent<TweenPosition>().Toggle();
        AstarPath.active.Scan();

        UnityEngine.Camera.mainCamera.GetComponent<CC_Grayscale>().enabled = false;
        UnityEngine.Camera.mainCamera.GetComponent<DepthOfField34>().enabled = false;
        this_session_played_time = Time.time;
        Simulation.instance.menu = false;
        IslandGenerator.instance.menu = false;
        IslandGenerator.instance.showcaseStatus = false;
        MenuRain.Stop();
        SFX.instance.StopClip("adventure");
        loading = false;
        // spawn on sea
        if (Simulation.instance.SAILING > 0) {
            Wild.instance.SpawnNewDistant(false);
        } else {
            Wild.instance.SpawnNewDistant(true);
        }

        List<Vector2> locations = new List<Vector2>();
        List<Vector2> locations_islands = new List<Vector2>();

        bool spawned = false;
        int mult = 16;
        // The copy is used only for its width and height and is destroyed after the walk.
        Texture2D map = Instantiate(Engine.instance.MAP_LINUX_TEX) as Texture2D;
        float shiprange = 18F;
        if (instance.WorldDescription.Contains("war")) {
            shiprange = 14F;
        }
        float Range = 0F;

        int x_spawn = -1;
        int y_spawn = -1;

        // Total cell count for the progress percentage; a 1024 by 1024 texture gives 1024 / 16 *
        // 1024 / 16 = 4096.
        long whole = (map.width / mult * map.height / mult);
        long counter = 0;
        List<string> empires = new List<string>();
        empires.Add("Empire");
        empires.Add("Dynasty");
        empires.Add("Republic");
        empires.Add("Order");
        List<string> current = new List<string>();
        // Draws names at random until all four are in current, which gives them a random order;
        // current[0] to current[3] are then tied to the map corners.
        while (current.Count != empires.Count) {
            string nam = empires[UnityEngine.Random.Range(0, empires.Count)];
            if (!current.Contains(nam)) current.Add(nam);
        }
        for (int z = 0; z < 1; z++) {
            for (int x = 0; x < map.width / mult; x++) {
                for (int y = 0; y < map.height / mult; y++) {
                    int xx = x * mult;
                    int yy = y * mult;
                    // 设置可生成变量
                    int failed = 0;
                    bool can = true;

                    Vector2 lo = new Vector2(xx, yy);
                    // RES runs from 0 to 100. Values 0 to 10 (11 in 101) make a type 1 island
                    // trunk, 11 to 60 (50 in 101) a type 0 trunk, and 61 to 100 (40 in 101) a map
                    // ship.
                    int RES = UnityEngine.Random.Range(0, 101);
                    // The first cell within 60 pixels of the centre on both axes becomes the
                    // spawn; X and Y are set there and the start island is generated. The test
                    // compares xx with half the height and yy with half the width.
                    if (Mathf.Abs(map.height / 2 - xx) < 60F && Mathf.Abs(map.width / 2 - yy) < 60F && !spawned) {
                        x_spawn = xx;
                        y_spawn = yy;
                        spawned = true;
                        Simulation.instance.X = x_spawn;
                        Simulation.instance.Y = y_spawn;
                        IslandGenerator.instance.GenerateIsland(999, UnityEngine.Random.Range(80, 110), x_spawn, y_spawn, -1);
                        locations.Add(new Vector2(xx, yy));
                    }
                    else if (RES <= 10) {
                        IslandGenerator.instance.GenerateIslandTrunk(1, UnityEngine.Random.Range(47, 100), xx, yy);
                        locations.Add(new Vector2(xx, yy));
                    } else if (RES <= 60) {
                        IslandGenerator.instance.GenerateIslandTrunk(0, UnityEngine.Random.Range(17, 100), xx, yy);
                        locations.Add(new Vector2(xx, yy));
                    } else {
                        float rr = Mathf.Abs(Vector2.Distance(new Vector2(xx, yy), new Vector2(x_spawn, y_spawn)));
                        MapShip _ship = new MapShip();
                        _ship.location = new Vector2(xx, yy);
                        // Difficulty is 1 plus the distance to the spawn divided by 35, truncated,
                        // so a ship 100 units away gets 1 + 2 = 3. Ships placed before the spawn
                        // cell is found measure from (-1, -1), which is why every difficulty is
                        // recomputed after the walk.
                        _ship.dificulty = 1 + (int) (rr / 35F);

                        // Faction by map corner: x below a third of the width with y below a third
                        // of the height gets current[0]. x above two thirds with y below a third
                        // gets current[1], both above two thirds current[2], and x below a third
                        // with y above two thirds current[3]. Other ships are pirates, of which 1
                        // in 7 become "Neutral" and 6 in 49 "Event", since Random.Range(1, 8)
                        // returns 1 to 7.
                        if (map.width / 3 > xx && map.height / 3 > yy && current.Count > 0) {
                            _ship.crew_name = "" + current[0];
                        } else if (map.width / 1.5F < xx && map.height / 3 > yy && current.Count > 1) {
                            _ship.crew_name = "" + current[1];
                        } else if (map.width / 1.5F < xx && map.height / 1.5F < yy && current.Count > 2) {
                            _ship.crew_name = "" + current[2];
                        } else if (map.width / 3 > xx && map.height / 1.5F < yy && current.Count > 3) {
                            _ship.crew_name = "" + current[3];
                        } else {
                            // natural
                            _ship.crew_name = "海盗";
                            if (UnityEngine.Random.Range(1, 8) == 1) {
                                _ship.crew_name = "Neutral";
                            } else if (UnityEngine.Random.Range(1, 8) == 1) {
                                _ship.crew_name = "Event";
                            }
                        }
                        SHIPS.Add(_ship);
                    }
                    // Every cell, whether island, spawn or ship, is added as a sea point.
                    SeaPoints.Add(lo);
                    counter++;
                }
                story.label.text = "正在生成世界地图 " + "[77FF77]" + ((long)((counter / (float) whole) * 100F)).ToString() + "[-]" + "%";
                story.answer1.text = "地点 - " + "[FFFF77]" + locations.Count + "[-]";
                story.answer2.text = "遭遇 - " + "[FFFF77]" + SHIPS.size + "[-]";
                yield return new WaitForSeconds(0.01F);
            }
        }
        // The copy was made only for its size.
        Destroy(map);
        for (int i = 0; i < SHIPS.size; i++) {
            float rr = Mathf.Abs(Vector2.Distance(new Vector2(SHIPS[i].location.x, SHIPS[i].location.y), new Vector2(x_spawn, y_spawn)));
            SHIPS[i].dificulty = 1 + (int)(rr / 35F);
        }
        story.label.text = "正在生成世界地图 " + "[77FF77]" + "100" + "[-]" + "%";
        yield return new WaitForSeconds(0.1F);

        // 挑选4个不重复的Boss
        List<int> Bosses = new List<int>();
        // Picks four different boss indices; Equips.Boss must hold at least four entries, or this
        // loop never ends.
        while (Bosses.Count < 4) {
            int boss = UnityEngine.Random.Range(0, Engine.instance.Equips.Boss.Count);
            if (!Bosses.Contains(boss)) {
                Bosses.Add(boss);
            }
        }

        // 将Boss分配到随机遭遇船只
        if (SHIPS.size > 0) {
            for (int i = 0; i < Bosses.Count; i++) {
                int ship_index = UnityEngine.Random.Range(0, SHIPS.size);
                // A boss ship gets difficulty 1000 plus the boss index and a random crew name. If
                // the same ship is drawn twice, the later boss replaces the earlier one, so fewer
                // than four bosses may remain.
                SHIPS[ship_index].dificulty = 1000 + Bosses[i];
                SHIPS[ship_index].crew_name = Engine.instance.LIBRARY.GenerateRandomCrewName();
            }
        }

        // The anchors switch to in-game before FinnishStartingGame saves and pans.
        for (int i = 0; i < MenuAnchors.Count; i++) {
            MenuAnchors[i].SetActive(false);
        }

        for (int i = 0; i < InGameAnchors.Count; i++) {
            InGameAnchors[i].SetActive(true);
        }
        FinnishStartingGame();
        story.label.text = string.Empty;
        story.ClearQuestions();
    }

    public void SelectSlot(Transform caller) {
        // 从按钮名称读取存档栏位
        SLOT = int.Parse(caller.name);
        // The button's object name must be an integer string, or int.Parse throws before this
        // line.
        Debug.Log("游戏栏" + SLOT + "已选择");
    }

    /// <summary>
    /// Runs the story's sailing coroutine on this component, so it stops if this component's object
    /// is destroyed.
    /// </summary>
    internal void StartSailBegin() {
        StartCoroutine(story.StartSailBegin());

    }

    internal void StartSailEnd() {
        StartCoroutine(story.StartSailEnd());
    }

    /// <summary>
    /// Encounter, PirateStory and CaptureShip likewise start the matching story coroutines on this
    /// component.
    /// </summary>
    internal void Encounter(int enc) {
        StartCoroutine(story.StartEncounter(enc));
    }
    internal void PirateStory(int enc) {
        StartCoroutine(story.PirateStory(enc));
    }
    internal void CaptureShip() {
        StartCoroutine(story.CaptureShip());
    }
}
