/*
 * Loads a Sprite from a Resources folder by path; gives null when none is found.
 */
using UnityEngine;

public static class SpriteLoader
{
    public static Sprite LoadSprite(string name)
    {
        return Resources.Load<Sprite>(name);
    }
}
