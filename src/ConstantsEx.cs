using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class ConstantsEx
{
	public static List<PurchasePackage> GetPackagesWithExperimentVariant(List<PurchasePackage> packages, int experiment) { throw new NotImplementedException("issue 4"); }
}

