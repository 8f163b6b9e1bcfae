/// <summary>
/// Holds one string setting, StoreKey, with no checks on it.
/// </summary>
public class GooglePaymentConfig
{
	public string StoreKey { get; set; }
}

