/*
 * A color as hue, saturation, brightness and alpha, each 0..1. Built from a Color, and turned back
 * into one by ToColor.
 */
using UnityEngine;

public struct HSBColor {

    public float h;
    public float s;
    public float b;
    public float a;

    public HSBColor(Color col)
    {
        float max = Mathf.Max(col.r, Mathf.Max(col.g, col.b));
        float min = Mathf.Min(col.r, Mathf.Min(col.g, col.b));
        float delta = max - min;

        h = 0;
        if (delta > 0)
        {
            if (max == col.r)
                h = (col.g - col.b) / delta;
            else if (max == col.g)
                h = (col.b - col.r) / delta + 2;
            else
                h = (col.r - col.g) / delta + 4;
            h /= 6;
            if (h < 0)
                h += 1;
        }
        s = (max > 0) ? delta / max : 0;
        b = max;
        a = col.a;
    }

    public Color ToColor()
    {
        // Six sectors of the hue circle, each blending two primaries.
        float sector = h * 6 % 6;
        int i = (int)sector;
        float f = sector - i;
        float p = b * (1 - s);
        float q = b * (1 - s * f);
        float t = b * (1 - s * (1 - f));

        switch (i)
        {
            case 0: return new Color(b, t, p, a);
            case 1: return new Color(q, b, p, a);
            case 2: return new Color(p, b, t, a);
            case 3: return new Color(p, q, b, a);
            case 4: return new Color(t, p, b, a);
            default: return new Color(b, p, q, a);
        }
    }
}
