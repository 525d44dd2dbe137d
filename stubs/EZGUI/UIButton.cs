// Stand-in for EZ GUI's UIButton. The scripts use only its sprite colour (SpriteRoot's colour API), so that is all it
// keeps. EZ GUI's own press handling is not used: taps reach the game through the framework's STEZ_ButtonAction
// routing in ST_UIManager.
using UnityEngine;

public class UIButton : MonoBehaviour {
    // SpriteRoot's serialised tint, under its name there.
    public Color color = Color.white;

    public virtual void SetColor(Color iColor) {
        color = iColor;
    }
}
