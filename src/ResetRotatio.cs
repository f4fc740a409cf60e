/*
 * Holds its object's world rotation at zero every frame.
 */
using UnityEngine;

public class ResetRotatio : MonoBehaviour
{
    private void Update()
    {
        transform.eulerAngles = Vector3.zero;
    }
}
