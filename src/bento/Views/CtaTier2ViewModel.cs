/*
 * Supplies a view with a bindable dimmer flag and layout sizes, each a base value multiplied by
 * BentoProgram.Scale and recomputed on every read. Only DimmerVisible raises PropertyChanged, so a
 * later change of Scale is not pushed to bound views.
 */
using bento.Resources.Strings;
using System.ComponentModel;
using Microsoft.Maui;

namespace bento.Views;

public class CtaTier2ViewModel : INotifyPropertyChanged
{
    private bool dimmerVisible;

    public event PropertyChangedEventHandler PropertyChanged;

    public bool DimmerVisible { 
        get { return dimmerVisible; }
        // Raises PropertyChanged on every set, even when the value is unchanged.
        set { 
            dimmerVisible = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DimmerVisible)));
        }
    }

    public float VSpacing => 10 * BentoProgram.Scale;
    public float CharaHeight => 180 * BentoProgram.Scale;
    public float ShadeHeight => 48 * BentoProgram.Scale;
    /// <summary>
    /// The top margin is minus ShadeHeight plus an unscaled 10, because VSpacing / Scale cancels
    /// the scale: Scale 2 gives -96 + 10 = -86.
    /// </summary>
    public Thickness ShadeMargin => new Thickness(0, -ShadeHeight + VSpacing / BentoProgram.Scale, 0, 0);
    public float SpriteHeight => 12 * BentoProgram.Scale;
    public int FontHeader1Size => (int)(17 * BentoProgram.Scale);
    public int FontHeader2Size => (int)(13 * BentoProgram.Scale);
    public int FontFooter1Size => (int)(11 * BentoProgram.Scale);

    public float ButtonWidth => 200 * BentoProgram.Scale;
    public float ButtonHeight => 48 * BentoProgram.Scale;
    public int ButtonFontSize => (int)(12 * BentoProgram.Scale);
}
