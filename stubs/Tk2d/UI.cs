// Stand-in for 2D Toolkit (tk2d) UI: items raising click events, toggles, progress bars, scroll areas, UI manager and camera.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName, SendMessageOnDownMethodName, SendMessageOnUpMethodName;
	public event Action OnClick;

	// Host-facing: a press and release on this item (nothing happens while it is inactive). The
	// scripts listen only to OnClick; down and up reach the scene's SendMessage targets.
	public void SimulateClick()
	{
		if (!Live) return;
		SimulateDown();
		SimulateUp();
		if (Live) Raise(OnClick, SendMessageOnClickMethodName);
	}

	public void SimulateDown()
	{
		if (Live) Raise(null, SendMessageOnDownMethodName);
	}

	public void SimulateUp()
	{
		if (Live) Raise(null, SendMessageOnUpMethodName);
	}

	bool Live { get { return this != null && gameObject.activeInHierarchy; } }

	void Raise(Action handlers, string method)
	{
		if (handlers != null) EngineHost.Guard(handlers);
		if (sendMessageTarget != null && !string.IsNullOrEmpty(method))
			sendMessageTarget.transform.SendMessage(method, this, SendMessageOptions.RequireReceiver);
	}
}

public class tk2dUIToggleButton : MonoBehaviour
{
	public bool IsOn { get; }
	public event Action<tk2dUIToggleButton> OnToggle;
}

public class tk2dUIProgressBar : MonoBehaviour
{
	float value;
	public float Value { get { return value; } set { this.value = Math.Clamp(value, 0f, 1f); } }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	float contentLength;
	public float ContentLength { get { return contentLength; } set { contentLength = value; } }

	// Down to the lowest child of the content (children hang below the top at negative y; art is
	// blank, so each child counts 100 units high).
	public float MeasureContentLength()
	{
		float length = 0;
		for (int i = 0; contentContainer != null && i < contentContainer.transform.childCount; i++)
			length = Math.Max(length, 100 - contentContainer.transform.GetChild(i).localPosition.y);
		return length;
	}

	public void SetScrollPercentWithoutEvent(float newScrollPercent) { }
}

public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager instance;
	Camera uiCamera;

	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null) instance = (tk2dUIManager)FindObjectOfType(typeof(tk2dUIManager)) ?? new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
			return instance;
		}
	}

	public Camera UICamera { get { return uiCamera; } set { uiCamera = value; } }
}

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	static tk2dCamera instance;

	public static tk2dCamera Instance
	{
		get
		{
			if (instance == null) instance = (tk2dCamera)FindObjectOfType(typeof(tk2dCamera)) ?? new GameObject("tk2dCamera").AddComponent<tk2dCamera>();
			return instance;
		}
	}
}
