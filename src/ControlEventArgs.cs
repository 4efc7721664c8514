using System;
using System.Windows.Forms;

namespace ExchangeSDK.Tools.ExchangeTreeView
{
	/// <summary>
	/// Contains the data for the control events.
	/// </summary>
	public class ControlEventArgs : EventArgs
	{
		/// <summary>
		/// The fields start empty, but the constructor overwrites them, so a null argument reaches
		/// the property unchanged.
		/// </summary>
		private readonly string errorContext = "";
		private readonly string errorText = "";

		/// <summary>
		/// ErrorConstant is a plain int, and nothing here ties it to the LocalizableErrors values.
		/// </summary>
		private readonly int errorConstant = 0;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ControlEventArgs(string errorText, string errorContext, int errorConstant)
		{
			this.errorContext = errorContext;
			this.errorText = errorText;
			this.errorConstant = errorConstant;
		}

		public int ErrorConstant
		{
			get {return this.errorConstant;}
		}
		public string ErrorText
		{
			get {return this.errorText;}
		}
		public string ErrorContext
		{
			get {return this.errorContext;}
		}

		/// <summary>
		/// The kinds of error that the control reports in ErrorConstant.
		/// </summary>
		public enum UCEventType
		{
			NoNodesToRemove,
			FolderDoesNotExist,
			SpecialCharsInCredentials,
			RootAlreadyExists,
			RootLimit,
			ControlGeneratedError,
			ExchangeNotAvailable,
			DragDropNotAllowedAcrossServers,
			FolderNotFound,
			FolderAlreadyExists
		}
    }

    /// <summary>
    /// Contains the data for the control events.
    /// </summary>
    public class ControlGeneratedEventArgs : EventArgs
    {
        /// <summary>
        /// Error data carrying a message and the name of the method where it arose. Both values are
        /// fixed at construction.
        /// </summary>
        private readonly string errorMessage = "";
        private readonly string errorMethod = "";

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ControlGeneratedEventArgs(string errorMessage, string errorMethod)
        {
            this.errorMessage = errorMessage;
            this.errorMethod = errorMethod;
        }

        public string ErrorMessage
        {
            get { return this.errorMessage; }
        }
        public string ErrorMethod
        {
            get { return this.errorMethod; }
        }
	}
}
