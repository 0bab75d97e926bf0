/*
 * Tracks which event list tab is selected and restyles the tab strip when a tab is tapped. A tap
 * handler reads the EventListType from the tapped ExtendedStackLayout. It restyles the matching
 * label and box only when that type differs from the stored one, then stores the type as current.
 * TabPageGesture clears every tab before highlighting one, so one tab looks active.
 */
using System;

using Xamarin.Forms;

namespace ValleRo
{
    public partial class EventTypesView : ContentView
    {
        /// <summary>
        /// Backing field for CurrentEventListType; it holds the enum's default value until a tab is
        /// tapped or the property is set.
        /// </summary>
        EventListType eventListType;
        public EventListType CurrentEventListType
        {
            get { return eventListType; }
            set { eventListType = value; }
        }
        public EventTypesView()
        {
            InitializeComponent();

        }
        /// <summary>
        /// Taps from senders that are not an ExtendedStackLayout are ignored. Tapping the current
        /// tab again skips restyling and just reassigns the same value.
        /// </summary>
        void ListTypeTapped(object sender, EventArgs e)
        {
            var listType = sender as ExtendedStackLayout;
            if (listType != null)
            {
                switch (listType.EventListType)
                {
                    case EventListType.RecommendedEvents:
                        if (listType.EventListType != CurrentEventListType)
                            TabPageGesture(lblRecommendedEvents, RecommendedEventsBox);
                        CurrentEventListType = listType.EventListType;
                        break;
                    case EventListType.FreeTimeEvents:
                        if (listType.EventListType != CurrentEventListType)
                            TabPageGesture(lblFreeTimeEvents, FreeTimeEventsBox);
                        CurrentEventListType = listType.EventListType;
                        break;
                    case EventListType.SimilarInterestGroups:
                        if (listType.EventListType != CurrentEventListType)
                            TabPageGesture(lblSimilarInterestEvents, SimilarInterestGroupsEventsBox);
                        CurrentEventListType = listType.EventListType;
                        break;
                    // Any EventListType other than the three cases above highlights the all-events
                    // label and box.
                    default:
                        if (listType.EventListType != CurrentEventListType)
                            TabPageGesture(lblAllEvents, AllEventsBox);
                        CurrentEventListType = listType.EventListType;
                        break;


                }
            }
        }

        /// <summary>
        /// Resets all four labels to grey and all four boxes to transparent before colouring lbl
        /// and eventsBox, so only the chosen tab stays marked.
        /// </summary>
        void TabPageGesture(Label lbl, BoxView eventsBox)
        {
            lblAllEvents.TextColor = Color.FromHex("#56596b");
            lblRecommendedEvents.TextColor = Color.FromHex("#56596b");
            lblFreeTimeEvents.TextColor = Color.FromHex("#56596b");
            lblSimilarInterestEvents.TextColor = Color.FromHex("#56596b");
            lbl.TextColor = Color.FromHex("#1485e6");
            AllEventsBox.BackgroundColor = Color.Transparent;
            RecommendedEventsBox.BackgroundColor = Color.Transparent;
            FreeTimeEventsBox.BackgroundColor = Color.Transparent;
            SimilarInterestGroupsEventsBox.BackgroundColor = Color.Transparent;
            eventsBox.BackgroundColor = Color.FromHex("#1485e6");


        }
    }
}
