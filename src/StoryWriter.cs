using System.Collections;
using UnityEngine;

/// <summary>
/// Writes the story text (label) with up to two answers; writing is set while a story runs. The
/// new-game story fills the captain fields that STATE.SaveNewGame reads (an empty voice keeps the
/// generated captain). The stories themselves are not written yet: each coroutine ends at once.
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

    private bool shown;

    /// <summary>
    /// Shows or hides the story panel (new game, return to menu).
    /// </summary>
    public void Toggle()
    {
        shown = !shown;
    }

    public void ClearQuestions()
    {
        answer1.text = string.Empty;
        answer2.text = string.Empty;
    }

    public IEnumerator StartStory()
    {
        yield break;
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
