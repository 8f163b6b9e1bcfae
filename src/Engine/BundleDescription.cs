using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class BundleDescription
	{
		public string Name { get; set; }
		public string LoadType { get; set; }
		public int Level { get; set; }
	}

}
