using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public enum HiLoNextFilter { None, Normal, FinalTwo, Final }

}
