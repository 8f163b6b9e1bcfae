using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public static class ResourceEx
	{
		public static double SumResource(this List<Resource> resources, string name) { throw new NotImplementedException("issue 4"); }
	}

}
