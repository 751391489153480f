/*
 * Portrait login page that hands its markup's Login and Create buttons to LoginViewBase through
 * overridden properties.
 */
using Microsoft.Maui.Controls;

namespace bento.Views;

public partial class LoginViewPortrait : LoginViewBase
{
	public LoginViewPortrait()
	{
		InitializeComponent();
	}

	public override Button LoginButton => Login;
	public override Button CreateButton => Create;
}
