/*
 * Landscape login page exposing its XAML-defined Login and Create buttons through the base class's
 * overrides.
 */
using Microsoft.Maui.Controls;

namespace bento.Views;

public partial class LoginViewLandscape : LoginViewBase
{
    public LoginViewLandscape()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Login and Create stay unset until InitializeComponent has run in the constructor.
    /// </summary>
    public override Button LoginButton => Login;
    
    public override Button CreateButton => Create;
    
}
