/*
 * Code-behind for the MAUI Shell whose layout is declared in XAML.
 */
using Microsoft.Maui.Controls;

namespace bento;

public partial class AppShell : Shell
{
    public AppShell()
    {
        // Loads the paired XAML markup into this shell.
        InitializeComponent();
    }
}
