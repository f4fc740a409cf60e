// Stand-in for NGUI's UICamera: the UI event camera; the host sets the selected object and input focus.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    // The object under the pointer or last clicked, set by the host.
    public static GameObject selectedObject;

    // True while a text input has the keyboard, set by the host.
    public static bool inputHasFocus;

    public GameObject selectedObject2()
    {
        return selectedObject;
    }
}
