/*
 * Holds a list of OpenGraphGift entries in its Gifts property.
 */
using System.Collections.Generic;

public class FacebookGiftConfig
{
	public List<OpenGraphGift> Gifts { get; set; }
}

