// Stand-in for DLToolkit.Forms.Controls.FlowListView (DLToolkit.Forms.Controls.FlowListView NuGet): not the real
// library; a plain ListView showing one FlowItemsSource item per row through FlowColumnTemplate (FlowColumnCount is
// kept but not laid out), so a host enumerates and taps items like any ListView; a row tap raises FlowItemTapped.
using System;
using System.Collections;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IList), typeof(FlowListView), null,
                propertyChanged: (b, o, n) => ((FlowListView)b).ItemsSource = (IList)n);

        public static readonly BindableProperty FlowColumnCountProperty =
            BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1);

        public static readonly BindableProperty FlowColumnTemplateProperty =
            BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null);

        public FlowListView()
        {
            ItemTemplate = new DataTemplate(() =>
                new ViewCell { View = FlowColumnTemplate?.CreateContent() as View ?? new ContentView() });
            ItemTapped += (s, e) => FlowItemTapped?.Invoke(this, new ItemTappedEventArgs(e.Group, e.Item, e.ItemIndex));
        }

        public event EventHandler<ItemTappedEventArgs> FlowItemTapped;

        public IList FlowItemsSource
        {
            get => (IList)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public int FlowColumnCount
        {
            get => (int)GetValue(FlowColumnCountProperty);
            set => SetValue(FlowColumnCountProperty, value);
        }

        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }
    }
}
