/*
 * Gives views a coroutine that loads a texture through the inherited LoadTexture, shows it as a
 * new sprite on an Image, and then hands the texture to an optional callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 可从StreamingAssets加载图片替换到Image上的基类
/// </summary>
public class BaseLoad : BaseView
{
    protected IEnumerator LoadSpriteAndReplace(string url, Image img, Action<Texture2D> callBack = null)
    {
        // This shorter overload always resizes the Image to the texture's size.
        return LoadSpriteAndReplace(url, img, true, callBack);
    }

    protected IEnumerator LoadSpriteAndReplace(string url, Image img, bool nativeSize, Action<Texture2D> callBack)
    {
        return LoadTexture(url, delegate (Texture2D texture)
        {
            // The Image check also skips an Image that was destroyed while the texture was
            // loading.
            if (texture != null && img)
            {
                // The pivot is centred, at 100 pixels per unit.
                img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100f, 0, SpriteMeshType.FullRect);
                if (nativeSize)
                {
                    img.SetNativeSize();
                }
            }
            // The callback still runs when loading gave a null texture.
            if (callBack != null)
            {
                callBack(texture);
            }
        });
    }
}
