using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class UserMod
	{
		public UserMod(Stream stream) { }
		public string Version { get; set; }
		public string Message { get; set; }
		public bool TryExecuteMod(User user) { throw new NotImplementedException("issue 4"); }
	}

}
