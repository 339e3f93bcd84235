/*
 * Preloads a list of assets for a view, from Resources or the streaming assets folder, into sprite
 * and texture caches keyed by path. It signals completion through isPreloaded and the OnPreloaded
 * event. Nothing in this class calls StartPreLoad, so the owner must; BasePopUp polls isPreloaded
 * before starting its own loading. One coroutine per asset runs concurrently, and a shared counter
 * lets the last one to finish mark the view as preloaded. OnDestroy unloads Resources assets and
 * destroys runtime-created textures and full-texture sprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseView : MonoBehaviour
{
    [Header("预加载的资源")]
    public BasePageManager.Asset[] preLoadTextures;
    public Dictionary<string, Sprite> loadedSprite = new Dictionary<string, Sprite>();
    public Dictionary<string, Texture2D> loadedTexture2D = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Objects from Resources, which OnDestroy unloads rather than destroys and leaves out of the
    /// dictionary cleanup.
    /// </summary>
    List<UnityEngine.Object> m_resourcesAssets = new List<UnityEngine.Object>();
    /// <summary>
    /// Count of finished asset coroutines, compared against m_loadTotal to detect the last one.
    /// </summary>
    private int m_loadIndex;
    private int m_loadTotal;

    public event Action OnPreloaded;
    /// <summary>
    /// Set by PreLoadComplete and never cleared in this class.
    /// </summary>
    bool m_IsPreLoaded;
    public bool isPreloaded
    {
        get { return m_IsPreLoaded; }
    }

    /// <summary>
    /// 开始预加载
    /// </summary>
    public virtual void StartPreLoad()
    {
        if (preLoadTextures != null && preLoadTextures.Length > 0)
        {
            m_loadTotal = preLoadTextures.Length;
            foreach (var asset in preLoadTextures)
            {
                StartCoroutine(LoadAsset(asset));
            }
        }
        else
        {
            // With an empty or null list, completion is immediate and synchronous, so OnPreloaded
            // fires inside StartPreLoad, before any handler subscribed after the call.
            PreLoadComplete();
        }
    }

    IEnumerator LoadAsset(BasePageManager.Asset asset)
    {
        // Each path through this coroutine increments m_loadIndex once, including skipped and
        // failed loads.
        if (asset.folder == BasePageManager.AssetPath.Resources)
        {
            switch (asset.type)
            {
                case BasePageManager.AssetType.Sprite:
                    if (!loadedSprite.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Sprite>(asset.path);
                        yield return rr;
                        if (rr.isDone)
                        {
                            loadedSprite[asset.path] = rr.asset as Sprite;
                            m_resourcesAssets.Add(rr.asset);
                        }
                    }
                    break;
                case BasePageManager.AssetType.Texture2D:
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        ResourceRequest rr = Resources.LoadAsync<Texture2D>(asset.path);
                        yield return rr;
                        if (rr.isDone)
                        {
                            loadedTexture2D[asset.path] = rr.asset as Texture2D;
                            m_resourcesAssets.Add(rr.asset);
                        }
                    }
                    break;
                case BasePageManager.AssetType.Sprites:
                    // Each sprite is stored as path/name, and the first sprite's texture goes
                    // under the bare path, which is the key checked to skip a repeated load.
                    if (!loadedTexture2D.ContainsKey(asset.path))
                    {
                        Sprite[] sprites = Resources.LoadAll<Sprite>(asset.path);
                        for (int i = 0; i < sprites.Length; i++)
                        {
                            loadedSprite[asset.path + "/" + sprites[i].name] = sprites[i];
                        }

                        m_resourcesAssets.AddRange(sprites);
                        if (sprites.Length > 0)
                        {
                            loadedTexture2D[asset.path] = sprites[0].texture;
                            m_resourcesAssets.Add(sprites[0].texture);
                        }
                    }
                    break;
            }

            m_loadIndex++;
        }
        else
        {
            bool check = true;
            if (asset.type == BasePageManager.AssetType.Texture2D)
            {
                if (loadedTexture2D.ContainsKey(asset.path))
                {
                    check = false;
                }
            }
            else if (asset.type == BasePageManager.AssetType.Sprite)
            {
                if (loadedSprite.ContainsKey(asset.path))
                {
                    check = false;
                }
            }

            if (check)
            {
                WWW www = new WWW(FileUtil.streamingAssetPath + asset.path);
                yield return www;
                if (www.error == null || www.error.Length == 0)
                {                    
                    switch (asset.type)
                    {
                        case BasePageManager.AssetType.Sprite:
                        case BasePageManager.AssetType.Texture2D:
                            Texture2D texture = null;
                            if (asset.readable)
                            {
                                texture = www.texture;
                            }
                            else
                            {
                                texture = www.textureNonReadable;
                            }
                            texture.wrapMode = asset.warpMode == BasePageManager.WrapMode.Repeat ? TextureWrapMode.Repeat : TextureWrapMode.Clamp;
                            texture.filterMode = FilterMode.Bilinear;
                            loadedTexture2D[asset.path] = texture;

                            if (asset.type == BasePageManager.AssetType.Sprite)
                            {
                                // The sprite is built over the full texture at 100 pixels per
                                // unit, which is the shape OnDestroy looks for when deciding what
                                // to destroy.
                                Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), asset.pivot, 100f, 0, asset.meshType);
                                loadedSprite[asset.path] = sprite;
                            }

                            break;
                    }
                }
                else
                {
                    // Errors are only printed, and the counter still advances.
                    print(www.error);
                }
                www.Dispose();
            }

            m_loadIndex++;
        }

        // For example, with two assets the second coroutine to finish sees 2 == 2, waits 0.1
        // seconds and completes, while the other just yields to the end of the frame.
        if (m_loadIndex == m_loadTotal)
        {
            yield return new WaitForSeconds(0.1f);
            PreLoadComplete();
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// 预加载结束
    /// </summary>
    protected virtual void PreLoadComplete()
    {
        // An override that skips the base leaves isPreloaded false, and BasePopUp then keeps
        // waiting on it.
        m_IsPreLoaded = true;
        if (OnPreloaded != null)
        {
            OnPreloaded();
        }
    }

    protected virtual void OnDestroy()
    {
        //Resources 里的资源不能 DestroyImmediate，卸载即可
        foreach (var i in m_resourcesAssets)
        {
            if (i != null)
                Resources.UnloadAsset(i);
        }
        foreach (var i in loadedSprite.Values)
        {
            if (i != null && !m_resourcesAssets.Contains(i))
            {
                // The size check limits destruction to sprites built over a whole texture; their
                // textures are destroyed in the next loop.
                if (i.textureRect.width == i.texture.width && i.textureRect.height == i.texture.height)
                {
                    DestroyImmediate(i);                    
                }
            }
        }
        foreach (var i in loadedTexture2D.Values)
        {
            if (i != null && !m_resourcesAssets.Contains(i))
                DestroyImmediate(i);
        }
        loadedSprite.Clear();
        loadedTexture2D.Clear();
    }

    /// <summary>
    /// Replaces a SpriteRenderer's image with one loaded from streaming assets, releasing an old
    /// unpacked sprite and its texture first, and passes the new texture or null to callBack.
    /// </summary>
    protected IEnumerator LoadSpriteAndReplace(string url, SpriteRenderer sr, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (sr)
            {
                if (sr.sprite && !sr.sprite.packed && sr.sprite.texture)
                {
                    DestroyImmediate(sr.sprite.texture, false);
                    DestroyImmediate(sr.sprite, false);
                }
                else
                {
                    sr.sprite = null;
                }
            }

            if (www.error == null || www.error.Length == 0)
            {
                Texture2D texture = www.textureNonReadable;
                texture.wrapMode = TextureWrapMode.Clamp;
                if (sr)
                {
                    sr.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f, 100f, 0, SpriteMeshType.FullRect);
                }
                texture.name = url;
                if (callBack != null)
                {
                    callBack(texture);
                }
            }
            else
            {
                if (callBack != null)
                {
                    callBack(null);
                }
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Loads a clamped texture named after url and hands it to callBack, or null on error; the
    /// caller owns the texture.
    /// </summary>
    protected IEnumerator LoadTexture(string url, System.Action<Texture2D> callBack = null)
    {
        WWW www = new WWW(FileUtil.streamingAssetPath + url);
        yield return www;
        if (www.isDone)
        {
            if (www.error == null || www.error.Length == 0)
            {
                Texture2D texture = www.textureNonReadable;
                texture.wrapMode = TextureWrapMode.Clamp;
                texture.name = url;
                if (callBack != null)
                {
                    callBack(texture);
                }
            }
            else
            {
                if (callBack != null)
                {
                    callBack(null);
                }
            }
        }
        www.Dispose();
    }
}
