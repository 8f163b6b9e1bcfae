using System.Collections.Generic;

namespace Engine
{
	public static class ResourceEx
	{
		/// <summary>
		/// Adds up the Count of every entry with this name, e.g. all the Credits of a spin.
		/// </summary>
		public static double SumResource(this List<Resource> resources, string name)
		{
			double sum = 0;
			foreach (Resource resource in resources)
			{
				if (resource.Name == name)
				{
					sum += resource.Count;
				}
			}
			return sum;
		}
	}

}
