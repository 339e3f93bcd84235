/*
 * When the inherited preload finishes, every loaded texture is copied into a static cache keyed by
 * path, which outlives the page, before the base completion runs. Asset and its enums describe one
 * entry to preload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 页面管理基类：预加载页面资源，并把加载好的贴图放进公共缓存
/// </summary>
public class BasePageManager : BaseView
{
    //预加载好的贴图，工具按路径取用
    public static Dictionary<string, Texture> cachedTexture2D = new Dictionary<string, Texture>();

    protected override void PreLoadComplete()
    {
        foreach (var pair in loadedTexture2D)
        {
            // Assigning through the indexer lets a path that is loaded again replace its old entry
            // instead of throwing.
            cachedTexture2D[pair.Key] = pair.Value;
        }
        base.PreLoadComplete();
    }

    [Serializable]
    public class Asset
    {
        public string path;
        public AssetPath folder;
        public AssetType type;
        public bool readable;
        public WrapMode warpMode;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public SpriteMeshType meshType = SpriteMeshType.FullRect;
    }

    public enum AssetPath
    {
        Resources,
        StreamingAssets
    }

    public enum AssetType
    {
        Sprite,
        Texture2D,
        Sprites
    }

    public enum WrapMode
    {
        Clamp,
        Repeat
    }
}
