/*
 * Shared logic for the tier 2 call-to-action views. Derived views supply the upgrade button and
 * label. A click goes to Controller.Instance.OnUpsellClicked, and the other methods show or hide
 * the button and swap the label text.
 */
using System;
using bento.Resources.Strings;
using PeltaNor.Analytics;
using Microsoft.Maui.Controls;

namespace bento.Views
{
    public abstract class CtaTier2ViewBase : ContentView
    {
        private static Logger Logger = LogManager.GetLogger("CtaTier2ViewBase");


        public abstract Button UpgradeButton { get; }
        public abstract Label UpgradeLabel { get; }

        public void OnUpgradeClicked(object sender, EventArgs e)
        {
            Controller.Instance.OnUpsellClicked();
        }

        public void ToggleUpgradeButtons(bool on)
        {
            UpgradeButton.IsEnabled = on;
            UpgradeButton.IsVisible = on;
        }

        public void ToggleBodyText(bool showSubscribeText)
        {
            // true shows ctatier2_header_2_b and false shows ctatier2_header_2_a.
            UpgradeLabel.Text = showSubscribeText ? AppResources.ctatier2_header_2_b : AppResources.ctatier2_header_2_a;
        }
    }
}
