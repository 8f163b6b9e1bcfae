// Stand-in for the Facebook Open Graph gift behind OpenGraphGift (filled from FacebookGiftConfig).
public class OpenGraphGift
{
	public string ObjectId { get; set; }
	public string Message { get; set; }
	public string Title { get; set; }
	public string Data { get; set; }
}
