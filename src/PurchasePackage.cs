/// <summary>
/// Holds plain data for one credits package: the store product name, the credits before and after
/// the bonus, the bonus percentage, the cost (which its users divide by 100), win points, a row
/// index and an experiment variant.
/// </summary>
public class PurchasePackage
{
    /// <summary>
    /// Argument order differs from the property order: baseAmount comes before amount and
    /// percentage, and experiment defaults to 0.
    /// </summary>
    public PurchasePackage(string product, float baseAmount, float amount, float percentage, float cost, int bIndex, double wp, int experiment = 0)
    {
        this.ButtonIndex = bIndex;
        this.ProductName = product;
        this.Amount = amount;
        this.BaseAmount = baseAmount;
        this.Cost = cost;
        this.WinPoints = wp;
        this.Percentage = percentage;
        this.ExperimentVariant = experiment;
    }
    public int ButtonIndex
    {
        get;
        set;
    }

    public float Amount
    {
        get;
        set;
    }

    public float BaseAmount
    {
        get;
        set;
    }
    public float Percentage
    {
        get;
        set;
    }

    public float Cost
    {
        get;
        set;
    }

    public string ProductName
    {
        get;
        set;
    }

    public double WinPoints
    {
        get;
        set;
    }

    public int ExperimentVariant
    {
        get;
        set;
    }
}
