// Billing through the Slot scene: the purchase dialog opened from the menu of Classic.
using System;
using Engine;
using UnityEngine;
using Xunit;

public class ServicesTests : IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor body, so Classic is open before the menu
	/// clicks below.
	/// </summary>
	GameLogic game = Game.Open("Classic");
	PurchaseDialog dialog;

	public ServicesTests()
	{
		Game.Click("UI/HUD/MenuButton");
		Game.Click("UI/MenuDialog/PurchaseButton");
		dialog = game.UI.PurchaseDialog;
	}

	public void Dispose()
	{
		Game.Stop();
	}

	/// <summary>
	/// The property reads the current user on every access, so before and after values reflect live
	/// credits.
	/// </summary>
	static User Player { get { return UserManager.Instance.User; } }

	[Fact]
	public void UnpaidPurchaseGrantsNothingShowsTheFailureThenOffersSupportMail()
	{
		double credits = Player.Credits;

		dialog.BuyButton.SimulateClick();
		Assert.True(dialog.WaitingDialog.activeSelf);
		Assert.Equal("Waiting for purchase data...", dialog.WaitingDialogText.text);
		// About a second lets the purchase attempt resolve, and without a prepaid purchase it
		// fails.
		EngineHost.RunFor(1.1f);

		Assert.Equal(credits, Player.Credits);
		Assert.StartsWith("We were unable to process your order", dialog.WaitingDialogText.text);
		Assert.False(dialog.CustomerSupportButton.gameObject.activeSelf);

		// A second failure within six hours offers customer support, which opens a mail.
		dialog.BuyButton.SimulateClick();
		EngineHost.RunFor(1.1f);
		Assert.Equal(credits, Player.Credits);
		// Both failed attempts are recorded in the FailedPurchases resource, and the second
		// enables support.
		Assert.Equal(2, Player.GetResource("FailedPurchases").Count);
		dialog.CustomerSupportButton.SimulateClick();
		Assert.Contains(Game.Output, line => line.StartsWith("OpenURL mailto:") && line.Contains("PaymentFailure"));
	}

	[Fact]
	public void PurchaseATestMarksPaidGrantsThePackageCredits()
	{
		// The third button's ID is matched against ProductName to get the package's expected
		// credit Amount.
		string selected = dialog.Buttons[2].ID;
		PurchasePackage package = PlatformConstants.PurchasePackages.Find(p => p.ProductName == selected);
		double credits = Player.Credits;

		// This must come before the Buy click so that this purchase counts as paid.
		IAP.PayNextPurchaseForTests();
		dialog.BuyButton.SimulateClick();
		EngineHost.RunFor(1.1f);

		Assert.Equal(credits + package.Amount, Player.Credits);
		Assert.Equal("Purchase Successful! Press OK to continue.", dialog.WaitingDialogText.text);
	}
}
