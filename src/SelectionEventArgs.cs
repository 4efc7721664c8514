/*
 * Immutable event payloads: SelectionEventArgs reports a folder by its URI, root URI and display
 * name, plus whether a drag is in progress, and InputFormArgs carries the text typed into an input
 * form, whether it was cancelled, and a caller context string returned unchanged.
 */
using System;
using System.Windows.Forms;

namespace ExchangeSDK.Tools.ExchangeTreeView
{
	public class SelectionEventArgs : EventArgs
	{
		private readonly string rootUri = "";
		private readonly string uri = "";
		private readonly string displayName = "";
		private readonly bool inDrag = false;

		/// <summary>
		/// Arguments arrive as Uri, RootUri, DisplayName, inDrag; the first three are all strings,
		/// so swapping them still compiles.
		/// </summary>
		public SelectionEventArgs(string Uri, string RootUri, string DisplayName, bool inDrag)
		{
			this.uri = Uri;
			this.rootUri = RootUri;
			this.displayName = DisplayName;
			this.inDrag = inDrag;
		}

		public string Uri
		{
			get {return this.uri;}
		}

		public string RootUri
		{
			get {return this.rootUri;}
		}

		public string DisplayName
		{
			get {return this.displayName;}
		}

        public bool InDrag
        {
            get { return this.inDrag; }
        }
    }
	/// <summary>
	/// Contains the data for the control events.
	/// </summary>
	internal sealed class InputFormArgs : EventArgs
	{
		private readonly bool m_Canceled = false;
		private readonly string m_EnteredText = "";
		private readonly string m_UserContext = "";

		/// <summary>
		/// Default constructor.
		/// </summary>
		internal InputFormArgs(string enteredText, bool Canceled, string userContext)
		{
			this.m_Canceled = Canceled;
			this.m_EnteredText = enteredText;
			this.m_UserContext = userContext;
		}

		public string UserContext
		{
			get {return this.m_UserContext;}
		}
		public string EnteredText
		{
			get {return this.m_EnteredText;}
		}
		public bool Canceled
		{
			get {return this.m_Canceled;}
		}
	}
}
