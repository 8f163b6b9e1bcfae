using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine.Config
{
	public class Achievement : global::Achievement
	{
		public string Id { get; set; }
	}

}
