/*
 * Sets the mouse cursor to a sprite's texture with the given hotspot, or back to the default.
 */
using UnityEngine;

public static class CursorSetter
{
    public static void CustomCursor(Sprite sprite, Vector2 hotspot)
    {
        Cursor.SetCursor(sprite.texture, hotspot, CursorMode.Auto);
    }

    public static void DefaultCursor()
    {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }
}
