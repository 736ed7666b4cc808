/*
 * Wraps a whole texture in a sprite pivoted at its centre.
 */
using UnityEngine;

public static class TextureExtensions
{
    public static Sprite toSprite(this Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
