/*
 * Portrait upgrade view whose controls come from XAML; it exposes the Upgrade button to the base
 * class and supplies no activity indicator.
 */
using bento.Resources.Strings;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace bento.Views;

public partial class UpgradeViewPortrait : UpgradeViewBase {
  public UpgradeViewPortrait() {
    InitializeComponent();
  }

  public override Button UpgradeButton => Upgrade;
  /// <summary>
  /// This layout has no activity indicator, so this property always returns null.
  /// </summary>
  public override ActivityIndicator UpgradeIndicator => null;
}
