/*
 * Two sizing helpers: one sizes a Text to fit its string, the other resizes an Image to a sprite's
 * aspect ratio while keeping its height.
 */
using UnityEngine;
using UnityEngine.UI;
using SYLELIX;

public static class UIExtensions
{
    public static Vector2 SetPreferredSize(this Text text, int RoundBy = 1)
    {
        TextGenerator tg = new TextGenerator();
        TextGenerationSettings tgs = text.GetGenerationSettings(text.rectTransform.rect.size);

        float width = tg.GetPreferredWidth(text.text, tgs);
        // Width is twice the preferred width plus 2 × RoundBy, rounded up and passed to RoundBy; a
        // width of 45.3 with RoundBy 1 gives ceil(92.6) = 93 before that call.
        int x = Mathf.CeilToInt(width * 2f + RoundBy * 2f).RoundBy(RoundBy);
        // Height is always one line of 1.2 × fontSize, so a font size of 20 gives 24 whatever the
        // text.
        int y = Mathf.CeilToInt(text.fontSize * 1.2f);

        var ret = new Vector2(x, y);
        text.rectTransform.sizeDelta = ret;
        
        return ret;
    }


    public static void SetSpriteMatchingAspect(this Image image, Sprite sprite)
    {
        var size = image.rectTransform.sizeDelta;
        image.sprite = sprite;
        var spriteAspect = sprite.bounds.size.x / sprite.bounds.size.y;
        // Height is kept and width follows the sprite bounds: a 100 high image with a 2:1 sprite
        // becomes 200 × 100.
        image.rectTransform.sizeDelta = new Vector2(size.y * spriteAspect, size.y);
    }
}
