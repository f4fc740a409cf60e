// Stand-in for NGUI's UIPanel: a container of widgets; nothing is drawn, so DrawUpdate does nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public void DrawUpdate()
    {
    }
}
