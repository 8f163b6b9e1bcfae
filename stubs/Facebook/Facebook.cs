// Stand-in for the Facebook Unity SDK and its MiniJSON: nobody is signed in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);

public delegate void InitDelegate();

public sealed class FB
{
	public static bool IsInitialized { get; set; }
	public static bool IsLoggedIn { get; set; }
	public static void Init(InitDelegate onInitComplete, string appId) { throw new NotImplementedException("issue 9"); }
	public static void ActivateApp() { throw new NotImplementedException("issue 9"); }
	public static void Login(string scope, FacebookDelegate callback) { throw new NotImplementedException("issue 9"); }
	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback) { throw new NotImplementedException("issue 9"); }
}

public class FBResult
{
	public string Text { get; set; }
	public string Error { get; set; }
}

namespace Facebook
{
	public enum HttpMethod { GET, DELETE }

}
namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json) { throw new NotImplementedException("issue 9"); }
	}

}
