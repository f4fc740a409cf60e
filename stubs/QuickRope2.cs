// Stand-in for the QuickRope 2 asset: a rope of joint objects from its own object to ropeEnd, drawn by a
// LineRenderer. There is no rope physics or reeling controller here: the joints lie on the straight line
// from the first joint to ropeEnd, which the callers place.
using System.Collections.Generic;
using UnityEngine;

public enum BasicRopeTypes
{
    Line
}

public class QuickRope2 : MonoBehaviour
{
    public GameObject ropeEnd;
    public List<GameObject> Joints = new List<GameObject>();
    public bool enablePhysics = true;
    public bool enableRopeController = true;
    public float dampening;
    public float maxRopeLength = 20f;
    // Distance between joints when the rope is built (inspector value).
    public float jointSpacing = 0.5f;

    // A rope from start to end; the Line type draws it with a LineRenderer.
    public static QuickRope2 Create(Vector3 start, Vector3 end, BasicRopeTypes type)
    {
        GameObject go = new GameObject("Rope");
        go.transform.position = start;
        QuickRope2 rope = go.AddComponent<QuickRope2>();
        rope.ropeEnd = new GameObject("Rope_End");
        rope.ropeEnd.transform.position = end;
        // The Line type draws with a line material of its own.
        if (type == BasicRopeTypes.Line)
            go.AddComponent<LineRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Alpha Blended"));
        rope.ApplyRopeSettings();
        return rope;
    }

    // Rebuilds the joints, evenly spaced from the rope's object to ropeEnd, no longer than maxRopeLength.
    public void ApplyRopeSettings()
    {
        ClearJointObjects();
        Vector3 start = transform.position;
        Vector3 end = ropeEnd.transform.position;
        float length = Mathf.Min(Vector3.Distance(start, end), maxRopeLength);
        int count = Mathf.Max(2, Mathf.CeilToInt(length / jointSpacing) + 1);
        for (int i = 0; i < count; i++)
        {
            GameObject joint = new GameObject("Joint_" + i);
            joint.transform.parent = transform;
            joint.transform.position = start + (end - start).normalized * (length * i / (count - 1));
            Joints.Add(joint);
        }
    }

    public void ClearJointObjects()
    {
        foreach (GameObject joint in Joints)
            Destroy(joint);
        Joints.Clear();
    }

    // Lays the joints between the first joint and ropeEnd and draws them.
    private void LateUpdate()
    {
        if (Joints.Count < 2)
            return;
        Vector3 start = Joints[0].transform.position;
        Vector3 end = ropeEnd.transform.position;
        for (int i = 1; i < Joints.Count; i++)
            Joints[i].transform.position = Vector3.Lerp(start, end, i / (float)(Joints.Count - 1));
        LineRenderer line = GetComponent<LineRenderer>();
        if (line == null)
            return;
        line.SetVertexCount(Joints.Count);
        for (int i = 0; i < Joints.Count; i++)
            line.SetPosition(i, Joints[i].transform.position);
    }
}
