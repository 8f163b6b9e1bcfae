// Stand-in for the Parse SDK: there is no current user.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Parse
{
	public class ParseUser
	{
		public static ParseUser CurrentUser { get; set; }
		public string ObjectId { get; set; }
	}

}
