// Stand-in for NGUI's UIWidget: the base of labels and sprites, holding their colour and alpha.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}
