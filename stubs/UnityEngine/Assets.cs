// Stand-in for UnityEngine's assets and downloads: Resources, TextAsset, audio, AssetBundle, WWW, WWWForm, Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Resources
	{
		// A registered prefab; else a TextAsset from Resources/<path>.*; else a silent clip under "Audio/".
		public static Object Load(string path)
		{
			Object prefab;
			if (EngineHost.prefabs.TryGetValue(path, out prefab)) return prefab;
			string file = Path.Combine(EngineHost.ResourcesFolder, path);
			string dir = Path.GetDirectoryName(file);
			if (Directory.Exists(dir))
				foreach (string candidate in Directory.GetFiles(dir, Path.GetFileName(file) + ".*"))
					if (Path.GetFileNameWithoutExtension(candidate) == Path.GetFileName(file))
						return new TextAsset(Path.GetFileName(file), File.ReadAllBytes(candidate));
			// A path containing Audio/ gives a clip here even when no such asset exists; Unity's
			// Resources.Load gives null for a path with no asset.
			if (path.Contains("Audio/")) return new AudioClip { name = Path.GetFileName(path) };
			return null;
		}
	}

	public class TextAsset : Object
	{
		internal TextAsset(string name, byte[] bytes) { this.name = name; this.bytes = bytes; }
		public byte[] bytes { get; private set; }
	}

	public sealed class AnimationCurve
	{
	}

	public sealed class AudioClip : Object
	{
		/// <summary>
		/// Every clip reports one second here; Unity reports the clip's real length.
		/// </summary>
		public float length { get; private set; } = 1;
	}

	// Holds its values; playing makes no sound.
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public float volume { get; set; } = 1;
		public void Play() { }
		public void Pause() { }
		public void Stop() { time = 0; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	// A bundle file is UTF-8 JSON: {"mainAsset": name, "text": {name: string or JSON}, "prefabs": [names]}.
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, string> texts = new Dictionary<string, string>();
		readonly List<string> prefabNames = new List<string>();
		string mainName;

		internal static AssetBundle Parse(byte[] bytes)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(bytes))
				{
					AssetBundle bundle = new AssetBundle();
					JsonElement root = doc.RootElement, e;
					if (root.TryGetProperty("mainAsset", out e)) bundle.mainName = e.GetString();
					if (root.TryGetProperty("text", out e))
						foreach (JsonProperty p in e.EnumerateObject())
							bundle.texts[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
					if (root.TryGetProperty("prefabs", out e))
						foreach (JsonElement p in e.EnumerateArray()) bundle.prefabNames.Add(p.GetString());
					return bundle;
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public Object mainAsset { get { return mainName == null ? null : Load(mainName); } }
		public bool Contains(string name) { return texts.ContainsKey(name) || prefabNames.Contains(name); }

		public Object Load(string name)
		{
			string text;
			if (texts.TryGetValue(name, out text)) return new TextAsset(name, Encoding.UTF8.GetBytes(text));
			Object prefab;
			if (prefabNames.Contains(name) && EngineHost.prefabs.TryGetValue(name, out prefab)) return prefab;
			return null;
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			return new AssetBundleRequest { bundle = this, assetName = name, doneFrame = EngineHost.frame + 1 };
		}

		/// <summary>
		/// Does nothing here, whatever the argument; Unity's Unload frees the bundle's data, and
		/// with true also the assets already loaded from it.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	// Loads at once: file:// from disk, http(s) only from the loopback host; any other host fails.
	public sealed class WWW
	{
		AssetBundle bundle;
		Task fetch;
		// Downloads under way: meanwhile a frame takes its real time (EngineHost.Step).
		internal static int downloading;
		string cacheKey;

		public WWW(string url) : this(url, null) { }

		// A download from 127.0.0.1 runs in the background, as in Unity: the game runs on until isDone.
		public WWW(string url, WWWForm form)
		{
			if (!url.StartsWith("http"))
			{
				Read(url, form);
				return;
			}
			Interlocked.Increment(ref downloading);
			fetch = Task.Run(() =>
			{
				Read(url, form);
				Interlocked.Decrement(ref downloading);
			});
		}

		void Read(string url, WWWForm form)
		{
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile) bytes = File.ReadAllBytes(uri.LocalPath);
				else if ((uri.Scheme == "http" || uri.Scheme == "https") && (uri.Host == "127.0.0.1" || uri.Host == "localhost")) Fetch(uri, form);
				else error = "network unavailable";
			}
			catch (Exception e)
			{
				error = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : e.Message;
			}
			if (error != null) bytes = new byte[0];
		}

		void Fetch(Uri uri, WWWForm form)
		{
			using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
			{
				HttpResponseMessage response = form == null ? client.GetAsync(uri).Result
					: client.PostAsync(uri, new FormUrlEncodedContent(form.fields)).Result;
				bytes = response.Content.ReadAsByteArrayAsync().Result;
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
		}

		internal bool isDone { get { return Arrived(); } }

		// True once the download is over; a bundle from LoadFromCacheOrDownload is then cached.
		bool Arrived()
		{
			if (fetch != null && !fetch.IsCompleted) return false;
			if (cacheKey != null && assetBundle != null) Caching.versions.Add(cacheKey);
			return true;
		}

		public string error { get; private set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public byte[] bytes { get; private set; }
		/// <summary>
		/// Only 0 or 1 here; Unity's progress passes through values in between while the download
		/// runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public AssetBundle assetBundle { get { return fetch != null && !fetch.IsCompleted || error != null ? null : bundle ?? (bundle = AssetBundle.Parse(bytes)); } }

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW www = new WWW(url);
			www.cacheKey = url + "#" + version;
			www.Arrived();
			return www;
		}
	}

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	// The cache lives in memory: a url+version is cached once LoadFromCacheOrDownload got it.
	public sealed class Caching
	{
		internal static readonly HashSet<string> versions = new HashSet<string>();
		public static bool ready { get { return true; } }
		public static bool IsVersionCached(string url, int version) { return versions.Contains(url + "#" + version); }

		public static bool CleanCache()
		{
			versions.Clear();
			return true;
		}
	}
}
