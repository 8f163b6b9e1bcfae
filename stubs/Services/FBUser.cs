// Stand-in for the Facebook SDK's user behind FBUser (a friend in the picker); with nobody logged in none is made.
public class FBUser
{
	public string Id { get; private set; }
}
