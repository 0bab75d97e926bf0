/*
 * An Image that also carries border thickness, corner radius, border colour and fill colour as
 * bindable properties, so XAML and data bindings can set them. The class itself draws nothing;
 * each property just reads or writes its BindableProperty.
 */
using Xamarin.Forms;

namespace ValleRo
{
	public class RoundImage : Image
	{
		/// <summary>
		/// Both int properties default to 0, so no border thickness or corner radius applies unless
		/// one is set.
		/// </summary>
		public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(int), typeof(RoundImage), default(int));
		public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create(nameof(BorderRadius), typeof(int), typeof(RoundImage), default(int));
		/// <summary>
		/// Border defaults to white and fill to transparent.
		/// </summary>
		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RoundImage), Color.White);
		public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(RoundImage), Color.Transparent);
		public int BorderThickness
		{
			get { return (int)GetValue(BorderThicknessProperty); }
			set { SetValue(BorderThicknessProperty, value); }
		}
		public int BorderRadius
		{
			get { return (int)GetValue(BorderRadiusProperty); }
			set { SetValue(BorderRadiusProperty, value); }
		}
		public Color BorderColor
		{
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}
		public Color FillColor
		{
			get { return (Color)GetValue(FillColorProperty); }
			set { SetValue(FillColorProperty, value); }
		}
	}
}
