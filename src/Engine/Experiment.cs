using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class Experiment
	{
		public string Name { get; set; }
		public string Type { get; set; }
		public int Value { get; set; }
		public string Salt { get; set; }
	}

}
