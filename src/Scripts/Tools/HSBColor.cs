/*
 * A serializable hue, saturation, brightness and alpha colour. It converts through Unity's HSV
 * helpers and has a lerp that handles colours without a hue.
 */
using UnityEngine;

/// <summary>A colour as hue, saturation, brightness and alpha (0..1 each); lerps hue the short way round.</summary>
[System.Serializable]
public struct HSBColor
{
    public float h;
    public float s;
    public float b;
    public float a;

    public HSBColor(float h, float s, float b, float a = 1f)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = a;
    }

    public static HSBColor FromColor(Color color)
    {
        float h, s, v;
        Color.RGBToHSV(color, out h, out s, out v);
        return new HSBColor(h, s, v, color.a);
    }

    public Color ToColor()
    {
        var color = Color.HSVToRGB(h, s, b);
        color.a = a;
        return color;
    }

    public static HSBColor Lerp(HSBColor a, HSBColor b, float t)
    {
        float h, s;

        // a colour without saturation has no hue: take the other one's
        if (a.b == 0)
        {
            // A black end, with brightness zero, takes both hue and saturation from the other
            // colour. Lerping from black to red therefore stays red while it brightens.
            h = b.h;
            s = b.s;
        }
        else if (b.b == 0)
        {
            h = a.h;
            s = a.s;
        }
        else
        {
            // A grey end, with saturation zero, takes only the other colour's hue; saturation
            // still lerps below.
            if (a.s == 0)
            {
                h = b.h;
            }
            else if (b.s == 0)
            {
                h = a.h;
            }
            else
            {
                // LerpAngle takes the short way round. For example, hues 0.9 and 0.1 (324 and 36
                // degrees) at t 0.5 give 360 degrees, so h is 1.0, the same red as 0. The loops
                // fold any angle outside 0 to 360 back into that range.
                float angle = Mathf.LerpAngle(a.h * 360f, b.h * 360f, t);
                while (angle < 0f) angle += 360f;
                while (angle > 360f) angle -= 360f;
                h = angle / 360f;
            }
            s = Mathf.Lerp(a.s, b.s, t);
        }

        return new HSBColor(h, s, Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
    }
}
