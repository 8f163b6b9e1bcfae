/*
 * One paytable row; SlotConfig sets Image to empty, never null.
 */
namespace Engine
{
	public class PaytableEntry
	{
		public string Type { get; set; }
		public string Text { get; set; }
		public string Image { get; set; }
		public Symbol Symbol { get; set; }
	}

}
