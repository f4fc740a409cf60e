// Stand-in for Colorful's CC_PhotoFilter camera effect: holds the filter colour and its density.
using UnityEngine;

public class CC_PhotoFilter : MonoBehaviour
{
    public Color color;
    public float density;
}
