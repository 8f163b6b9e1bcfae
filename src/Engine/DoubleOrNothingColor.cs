using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public enum DoubleOrNothingColor { None, Black, Red }

}
