using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// List whose rows can be checked several at a time (PageHelper.GroupsListView).
    /// </summary>
    public class MultiSelectListView : ListView
    {
        public IList<object> SelectedItems { get; } = new List<object>();

        public Task ClearSelectedIndex()
        {
            SelectedItems.Clear();
            SelectedItem = null;
            return Task.CompletedTask;
        }
    }
}
