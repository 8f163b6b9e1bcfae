/*
 * Pins Util.CreditFormat output for a million-scale value, a grouped plain number and the double
 * extension form.
 */
using Xunit;

public class UtilTests
{
	[Fact]
	public void CreditFormatScalesUnitsBeforeTheDecimalsRule()
	{
		Assert.Equal("2.50M", Util.CreditFormat(2500000, false, true, Util.DecimalFormat.OptionalDecimals));
		Assert.Equal("2,500", Util.CreditFormat(2500, false, false, Util.DecimalFormat.OptionalDecimals));
		// 2600 reads as 2.6K, which NoDecimals rounds to 3K.
		Assert.Equal("3K", 2600d.CreditFormat(true, false, Util.DecimalFormat.NoDecimals));
	}
}
