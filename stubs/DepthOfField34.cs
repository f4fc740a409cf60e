// Stand-in for Unity's DepthOfField34 image effect: holds the focal distance and the size of the sharp zone.
using UnityEngine;

public class DepthOfField34 : MonoBehaviour
{
    public float focalPoint;
    public float focalSize;
}
