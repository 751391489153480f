/*
 * Builds a portrait upgrade screen in code: a centered 700-wide scrolling column of art, two
 * headings and an upgrade button, with small images scattered by proportional position and a
 * translucent dimmer, bound to DimmerVisible, on top. The overridden properties expose the button
 * and second label to the base class.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls.Xaml; 
using System;
using System.CodeDom.Compiler;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace bento.Views
{
	[Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Views/CtaTier2ViewPortrait.xaml")]
	public class CtaTier2ViewPortrait
		:
			CtaTier2ViewBase
	{

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
		private global::Microsoft.Maui.Controls.Label UpgradeText;

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
		private global::Microsoft.Maui.Controls.Button Upgrade;

		public CtaTier2ViewPortrait()
		{
			InitializeComponent();
		}

		public override global::Microsoft.Maui.Controls.Button UpgradeButton
		{
			get { return Upgrade; }
		}

		public override global::Microsoft.Maui.Controls.Label UpgradeLabel
		{
			get { return UpgradeText; }
		}

		/// <summary>
		/// Assigns both fields before layout; DimmerFrame is added last so it covers everything
		/// when visible.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.MemberNotNull("UpgradeText", "Upgrade")]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
		 void InitializeComponent()
		{
			global::Microsoft.Maui.Controls.Image image1 = new global::Microsoft.Maui.Controls.Image();
			global::Microsoft.Maui.Controls.Image image2 = new global::Microsoft.Maui.Controls.Image();
			global::System.String label1_Text = global::bento.Resources.Strings.AppResources.ctatier2_header_1;
			global::Microsoft.Maui.Controls.Label label1 = new global::Microsoft.Maui.Controls.Label();
			global::System.String label2_Text = global::bento.Resources.Strings.AppResources.ctatier2_header_2_a;
			global::Microsoft.Maui.Controls.Label UpgradeText = new global::Microsoft.Maui.Controls.Label();
			global::System.String upgrade_Text = global::bento.Resources.Strings.AppResources.ctatier2_upgrade;
			global::Microsoft.Maui.Controls.Button upgrade = new global::Microsoft.Maui.Controls.Button();
			global::Microsoft.Maui.Controls.VerticalStackLayout verticalStackLayout1 = new global::Microsoft.Maui.Controls.VerticalStackLayout();
			global::Microsoft.Maui.Controls.ScrollView scrollView1 = new global::Microsoft.Maui.Controls.ScrollView();
			global::Microsoft.Maui.Controls.Image star1 = new global::Microsoft.Maui.Controls.Image();
			global::Microsoft.Maui.Controls.Image star2 = new global::Microsoft.Maui.Controls.Image();
			global::Microsoft.Maui.Controls.Image star3 = new global::Microsoft.Maui.Controls.Image();
			global::Microsoft.Maui.Controls.Image star4 = new global::Microsoft.Maui.Controls.Image();
			global::Microsoft.Maui.Controls.Image star5 = new global::Microsoft.Maui.Controls.Image();
			global::Microsoft.Maui.Controls.Image star6 = new global::Microsoft.Maui.Controls.Image();
			global::Microsoft.Maui.Controls.Image star7 = new global::Microsoft.Maui.Controls.Image();
			global::Microsoft.Maui.Controls.Image star8 = new global::Microsoft.Maui.Controls.Image();
			global::Microsoft.Maui.Controls.Image star9 = new global::Microsoft.Maui.Controls.Image();
			global::Microsoft.Maui.Controls.Xaml.BindingExtension bindingExtension1 = new global::Microsoft.Maui.Controls.Xaml.BindingExtension();
			global::Microsoft.Maui.Controls.Frame DimmerFrame = new global::Microsoft.Maui.Controls.Frame();
			global::Microsoft.Maui.Controls.AbsoluteLayout absoluteLayout1 = new global::Microsoft.Maui.Controls.AbsoluteLayout();
			global::Microsoft.Maui.Controls.Internals.INameScope namescope;
			global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(this, (namescope = Microsoft.Maui.Controls.Internals.NameScope.GetNameScope(this) ?? new Microsoft.Maui.Controls.Internals.NameScope()));
			namescope.RegisterName("UpgradeText", UpgradeText);
			if ((UpgradeText.StyleId) == null)
				(UpgradeText).StyleId = "UpgradeText";
			namescope.RegisterName("Upgrade", upgrade);
			if ((upgrade.StyleId) == null)
				(upgrade).StyleId = "Upgrade";
			this.UpgradeText = UpgradeText;
			this.Upgrade = upgrade;
			scrollView1.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.XProportional | Microsoft.Maui.Layouts.AbsoluteLayoutFlags.YProportional | Microsoft.Maui.Layouts.AbsoluteLayoutFlags.HeightProportional);
			scrollView1.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(0.5, 0, 700, 1));
			verticalStackLayout1.SetValue(Microsoft.Maui.Controls.StackBase.SpacingProperty, 25d);
			verticalStackLayout1.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, new Microsoft.Maui.Thickness(0, 0));
			verticalStackLayout1.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 700d);
			verticalStackLayout1.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			image1.SetValue(Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile("chibi_hime_tablet_crowns.png"));
			image1.SetValue(Microsoft.Maui.Controls.SemanticProperties.DescriptionProperty, "Tall_Hime_Watching_Anime_Mobile_Generic 1");
			image1.SetValue(Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 500d);
			image1.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			verticalStackLayout1.Children.Add(image1);
			image2.SetValue(Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile("fade_overlay.png"));
			image2.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			image2.SetValue(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness(0, -200, 0, 0));
			verticalStackLayout1.Children.Add(image2);
			label1.SetValue(Microsoft.Maui.Controls.Label.TextProperty, label1_Text);
			label1.SetValue(Microsoft.Maui.Controls.SemanticProperties.HeadingLevelProperty, Microsoft.Maui.SemanticHeadingLevel.Level1);
			label1.SetValue(Microsoft.Maui.Controls.Label.FontSizeProperty, 30d);
			label1.SetValue(Microsoft.Maui.Controls.Label.FontFamilyProperty, "LatoRegular");
			label1.SetValue(Microsoft.Maui.Controls.Label.FontAttributesProperty, Microsoft.Maui.Controls.FontAttributes.None);
			label1.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			label1.SetValue(Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Center);
			verticalStackLayout1.Children.Add(label1);
			UpgradeText.SetValue(Microsoft.Maui.Controls.Label.TextProperty, label2_Text);
			UpgradeText.SetValue(Microsoft.Maui.Controls.SemanticProperties.HeadingLevelProperty, Microsoft.Maui.SemanticHeadingLevel.Level2);
			UpgradeText.SetValue(Microsoft.Maui.Controls.Label.FontSizeProperty, 24d);
			UpgradeText.SetValue(Microsoft.Maui.Controls.Label.FontFamilyProperty, "LatoRegular");
			UpgradeText.SetValue(Microsoft.Maui.Controls.Label.FontAttributesProperty, Microsoft.Maui.Controls.FontAttributes.None);
			UpgradeText.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
			UpgradeText.SetValue(Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Center);
			verticalStackLayout1.Children.Add(UpgradeText);
			upgrade.SetValue(Microsoft.Maui.Controls.Button.TextProperty, upgrade_Text);
			upgrade.SetValue(Microsoft.Maui.Controls.Button.ImageSourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile("crown_icon_small.png"));
			upgrade.SetValue(Microsoft.Maui.Controls.Button.ContentLayoutProperty, new Microsoft.Maui.Controls.Button.ButtonContentTypeConverter().ConvertFromInvariantString("Left"));
			upgrade.SetValue(Microsoft.Maui.Controls.SemanticProperties.HintProperty, "Go Premium button");
			upgrade.Clicked += new System.EventHandler(OnUpgradeClicked);
			upgrade.SetValue(Microsoft.Maui.Controls.Button.CornerRadiusProperty, 0);
			upgrade.SetValue(Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 64d);
			upgrade.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 500d);
			upgrade.SetValue(Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, new Microsoft.Maui.Graphics.Color(0.96862745f, 0.72156864f, 0.09411765f, 1f));
			upgrade.SetValue(Microsoft.Maui.Controls.Button.FontSizeProperty, 20d);
			upgrade.SetValue(Microsoft.Maui.Controls.Button.FontFamilyProperty, "LatoBold");
			upgrade.SetValue(Microsoft.Maui.Controls.Button.TextColorProperty, new Microsoft.Maui.Graphics.Color(0.26666668f, 0.26666668f, 0.26666668f, 1f));
			upgrade.SetValue(Microsoft.Maui.Controls.Button.TextTransformProperty, Microsoft.Maui.TextTransform.Uppercase);
			verticalStackLayout1.Children.Add(upgrade);
			scrollView1.Content = verticalStackLayout1;
			absoluteLayout1.Children.Add(scrollView1);
			star1.SetValue(Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile("star.png"));
			star1.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 32d);
			star1.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
			star1.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(0.5, 0, -1, -1));
			star1.SetValue(Microsoft.Maui.Controls.VisualElement.RotationProperty, 15d);
			absoluteLayout1.Children.Add(star1);
			star2.SetValue(Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile("star.png"));
			star2.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 32d);
			star2.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
			star2.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(0.05, 0.4, -1, -1));
			star2.SetValue(Microsoft.Maui.Controls.VisualElement.RotationProperty, 30d);
			absoluteLayout1.Children.Add(star2);
			star3.SetValue(Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile("star.png"));
			star3.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 32d);
			star3.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
			star3.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(0.9, 0.9, -1, -1));
			star3.SetValue(Microsoft.Maui.Controls.VisualElement.RotationProperty, 20d);
			absoluteLayout1.Children.Add(star3);
			star4.SetValue(Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile("bubble.png"));
			star4.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 32d);
			star4.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
			star4.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(0.1, 0.95, -1, -1));
			absoluteLayout1.Children.Add(star4);
			star5.SetValue(Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile("bubble.png"));
			star5.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 32d);
			star5.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
			star5.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(0.9, 0.3, -1, -1));
			absoluteLayout1.Children.Add(star5);
			star6.SetValue(Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile("zag.png"));
			star6.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 32d);
			star6.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
			star6.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(0.9, 0.1, -1, -1));
			star6.SetValue(Microsoft.Maui.Controls.VisualElement.RotationProperty, 120d);
			absoluteLayout1.Children.Add(star6);
			star7.SetValue(Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile("zag.png"));
			star7.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 32d);
			star7.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
			star7.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(0.85, 0.55, -1, -1));
			star7.SetValue(Microsoft.Maui.Controls.VisualElement.RotationProperty, 0d);
			absoluteLayout1.Children.Add(star7);
			star8.SetValue(Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile("zig.png"));
			star8.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 32d);
			star8.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
			star8.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(0.1, 0.2, -1, -1));
			star8.SetValue(Microsoft.Maui.Controls.VisualElement.RotationProperty, 200d);
			absoluteLayout1.Children.Add(star8);
			star9.SetValue(Microsoft.Maui.Controls.Image.SourceProperty, Microsoft.Maui.Controls.ImageSource.FromFile("zig.png"));
			star9.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 32d);
			star9.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
			star9.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(0.1, 0.55, -1, -1));
			star9.SetValue(Microsoft.Maui.Controls.VisualElement.RotationProperty, -80d);
			absoluteLayout1.Children.Add(star9);
			bindingExtension1.Path = "DimmerVisible";
			BindingBase isVisibleBinding = ((Microsoft.Maui.Controls.Xaml.IMarkupExtension<BindingBase>)bindingExtension1).ProvideValue(null);
			DimmerFrame.SetBinding(Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, isVisibleBinding);
			DimmerFrame.SetValue(Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, new Microsoft.Maui.Graphics.Color(0f, 0f, 0f, 0.6666667f));
			DimmerFrame.SetValue(Microsoft.Maui.Controls.Frame.CornerRadiusProperty, 0f);
			DimmerFrame.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.All);
			DimmerFrame.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(0, 0, 1, 1));
			absoluteLayout1.Children.Add(DimmerFrame);
			this.SetValue(Microsoft.Maui.Controls.ContentView.ContentProperty, absoluteLayout1);
		}
	}
}
