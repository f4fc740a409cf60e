/*
 * Makes a Light2D flicker by changing its radius every 0.1 seconds, and keeps the light's rotation
 * at zero.
 */
using System.Collections;
using UnityEngine;

public class RealisticLightLogic : MonoBehaviour
{
    public Light2D light;

    private void Start()
    {
        StartCoroutine(Realistic());
    }

    private IEnumerator Realistic()
    {
        var radius = light.LightRadius;

        while (true)
        {
            // The upper bound is the starting radius, so the radius never goes above it, and each
            // step can fall at most 0.5 below the current value.
            light.LightRadius = Random.Range(light.LightRadius - 0.5f, radius);

            yield return new WaitForSeconds(0.1f);
        }
    }

    private void Update()
    {
        light.transform.eulerAngles = Vector3.zero;
    }
}
