/*
 * Switches a splash instantly: Show makes the background opaque white and raises the field to y
 * 70, and Hide lowers it to y -40 with a transparent background.
 */
using thelab.mvc;
using UnityEngine;
using UnityEngine.UI;

public class SplashView : View<MagiTech>
{
    public Image background;
    public RectTransform field;
    public SplashView() { }

    public float Show(float p_delay = 0)
    {
        float t = p_delay;
        background.color = Color.white;
        var pos = field.anchoredPosition;
        pos.y = 70;
        field.anchoredPosition = pos;
        // The delay is returned unchanged; nothing here waits on it.
        return t;
    }

    public float Hide(float p_delay = 0)
    {
        float t = p_delay;

        var pos = field.anchoredPosition;
        pos.y = -40;
        field.anchoredPosition = pos;

        var color = Color.white;
        color.a = 0;
        background.color = color;

        return t;
    }
}
