// Stand-in for the ColorHSV helper: a colour as hue (degrees), saturation and value, converted to RGB.
using UnityEngine;

public class ColorHSV
{
    public float h;
    public float s;
    public float v;

    public ColorHSV(float h, float s, float v)
    {
        this.h = h;
        this.s = s;
        this.v = v;
    }

    // The colour of the given hue, saturation and value.
    public static Color GetRandomColor(float h, float s, float v)
    {
        return new ColorHSV(h, s, v).ToColor();
    }

    Color ToColor()
    {
        float hue = ((h % 360f) + 360f) % 360f / 60f;
        int sector = Mathf.FloorToInt(hue) % 6;
        float f = hue - Mathf.Floor(hue);
        float p = v * (1f - s);
        float q = v * (1f - s * f);
        float t = v * (1f - s * (1f - f));
        switch (sector)
        {
            case 0: return new Color(v, t, p, 1f);
            case 1: return new Color(q, v, p, 1f);
            case 2: return new Color(p, v, t, 1f);
            case 3: return new Color(p, q, v, 1f);
            case 4: return new Color(t, p, v, 1f);
            default: return new Color(v, p, q, 1f);
        }
    }
}
