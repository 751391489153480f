/*
 * Landscape layout of the upgrade view, exposing its XAML-defined upgrade button and activity
 * indicator to the shared base class.
 */
using bento.Resources.Strings;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Diagnostics.CodeAnalysis;

namespace bento.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UpgradeViewLandscape : UpgradeViewBase
{
    /// <summary>
    /// Both overrides return fields created by InitializeComponent, so they are null until the
    /// constructor finishes.
    /// </summary>
    public override Button UpgradeButton => Upgrade;
    public override ActivityIndicator UpgradeIndicator => Indicator;

    public UpgradeViewLandscape()
    {
        InitializeComponent();
    }
}
