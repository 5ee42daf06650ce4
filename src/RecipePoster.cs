/*
 * A lore window whose Awake fills the label and builds the description from a format string filled
 * with one entry per character of the current zone's password.
 */
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;

public class RecipePoster : LoreWindowUI
{
  [SerializeField]
  private Text label;
  [SerializeField]
  private Text description;
  [SerializeField]
  private string textLabel;
  [SerializeField]
  private string textDescription;
  [SerializeField]
  private string prefixValue;

  protected override void Awake()
  {
    base.Awake();
    this.label.text = LC.T(this.textLabel);
    string str = LC.T(this.textDescription);
    this.AddValuesToText(ref str);
    this.description.text = str;
  }

  private void AddValuesToText(ref string text)
  {
    // Single throws unless exactly one PropsInterfaceUI, inactive ones included, matches the
    // current zone.
    string password = Resources.FindObjectsOfTypeAll<PropsInterfaceUI>().Single<PropsInterfaceUI>(recipe => recipe.CurrentZone == R.game.world.CurrentZone).Password;
    // Each character c becomes LC.T(prefixValue + c) as a format argument in order, so a
    // four-character password fills {0} to {3}.
    text = string.Format(text, password.Select<char, string>(symbol => LC.T(this.prefixValue + symbol)).ToArray<string>());
  }
}
