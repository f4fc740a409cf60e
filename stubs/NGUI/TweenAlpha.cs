// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float alpha
    {
        get { return GetComponent<UIWidget>().alpha; }
        set { GetComponent<UIWidget>().alpha = value; }
    }

    protected override void OnUpdate(float f)
    {
        alpha = Mathf.Lerp(from, to, f);
    }
}
