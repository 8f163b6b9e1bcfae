using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class DealNoDealConfig
	{
		public DealNoDealConfig(Stream stream) { }
		public string Name { get; set; }
		public int NumPicks { get; set; }
	}

}
