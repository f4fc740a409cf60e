// Stand-in for NGUI's UIInput: a text field that sends its text to eventReceiver's functionName on submit.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public string text = "";
    public GameObject eventReceiver;
    public string functionName;

    public void Submit()
    {
        GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
        receiver.SendMessage(functionName, text, SendMessageOptions.DontRequireReceiver);
    }
}
