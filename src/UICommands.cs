using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On Engine's object: the crew command labels (each label's parent is named after its command
/// key, see ShipData.ShowFullCharCard), the upgrade sound, and HideInfo for the info panels.
/// </summary>
public class UICommands : MonoBehaviour
{
    public static UICommands instance;

    public List<UILabel> Commands = new List<UILabel>();
    public AudioClip upgrade_clip;

    private void Awake()
    {
        instance = this;
    }

    public void HideInfo(Transform caller)
    {
        PauseMenu.instance.HideInfo(caller);
    }
}
