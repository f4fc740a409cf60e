using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Writes the story text (label) with up to two answers; writing is set while a story runs. A story
/// is a coroutine that asks with Ask(text, answer1, answer2) and reads answer (1 or 2), which the
/// answer buttons set through Answer. The new-game story fills the captain fields that
/// STATE.FinnishStartingGame reads (an empty voice keeps the generated captain), the world tags
/// and the mode.
/// </summary>
public class StoryWriter : MonoBehaviour
{
    public UILabel label;
    public UILabel answer1;
    public UILabel answer2;
    public bool writing;

    public string voice = string.Empty;
    public string ability1 = string.Empty;
    public string ability2 = string.Empty;
    public string pi_name = string.Empty;
    public int hair;
    public int face;
    public int shirt;
    public int jacket;
    public int acc;
    public int classindex;
    public Color hair2;
    public Color face2;
    public Color shirt2;
    public Color jacket2;
    public Color acc2;
    public float pitch;
    internal int answer;

    /// <summary>
    /// Slides the story panel in or out (new game, its end).
    /// </summary>
    public void Toggle()
    {
        GetComponent<TweenPosition>().Toggle();
    }

    // 回答按钮 answer1 / answer2
    public void Answer(Transform caller)
    {
        if (caller.name == "answer1" && answer1.text != string.Empty) answer = 1;
        if (caller.name == "answer2" && answer2.text != string.Empty) answer = 2;
    }

    internal IEnumerator Ask(string text, string a1, string a2)
    {
        label.text = text;
        answer1.text = a1;
        answer2.text = a2;
        answer = 0;
        while (answer == 0) yield return null;
        label.text = string.Empty;
        ClearQuestions();
    }

    public void ClearQuestions()
    {
        answer1.text = string.Empty;
        answer2.text = string.Empty;
    }

    public IEnumerator StartStory()
    {
        writing = true;
        STATE st = STATE.instance;
        Equips e = Engine.instance.Equips;

        yield return Ask("欢迎，船长。你要怎样开始？", "出海冒险", "竞技场");
        st.HOST_ADRESS = "arena";
        if (answer == 1) {
            yield return Ask("大海对失败者会手下留情吗？", "会（随时存档）", "不会（死亡即结束）");
            st.HOST_ADRESS = answer == 1 ? "casual" : "hardcore";
        }

        yield return Ask("你的船长是谁？", "男海盗", "女海盗");
        classindex = answer == 1 ? 0 : 12;
        pi_name = st.captain_name;
        voice = answer == 1 ? "voice" + Random.Range(1, 54) : "f_voice" + Random.Range(1, 6);
        pitch = answer == 1 ? Random.Range(0.65f, 2.1f) : Random.Range(0.8f, 2f);
        face = Random.Range(0, (answer == 1 ? e.Face : e.Face_Female).Count);
        hair = Random.Range(0, (answer == 1 ? e.Hair : e.Hair_Female).Count);
        shirt = Random.Range(0, e.Shirt.Count);
        jacket = Random.Range(0, e.Jacket.Count);
        acc = Random.Range(0, e.Acc1.Count);
        face2 = answer == 1 ? Color.white : ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);
        hair2 = answer == 1 ? ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1) : Color.white;
        shirt2 = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);
        jacket2 = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);
        acc2 = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1, 1);
        ability1 = "英雄";
        ability2 = "快";

        yield return Ask(pi_name + "，敌人逼近时你会怎么做？", "迎头而上（带着好刀）", "先躲起来（多学点本事）");
        st.WorldDescription.Add(answer == 1 ? "brave" : "coward");
        yield return Ask("码头上一个醉醺醺的水手想跟你出海。", "带上他", "不理他");
        if (answer == 1) st.WorldDescription.Add("lazy");
        yield return Ask("这片海域的时间流逝得……", "和往常一样", "慢得像被施了魔法");
        if (answer == 2) st.WorldDescription.Add("magic");
        yield return Ask("听说每月初的海上会有幽灵出没。", "胡说八道", "真的有");
        if (answer == 2) st.WorldDescription.Add("sick");
        yield return Ask("你的船员有多能挨饿？", "一般", "很能挨饿");
        st.WorldDescription.Add(answer == 1 ? "morale_normal" : "morale_easy");
        yield return Ask("各国之间……", "相安无事", "正在交战");
        if (answer == 2) st.WorldDescription.Add("war");

        writing = false;
        yield return st.SaveNewGame();
    }

    /// <summary>
    /// Sets off along Simulation.SAIL_PATH behind the fader: the first leg begins and the place is
    /// left for the open sea (SailToArea with SAILING 1).
    /// </summary>
    public IEnumerator StartSailBegin()
    {
        writing = true;
        Simulation sim = Simulation.instance;
        yield return FadeOut();
        label.text = "起锚出航！航程：[FFFF55]" + (sim.SAIL_PATH.Count - 1) + "[-] 段";
        sim.SAILING = 1;
        sim.MINUTES_SAIL_CURRENT = 0;
        IslandGenerator.instance.SailToArea((int)sim.X, (int)sim.Y);
        yield return new WaitForSeconds(2f);
        label.text = string.Empty;
        FadeIn();
    }

    /// <summary>
    /// Lands at the end of the path: SailToArea builds the place (the sunk enemy ship's generator
    /// rises again), and the voyage and its destination are cleared.
    /// </summary>
    public IEnumerator StartSailEnd()
    {
        writing = true;
        Simulation sim = Simulation.instance;
        yield return FadeOut();
        ShipLibrary.instance.ship_sink = false;
        IslandGenerator.instance.SailToArea((int)sim.X, (int)sim.Y);
        int index = IslandGenerator.instance.index;
        label.text = index != 0 ? "我们抵达了 [FFFF55]" + IslandGenerator.instance.RawIslandData[index][0] + "[-]" : "我们抵达了目的地，四周只有大海";
        sim.SAILING = 0;
        sim.MINUTES_SAIL_CURRENT = 0;
        sim.SAIL_PATH.Clear();
        sim.SAIL_x = 0f;
        sim.SAIL_y = 0f;
        AstarPath.active.Scan();
        yield return new WaitForSeconds(2f);
        label.text = string.Empty;
        FadeIn();
    }

    /// <summary>
    /// -1 ends an encounter with the ship stopped at sea: the captain calls to drop the sails.
    /// </summary>
    public IEnumerator StartEncounter(int enc)
    {
        if (enc == -1)
        {
            ShipLibrary.instance.SHIP_ENCOUNTER_ID = -1;
            Pirate captain = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
            captain.Talk(Engine.instance.LIBRARY.StopSailMessages[Random.Range(0, Engine.instance.LIBRARY.StopSailMessages.Count)], 15f, 30f);
        }
        yield break;
    }

    /// <summary>
    /// 1000 meets the map ship ShipLibrary.temp_ship_encounter_id: fighting builds it beside ours,
    /// avoiding it sails on.
    /// 4000 a storm, 4001 a drifting barrel, 4002 a wreck with treasure; -1 (a place at sea) one of
    /// these at random.
    /// 6000 an arena round won: the crew was healed and levelled, and the next round (day) follows.
    /// </summary>
    public IEnumerator PirateStory(int enc)
    {
        // A place at sea tells its story (SailToArea) after the landing's own.
        while (writing) yield return null;
        writing = true;
        Show(true);
        ShipData ship = Engine.instance.OurShipDATA;
        if (enc == -1)
        {
            enc = Random.Range(4000, 4003);
        }
        if (enc == 1000)
        {
            MapShip other = STATE.instance.SHIPS[ShipLibrary.instance.temp_ship_encounter_id];
            string danger = other.dificulty > 999 ? "[FF9999]传奇敌人[-]" : "[FF9999]" + other.crew_name + "[-]  危险 [FF5544]" + other.dificulty + "[-]";
            yield return Ask("前方出现一艘船！\n" + danger, "迎战", "避开");
            if (answer == 1)
            {
                ShipLibrary.instance.SHIP_ENCOUNTER_ID = ShipLibrary.instance.temp_ship_encounter_id;
                ShipLibrary.instance.ship_sink = false;
                ShipLibrary.instance.CreateShip(0);
                // The next tick still holds the last count: Sail waits for the crew just built, and
                // the win counts as after a tick at sea. At the path's end the last leg is sailed
                // again, as a middle point's leg is, so the crew can come back aboard before landing.
                ship.enemies = 1;
                Simulation.instance.MINUTES_SAIL_CURRENT = 2;
                if (Simulation.instance.SAILING > 1 && Simulation.instance.SAILING == Simulation.instance.SAIL_PATH.Count) Simulation.instance.SAILING--;
            }
        }
        if (enc == 4000)
        {
            yield return Ask("乌云压顶，一场风暴正向我们袭来！", "收帆避风", "全速穿过");
            for (int i = 0; i < ship.Crew.size; i++)
            {
                if (ship.Crew[i].STATS.TEAM == 0)
                {
                    if (answer == 1) ship.Crew[i].STATS.MORALE -= ship.Crew[i].STATS.MORALE_MAX * 0.2f;
                    else ship.Crew[i].STATS.LIFE -= ship.Crew[i].STATS.LIFE_MAX * 0.1f;
                }
            }
            Simulation.instance.AddAccuire(answer == 1 ? "[FF7777]船员士气低落[-]" : "[FF7777]船员受了伤[-]");
        }
        if (enc == 4001 || enc == 4002)
        {
            yield return Ask(enc == 4001 ? "海面上漂来一只木桶。" : "我们发现了一艘沉船，船舱里似乎有宝藏！", enc == 4001 ? "捞上来" : "潜下去", "不管它");
            if (answer == 1)
            {
                int gold = enc == 4001 ? Random.Range(2, 7) * 10 : Random.Range(10, 31) * 10;
                ship.GOLD += gold;
                Simulation.instance.AddAccuire("+[FFFF77]" + gold + "[-] 金币");
            }
        }
        if (enc == 6000)
        {
            int round = Simulation.instance.day;
            yield return Ask("竞技场第 [FFFF55]" + (round - 1) + "[-] 回合获胜！\n全体船员已恢复生命并升级，第 [FFFF55]" + round + "[-] 回合即将开始。", "继续", string.Empty);
        }
        Show(false);
        writing = false;
        // A ship avoided at the end of the path: the voyage ends there (Sail lands only when none is met).
        if (enc == 1000 && answer == 2 && Simulation.instance.SAILING >= Simulation.instance.SAIL_PATH.Count)
        {
            STATE.instance.StartSailEnd();
        }
    }

    /// <summary>
    /// Takes the beaten enemy ship: every part of it goes into our hold, stacked as tiles.
    /// </summary>
    public IEnumerator CaptureShip()
    {
        writing = true;
        Show(true);
        yield return Ask("敌船已无人抵抗。要占领它吗？", "占领", "放弃");
        if (answer == 1)
        {
            ShipData ship = Engine.instance.OurShipDATA;
            List<ShipItemData> parts = ShipLibrary.instance.ITEMS;
            int taken = 0;
            for (int i = 0; i < parts.Count; i++)
            {
                if (parts[i] == null) continue;
                Item stack = null;
                for (int j = 0; j < ship.ITEMS.size; j++)
                {
                    if (ship.ITEMS[j].category == "tiles" && ship.ITEMS[j].index == parts[i].TILE_INDEX) stack = ship.ITEMS[j];
                }
                if (stack == null)
                {
                    stack = new Item();
                    stack.index = parts[i].TILE_INDEX;
                    stack.category = "tiles";
                    ship.ITEMS.Add(stack);
                }
                stack.amount++;
                taken++;
                Destroy(parts[i].gameObject);
            }
            Simulation.instance.AddAccuire("+[ff7777]" + taken + "[-] 部件");
            parts.Clear();
        }
        Show(false);
        writing = false;
    }

    /// <summary>
    /// Brings the story panel and its anchors (parked at x 1000 once a game has begun) into view, or
    /// sends them away.
    /// </summary>
    void Show(bool shown)
    {
        GetComponent<TweenPosition>().Play(shown);
        foreach (GameObject anchor in STATE.instance.StoryAnchors)
        {
            anchor.transform.localPosition = new Vector3(shown ? 0f : 1000f, anchor.transform.localPosition.y, anchor.transform.localPosition.z);
        }
    }

    /// <summary>
    /// A voyage's scene change happens behind the fader, with the story panel shown.
    /// </summary>
    IEnumerator FadeOut()
    {
        Show(true);
        STATE.instance.FaderTweener.from = 0f;
        STATE.instance.FaderTweener.to = 1f;
        STATE.instance.FaderTweener.Reset();
        STATE.instance.FaderTweener.Play(true);
        yield return new WaitForSeconds(1f);
    }

    void FadeIn()
    {
        Show(false);
        writing = false;
        STATE.instance.FaderTweener.Play(false);
    }
}
