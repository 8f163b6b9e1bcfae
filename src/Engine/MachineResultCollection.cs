using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class MachineResultCollection
	{
		public void ReadFromFile(Stream stream) { throw new NotImplementedException("issue 5"); }
	}

}
