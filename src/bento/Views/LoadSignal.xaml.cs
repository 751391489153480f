/*
 * Spinner page, registered under the spinner view id and route, loading its XAML layout.
 */
namespace bento.Views;

public partial class LoadSignal : BentoPage
{
    public LoadSignal() : base(ViewIds.Spinner, "//spinner")
    {
        InitializeComponent();
    }
}
