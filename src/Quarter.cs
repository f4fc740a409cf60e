using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quartermaster's message log (Simulation.WriteQuarter). Each entry has a key; a message with
/// a key already listed replaces that entry in place, others are added at the end. The log is
/// shown in the UILabel on this object.
/// </summary>
public class Quarter : MonoBehaviour
{
    public static Quarter instance;

    private List<string> keys = new List<string>();
    private List<string> headers = new List<string>();
    private List<string> messages = new List<string>();

    private void Awake()
    {
        instance = this;
    }

    public void AddMessage(string header, string message, string key)
    {
        int i = keys.IndexOf(key);
        if (i == -1)
        {
            keys.Add(key);
            headers.Add(header);
            messages.Add(message);
        }
        else
        {
            headers[i] = header;
            messages[i] = message;
        }

        UILabel label = GetComponent<UILabel>();
        if (label != null)
        {
            string text = string.Empty;
            for (int j = 0; j < keys.Count; j++)
            {
                if (j > 0)
                {
                    text += "\n";
                }
                text += "[FFFF77]" + headers[j] + "[-]: " + messages[j];
            }
            label.text = text;
        }
    }
}
