/*
 * Extends ListView with a bindable command that runs when the last item of ItemsSource appears.
 * The constructor subscribes OnItemAppearing, which looks up the last item on each appearance and
 * compares it with the appearing one.
 */
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// ListView that runs LoadMoreCommand when the last row of ItemsSource appears. Pages may attach
    /// their own ItemAppearing handlers as well.
    /// </summary>
    public class ExtendedListView : ListView
    {
        public static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(ExtendedListView), null);

        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        public ExtendedListView()
        {
            ItemAppearing += OnItemAppearing;
        }

        void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var items = ItemsSource as IEnumerable;
            if (items == null)
                return;
            // An empty source gives null here, so nothing runs. A null last element also never
            // triggers the command.
            var last = items.Cast<object>().LastOrDefault();
            // Static Equals uses the item's own equality, so an earlier item equal to the last one
            // also triggers the command.
            if (last == null || !Equals(e.Item, last))
                return;
            var command = LoadMoreCommand;
            // CanExecute lets the bound command refuse repeats. Otherwise every reappearance of
            // the last row fires it again.
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }
    }
}
