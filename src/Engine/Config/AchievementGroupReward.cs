using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine.Config
{
	public class AchievementGroupReward
	{
		public string Group { get; set; }
		public string RewardText { get; set; }
	}

}
