using System;

namespace Utils
{
    /// <summary>
    /// parameters - object Form change this to a class of custom form
    /// args - the original eventargs from the button_click
    /// this allows the direct invoke of the gui workflow test block
    /// </summary>
    public class CutomFormDisplayParameters
    {
        public ITBHandleGUI plugin { get; set; }
        public EventArgs args { get; set; }
    }

    /// <summary>
    /// The dialog manager is a work around, for displaying dialog created by user code in KS and other non gui
    /// packages
    /// for more information see UserDialogType.cs
    /// this class provide a singleton instance and allows resgistrion of a single event, raised by the test exectuion
    /// thread. The user must ensure his event is being handled in the UI thread, so modal that it a windows form may be 
    /// created and be displayed by using invoke he must call ShowDialog directly after invoking the delgate
    /// otherwise this form will display should in the background
    /// With this implementation only a single modal form may be displayed at a given time. 
    /// </summary>
	
    /// The task of creating an empty  modal window etc.. is completed by PETS on TB thread then we could reverse it back to the
    /// ui thread by conecting to an UI event as performed here in ths class
    public class UserDialogManager
    {
        #region Variables Definition 
        /// <summary>
        /// singlton instance
        /// </summary>
        private static UserDialogManager _singleton;

        private static object _lock = new object();

        #region Events

        /// <summary>
        /// allows registration of single event, that is then activated by execution thread of the test block
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public delegate DialogResponse UserDialogRegistration(object sender, UserDialogEventArgs e);

        /// <summary>
        /// delegate for enabling or disabling the main GUI timer
        /// </summary>
        /// <param name="state"></param>
        public delegate void SetTimerState(bool newState);
        #endregion
        
        #region Methods

        //Event for setting of the main gui timer
        public event SetTimerState SetTimeStateEvent;
        /// <summary>
        /// Only the return value of the last subscriber is passed back when several handlers are
        /// attached.
        /// </summary>
        public event UserDialogRegistration UserDialogEvent;
        #endregion
        #endregion
        #region CTOR
        //external sources(other class) cannot create new instance.   
        private UserDialogManager()
        {
        }
        #endregion
        #region Singelton pattern access


        /// <remarks>
        /// In this implementation, only one modal dialog may be displayed at a given time. During shutdown registration
        /// must be removed by setting event to null; no persistant registration are currently supported
        /// </remarks>
        public static UserDialogManager Me
        {
            get
            {
                if (_singleton == null)
                {
                    lock (_lock)
                    {
                        if (_singleton == null)
                        {
                            _singleton = new UserDialogManager();
                        }
                    }
                }

                return _singleton;
            }
        }

        /// <summary>
        /// Method for setting the main gui timer
        /// </summary>
        /// <param name="state"></param>
        public void SetMainGuiTimerState(bool state)
        {
            //call delegate
            if (SetTimeStateEvent != null)
                SetTimeStateEvent(state);
        }
        #endregion  
        #region External Methods

        /// <summary>
        /// Display the GUI by invoking the UI thread. This GUI then invokes the original handle knowing that
        /// it current executing in the UI thread, giving Command CLS gui command support.
        /// </summary>
        /// <param name="myPlugin">pointer to plugin</param>
        /// <param name="myArgs">PETS event args</param>
        /// <returns>NA</returns>
        public DialogResponse DisplayGUIFromTB(ITBHandleGUI myPlugin, EventArgs myArgs)
        {
            var message = new CutomFormDisplayParameters {args = myArgs, plugin = myPlugin};
            UserDialogEventArgs e = new UserDialogEventArgs(UserDialogTypes.CustomForm, message);

            //call delegate
            if (UserDialogEvent != null)
            {
                return UserDialogEvent(this, e);
            }
            // With no subscriber the dialog is never shown and the caller gets NoResponse, so this
            // is indistinguishable from a user not answering.
            return DialogResponse.NoResponse;
        }

        /// <summary>
        /// Wrapper for users to call to allow gui to be displayed in the the execution thread.
        /// </summary>
        /// <param name="type">See the object type defined in UserDialogType.cs, this corresbonded to
        /// the type of display required</param>
        /// <param name="objToDisplay">Object to display passed self containing with the event arguments as the member DialogDisplay</param>
        /// <remarks>For more informtion see UserGUIMain.UserGUIMainEvent</remarks>
        /// <returns>Enumeration that indicate how the user responded IE Pressed on yes, no, timeout etc.</returns>
        public DialogResponse NotifyOpenUserDialog(UserDialogTypes type, object objToDisplay)
        {
            UserDialogEventArgs e = new UserDialogEventArgs(type, objToDisplay);

            //call delegate
            if (UserDialogEvent != null)
            {
                return UserDialogEvent(this, e);
            }
            return DialogResponse.NoResponse;
        }

        /// <summary>
        /// Wrapper for users to call to allow gui to be displayed in the the execution thread.
        /// </summary>
        /// <param name="type">See the object type defined in UserDialogType.cs, this corresbonded to
        /// the type of display required</param>
        /// <param name="objToDisplay">Object to display passed self containing with the event arguments as the member DialogDisplay</param>
        /// <param name="title">The title of the dialog</param>
        /// <remarks>For more informtion see UserGUIMain.UserGUIMainEvent</remarks>
        /// <returns>Enumeration that indicate how the user responded IE Pressed on yes, no, timeout etc.</returns>
        public DialogResponse NotifyOpenUserDialog(UserDialogTypes type, object objToDisplay, string title)
        {
            UserDialogEventArgs e = new UserDialogEventArgs(type, objToDisplay, title);

            //call delegate
            if (UserDialogEvent != null)
            {
                return UserDialogEvent(this, e);
            }
            return DialogResponse.NoResponse;
        }


        #endregion
    }
    #region Helper Classes

    /// <summary>
    /// Used to bundle object and return status/response better way of doing this would use generics
    /// but they don't work for safety reasons in the outgoing event args classes. Do not create directly;
    /// use methods USerDialogManager.NotifyOpenUserDialog
    /// </summary>
    public class UserDialogEventArgs : EventArgs
    {
        private object dialogDisplay;
        private string title;
        /// <summary>
        /// Type of display to open
        /// </summary>
        public UserDialogTypes DialogType { get; private set; }

        /// <summary>
        /// Outgoing response
        /// </summary>
        public DialogResponse res;

        /// <summary>
        /// The title of the dialog
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// Cast to the typed form being diplayed
        /// </summary>
        public System.Windows.Forms.Form Displayform
        {
            get
            {
                return GetObjectToDisplay<System.Windows.Forms.Form>();
            }
        }

        /// <summary>
        /// Cast to typed file dialog being displayed
        /// </summary>
        public System.Windows.Forms.FileDialog FileDialog
        {
            get
            {
                return GetObjectToDisplay<System.Windows.Forms.FileDialog>();
            }
        }

        /// <summary>
        /// Cast to typed folder dialog being displayed
        /// </summary>
        public System.Windows.Forms.CommonDialog FolderDialog
        {
            // FileDialog also derives from CommonDialog, so a file dialog is returned from this
            // property too.
            get
            {
                return GetObjectToDisplay<System.Windows.Forms.CommonDialog>();
            }
        }

        /// <summary>
        /// The object to dislay takes the form of type that contains the image path, method that returns the image object
        /// and scale factore for the message box
        /// </summary>
        public ImageMessageParameters MessageParams
        {
            get
            {
                return GetObjectToDisplay<ImageMessageParameters>();
            }
        }

        /// <summary>
        /// Cast to typed string dialog being displayed
        /// </summary>
        public string StrMsg
        {
            get
            {
                // A string payload gives a value only from StrMsg; every typed property returns
                // null for it.
                return GetObjectToDisplay<string>();
            }
        }

        /// <summary>
        /// Logic for showing a dialog using TB standards and XML event binding
        /// </summary>
        public CutomFormDisplayParameters CustomForm
        {
            get
            {
                return GetObjectToDisplay<CutomFormDisplayParameters>();
            }
        }

        /// <summary>
        /// Internal method used to type cast dialogDisplay as accessed from the events arguments given. Outgoing property using the
        /// UserDialogEvents so users don't have to manually put propery into a generic object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        private T GetObjectToDisplay<T>() where T :class
        {
            // The as cast gives null on a type mismatch, so only the property that matches
            // DialogType returns a value and the others are null.
            return dialogDisplay as T;
        }

        /// <summary>
        /// Internal ctor to bundle dialogDisplay and return value
        /// </summary>
        /// <param name="type">Type of display to open</param>
        /// <param name="dialogDisplay">object we are bundling in</param>
        public UserDialogEventArgs(UserDialogTypes type, object dialogDisplay)
        {
            this.dialogDisplay = dialogDisplay;
            DialogType = type;
            // The response starts as NoResponse, so a handler that does not set res reports no
            // answer.
            res = DialogResponse.NoResponse;
        }

        /// <summary>
        /// Internal ctor to bundle dialogDisplay and return value
        /// </summary>
        /// <param name="type">Type of display to open</param>
        /// <param name="dialogDisplay">object we are bundling in</param>
        /// <param name="title">Title of the dialog</param>
        public UserDialogEventArgs(UserDialogTypes type, object dialogDisplay, string title)
        {
            this.dialogDisplay = dialogDisplay;
            this.title = title;
            DialogType = type;
            res = DialogResponse.NoResponse;
        }
    }
    #endregion
}
