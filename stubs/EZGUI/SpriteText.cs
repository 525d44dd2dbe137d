// Stand-in for EZ GUI's SpriteText (a text mesh drawn from a bitmap font): keeps the text, colour and size it is
// given and draws nothing. Its MeshRenderer is kept, because the scripts switch a text on and off through it.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour {
    // EZ GUI's serialised fields, under their names there, so views can set them.
    public string text = string.Empty;
    public Color color = Color.white;
    /// <summary>Height of a line in world units.</summary>
    public float characterSize = 1.0f;

    public string Text {
        get { return text; }
        set { text = value ?? string.Empty; }
    }

    /// <summary>
    /// Width of the widest line in world units. There is no font here: a full-width (CJK) character counts as one
    /// line height, any other as half of one.
    /// </summary>
    public float TotalWidth {
        get {
            float aWidest = 0.0f;
            foreach (string aLine in text.Split('\n')) {
                float aWidth = 0.0f;
                foreach (char aChar in aLine) {
                    aWidth += (aChar >= '\u2E80' && aChar < '\uFF61') ? 1.0f : 0.5f;
                }
                aWidest = Mathf.Max(aWidest, aWidth);
            }
            return aWidest * characterSize;
        }
    }

    public void SetColor(Color iColor) {
        color = iColor;
    }
}
