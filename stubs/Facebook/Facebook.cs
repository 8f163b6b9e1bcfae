// Stand-in for the Facebook Unity SDK and its MiniJSON: nobody is signed in, login leaves it so and API calls answer with an error.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);

public delegate void InitDelegate();

public sealed class FB
{
	private const string NotLoggedIn = "Not logged in: no Facebook service here";

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get { return false; } }

	public static void Init(InitDelegate onInitComplete, string appId)
	{
		IsInitialized = true;
		Debug.Log("Facebook: init " + appId);
		onInitComplete();
	}

	public static void ActivateApp()
	{
		Debug.Log("Facebook: app activated");
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		Debug.Log("Facebook: login (" + scope + ") failed: " + NotLoggedIn);
		callback(new FBResult(string.Empty, NotLoggedIn));
	}

	private static FacebookDelegate deepLinkCallback;
	private static string deepLink = string.Empty;

	/// <summary>Answers with the link the app was opened by, and again for each new one.</summary>
	public static void GetDeepLink(FacebookDelegate callback)
	{
		deepLinkCallback = callback;
		callback(new FBResult(deepLink, null));
	}

	/// <summary>Host side: the app is opened by this link, as the OS does for a tapped link.</summary>
	public static void OpenByLink(string url)
	{
		deepLink = url;
		if (deepLinkCallback != null)
			deepLinkCallback(new FBResult(url, null));
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback)
	{
		callback(new FBResult(string.Empty, NotLoggedIn));
	}
}

public class FBResult
{
	internal FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

namespace Facebook
{
	public enum HttpMethod { GET, DELETE }
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers long,
		/// other numbers double. Null for text that is not JSON.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return Convert(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object Convert(JsonElement element)
		{
			switch (element.ValueKind)
			{
			case JsonValueKind.Object:
				var dictionary = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					dictionary[property.Name] = Convert(property.Value);
				}
				return dictionary;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					list.Add(Convert(item));
				}
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				long whole;
				if (element.TryGetInt64(out whole))
				{
					return whole;
				}
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}
