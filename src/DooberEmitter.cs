using System.Collections;
using UnityEngine;

/// <summary>
/// Sends a stream of doobers (experience diamonds) from this point to Target.
/// </summary>
public class DooberEmitter : MonoBehaviour
{
	public GameObject Target;
	public Doober DooberPrefab;

	/// <summary>
	/// count doobers, interval seconds apart, each first thrown to a random point of spread
	/// (relative to the emitter).
	/// </summary>
	public void Emit(int count, float interval, Rect spread)
	{
		StartCoroutine(EmitDoobers(count, interval, spread));
	}

	IEnumerator EmitDoobers(int count, float interval, Rect spread)
	{
		for (int i = 0; i < count; i++)
		{
			Doober doober = (Doober)Instantiate(DooberPrefab, transform.position, Quaternion.identity);
			doober.UseTarget(Target, spread);
			yield return new WaitForSeconds(interval);
		}
	}
}
