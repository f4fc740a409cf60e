// Stand-in for the 2D light asset's Light2D: holds the light's radius, colour and the layers that cast shadows.
using UnityEngine;

public class Light2D : MonoBehaviour
{
    public float LightRadius = 1f;
    public Color LightColor = Color.white;
    public LayerMask ShadowLayer;
}
