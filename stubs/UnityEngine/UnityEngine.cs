// Stand-in for the Unity engine API (UnityEngine): only the members the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }
		public static void Destroy(Object obj) { throw new NotImplementedException("issue 3"); }
		public static Object Instantiate(Object original) { throw new NotImplementedException("issue 3"); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { throw new NotImplementedException("issue 3"); }
		public static Object FindObjectOfType(Type type) { throw new NotImplementedException("issue 3"); }
		public static T[] FindObjectsOfType<T>() where T : Object { throw new NotImplementedException("issue 3"); }
		public static void DontDestroyOnLoad(Object target) { throw new NotImplementedException("issue 3"); }
		public static implicit operator bool(Object exists) { throw new NotImplementedException("issue 3"); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; set; }
		public Transform transform { get; set; }
		public Renderer renderer { get; set; }
		public Collider collider { get; set; }
		public Camera camera { get; set; }
		public string tag { get; set; }
		public T GetComponent<T>() where T : Component { throw new NotImplementedException("issue 3"); }
		public T GetComponentInChildren<T>() where T : Component { throw new NotImplementedException("issue 3"); }
		public void SendMessage(string methodName, SendMessageOptions options) { throw new NotImplementedException("issue 3"); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { throw new NotImplementedException("issue 3"); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { throw new NotImplementedException("issue 3"); }
		public Coroutine StartCoroutine(string methodName) { throw new NotImplementedException("issue 3"); }
		public void StopCoroutine(string methodName) { throw new NotImplementedException("issue 3"); }
		public void Invoke(string methodName, float time) { throw new NotImplementedException("issue 3"); }
		public void CancelInvoke(string methodName) { throw new NotImplementedException("issue 3"); }
	}

	public sealed class GameObject : Object
	{
		public GameObject(string name) { }
		public GameObject gameObject { get; set; }
		public Transform transform { get; set; }
		public Renderer renderer { get; set; }
		public int layer { get; set; }
		public bool activeSelf { get; set; }
		public bool activeInHierarchy { get; set; }
		public void SetActive(bool value) { throw new NotImplementedException("issue 3"); }
		public T GetComponent<T>() where T : Component { throw new NotImplementedException("issue 3"); }
		public T GetComponentInChildren<T>() where T : Component { throw new NotImplementedException("issue 3"); }
		public T AddComponent<T>() where T : Component { throw new NotImplementedException("issue 3"); }
	}

	public class Transform : Component
	{
		public Vector3 position { get; set; }
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; }
		public Quaternion rotation { get; set; }
		public Quaternion localRotation { get; set; }
		public Transform parent { get; set; }
		public int childCount { get; set; }
		public Transform GetChild(int index) { throw new NotImplementedException("issue 3"); }
		public Transform FindChild(string name) { throw new NotImplementedException("issue 3"); }
		public void Translate(Vector3 translation) { throw new NotImplementedException("issue 3"); }
	}

	public struct Vector2
	{
		public float x;
		public float y;
		public Vector2(float x, float y) { }
		public static Vector2 zero { get; set; }
		public static implicit operator Vector3(Vector2 v) { throw new NotImplementedException("issue 3"); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;
		public Vector3(float x, float y, float z) { }
		public Vector3(float x, float y) { }
		public static Vector3 zero { get; set; }
		public static Vector3 one { get; set; }
		public void Normalize() { throw new NotImplementedException("issue 3"); }
		public static float Angle(Vector3 from, Vector3 to) { throw new NotImplementedException("issue 3"); }
		public static Vector3 Lerp(Vector3 from, Vector3 to, float t) { throw new NotImplementedException("issue 3"); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { throw new NotImplementedException("issue 3"); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { throw new NotImplementedException("issue 3"); }
		public static Vector3 operator -(Vector3 a) { throw new NotImplementedException("issue 3"); }
		public static Vector3 operator *(Vector3 a, float d) { throw new NotImplementedException("issue 3"); }
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;
	}

	public struct Quaternion
	{
		public static Quaternion identity { get; set; }
		public static Quaternion Euler(Vector3 euler) { throw new NotImplementedException("issue 3"); }
		public static Quaternion Euler(float x, float y, float z) { throw new NotImplementedException("issue 3"); }
	}

	public struct Color
	{
		public Color(float r, float g, float b) { }
		public Color(float r, float g, float b, float a) { }
		public static Color white { get; set; }
	}

	public struct Rect
	{
		public Rect(float left, float top, float width, float height) { }
		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }
		public static Rect MinMaxRect(float left, float top, float right, float bottom) { throw new NotImplementedException("issue 3"); }
	}

	public struct Bounds
	{
		public Vector3 size { get; set; }
	}

	public struct Ray
	{
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { throw new NotImplementedException("issue 3"); }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; }
	}

	public class Renderer : Component
	{
		public Material material { get; set; }
	}

	public class Material : Object
	{
		public Shader shader { get; set; }
		public void SetFloat(string propertyName, float value) { throw new NotImplementedException("issue 3"); }
	}

	public sealed class Shader : Object
	{
		public static Shader Find(string name) { throw new NotImplementedException("issue 3"); }
	}

	public class Texture : Object
	{
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
		public void SetPixel(int x, int y, Color color) { throw new NotImplementedException("issue 3"); }
		public void Apply() { throw new NotImplementedException("issue 3"); }
	}

	public sealed class RenderTexture : Texture
	{
		public static RenderTexture GetTemporary(int width, int height) { throw new NotImplementedException("issue 3"); }
	}

	public sealed class Camera : Behaviour
	{
		public TransparencySortMode transparencySortMode { get; set; }
		public RenderTexture targetTexture { get; set; }
		public void Render() { throw new NotImplementedException("issue 3"); }
		public Ray ScreenPointToRay(Vector3 position) { throw new NotImplementedException("issue 3"); }
	}

	public enum TransparencySortMode { Orthographic }

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; }
		public float time { get; set; }
		public void Play() { throw new NotImplementedException("issue 3"); }
		public void Pause() { throw new NotImplementedException("issue 3"); }
		public void Stop() { throw new NotImplementedException("issue 3"); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { throw new NotImplementedException("issue 3"); }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; set; }
	}

	public sealed class AnimationCurve
	{
	}

	public static class Resources
	{
		public static Object Load(string path) { throw new NotImplementedException("issue 3"); }
	}

	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get; set; }
		public bool Contains(string name) { throw new NotImplementedException("issue 3"); }
		public Object Load(string name) { throw new NotImplementedException("issue 3"); }
		public AssetBundleRequest LoadAsync(string name, Type type) { throw new NotImplementedException("issue 3"); }
		public void Unload(bool unloadAllLoadedObjects) { throw new NotImplementedException("issue 3"); }
	}

	public sealed class Coroutine
	{
	}

	public class AsyncOperation
	{
		public float progress { get; set; }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; set; }
	}

	public sealed class WaitForSeconds
	{
		public WaitForSeconds(float seconds) { }
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public sealed class WaitForFixedUpdate
	{
	}

	public sealed class WWW
	{
		public WWW(string url) { }
		public WWW(string url, WWWForm form) { }
		public string error { get; set; }
		public string text { get; set; }
		public byte[] bytes { get; set; }
		public float progress { get; set; }
		public AssetBundle assetBundle { get; set; }
		public static WWW LoadFromCacheOrDownload(string url, int version) { throw new NotImplementedException("issue 3"); }
	}

	public sealed class WWWForm
	{
		public void AddField(string fieldName, string value) { throw new NotImplementedException("issue 3"); }
	}

	public sealed class Caching
	{
		public static bool ready { get; set; }
		public static bool IsVersionCached(string url, int version) { throw new NotImplementedException("issue 3"); }
		public static bool CleanCache() { throw new NotImplementedException("issue 3"); }
	}

	public sealed class Application
	{
		public static string persistentDataPath { get; set; }
		public static void LoadLevel(string name) { throw new NotImplementedException("issue 3"); }
		public static AsyncOperation LoadLevelAdditiveAsync(int index) { throw new NotImplementedException("issue 3"); }
		public static void OpenURL(string url) { throw new NotImplementedException("issue 3"); }
	}

	public sealed class Screen
	{
		public static int width { get; set; }
		public static int height { get; set; }
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public enum ScreenOrientation { LandscapeLeft, AutoRotation }

	public enum DeviceOrientation { Portrait, PortraitUpsideDown, FaceUp, FaceDown }

	public sealed class Input
	{
		public static DeviceOrientation deviceOrientation { get; set; }
		public static Touch[] touches { get; set; }
		public static Vector3 mousePosition { get; set; }
		public static bool GetMouseButton(int button) { throw new NotImplementedException("issue 3"); }
		public static bool GetMouseButtonDown(int button) { throw new NotImplementedException("issue 3"); }
		public static bool GetMouseButtonUp(int button) { throw new NotImplementedException("issue 3"); }
		public static bool GetKeyDown(KeyCode key) { throw new NotImplementedException("issue 3"); }
	}

	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	public enum TouchPhase { Began, Ended, Canceled }

	public enum KeyCode { Escape = 27 }

	public enum SendMessageOptions { DontRequireReceiver }

	public sealed class Time
	{
		public static float time { get; set; }
		public static float deltaTime { get; set; }
		public static float fixedTime { get; set; }
		public static int frameCount { get; set; }
	}

	public sealed class Random
	{
		public static float value { get; set; }
		public static float Range(float min, float max) { throw new NotImplementedException("issue 3"); }
		public static int Range(int min, int max) { throw new NotImplementedException("issue 3"); }
		public static float RandomRange(float min, float max) { throw new NotImplementedException("issue 3"); }
	}

	public sealed class Debug
	{
		public static void Log(object message) { throw new NotImplementedException("issue 3"); }
		public static void LogError(object message) { throw new NotImplementedException("issue 3"); }
	}

	public sealed class GUI
	{
		public static Color color { get; set; }
		public static void DrawTexture(Rect position, Texture image) { throw new NotImplementedException("issue 3"); }
	}

	public sealed class SystemInfo
	{
		public static string operatingSystem { get; set; }
		public static string deviceModel { get; set; }
		public static string deviceName { get; set; }
		public static DeviceType deviceType { get; set; }
		public static string deviceUniqueIdentifier { get; set; }
		public static int graphicsMemorySize { get; set; }
		public static int systemMemorySize { get; set; }
		public static int maxTextureSize { get; set; }
	}

	public enum DeviceType {  }

}
