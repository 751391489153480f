/*
 * Shows an UpgradeViewLandscape as its only content, binds itself to a new UpgradeViewModel and
 * passes each binding context down to that inner view. On every display change it reassigns the
 * same landscape view.
 */
using PeltaNor;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace bento.Views
{
    public class UpgradePageOrientationView : ContentView
    {
        private readonly ContentView _landscapeContentView;

        public UpgradePageOrientationView()
        {
            _landscapeContentView = new UpgradeViewLandscape();

            // The inner view must exist before this assignment, because it triggers
            // OnBindingContextChanged, which sets the inner view's context.
            BindingContext = new UpgradeViewModel();

            DeviceDisplay.Current.MainDisplayInfoChanged += Current_MainDisplayInfoChanged;

            Content = _landscapeContentView;
        }

        private void Current_MainDisplayInfoChanged(object sender, DisplayInfoChangedEventArgs e)
        {
            Content = _landscapeContentView;
        }

        protected override void OnBindingContextChanged()
        {
            _landscapeContentView.BindingContext = BindingContext;
        }
    }
}
