using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class BuffManager
	{
		public List<Buff> ActiveBuffs { get; set; }
		public List<Buff> GetValidActiveBuffs(string machineName, string betResource) { throw new NotImplementedException("issue 5"); }
		public void ClearBuffs(string machineName, string betResource) { throw new NotImplementedException("issue 5"); }
		public void BuildBuffForMultiplierFreespins(string machineName, out string pickedValue, out List<string> unpickedValues) { throw new NotImplementedException("issue 5"); }
	}

}
