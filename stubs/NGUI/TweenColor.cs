// Stand-in for NGUI's TweenColor: tweens the colour of the widget on its object or, as NGUI does, below it.
using UnityEngine;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float f)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget == null)
            widget = GetComponentInChildren<UIWidget>();
        widget.color = Color.Lerp(from, to, f);
    }
}
