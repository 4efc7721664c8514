/*
 * Tree node for one folder: the base TreeNode shows the display name as its text, and the node
 * also carries the folder's URI and the URI of the root it belongs to.
 */
using System;
using System.Windows.Forms;

namespace ExchangeSDK.Tools.ExchangeTreeView
{
	internal class ExchTreeNode: TreeNode
	{
		public string RootUri
		{
			get {return this.m_rootUri; }
			set 
			{
				if ( this.m_rootUri != value )
				{
					this.m_rootUri = value;
				}
			}
		}

		public string Uri
		{
			get {return this.m_uri; }
			set 
			{
				if ( this.m_uri != value )
				{
					this.m_uri = value;
				}
			}
		}

		private string m_rootUri;

		private string m_uri;

		/// <summary>
		/// Contructor.
		/// </summary>
		public ExchTreeNode( string displayName ) : base()
		{
			this.Text = displayName;
		}
	}
}
