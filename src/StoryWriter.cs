using System.Collections;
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
        pi_name = answer == 1 ? Engine.instance.LIBRARY.GenerateRandomName() : Engine.instance.LIBRARY.GenerateRandomNameFemale();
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

    public IEnumerator StartSailBegin()
    {
        yield break;
    }

    public IEnumerator StartSailEnd()
    {
        yield break;
    }

    public IEnumerator StartEncounter(int enc)
    {
        yield break;
    }

    public IEnumerator PirateStory(int enc)
    {
        yield break;
    }

    public IEnumerator CaptureShip()
    {
        yield break;
    }
}
