using System;
using System.Collections.Generic;
using System.IO;
using Engine;
using UnityEngine;
using Xunit;

public class ServicesTests : IDisposable
{
	public ServicesTests()
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "slots-services-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(EngineHost.PersistentDataPath);
		if (!GameConfig.Instance.Loaded)
		{
			GameConfig.Instance.LoadConfig(new MemoryStream((Resources.Load("Game") as TextAsset).bytes));
		}
		UserManager.Instance.NewUser();
		UserManager.Instance.InitExperiments();
		UserManager.Instance.User.LastBundleConfig = new BundleConfig(new MemoryStream((Resources.Load("Bundles") as TextAsset).bytes));
	}

	public void Dispose()
	{
		Directory.Delete(EngineHost.PersistentDataPath, true);
	}

	static User Player { get { return UserManager.Instance.User; } }

	static GameObject Child(string name, Component parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		return go;
	}

	static T Make<T>(string name, Component parent) where T : Component
	{
		return Child(name, parent).AddComponent<T>();
	}

	// The purchase dialog as its scene sets it up: three package buttons, buy and close, the waiting dialog.
	static PurchaseDialog BuildPurchaseDialog()
	{
		PurchaseDialog dialog = Make<PurchaseDialog>("PurchaseDialog", null);
		dialog.Content = Child("Content", dialog);
		dialog.Buttons = new PurchaseButton[3];
		for (int i = 0; i < dialog.Buttons.Length; i++)
		{
			PurchaseButton button = Make<PurchaseButton>("Package" + i, dialog.Content.transform);
			button.gameObject.AddComponent<tk2dUIItem>();
			button.Bar = Make<tk2dSprite>("Bar", button);
			button.Checkbox = Make<tk2dSprite>("Checkbox", button);
			button.Base = Make<tk2dTextMesh>("Base", button);
			button.Percentage = Make<tk2dTextMesh>("Percentage", button);
			button.Final = Make<tk2dTextMesh>("Final", button);
			button.Cost = Make<tk2dTextMesh>("Cost", button);
			dialog.Buttons[i] = button;
		}
		dialog.CloseButton = Make<tk2dUIItem>("Close", dialog.Content.transform);
		dialog.BuyButton = Make<tk2dUIItem>("Buy", dialog.Content.transform);
		dialog.WaitingDialog = Child("Waiting", dialog);
		dialog.CloseWaitingDialogButton = Make<tk2dUIItem>("OK", dialog.WaitingDialog.transform);
		dialog.CustomerSupportButton = Make<tk2dUIItem>("Support", dialog.WaitingDialog.transform);
		dialog.WaitingDialogText = Make<tk2dTextMesh>("Text", dialog.WaitingDialog.transform);
		EngineHost.Step();
		dialog.Open("test");
		return dialog;
	}

	[Fact]
	public void UnpaidPurchaseGrantsNothingShowsTheFailureThenOffersSupportMail()
	{
		PurchaseDialog dialog = BuildPurchaseDialog();
		double credits = Player.Credits;

		dialog.BuyButton.SimulateClick();
		Assert.True(dialog.WaitingDialog.activeSelf);
		Assert.Equal("Waiting for purchase data...", dialog.WaitingDialogText.text);
		EngineHost.RunFor(1.1f);

		Assert.Equal(credits, Player.Credits);
		Assert.StartsWith("We were unable to process your order", dialog.WaitingDialogText.text);
		Assert.False(dialog.CustomerSupportButton.gameObject.activeSelf);

		// A second failure within six hours offers customer support, which opens a mail.
		dialog.BuyButton.SimulateClick();
		EngineHost.RunFor(1.1f);
		Assert.Equal(credits, Player.Credits);
		Assert.Equal(2, Player.GetResource("FailedPurchases").Count);
		List<string> output = new List<string>();
		Action<string> record = line => output.Add(line);
		EngineHost.Output += record;
		try
		{
			dialog.CustomerSupportButton.SimulateClick();
		}
		finally
		{
			EngineHost.Output -= record;
		}
		Assert.Contains(output, line => line.StartsWith("OpenURL mailto:") && line.Contains("PaymentFailure"));
	}

	[Fact]
	public void PurchaseATestMarksPaidGrantsThePackageCredits()
	{
		PurchaseDialog dialog = BuildPurchaseDialog();
		string selected = dialog.Buttons[2].ID;
		PurchasePackage package = PlatformConstants.PurchasePackages.Find(p => p.ProductName == selected);
		double credits = Player.Credits;

		IAP.PayNextPurchaseForTests();
		dialog.BuyButton.SimulateClick();
		EngineHost.RunFor(1.1f);

		Assert.Equal(credits + package.Amount, Player.Credits);
		Assert.Equal("Purchase Successful! Press OK to continue.", dialog.WaitingDialogText.text);
	}
}
