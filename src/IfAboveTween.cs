/*
 * Watches its UILabel and plays the color and scale tweens when the text changes. If below is 0,
 * every change tweens. Otherwise the text, with "%" removed, must parse as an integer less than
 * below; for example, "45%" with below 50 tweens.
 */
using UnityEngine;

public class IfAboveTween : MonoBehaviour
{
    public int below;
    private UILabel label;
    public TweenColor color;
    public TweenScale scale;
    private string orig_text;
    
    public IfAboveTween()
    {
    }
    
    private void Start()
    {
        this.label = this.GetComponent<UILabel>();
        this.orig_text = this.label.text;
    }
    
    private void Update()
    {
        if (!(this.label.text != this.orig_text))
            return;
        if (this.below == 0)
            this.Tween();
        else if (int.Parse(this.label.text.Replace("%", string.Empty)) < this.below)
            this.Tween();
        // Storing the new text means each change triggers the check once, not every frame.
        this.orig_text = this.label.text;
    }
    
    private void Tween()
    {
        this.color.Reset();
        this.color.Play(true);
        this.scale.Reset();
        this.scale.Play(true);
    }
}
