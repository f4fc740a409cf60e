/*
 * Holds three lists, of two sets of positions and of type strings. Clear empties all three
 * together.
 */
using System.Collections.Generic;
using UnityEngine;

public class HouseHelper
{
    internal List<Vector3> Location_A = new List<Vector3>();
    internal List<Vector3> Location_B = new List<Vector3>();
    internal List<string> HouseType = new List<string>();
    
    public HouseHelper()
    {
    }

    public void Clear()
    {
        this.Location_A.Clear();
        this.Location_B.Clear();
        this.HouseType.Clear();
    }
}
