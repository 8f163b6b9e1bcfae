/*
 * Builds a scrolling paytable help panel from a slot config and lets its play button raise
 * OnPlayClicked. BuildDialog walks PaytableLayout top to bottom and stacks separators and rows
 * under Content by moving a downward offset. Each row is an instance of the entry prefab with text
 * and a scaled, possibly clipped sprite. Symbol rows get their text from GenerateSymbolText, which
 * lists that symbol's payouts. Finally the scroll length is set from the number of rows.
 */
using System;


using UnityEngine;

using Engine;

public class HelpDialog : MonoBehaviour {
	public LoadingPanelEntry LoadingPanelEntryPrefab;
	public GameObject LoadingPanelSeperatorPrefab;

	public GameObject Content;
	public tk2dUIScrollableArea Scroll;

	public tk2dUIItem PlayButton;

	public event Action OnPlayClicked;

	// Use this for initialization
	void Start () {
		PlayButton.OnClick += PlayButton_OnClick;
	}

	void PlayButton_OnClick() {
		if(OnPlayClicked != null) {
			OnPlayClicked.Invoke();
		}
	}

	/// <summary>
	/// A null layout builds nothing. The offset starts at 70; a separator uses 20 units (10 before
	/// and 10 after it), and each row uses 70.
	/// </summary>
	public void BuildDialog(SlotConfig config, tk2dSpriteCollectionData spriteSource) {
		if(config.PaytableLayout != null) {
			float offset = 70;
			int adds = 0;

			foreach(PaytableEntry entry in config.PaytableLayout) {
				// These are reset on every entry, so a plain image keeps the full clip rect
				// (0,0,1,1).
				float percentTile = 1;
				float bottomPos = 0;
				int index = 1;
				int of = 1;

				switch(entry.Type) {
				case "Seperator":
					offset-=10;
					GameObject sep = Instantiate(LoadingPanelSeperatorPrefab) as GameObject;
					sep.transform.parent = Content.transform;
					sep.transform.localPosition = new Vector3(127,offset,-5);
					offset-=10;
					break;
				case "Text":
					LoadingPanelEntry txt = Instantiate(LoadingPanelEntryPrefab) as LoadingPanelEntry;
					txt.Text.text = entry.Text;
					txt.Text.Commit();
					string displaySprite = entry.Image;
					// An image written as "name:index:of" shows one of `of` equal horizontal
					// bands. For "name:1:3", percentTile is 1/3 and bottomPos is 1-1/3≈0.667, so
					// the clip keeps the top third.
					if(entry.Image.Contains(":")) {
						string[] up = entry.Image.Split(':');
						displaySprite = up[0];
						index = Convert.ToInt32(up[1]);
						of = Convert.ToInt32(up[2]);
						percentTile = 1f / of;
						bottomPos = 1-(percentTile*index);
						txt.Sprite.SetSprite(spriteSource, displaySprite);
						// Moves the sprite so the chosen band's centre sits where the whole
						// sprite's centre was. With a height of 90, of 3 and index 1, y changes by
						// -45+30*0.5 = -30.
						txt.Sprite.transform.localPosition = new Vector3(txt.Sprite.transform.localPosition.x,
						                                                 txt.Sprite.transform.localPosition.y-(txt.Sprite.GetBounds().size.y/2f)+((txt.Sprite.GetBounds().size.y/of)*(index-0.5f)),
						                                                 txt.Sprite.transform.localPosition.z
						);
					}
					else {
						txt.Sprite.SetSprite(spriteSource, displaySprite);
					}

					txt.Sprite.ClipRect = new Rect(0,bottomPos,1,1f*percentTile);

					// Scales the sprite so the larger of its width and its visible band height
					// becomes 7.5000005 units. For example, a width of 10 and a band height of 20
					// give 0.375.
					float pScale = 7.5000005f / txt.Sprite.GetBounds().size.x;
					if((txt.Sprite.GetBounds().size.y * percentTile) > txt.Sprite.GetBounds().size.x) {
						pScale = 7.5000005f / (txt.Sprite.GetBounds().size.y * percentTile);
					}
					txt.Sprite.scale = new Vector3(pScale, pScale,pScale);

					txt.transform.parent = Content.transform;
					txt.transform.localPosition = new Vector3(133,offset,-5);
					offset-=70;
					adds++;
					break;
				case "Symbol":
					LoadingPanelEntry sym = Instantiate(LoadingPanelEntryPrefab) as LoadingPanelEntry;
					sym.Text.text = GenerateSymbolText(entry.Symbol, config);
					sym.Text.Commit();
					// displaySprite is the variable declared in the "Text" section; switch
					// sections share one scope, and it is assigned here before use.
					displaySprite = entry.Image;
					if(entry.Image.Contains(":")) {
						string[] up = entry.Image.Split(':');
						displaySprite = up[0];
						index = Convert.ToInt32(up[1]);
						of = Convert.ToInt32(up[2]);
						percentTile = 1f / of;
						bottomPos = 1-(percentTile*index);
						sym.Sprite.SetSprite(spriteSource, displaySprite);
						sym.Sprite.transform.localPosition = new Vector3(sym.Sprite.transform.localPosition.x,
						                                                 sym.Sprite.transform.localPosition.y-(sym.Sprite.GetBounds().size.y/2f)+((sym.Sprite.GetBounds().size.y/of)*(index-0.5f)),
						                                                 sym.Sprite.transform.localPosition.z
						);
					}
					else {
						sym.Sprite.SetSprite(spriteSource, displaySprite);
					}
					
					sym.Sprite.ClipRect = new Rect(0,bottomPos,1,1f*percentTile);
					
					float sScale = 7.5000005f / sym.Sprite.GetBounds().size.x;
					if((sym.Sprite.GetBounds().size.y * percentTile) > sym.Sprite.GetBounds().size.x) {
						sScale = 7.5000005f / (sym.Sprite.GetBounds().size.y * percentTile);
					}
					sym.Sprite.scale = new Vector3(sScale, sScale, sScale);
					
					sym.transform.parent = Content.transform;
					sym.transform.localPosition = new Vector3(133,offset,-5);
					offset-=70;
					adds++;
					break;
				}
			}

			// Only text and symbol rows count, at 100 each; separators add nothing.
			Scroll.ContentLength = adds*100;						
		}
	}

	/// <summary>
	/// Returns one line per payout of the symbol, in Payouts order, as "count x = amount times
	/// mult". mult falls back to 10 when the config value is 0 or less. For example, Count 3 with
	/// Amount 5 gives "3x = " followed by 50 formatted. A null symbol yields an empty string.
	/// </summary>
	public string GenerateSymbolText(Symbol symbol, SlotConfig slot) {
		if(symbol == null) return string.Empty;

		string text = string.Empty;
		int count = 0;

		double mult = slot.HelpDialogMultiplier;
		if(mult <= 0) mult = 10;
		foreach(Payout p in slot.Payouts) {
			if(p.Symbol == symbol) {
				if(count > 0)
					text += "\n";
				text += p.Count + "x = " + (p.Amount * mult).CreditFormat(false, false, Util.DecimalFormat.OptionalDecimals);
				count++;
			}
		}

		return text;
	}
}
