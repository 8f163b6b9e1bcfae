using System.Collections.Generic;

public class ConstantsEx
{
	/// <summary>
	/// The packages of an experiment variant in button order; variant 0's when the variant has
	/// none.
	/// </summary>
	public static List<PurchasePackage> GetPackagesWithExperimentVariant(List<PurchasePackage> packages, int experiment)
	{
		List<PurchasePackage> variant = packages.FindAll(p => p.ExperimentVariant == experiment);
		if (variant.Count == 0)
		{
			variant = packages.FindAll(p => p.ExperimentVariant == 0);
		}
		variant.Sort((a, b) => a.ButtonIndex.CompareTo(b.ButtonIndex));
		return variant;
	}
}
