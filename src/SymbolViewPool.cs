using System;
using System.Collections.Generic;

/// <summary>
/// Keeps released reel cells for reuse, and holds the value the Exp symbols show (set from the
/// bet by GameLogic) for every cell to read.
/// </summary>
public class SymbolViewPool
{
	static SymbolViewPool instance;
	public static SymbolViewPool Instance
	{
		get
		{
			if (instance == null)
				instance = new SymbolViewPool();
			return instance;
		}
	}

	readonly List<SymbolView> available = new List<SymbolView>();

	public event Action ExpValueChanged;
	public double ExpValue { get; private set; }

	public void ChangeExpValue(double value)
	{
		ExpValue = value;
		if (ExpValueChanged != null)
			ExpValueChanged();
	}

	/// <summary>
	/// A released view is reused when one is left (views destroyed with their scene are dropped);
	/// otherwise a new one is made from the prefab.
	/// </summary>
	public SymbolView GetSymbolView(SymbolView prefab)
	{
		available.RemoveAll(v => !v);
		if (available.Count == 0)
			return (SymbolView)UnityEngine.Object.Instantiate(prefab);

		SymbolView view = available[available.Count - 1];
		available.RemoveAt(available.Count - 1);
		view.gameObject.SetActive(true);
		return view;
	}

	/// <summary>
	/// The view is hidden and cleared of its swap and grant icon, so it comes back showing only the
	/// symbol it is given next.
	/// </summary>
	public void ReleaseSymbolView(SymbolView view)
	{
		view.SwappedSymbol = null;
		view.ResourceGrantIcon = null;
		view.gameObject.SetActive(false);
		available.Add(view);
	}

	public void FlushAvailable()
	{
		foreach (SymbolView view in available)
		{
			if (view)
				UnityEngine.Object.Destroy(view.gameObject);
		}
		available.Clear();
	}
}
