/*
 * Data for one activity under an interest; only is_active raises a change notification through
 * BaseViewModel's OnPropertyChanged, so bound views refresh on that flag alone.
 */
using Xamarin.Auth;

namespace ValleRo
{
    public class InterestActivity : BaseViewModel
    {
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        bool active { get; set; }
        public bool is_active {
            get { return active; }
            set {
                active = value;
                OnPropertyChanged(nameof(is_active));
            }
                  
        }
        public string image { get; set; }
    }
}
