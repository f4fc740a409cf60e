// Stand-in for Colorful's CC_PhotoFilter camera effect: holds the filter colour and its density.
using UnityEngine;

public class CC_PhotoFilter : MonoBehaviour
{
    public Color color = new Color(1f, 0.5f, 0.2f, 1f);
    public float density = 0.35f;
}
