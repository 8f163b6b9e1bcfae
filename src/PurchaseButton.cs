/*
 * Represents one selectable package row in the purchase dialog. Setup fills its four text meshes
 * and stores the product ID, and a tap raises OnSelected with that ID. The owner answers by
 * setting Selected, which swaps the bar and checkbox sprites and recolours the cost text. The row
 * never selects itself; its selection state is driven entirely from outside.
 */
using UnityEngine;

public class PurchaseButton : MonoBehaviour
{
    public event System.Action<string> OnSelected;


    public tk2dSprite Bar;
    public tk2dSprite Checkbox;

    public tk2dTextMesh Base;
    public tk2dTextMesh Percentage;
    public tk2dTextMesh Final;
    public tk2dTextMesh Cost;

    public string ID;

    // Use this for initialization
    void Start()
    {
        // Needs a tk2dUIItem on the same GameObject; without one, GetComponent returns null and
        // this line throws.
        this.GetComponent<tk2dUIItem>().OnClick += new System.Action(PurchaseButton_OnClick);
    }

    private void PurchaseButton_OnClick()
    {
        if (this.OnSelected != null)
        {
            this.OnSelected(ID);
        }
    }
    
    private bool selected;
    /// <summary>
    /// The setter only restyles and raises no event, so the owner can set it on every row in a loop
    /// without feedback.
    /// </summary>
    public bool Selected
    {
        get { return this.selected; }
        set
        {
            this.selected = value;

            if (this.selected)
            {
                this.Bar.SetSprite("buy_bar_select");
                this.Checkbox.SetSprite("buy_check_yes");
                // The selected and unselected rows differ in cost-text colour as well as in
                // sprites.
                this.Cost.color = new Color(0.015f, 0.275f, 0.024f);
            }
            else
            {
                this.Bar.SetSprite("buy_bar_unselect");
                this.Checkbox.SetSprite("buy_check_no");
                this.Cost.color = new Color(0.43f, 0.184f, 0.03f);
            }
        }
    }

    public void Setup(string id, float baseAmount, float percent, float final, float cost, bool startSelected)
    {
        this.Base.text = Util.CreditFormat(baseAmount, false, false, Util.DecimalFormat.NoDecimals);
        this.Percentage.text = Util.CreditFormat(percent, false, false, Util.DecimalFormat.NoDecimals) + "% FREE";
        this.Final.text = Util.CreditFormat(final, false, false, Util.DecimalFormat.NoDecimals);
        // cost is in cents, so 499 becomes 4.99 and is shown with decimals after a dollar sign;
        // the credit figures are shown without decimals.
        this.Cost.text = "$" + Util.CreditFormat(cost/100.0d, false, false, Util.DecimalFormat.ShowDecimals);

        // Commit pushes the new text into each tk2d mesh; without it, the label keeps showing its
        // old text.
        this.Base.Commit();
        this.Percentage.Commit();
        this.Final.Commit();
        this.Cost.Commit();
        

        this.ID = id;
        // Assigned last, so the selection styling is applied once the labels are filled.
        this.Selected = startSelected;
    }
}
