// Stand-in for the Parse SDK: there is no current user.
namespace Parse
{
	public class ParseUser
	{
		public static ParseUser CurrentUser { get { return null; } }
		public string ObjectId { get; private set; }
	}
}
