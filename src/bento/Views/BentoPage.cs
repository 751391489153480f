using bento.Models;
using Microsoft.Maui.Controls;
using NLog;

namespace bento.Views
{
    /**
    Provides a common framework for all pages
    **/
    public class BentoPage : ContentPage
    {
        private static Logger Logger = LogManager.GetLogger("BentoPage");

        /* Flag to check whether the view has already appeared */
        private bool _appeared;

        /* Corresponds to the Shell Route for this view */
        public string Route { get; }

        /* Corresponds to the ViewController ID */
        public ViewIds ViewId { get; private set; }

        /**
        * Constructor
        **/
        protected BentoPage (ViewIds viewId, string route)
        {
            Logger.Debug("Instantiated view : {0}", viewId);
            ViewId = viewId;
            Route = route;
            // Registering in the constructor makes every page known to the Controller as soon as
            // it is created, before it ever appears.
            Controller.Instance.AddView(this); // Register self with Controller
        }

        /// <summary>
        /// if more than one page use this to set if first time that a page has opened
        /// if only one page please override OnAppearing not this function
        /// </summary>
        protected virtual void OnAppearingFirst(){
           
        }

        /// <summary>
        /// Landscape is reapplied on every appearance, not only the first, so returning to a page
        /// restores it.
        /// </summary>
        protected override void OnAppearing()
        {
            MainActivity.Instance.RequestedOrientation
                = Android.Content.PM.ScreenOrientation.Landscape;

            if (!_appeared)
            {
                // The flag is set before OnAppearingFirst runs, so the setup runs once per page
                // instance even if it throws or causes another appearance.
                _appeared = true;
                OnAppearingFirst();
            }

            base.OnAppearing();
        }

        /**
        * Shorthand for goto shell route.
        **/
        public async void GoTo()
        {
            // Because this is async void, callers cannot await the navigation, and its exceptions
            // are not returned to them.
            await Shell.Current.GoToAsync(Route);
        }

        /**
        * Controls whether this view should be displayed or not
        **/
        public void SetActive(bool visible)
        {
            Logger.Debug("Setting {0} to {1}visible", ViewId, visible ? "" : "NOT ");
            // Passing false does nothing. Only true navigates.
            if (visible)
                GoTo();
        }

        /**
        * Return the view as T
        **/
        public T GetComponent<T>() where T : BentoPage
        {
            // Returns null rather than throwing when this page is not a T.
            return this as T;
        }

        /**
        * Controls whether screen inputs will be accepted
        **/
        public void ToggleUI(bool inputable)
        {
            Logger.Debug("Toggle UI to {0} for {1}", inputable, ViewId);
            // Inverted: passing false makes the page and its children ignore touches.
            InputTransparent = !inputable;
        }

        /**
        * Attempts to populate with error
        **/
        public async void PopulateWithError(PeltaNor.EventIds eventId, long errorCode, PeltaNor.Models.ErrorResponse errorResponse)
        {
            // The log entry is written before the alert, so it exists even if the alert never
            // shows.
            Logger.Error("Displaying Error : eventId:{0}, errorCode:{1}, errorResponse:{2}",
                                eventId, errorCode, errorResponse);
            await DisplayAlert("Error", $"eventId:{eventId}, errorCode:{errorCode}, errorResponse:{errorResponse}", "OK");
        }

        /**
        * Overload : if error is a string
        **/
        public virtual async void PopulateWithError(PeltaNor.EventIds eventId, long errorCode, string error)
        {
            Logger.Error("Displaying Error : eventId:{0}, errorCode:{1}, error:{2}",
                                eventId, errorCode, error);
            await DisplayAlert("Error", $"eventId:{eventId}, errorCode:{errorCode}, error:{error}", "OK");
        }
        
        /**
        * PopulateWithConnectionError is triggered by connection issues
        **/
        public virtual async void PopulateWithConnectionError(PeltaNor.EventIds eventId, long errorCode, string error)
        {
            Logger.Error("Displaying Error : eventId:{0}, errorCode:{1}, error:{2}", 
                                eventId, errorCode, error);
            await DisplayAlert("Error", $"eventId:{eventId}, errorCode:{errorCode}, error:{error}", "OK");
        }
    }
}
