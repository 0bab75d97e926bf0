using Xamarin.Forms;

namespace ValleRo
{
    /// <summary>
    /// This is Response model class for chat user information
    /// </summary>
    public class UserInfo: BaseViewModel
    {
        /// <summary>
        /// Backing fields exist only for the four flags whose setters raise change notifications;
        /// the other properties are plain auto-properties, so changing them after binding does not
        /// refresh the screen.
        /// </summary>
        private bool isDeleteIconVisible;

        private bool isUnchecked;

        private bool ischecked;
        private bool isTribeBtnVisible;

        /// <summary>
        /// This is for User Name
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// This is for User Image
        /// </summary>
        public string UserImage { get; set; }

        /// <summary>
        /// This is for User Location
        /// </summary>
        public string UserLocation { get; set; }

        /// <summary>
        /// This is for User Email
        /// </summary>
        public string UserEmail { get; set; }

        /// <summary>
        /// This is for User Mobile
        /// </summary>
        public string UserMobile { get; set; }

        /// <summary>
        /// This is for intrests of the user
        /// </summary>
        public string UserIntrests { get; set; }

        /// <summary>
        /// This is for User email visibility
        /// </summary>
        public bool IsEmailVisible { get; set; }

        /// <summary>
        /// This is for User mobile visibillity
        /// </summary>
        public bool IsMobileVisible { get; set; }

        /// <summary>
        /// This is for User Id     
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// This is for visibility of delete icon
        /// </summary>
        public bool IsDeleteIconVisible
        {
            get { return isDeleteIconVisible; }
            // The setter notifies on every assignment, even when the value is unchanged.
            set
            {
                isDeleteIconVisible = value;
                // The string must match the property name exactly, or bound views will not update;
                // renaming the property means changing this literal too.
                OnPropertyChanged("IsDeleteIconVisible");
            }

        }

        /// <summary>
        /// This is for Checked prop for selected users
        /// </summary>
        public bool Ischecked
        {
            get { return ischecked; }
            // Ischecked and IsUnchecked are stored separately and neither setter updates the
            // other, so callers must set both to keep them opposite.
            set
            {
                ischecked = value;
                OnPropertyChanged("Ischecked");
            }
        }

        /// <summary>
        /// This is for unchecked property for selected users
        /// </summary>
        public bool IsUnchecked
        {
            get { return isUnchecked; }
            set
            {
                isUnchecked = value;
                OnPropertyChanged("IsUnchecked");
            }
        }

        /// <summary>
        /// This is for btn visible for similar tribe
        /// </summary>
        public bool IsTribeBtnVisible
        {
            get { return isTribeBtnVisible; }
            set
            {
                isTribeBtnVisible = value;
                OnPropertyChanged("IsTribeBtnVisible");
            }
        }
    }
    /// <summary>
    /// Member names are lower-case with underscores, unlike the rest of the file, so renaming one
    /// changes which payload field it maps to when mapped by name.
    /// </summary>
    public class LeaveCustomGroupObject
    {
        public int id { get; set; }
        public int attendeegroup { get; set; }
        public int user_id { get; set; }
        public bool is_deleted { get; set; }
    }

    public class LeaveCustomGroupResponse
    {
        public LeaveCustomGroupObject response { get; set; }
        /// <summary>
        /// The status code is kept apart from response, which holds the leave record.
        /// </summary>
        public int status { get; set; }
    }
}
