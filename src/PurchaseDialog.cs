/*
 * Runs the in-app purchase flow for a credits store. Open prepares the package rows, a row tap
 * records selectedPackage, and Buy calls Purchase, which shows a waiting panel and starts the
 * store purchase with ProductRetryableConsumed as its callback. A successful consume credits the
 * user, logs stats, saves and shows a success message whose OK button raises OnPurchaseComplete
 * and closes the store. A failure shows one of two error messages, while a user cancel just hides
 * the panel. Separately, Google's verification event takes the product queued by Purchase and
 * posts the receipt to a validation endpoint, recording only the outcome in stats.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Handle all IAP purchase and valiation interactions.
/// </summary>
public class PurchaseDialog : MonoBehaviour
{
    public event EventHandler OnPurchaseComplete;
    public event EventHandler OnClose;


    public PurchaseButton[] Buttons;
    public tk2dUIItem CloseButton;
    public tk2dUIItem BuyButton;

    public GameObject WaitingDialog;
    public tk2dUIItem CloseWaitingDialogButton;
    public tk2dUIItem CustomerSupportButton;
    public tk2dTextMesh WaitingDialogText;

    public GameObject Content;

    /// <summary>
    /// Product name of the highlighted row. It starts as the third package and is what Buy and the
    /// support email use.
    /// </summary>
    private string selectedPackage;
    /// <summary>
    /// Filled once by Init from the platform list, adjusted for the user's Packages experiment.
    /// Every lookup below falls back to its first entry when a name is not found.
    /// </summary>
    private List<PurchasePackage> Packages;

    /// <summary>
    /// Guards Init so that the rows are set up and the OnSelected handlers attached only once.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// Set when the last attempt ended in a user cancel; Close reads it to decide whether to fire
    /// the abandon-purchase ad hook.
    /// </summary>
    private bool LastPurchaseCanceled;
    /// <summary>
    /// Decides what the shared panel's close button does: true after the success message, false
    /// after an error message.
    /// </summary>
    private bool successfulPurchase;

    //Temp store of products awaiting verification.
    private Queue<string> ProductsToVerify;
    /// <summary>
    /// Caller-supplied label from Open, sent with the purchase-success stats event.
    /// </summary>
    private string Source;
    /// <summary>
    /// Set by Open. In sale mode the package rows are hidden, and both a cancel and an error close
    /// also close the whole store.
    /// </summary>
    private bool SaleMode=false;

    // Use this for initialization
	void Start ()
    {
        // Buttons are wired once here. The verification subscription made below is removed again
        // in OnDestroy.
        CloseButton.OnClick += this.CloseButton_OnClick;
        BuyButton.OnClick += this.BuyButton_OnClick;
        CloseWaitingDialogButton.OnClick += this.WaitingDialogClose;
        CustomerSupportButton.OnClick += this.CustomerSupportButton_OnClick;
        ProductsToVerify = new Queue<string>();

        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += GoogleIABManager_purchaseCompleteAwaitingVerificationEvent;
	}
    public void Init()
    {
        if (!this.initialized)
        {

            // Init must run before anything reads Packages, which is why Open and
            // ConsumeLeftoverItems call it first.
            this.Packages = ConstantsEx.GetPackagesWithExperimentVariant(PlatformConstants.PurchasePackages, UserManager.Instance.GetExperiment("Packages"));
            // Requires at least three packages, because the third one is preselected.
            this.selectedPackage = this.Packages[2].ProductName;

            // Rows pair with packages by index, so Buttons must not outnumber Packages; only the
            // row whose product matches selectedPackage starts selected.
            for (int i = 0; i < this.Buttons.Length; i++)
            {
                Buttons[i].Setup(
                    this.Packages[i].ProductName,
                    this.Packages[i].BaseAmount,
                    this.Packages[i].Percentage,
                    this.Packages[i].Amount,
                    this.Packages[i].Cost,
                    this.Packages[i].ProductName == this.selectedPackage);

                this.Buttons[i].OnSelected += this.PurchaseDialog_OnSelected;
            }

            this.initialized = true;
        }
    }


    private void CustomerSupportButton_OnClick()
    {
        try
        {
            // If building the payload with the time-zone name throws, the same support email is
            // sent again with an empty time zone.
            UserManager.Instance.InvokeSupportEmail("PaymentFailure", new PurchaseFailedPayload() { PackageName = this.selectedPackage, PurchaseTime = DateTime.UtcNow, TimeZone = TimeZone.CurrentTimeZone.StandardName });
        }
        catch (Exception)
        {
            UserManager.Instance.InvokeSupportEmail("PaymentFailure", new PurchaseFailedPayload() { PackageName = this.selectedPackage, PurchaseTime = DateTime.UtcNow, TimeZone = string.Empty });
        }
    }

    private void BuyButton_OnClick()
    {
        this.Purchase(this.selectedPackage);
    }

    private void PurchaseDialog_OnSelected(string packageName)
    {
        // Works like a radio button: only the row whose ID matches is selected and every other row
        // is cleared. An unknown name clears all rows but is still stored.
        for (int i = 0; i < this.Buttons.Length; i++)
        {
            if (this.Buttons[i].ID == packageName)
            {
                this.Buttons[i].Selected = true;
            }
            else
            {
                this.Buttons[i].Selected = false;
            }
        }

        this.selectedPackage = packageName;
    }

    void OnDestroy()
    {
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= GoogleIABManager_purchaseCompleteAwaitingVerificationEvent;
    }

    private void CloseButton_OnClick()
    {
        this.Close();
    }

    public void Purchase(string id)
    {
        // Reset on each attempt so that an earlier cancel does not fire the abandon ad hook after
        // a later purchase.
        LastPurchaseCanceled = false;
        // An ID that is not in Packages falls back to the first package, so Buy always buys
        // something.
        PurchasePackage pkg = Packages.Find((PurchasePackage p) => { return p.ProductName == id; });
        if (pkg == null)
            pkg = Packages[0];

        StatsManager.Instance.LogEvent("buyPageClickPackage", new Dictionary<string, object>() {
                        { "packageID", pkg.ProductName },
                        { "credits", pkg.Amount.ToString() },
                        { "price", pkg.Cost.ToString() },
                        { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() }
        });

        // The waiting panel starts its 10-second timeout before the store is asked to purchase.
        ShowWaitingDialog();
        IAP.purchaseConsumableProduct(pkg.ProductName, ProductRetryableConsumed);

        // Queued so that the verification event, when it arrives, can be matched to products in
        // the order they were bought.
        this.ProductsToVerify.Enqueue(pkg.ProductName);
    }

    private void OnFacebookPurchaseResponse(FBResult result)
    {
        Debug.Log("Facebook Purchase: " + result.Text);

        // Success is decided by the word "completed" appearing in the response text. On success, a
        // Real verification is tracked for the selected package.
        bool facebookSucceeded = result.Text.Contains("completed");

        this.ProductConsumed(facebookSucceeded, this.selectedPackage, result.Error);
        if (facebookSucceeded)
        {
            PurchasePackage pkg = Packages.Find((PurchasePackage p) => { return p.ProductName == selectedPackage; });
            if (pkg == null)
                pkg = Packages[0];
            StatsManager.Instance.TrackPurchaseVerification(
                    pkg.Amount,
                    pkg.Cost,
                    PurchaseVerificationResult.Real,
                    this.SaleMode);
        }
    }

    //This method is called for REAL by iAP after the game "consumes" the item
    public void ProductConsumed(bool success, string packageName, string error)
    {
        // A packageName that is not in Packages falls back to the first package, so an
        // unrecognised product still grants that package's amounts.
        PurchasePackage pkg = Packages.Find((PurchasePackage p) => { return p.ProductName == packageName; });
        if (pkg == null)
            pkg = Packages[0];

        if (success)
        {
            Debug.Log(packageName + " Consumed");

            // Grants Amount credits and WinPoints and then logs. Cost is in cents, so a cost of
            // 499 adds 4.99 to TotalSpend.
            UserManager.Instance.User.UpdateResource(new Engine.Resource() { Name = "Credits", Count = pkg.Amount });
            UserManager.Instance.User.GrantWinPoints(pkg.WinPoints);
            this.LogSuccessfulPurchase(pkg.ProductName, pkg.Cost, pkg.Amount);
            UserManager.Instance.User.GetResource("TotalSpend").Count += (pkg.Cost / 100.0);
            // Saved right away so the granted credits persist before the user dismisses the
            // success message.
            UserManager.Instance.Save(true);
            this.ShowSuccessDialog();
        }
        else
        {
            Debug.LogError("Purchase Failure: package - " + packageName + " | error - " + error);
        }
    }

    /// <summary>
    /// Callback handed to the store for a purchase. Success goes straight to ProductConsumed; a
    /// failure is split by its error text into a user cancel or a real failure, and both then
    /// consume any items the store still holds.
    /// </summary>
    public void ProductRetryableConsumed(bool success, string packageName, string error)
    {
        if (success == true)
        {
            this.ProductConsumed(success, packageName, error);
        }
        else
        {
            Debug.Log("Purchase error " + packageName + ":" + error);

            //Identify user cancellation conditions here
            if (error.Contains("User canceled") == false)
            {
                Debug.LogError("Purchase Failure: package - " + packageName + " | error - " + error);

                DateTime? date = UserManager.Instance.User.GetDate("PurchaseError");
                // A failure more than 6 hours after the previous one gets the plain error message,
                // and a repeat within 6 hours gets the variant with a support button. For example,
                // a failure 2 hours after the last shows ShowErrorDialog2. Both paths restamp the
                // date, so failures that keep coming within 6 hours keep showing the support
                // variant.
                if (!date.HasValue || (DateTime.UtcNow - date.Value).TotalHours > 6)
                {
                    this.ShowErrorDialog();
                    UserManager.Instance.User.SetDate("PurchaseError", DateTime.UtcNow);
                }
                else
                {
                    this.ShowErrorDialog2();
                    UserManager.Instance.User.SetDate("PurchaseError", DateTime.UtcNow);
                }
                // The counter is bumped before the event is logged, so failedTransactionNumber
                // includes this failure.
                UserManager.Instance.User.GetResource("FailedPurchases").Count++;
                StatsManager.Instance.LogEvent("purchaseFailDialogView", new Dictionary<string, object>()
                            {
                                { "userID", UserManager.Instance.User.UserID },
                                { "timeSinceLastTransaction", UserManager.Instance.User.Stats.LastPurchase == null ? "null" : (DateTime.UtcNow - UserManager.Instance.User.Stats.LastPurchase.Value).TotalDays.ToString() },
                                { "pastSuccesfulTransactions", UserManager.Instance.User.Stats.TotalTransactions.ToString() },
                                { "failedTransactionNumber", UserManager.Instance.User.GetResource("FailedPurchases").Count.ToString() },
                                { "totalSpend", UserManager.Instance.User.GetResource("TotalSpend").Count.ToString() }
                            });
            }
            else
            {
                // A cancel only hides the waiting panel and remembers the cancel for Close.
                HideDialog();
                LastPurchaseCanceled = true;
                //close out sale dialogue
                if (SaleMode)
                {
                    Close();
                }
            }
            // Runs after both kinds of failure, so products the store still holds are consumed and
            // credited through ProductConsumed.
            ConsumeLeftoverItems();
        }
    }

    /// <summary>
    /// Calls Init first because ProductConsumed looks up Packages. Each owned item is then
    /// consumed, and ProductConsumed credits it, falling back to the first package for unknown
    /// product IDs.
    /// </summary>
    public void ConsumeLeftoverItems()
    {
        this.Init();

        List<GooglePurchase> ownedItems = IAP.androidPurchasedItems;

        foreach (GooglePurchase item in ownedItems)
        {
            string product = item.productId;

            IAP.consumeProduct(product, this.ProductConsumed);
        }
    }

    public void HideDialog()
    {
        this.WaitingDialog.SetActive(false);
        // Cancels the pending timeout so that a panel which has already been dismissed is not
        // reopened as an error.
        this.CancelInvoke("WaitingDialogTimeout");
    }

    /// <summary>
    /// Runs by name through Invoke when ShowWaitingDialog's 10 seconds pass without a hide, success
    /// or error cancelling it.
    /// </summary>
    public void WaitingDialogTimeout()
    {
        this.ShowErrorDialog();
    }


    /// <summary>
    /// In the waiting state both buttons are hidden, so the panel can only be left through a store
    /// result or the timeout.
    /// </summary>
    public void ShowWaitingDialog()
    {
        this.WaitingDialog.SetActive(true);
        this.WaitingDialogText.text = "Waiting for purchase data...";
        this.WaitingDialogText.Commit();
        this.CloseWaitingDialogButton.gameObject.SetActive(false);
        Vector3 pos = CloseWaitingDialogButton.transform.localPosition;
        
        pos.x = 4.911644f;
        this.CloseWaitingDialogButton.transform.localPosition = pos;

        this.CustomerSupportButton.gameObject.SetActive(false);
        // Invoke finds the method by name, so renaming WaitingDialogTimeout would silently disable
        // the timeout.
        this.Invoke("WaitingDialogTimeout", 10);
    }

    /// <summary>
    /// Message for a first failure: only the close button shows, at its usual position, and
    /// successfulPurchase is cleared so that closing does not pay out.
    /// </summary>
    public void ShowErrorDialog()
    {
        this.WaitingDialog.SetActive(true);
        this.WaitingDialogText.text = "We were unable to process your order at this time. Please select a different payment method or try again in 30 minutes.";
        this.WaitingDialogText.Commit();
        this.successfulPurchase = false;
        this.CloseWaitingDialogButton.gameObject.SetActive(true);
        Vector3 pos = CloseWaitingDialogButton.transform.localPosition;

        pos.x = 4.911644f;
        this.CloseWaitingDialogButton.transform.localPosition = pos;
 
        this.CustomerSupportButton.gameObject.SetActive(false);

        this.CancelInvoke("WaitingDialogTimeout");
    }

    /// <summary>
    /// Message for a repeat failure: the close button moves left to make room for the support
    /// button, which is now shown.
    /// </summary>
    public void ShowErrorDialog2()
    {
        this.WaitingDialog.SetActive(true);
        this.WaitingDialogText.text = "We were unable to process your order at this time. Please select a different payment method or try again in 30 minutes. For additional support, please contact customer service.";
        this.WaitingDialogText.Commit();
        this.successfulPurchase = false;
        this.CloseWaitingDialogButton.gameObject.SetActive(true);
        Vector3 pos = CloseWaitingDialogButton.transform.localPosition;

        pos.x = 2.383017f;
        this.CloseWaitingDialogButton.transform.localPosition = pos;

        this.CustomerSupportButton.gameObject.SetActive(true);
        
        this.CancelInvoke("WaitingDialogTimeout");
    }

    /// <summary>
    /// Reactivates Content so the message is visible, and sets successfulPurchase so the close
    /// button pays out.
    /// </summary>
    public void ShowSuccessDialog()
    {
        this.Content.SetActive(true);
        this.WaitingDialog.SetActive(true);
        this.WaitingDialogText.text = "Purchase Successful! Press OK to continue.";
        this.WaitingDialogText.Commit();
        this.successfulPurchase = true;
        this.CloseWaitingDialogButton.gameObject.SetActive(true);

        Vector3 pos = CloseWaitingDialogButton.transform.localPosition;

        pos.x = 4.911644f;
        this.CloseWaitingDialogButton.transform.localPosition = pos;
        this.CustomerSupportButton.gameObject.SetActive(false);

        this.CancelInvoke("WaitingDialogTimeout");
    }

    /// <summary>
    /// Close-button handler for the shared panel. After a success it plays the two reward sounds,
    /// raises OnPurchaseComplete and closes the store; after an error it closes the store only in
    /// sale mode. The panel is hidden in every case.
    /// </summary>
    private void WaitingDialogClose()
    {
        if (this.successfulPurchase)
        {
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/PayoutSound") as AudioClip);
            if (this.OnPurchaseComplete != null)
            {
                this.OnPurchaseComplete(this, EventArgs.Empty);
            }
            this.Close();
        }
        else
        {
            if (SaleMode) this.Close();
        }

        this.HideDialog();
    }

    #region Android Receipt verification
    /// <summary>
    /// Each Google verification event takes the oldest product queued by Purchase; an event that
    /// arrives with nothing queued is ignored.
    /// </summary>
    void GoogleIABManager_purchaseCompleteAwaitingVerificationEvent(string data, string signature)
    {
        if (this.ProductsToVerify != null && this.ProductsToVerify.Count > 0)
        {
            StartCoroutine(VerifyAndroidPurchase(data, signature,this.ProductsToVerify.Dequeue()));
        }
    }

    /// <summary>
    /// Posts data, signature, product and the app prefix to the validation endpoint. When the
    /// response is back, a transport error records Unknown, a body that differs from the product ID
    /// records Fake, and an exact match records Real with the sale flag. The result is only
    /// reported to StatsManager and grants nothing.
    /// </summary>
    IEnumerator VerifyAndroidPurchase(string data, string signature, string product)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("data", data);
        formData.AddField("signature", signature);
        formData.AddField("product", product);
        formData.AddField("app", PlatformConstants.APP_PREFIX);

        WWW verificationEndpoint = new WWW("http://payments.slots-studio.example/androidReceiptValidator.php", formData);
        yield return verificationEndpoint;
        
         // Looked up after the request returns; an unknown product falls back to the first package
         // for the amounts that are tracked.
         PurchasePackage pkg = Packages.Find((PurchasePackage p) => { return p.ProductName == product; });
         if (pkg == null)
             pkg = Packages[0];
        if (!string.IsNullOrEmpty(verificationEndpoint.error))
        {
            
            StatsManager.Instance.TrackPurchaseVerification(
                    pkg.Amount,
                    pkg.Cost,
                    PurchaseVerificationResult.Unknown, 
                    false);
            
        }
        else if (verificationEndpoint.text != product)
        {      
            StatsManager.Instance.TrackPurchaseVerification(
                    pkg.Amount,
                    pkg.Cost,
                    PurchaseVerificationResult.Fake, 
                    false);
        }
        else
        {
            StatsManager.Instance.TrackPurchaseVerification(
                    pkg.Amount,
                    pkg.Cost,
                    PurchaseVerificationResult.Real,
                    this.SaleMode);
        }
    }
    /// <summary>
    /// Performs the same check for an iOS receipt against the iTunes validator endpoint, with the
    /// same mapping of results.
    /// </summary>
    IEnumerator VerifyiOSPurchase(string receipt, string product)
    {
        WWWForm formData = new WWWForm();
        formData.AddField("receipt", receipt);
        formData.AddField("product", product);
        formData.AddField("app", PlatformConstants.APP_PREFIX);
        
        WWW verificationEndpoint = new WWW("http://payments.slots-studio.example/itunesReceiptValidator.php", formData);
        yield return verificationEndpoint;

        PurchasePackage pkg = Packages.Find((PurchasePackage p) => { return p.ProductName == product; });
        if (pkg == null)
            pkg = Packages[0];

        if (!string.IsNullOrEmpty(verificationEndpoint.error))
        {
            StatsManager.Instance.TrackPurchaseVerification(
                    pkg.Amount,
                    pkg.Cost,
                    PurchaseVerificationResult.Unknown, 
                    false);
        }
        else if (verificationEndpoint.text != product)
        {
            StatsManager.Instance.TrackPurchaseVerification(
                    pkg.Amount,
                    pkg.Cost,
                    PurchaseVerificationResult.Fake, 
                    false);
        }
        else
        {
            StatsManager.Instance.TrackPurchaseVerification(
                    pkg.Amount,
                    pkg.Cost,
                    PurchaseVerificationResult.Real,
                    this.SaleMode);
        }               
    }
    #endregion
    /// <summary>
    /// Receives the raw Cost in cents, unlike TotalSpend, which ProductConsumed divides by 100. The
    /// credits are also recorded as a purchase inflow in the user's stats.
    /// </summary>
    public void LogSuccessfulPurchase(string packageName, double cost, double amount)
    {
        StatsManager.Instance.TrackPurchase(amount, cost);
        StatsManager.Instance.LogEvent("buyPagePurchaseSuccess", new Dictionary<string, object>()
            {
                { "packageID", packageName },
                { "credits", amount.ToString() },
                { "price", cost.ToString() },
                { "source", this.Source },
                { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() }
            }, false, 0L, false, 0d, StatTarget.All);
        UserManager.Instance.User.Stats.TrackInflow("purchase", amount);
    }

    /// <summary>
    /// Init runs on every open but only does work the first time. The waiting panel is hidden and
    /// the cancel flag cleared so that each visit starts clean.
    /// </summary>
    public void Open(string source, bool saleMode = false)
    {
        Init();
        LastPurchaseCanceled = false;
        HideDialog();
        Content.SetActive(true);
        this.SaleMode = saleMode;
        this.Source = source;
        StatsManager.Instance.LogEvent("buyPageView", new Dictionary<string, object>()
                    {
                        { "source", source },
                        { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() }
                    });

        // In sale mode all package rows are hidden, and Buy still purchases the current
        // selectedPackage.
        if (this.SaleMode == true)
        {
            //if Sale Mode, hide all buttons.
            foreach (PurchaseButton button in this.Buttons)
            {
                button.gameObject.SetActive(false);
            }
        }
        else
        {
            foreach (PurchaseButton button in this.Buttons)
            {
                button.gameObject.SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// Hides the store and raises OnClose. The abandon-purchase ad hook fires only when the last
    /// attempt was cancelled outside sale mode.
    /// </summary>
    public void Close()
    {
        Content.SetActive(false);

        if (OnClose != null)
        {
            OnClose(this, EventArgs.Empty);
        }
       
        if (LastPurchaseCanceled && !SaleMode)
        {
            AdManager.Instance.TriggerAdHook("sale_after_abandon_purchase");
        }
    }

}
