// Stand-in for Unity's MotionBlur image effect: only switched on and off.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
}
