/*
 * Plain data shape for an interest: its title, description, image, active flag and the
 * InterestActivity items under it, with no logic.
 */
using System.Collections.Generic;
using Xamarin.Auth;
using Xamarin.Forms;

namespace ValleRo
{
    public class Interest
    {
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public bool is_active { get; set; }
        public List<InterestActivity> interest_activity { get; set; }
    }
}
