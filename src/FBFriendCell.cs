using UnityEngine;

/// <summary>
/// One selectable friend of the friend picker (MFSDialog).
/// </summary>
public class FBFriendCell : MonoBehaviour
{
	public tk2dUIToggleButton Checkbox;

	public FBUser User { get; private set; }

	public void Populate(FBUser user)
	{
		User = user;
	}
}
