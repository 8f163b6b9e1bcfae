// Stand-in for the Trail plug-in: a trail effect that draws nothing.
using UnityEngine;

public class Trail : MonoBehaviour
{
	public Point[] requiredPoints;
	public float lifeTime;
	public bool endEmit;
	public void BuildLine() { }
	public void Die() { Destroy(gameObject); }

	public class Point
	{
		public Point(Vector3 position, Quaternion rotation) { }
	}
}
