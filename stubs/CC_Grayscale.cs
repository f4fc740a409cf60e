// Stand-in for Colorful's CC_Grayscale camera effect: holds how grey the picture is (0 = none, 1 = full).
using UnityEngine;

public class CC_Grayscale : MonoBehaviour
{
    public float amount;
}
