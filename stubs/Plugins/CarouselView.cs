// Stand-in for CarouselView.FormsPlugin (CarouselView.FormsPlugin NuGet): not the real library; a ContentView
// that shows the ItemsSource item at Position through ItemTemplate and raises PositionSelected when Position changes.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class PositionSelectedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }

    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null,
                propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowCurrent());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselViewControl), null,
                propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowCurrent());

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) =>
                {
                    var c = (CarouselViewControl)b;
                    c.ShowCurrent();
                    c.PositionSelected?.Invoke(c, new PositionSelectedEventArgs { NewValue = (int)n });
                });

        public event EventHandler<PositionSelectedEventArgs> PositionSelected;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        /// <summary>
        /// Only the item at Position gets a view and there is no swiping, unlike the real control,
        /// which lays out neighbouring pages.
        /// </summary>
        void ShowCurrent()
        {
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(Position);
            var view = item == null ? null : ItemTemplate?.CreateContent() as View;
            if (view != null) view.BindingContext = item;
            Content = view;
        }
    }
}
