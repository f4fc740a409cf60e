// Stand-in for TurboSlice's Sliceable: marks the sprite object that TurboSlice may cut.
using UnityEngine;

public class Sliceable : MonoBehaviour
{
}
