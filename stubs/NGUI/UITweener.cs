// Stand-in for NGUI's UITweener: moves a value from `from` to `to` over `duration`, forward or in reverse.
// Like NGUI's tweens it runs on real time, so UI tweens still move while the game is paused.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseInOut,
    }

    public Method method = Method.Linear;
    public float duration = 1f;

    private float factor;
    private bool forward = true;

    public AnimationOrTween.Direction direction
    {
        get { return forward ? AnimationOrTween.Direction.Forward : AnimationOrTween.Direction.Reverse; }
    }

    protected abstract void OnUpdate(float f);

    private void Update()
    {
        float step = duration > 0f ? Time.unscaledDeltaTime / duration : 1f;
        factor += forward ? step : -step;
        if (factor >= 1f || factor <= 0f)
        {
            factor = Mathf.Clamp01(factor);
            Sample();
            enabled = false;
            return;
        }
        Sample();
    }

    private void Sample()
    {
        float f = factor;
        if (method == Method.EaseInOut)
        {
            f = f * f * (3f - 2f * f);
        }
        OnUpdate(f);
    }

    public void Play(bool forward)
    {
        this.forward = forward;
        enabled = true;
    }

    // Back to the start of the current direction, applied at once.
    public void Reset()
    {
        factor = forward ? 0f : 1f;
        Sample();
    }

    // Plays back the way it came once it has moved, else forward.
    public void Toggle()
    {
        forward = factor > 0f ? !forward : true;
        enabled = true;
    }
}
