/*
 * A content view whose Text is a bindable property, mirrored into the inner entry element by a
 * binding the constructor sets up. LabelText and SideImage write straight to the small label and
 * the side image. On Android the constructor also changes the padding, spacing, margins and font
 * sizes of the child views.
 */
using Xamarin.Forms;

namespace ValleRo
{
    public partial class CustomLabel : ContentView
    {
        public static readonly BindableProperty TextProperty =
           BindableProperty.Create("Text", typeof(string), typeof(CustomLabel), null);

        /// <summary>
        /// Description: The CustomLabel class constructor.
        /// </summary>
        public CustomLabel()
        {
            InitializeComponent();
            // The binding path resolves against this view, so setting Text in code, in XAML or by
            // a binding updates the inner element's text. This must come after
            // InitializeComponent, which creates entry.
            entry.BindingContext = this;
            entry.SetBinding(Label.TextProperty, TextProperty.PropertyName);
            if (Device.OS == TargetPlatform.Android)
            {
                stackMain.Padding = new Thickness(9, 2, 15, 0);
                stackMain.Spacing = 0;
                stackMain.Margin = new Thickness(0, 0, 0, -3);
                lblSmall.Margin = new Thickness(5, 0, 0, 0);
                lblSmall.FontSize = 13;
                entry.FontSize = 16;
                box.Margin = new Thickness(15, 0, 0, 0);

                sideImage.VerticalOptions = LayoutOptions.Center;
                sideImage.Margin = new Thickness(0, 5, 0, 0);
            }
        }
        /// <summary>
        /// Gets or sets the label text.
        /// </summary>
        /// <value>The label text.</value>
        public string LabelText
        {
            // Not bindable: it reads and writes the small label directly, so it cannot be the
            // target of a binding.
            get{
                return lblSmall.Text;
            }
            set
            {
                lblSmall.Text = value;
            }
        }

        public ImageSource SideImage
        {
            get
            {
                return sideImage.Source;
            }
            set
            {
                sideImage.Source = value;
            }
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }
    }
}
