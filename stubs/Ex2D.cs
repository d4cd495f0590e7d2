// Stand-in for the 2D sprite plug-in: a sprite with its colour, a text label and a sprite animation.
// There is no renderer here: the host's `screen` command reads exSpriteFont.text, colours are kept.
using UnityEngine;

public class exSprite : MonoBehaviour
{
    Color spriteColor = Color.white;

    public Color color
    {
        get { return spriteColor; }
        set { spriteColor = value; }
    }
}

public class exSpriteFont : MonoBehaviour
{
    string label = "";

    public string text
    {
        get { return label; }
        set { label = value; }
    }
}

public class exSpriteAnimation : MonoBehaviour
{
    // Plays the default clip. No clip art is loaded here (nothing is drawn), so there is no frame to change.
    public void PlayDefault()
    {
    }
}
