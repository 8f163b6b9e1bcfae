using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class Resource
	{
		public string Name { get; set; }
		public double Count { get; set; }
	}

}
