// Stand-in for NGUI's UIButtonMessage: on click, sends functionName to target with the button's transform.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    public void OnClick()
    {
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, gameObject.transform, SendMessageOptions.DontRequireReceiver);
    }
}
