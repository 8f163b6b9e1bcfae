/*
 * Fetches a lobby background prefab from a versioned, platform-specific asset bundle URL, and uses
 * the local cache when that version is already stored. Load must be run as a coroutine. Request,
 * Asset and LobbyBG are set only as it runs, and LobbyBG stays null when the bundle comes back
 * empty.
 */
using UnityEngine;
using System.Collections;

public class LobbyLoader
{
    public LobbyLoader(Engine.LobbyConfig lobbyConfig)
    {
        LobbyConfig = lobbyConfig;
    }

    public WWW Request
    { get; private set; }

    public GameObject LobbyBG
    { get; private set; }

    public Engine.LobbyConfig LobbyConfig
    { get; private set; }

    public AssetBundle Asset
    { get; private set; }

    public bool IsCached()
    {
        return Caching.IsVersionCached(GetAssetUrl(), LobbyConfig.Version);
    }

    public IEnumerator Load()
    {
        while (!Caching.ready)
        {
            yield return null;
        }
        
        Request = WWW.LoadFromCacheOrDownload(GetAssetUrl(), LobbyConfig.Version);
        yield return Request;

        Asset = Request.assetBundle;
        if (Asset != null) {
            // The prefab name is the filename up to its first dot, so "beach.unity3d" gives
            // "beach". A filename with no dot makes IndexOf return -1, and Substring then throws.
            var prefabName = LobbyConfig.Filename.Substring(0, LobbyConfig.Filename.IndexOf("."));
            var prefabRequest = Asset.LoadAsync(prefabName, typeof(GameObject));
            yield return prefabRequest;
            LobbyBG = prefabRequest.asset as GameObject;
            // Unload(false) releases the bundle but keeps the prefab already loaded into LobbyBG.
            Asset.Unload(false);
        }
    }   

    public string GetAssetUrl() {
        return string.Concat(PlatformConstants.S3_BASE, "/Content/", PlatformConstants.GAME_VERSION, "/", Util.GetPromoPlatform(), "/Lobbies/", LobbyConfig.Filename);
    }
}
