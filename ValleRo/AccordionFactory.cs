/*
 * Builds collapsible accordion nodes. AcNodeConfiguration carries the header's look and the
 * content's height, and CreateNewNode combines it with a view supplied by the caller into a
 * vertical stack of header, divider line and content. The tap handler closes over that content
 * view and the arrow label, so each node keeps its own open state in content.IsVisible.
 */
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// Look of one accordion node's header and the height of its opened content.
    /// </summary>
    public class AcNodeConfiguration
    {
        public string HeaderIcon { get; set; }
        public string HeaderText { get; set; }
        public Color HeaderBackGroundColor { get; set; } = Color.White;
        public Color HeaderTextColor { get; set; } = Color.Black;
        public double FontSize { get; set; } = 15;
        /// <summary>
        /// Zero or negative leaves the content's own HeightRequest as it was.
        /// </summary>
        public double ExpandedContentHeight { get; set; }
        /// <summary>
        /// Colour of the 1-unit divider under the header. It is transparent by default, so the line
        /// takes space but cannot be seen.
        /// </summary>
        public Color LineColor { get; set; } = Color.Transparent;
    }

    public static class AccordionFactory
    {
        /// <summary>
        /// A header row (icon, text, arrow) over a line and the content; tapping the header shows
        /// or hides the content, which starts closed.
        /// </summary>
        public static View CreateNewNode(AcNodeConfiguration config, View content)
        {
            var icon = new Image { Source = config.HeaderIcon, HeightRequest = 30, WidthRequest = 30, VerticalOptions = LayoutOptions.Center };
            var text = new Label
            {
                Text = config.HeaderText,
                TextColor = config.HeaderTextColor,
                FontSize = config.FontSize,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var arrow = new Label { Text = "+", TextColor = config.HeaderTextColor, FontSize = config.FontSize, VerticalOptions = LayoutOptions.Center };
            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = config.HeaderBackGroundColor,
                Padding = new Thickness(10),
                Children = { icon, text, arrow }
            };

            // Changes the caller's view: it is hidden here even if it was visible, and its
            // HeightRequest may be overwritten next.
            content.IsVisible = false;
            if (config.ExpandedContentHeight > 0)
                content.HeightRequest = config.ExpandedContentHeight;

            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                // Visibility is the only open/closed state, and the arrow text follows it: "+"
                // when closed, "-" when open.
                content.IsVisible = !content.IsVisible;
                arrow.Text = content.IsVisible ? "-" : "+";
            };
            header.GestureRecognizers.Add(tap);

            // Spacing 0 keeps the header, the line and the content flush against each other.
            return new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    header,
                    new BoxView { HeightRequest = 1, Color = config.LineColor },
                    content
                }
            };
        }
    }
}
