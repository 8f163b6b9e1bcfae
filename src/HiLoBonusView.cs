using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class HiLoBonusView : ScreenBehavior
{
	public event Action OnDisplayCompleted;
	public event Action<HiLoChoice> OnHiLoChoice;
	public void Reset() { throw new NotImplementedException("issue 7"); }
	public void Init(List<double> rewards) { throw new NotImplementedException("issue 7"); }
	public void DisplayValue(int value, bool first, bool success) { throw new NotImplementedException("issue 7"); }
	public void SetButtonState(bool higherEnabled, bool lowerEnabled, bool higherSelected, bool lowerSelected) { throw new NotImplementedException("issue 7"); }
	public void UpdateRewards(int step) { throw new NotImplementedException("issue 7"); }
	public void GameOver(double reward) { throw new NotImplementedException("issue 7"); }
}

