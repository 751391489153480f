/*
 * Builds this landscape CtaTier2ViewBase from its XAML and gives the base its Upgrade button and
 * UpgradeText label.
 */
using Microsoft.Maui.Controls;

namespace bento.Views;

public partial class CtaTier2ViewLandscape : CtaTier2ViewBase
{
	// Methods
	public CtaTier2ViewLandscape()
	{
		// This creates the Upgrade and UpgradeText elements, so both overrides return null until
		// it has run.
		InitializeComponent();
	}

	// Widgets 
	public override Button UpgradeButton
	{
		get
		{
			return Upgrade;
		}
	}
	public override Label UpgradeLabel
	{
		get 
		{
			return UpgradeText;
		}
	}
}
