// Stand-in for NGUI's TweenPosition: tweens the transform's localPosition.
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 position
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float f)
    {
        transform.localPosition = Vector3.Lerp(from, to, f);
    }
}
