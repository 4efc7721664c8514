using System;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.ComponentModel;
using System.Resources;
using System.IO;
using System.Drawing;

namespace ExchangeSDK.Tools.ExchangeTreeView 
{
	public class ExchangeTreeViewControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;

		// declare classes
		private ConnectDataClass connectDataClass;
		private WebDavHelper webDavHelper;
		private WebDavAccessor webDavAccessor;
		private DragNodes dragNodes;

		// declare cursors and icons
		private System.Windows.Forms.Cursor	dragIcon;
		private System.Drawing.Icon treeImageFolderOpen ;
		private System.Drawing.Icon	treeImageFolderClosed ;
		private System.Windows.Forms.ContextMenu defaultMenu;
		private System.Windows.Forms.MenuItem defaultMenuNew;
		private System.Windows.Forms.TreeView treeViewMain;
		private InputForm folderInputForm;

		// localized strings
		private string Loc_inputBoxPrompt;
		private string Loc_inputBoxAccept;
		private string Loc_inputBoxCancel;
		private string Loc_inputBoxTitleRename;
		private string Loc_inputBoxTitleNew;
		private string Loc_contextMenuNew;
		private string Loc_contextMenuRename;
		private string Loc_contextMenuDelete;
		private string Loc_contextDragMenuMove;
		private string Loc_contextDragMenuCopy;
		private string Loc_contextDragMenuCancel;
		private string Loc_promptConfirmDelete;
		private string Loc_folderAlreadyExists;
		private string Loc_rootDoesNotExist;
        private string Loc_noNodesToRemove;
		private string Loc_exchangeNotAvailableNode;
        private string Loc_folderNotFound;
		private string Loc_rowLimitOfTen;
		private string Loc_rowAlreadyExists;
		private string Loc_dragNotAllowedAcrossServers;
		private string Loc_specialCharsInCredentials;
		private string Loc_unableToDeleteFolder;
		private string Loc_unableToMoveFolder;
		private string Loc_unableToCopyFolder;
		private string Loc_unableToRenameFolder;
		private string Loc_authorizationFailure;

		private System.Windows.Forms.MenuItem defaultMenuRename;
		private System.Windows.Forms.MenuItem defaultMenuDelete;
		private System.Windows.Forms.MenuItem menuDivider1;

		// drag drop vars
		private int				clientMouseX;
		private int				clientMouseY;
		private int				dragMouseX;
		private int				dragMouseY;
		private bool			inDragMode = false;
		private bool			isMouseButtonLeft = false;

		private System.Windows.Forms.ContextMenu dragDropMenu;
		private System.Windows.Forms.MenuItem dragDropMenuMove;
		private System.Windows.Forms.MenuItem dragDropMenuCopy;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.ContextMenu rootMenu;
		private System.Windows.Forms.MenuItem menuRootNew;
		private System.Windows.Forms.MenuItem menuRootCancel;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem dragDropMenuCancel;

        // public vars
        public string ApplicationName ;   

		/// <summary>
		/// These setters replace the text loaded from resources. Call them after construction,
		/// because the constructor loads the resource text.
		/// </summary>
		public void SetInputFormText (string inputBoxPrompt, string inputBoxAcceptButton, string inputBoxCancelButton, string inputBoxTitleRename, string inputBoxTitleNew)
		{
			Loc_inputBoxPrompt = inputBoxPrompt;
			Loc_inputBoxAccept = inputBoxAcceptButton;
			Loc_inputBoxCancel = inputBoxCancelButton;
			Loc_inputBoxTitleRename = inputBoxTitleRename;
			Loc_inputBoxTitleNew = inputBoxTitleNew;
		
		}
		public void SetContextDefaultMenuText (string contextNew, string contextRename, string contextDelete)
		{
			Loc_contextMenuNew = contextNew;
			Loc_contextMenuRename = contextRename;
			Loc_contextMenuDelete = contextDelete;
		}
		public void SetContextDragMenuText (string contextMove, string contextCopy, string contextCancel)
		{
			Loc_contextDragMenuMove = contextMove;
			Loc_contextDragMenuCopy = contextCopy;
			Loc_contextDragMenuCancel = contextCancel;


		}

		// init local variables
		const string INPUT_BOX_NEW = "1";
		const string INPUT_BOX_RENAME = "2";
		private bool treeInitialized = false;

		/// public vars 
		public bool ContextMenuEnabled = true;
		public bool DragDropEnabled = true;
		public bool ErrorsReturnedNotDisplayed = false;

		const bool MOUSE_IN_DRAG = true;
		const bool MOUSE_NOT_IN_DRAG = false;

		// public Constructor
		public ExchangeTreeViewControl ()
		{
			
			try
			{
				InitializeComponent();
			
				// create utility classes
				this.connectDataClass = new ConnectDataClass();
				this.webDavHelper = new WebDavHelper();
				this.webDavAccessor = new WebDavAccessor();
				this.dragNodes = new DragNodes();
				
				//	create the in memory database
				connectDataClass.InitializeInMemoryDataBase();

				// create and wire-up events for input form
				this.folderInputForm = new InputForm();
				this.folderInputForm.ButtonSelection += new EventHandler (InputFormButtonSelection);

				// localize all text 
				LocalizeForm();
			}
			catch (Exception ex)
			{
				throw ex;
			}


		}
		private void LocalizeForm()
		{

			try
			{
				// load resources
				ResourceManager 			manManager ;
                // The base name "Application" must match the embedded .resources name in this
                // assembly, or each GetString call throws.
                manManager = new ResourceManager("Application", GetType().Assembly);    // the name is the first item in the toplevel default namespace 
		
				// load resource values
                this.ApplicationName = manManager.GetString("ApplicationName");
				this.Loc_inputBoxTitleRename = manManager.GetString("InputBoxTitleRename");
                this.Loc_inputBoxTitleNew = manManager.GetString("InputBoxTitleNew");
                this.Loc_inputBoxAccept = manManager.GetString("InputBoxAccept");
                this.Loc_inputBoxCancel = manManager.GetString("InputBoxCancel");
                this.Loc_inputBoxPrompt = manManager.GetString("InputBoxPrompt");
				this.Loc_contextMenuNew = manManager.GetString("ContextMenuNew");
				this.Loc_contextMenuRename = manManager.GetString("ContextMenuRename");
				this.Loc_contextMenuDelete = manManager.GetString("ContextMenuDelete");
				this.Loc_contextDragMenuMove = manManager.GetString("DragDropMove");
				this.Loc_contextDragMenuCopy = manManager.GetString("DragDropCopy");
				this.Loc_contextDragMenuCancel = manManager.GetString("DragDropCancel");

				this.Loc_folderAlreadyExists = manManager.GetString("Error_FolderAlreadyExists");
				this.Loc_rootDoesNotExist = manManager.GetString("Error_RootDoesNotExist");
				this.Loc_noNodesToRemove = manManager.GetString("Error_NoNodesToRemove");
				this.Loc_exchangeNotAvailableNode = manManager.GetString("Error_ServerNotAvailable");
                this.Loc_folderNotFound = manManager.GetString("Error_FolderNotFound");
				this.Loc_rowLimitOfTen = manManager.GetString("Error_RootLimit");
				this.Loc_rowAlreadyExists = manManager.GetString("Error_DuplicateRoot");
				this.Loc_dragNotAllowedAcrossServers = manManager.GetString("Error_NoDragAcrossServers");
				this.Loc_specialCharsInCredentials = manManager.GetString("Error_SpecialCharsInCredentials");
				this.Loc_unableToDeleteFolder =  manManager.GetString("Error_UnableToDelete");
				this.Loc_unableToMoveFolder = manManager.GetString("Error_UnableToMove");
				// This reuses the "Error_UnableToDelete" resource key for the rename message.
				this.Loc_unableToRenameFolder = manManager.GetString("Error_UnableToDelete");
				this.Loc_unableToCopyFolder = manManager.GetString("Error_UnableToCopy");
				this.Loc_authorizationFailure = manManager.GetString("Error_AuthorizationFailure");
				this.Loc_promptConfirmDelete = manManager.GetString("Prompt_ConfirmDelete");
                
                //load resource icons
                System.Reflection.Assembly thisExe;
                // Icons are read from the calling assembly's manifest resources by their plain
                // file names.
                thisExe = System.Reflection.Assembly.GetCallingAssembly();
                System.IO.Stream file = thisExe.GetManifestResourceStream("dragfolder.ico");
                this.dragIcon = new System.Windows.Forms.Cursor(file);                
                file.Close();

                System.IO.Stream file2 = thisExe.GetManifestResourceStream("FolderClosed.ico");
                System.IO.Stream file3 = thisExe.GetManifestResourceStream("FolderOpen.ico");

                treeImageFolderOpen = new System.Drawing.Icon(file3);
                treeImageFolderClosed = new System.Drawing.Icon(file2);
                file2.Close();
                file3.Close();
                // Index 0 is the closed-folder image used for nodes; index 1 is the open image
                // used for the selected node.
                imageList.Images.Clear();
                imageList.Images.Add(treeImageFolderClosed);
                imageList.Images.Add(treeImageFolderOpen);
                this.treeViewMain.ImageList = imageList;
                this.treeViewMain.ImageIndex = 0;
                this.treeViewMain.SelectedImageIndex= 1;

			}
			catch (Exception ex)
			{
				throw ex;
			}
		}


		// init subroutines
		public void RemoveAllRoots()
		{
			try
			{
				// An empty tree is reported to the user or raised as an event, never thrown.
				if ( this.treeViewMain.Nodes.Count == 0 )
				{
					// return msg that there are no nodes to remove
					if (this.ErrorsReturnedNotDisplayed)
						FireErrorEvent ( Loc_noNodesToRemove, ApplicationName,(int) ControlEventArgs.UCEventType.NoNodesToRemove );
					else
						MessageBox.Show ( Loc_noNodesToRemove, ApplicationName);
					return;
				}
				// remove roots from tree
				InitializeTree();
				// remove roots in database
				this.connectDataClass.DeleteAllConnections();
			}
			catch ( Exception ex )
			{
				throw ex;
			}

		}
		public void RemoveRoot ( string uri )
		{
			if ( this.treeViewMain.Nodes.Count == 0 )
			{
				// return msg that there are no nodes to remove
				if (this.ErrorsReturnedNotDisplayed)
					FireErrorEvent ( Loc_noNodesToRemove, ApplicationName,(int) ControlEventArgs.UCEventType.NoNodesToRemove );
				else
					MessageBox.Show ( Loc_noNodesToRemove, ApplicationName);
				return;
			}
			try
			{
				// check if root node exists in connections
				DataRow connectRow = this.connectDataClass.GetConnection ( uri );
				if ( connectRow == null )
				{
					// root doesn't exist
					if (this.ErrorsReturnedNotDisplayed)
						FireErrorEvent ( Loc_rootDoesNotExist, ApplicationName,(int) ControlEventArgs.UCEventType.FolderDoesNotExist );
					else
						MessageBox.Show ( Loc_rootDoesNotExist, ApplicationName);
					return;
				}
				// remove root node from tree
				ExchTreeNode treeRoot;
				// Every root node whose Uri matches is removed. Removing nodes while the loop
				// indexes forward moves the next node into the current index, so it gets skipped.
				for ( int x=0; x < treeViewMain.Nodes.Count; x++ )
				{
					treeRoot = (ExchTreeNode) this.treeViewMain.Nodes[x];

					// if root exists, remove node from tree
					if ( treeRoot.Uri == uri )
						// remove root and all it's children
						this.treeViewMain.Nodes.Remove ( treeRoot );

				}
				// remove the root from the database
				this.connectDataClass.DeleteConnection ( uri );
			}
			catch ( Exception ex )
			{
				throw ex;
			}

		}
		public bool AddRoot( string uri, string rootNodeName, string username, string password, string domain )
		{
			// check input strings for special characters
			string patternString = @"^([a-zA-Z0-9@.\s]{1,255})$";
			Regex nameRegex = new Regex(patternString);
			if (!(nameRegex.IsMatch(username)) || !(nameRegex.IsMatch(domain)))
			{
				if (this.ErrorsReturnedNotDisplayed)
					FireErrorEvent ( Loc_specialCharsInCredentials, ApplicationName,(int) ControlEventArgs.UCEventType.SpecialCharsInCredentials );
				else
					MessageBox.Show ( Loc_specialCharsInCredentials, ApplicationName);
				return false;
			}

			ExchTreeNode		rootNode = null;
			try
			{
				// set up tree when first connection is made
				if ( treeInitialized == false )
					InitializeTree();

				// create new roots
				rootNode = new ExchTreeNode ( rootNodeName );
				// add tree and db together		
				this.treeViewMain.Nodes.Add(rootNode);
				// test if parent already exists and return flag
				if ( this.connectDataClass.AddConnection( uri, rootNodeName, username, password, domain ) == false )
				{
					this.treeViewMain.Nodes.RemoveAt(rootNode.Index);
					if ( this.connectDataClass.ErrorCondition == (int) ConnectDataClass.ConnectDataError.RowAlreadyExists )
					{
						if (this.ErrorsReturnedNotDisplayed)
							FireErrorEvent ( Loc_rowAlreadyExists, ApplicationName,(int) ControlEventArgs.UCEventType.RootAlreadyExists);
						else
							MessageBox.Show( Loc_rowAlreadyExists, ApplicationName);
						return false;
					}
					if ( this.connectDataClass.ErrorCondition == (int) ConnectDataClass.ConnectDataError.RowLimitReached )
					{
						if (this.ErrorsReturnedNotDisplayed)
							FireErrorEvent ( Loc_rowLimitOfTen, ApplicationName,(int) ControlEventArgs.UCEventType.RootLimit );
						else
							MessageBox.Show( Loc_rowLimitOfTen, ApplicationName );
						return false;
					}

				}

				// set root values in new root node
				rootNode.RootUri = uri;
				rootNode.Uri = uri;

				
				// populate the first level of child nodes 
				DataRow connectRow = this.connectDataClass.GetConnection ( uri );
				this.webDavAccessor.SetCredentials (connectRow );

				// execute test command for connection
				this.webDavAccessor.ConnectTest ( uri );

				this.PopulateTreeView ( rootNode.Nodes, uri, uri );
				// select root node to highlight it
				this.treeViewMain.SelectedNode = rootNode;
				// set focus to this control
				this.treeViewMain.Select();
				this.treeViewMain.Refresh();
				return true;

			}
			catch ( Exception ex )
			{
				// remove connection if it exists
				this.connectDataClass.DeleteConnection( uri );
				// remove node and all children from node
				if (rootNode != null)
					this.treeViewMain.Nodes.RemoveAt(rootNode.Index);
				// signal error	and return
				FireErrorEvent ( ex.Message, ApplicationName,(int) ControlEventArgs.UCEventType.ControlGeneratedError );
				return false;
			}



		}
		private void InitializeTree()
		{
			try
			{
				this.treeViewMain.Nodes.Clear();
				this.Refresh();
				this.treeInitialized = true;
			}
			catch ( Exception ex )
			{
				throw ex;
			}
		}
		private void PopulateTreeView (TreeNodeCollection tNodes, string rootUri, string currentUri )
		{
			this.treeViewMain.Cursor = Cursors.WaitCursor;
			// create return string holders
			string folderName = "";
			string	folderUri = "";
			string	folderHasSubs = "";

			// init
			try
			{
			// get connection data
			DataRow connectRow = this.connectDataClass.GetConnection ( rootUri);

			// if this is the first call, make the connection primed and ready
			DataView dView = null;
			try 
			{
				dView = this.webDavHelper.GetFolders( currentUri, connectRow );
			}
			catch ( Exception ex )
			{
				// error handling
                this.treeViewMain.Cursor = Cursors.Default;
				// When the server returns 503, the message is shown or raised here and no folders
				// are added.
				if ( WebDavAccessor.WEBDAV_ERROR_SERVICE_UNAVAILABLE == this.webDavHelper.CoreResponse  )
				{
					if (this.ErrorsReturnedNotDisplayed)
						FireErrorEvent ( Loc_exchangeNotAvailableNode, ApplicationName,(int) ControlEventArgs.UCEventType.ExchangeNotAvailable );
					else
						MessageBox.Show ( Loc_exchangeNotAvailableNode, ApplicationName);
					return;
				}
				else
					throw ex;
			}

			// make node and add to tree view

			foreach ( DataRowView drv in dView )
			{
				// get values and add them to nodes
				folderName = drv[WebDavHelper.FolderColumnNames.folderName.ToString()].ToString();
				folderUri = drv[WebDavHelper.FolderColumnNames.uri.ToString()].ToString();
				folderHasSubs = drv[WebDavHelper.FolderColumnNames.hasSubs.ToString()].ToString();

				// create a new node
				ExchTreeNode newNode = new ExchTreeNode( folderName );

				// only root needs this value 
				newNode.RootUri = rootUri;
				// and every node this value
				newNode.Uri = folderUri;
				// add node to teeview
				tNodes.Add ( newNode );
				// if node has a child element then put in empty node to create parent node with '+' sign
				if ( folderHasSubs == WebDavAccessor.WEBDAV_TRUE )
				{
					// Placeholder child so the node shows a '+' before its children are loaded;
					// BeforeExpand clears it and loads the real folders. The GUID text keeps it
					// from matching any real folder name.
					ExchTreeNode	workNode = new ExchTreeNode (Guid.NewGuid().ToString() );
					newNode.Nodes.Add (workNode);
				}
			}
			}
			catch ( Exception ex )
			{
				this.treeViewMain.Cursor = Cursors.Default;
				throw ex;
			}

			this.treeViewMain.Cursor = Cursors.Default;
			
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.treeViewMain = new System.Windows.Forms.TreeView();
			this.defaultMenu = new System.Windows.Forms.ContextMenu();
			this.defaultMenuNew = new System.Windows.Forms.MenuItem();
			this.menuDivider1 = new System.Windows.Forms.MenuItem();
			this.defaultMenuRename = new System.Windows.Forms.MenuItem();
			this.defaultMenuDelete = new System.Windows.Forms.MenuItem();
			this.dragDropMenu = new System.Windows.Forms.ContextMenu();
			this.dragDropMenuMove = new System.Windows.Forms.MenuItem();
			this.dragDropMenuCopy = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.dragDropMenuCancel = new System.Windows.Forms.MenuItem();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.rootMenu = new System.Windows.Forms.ContextMenu();
			this.menuRootNew = new System.Windows.Forms.MenuItem();
			this.menuRootCancel = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// treeViewMain
			// 
			this.treeViewMain.AllowDrop = true;
			this.treeViewMain.Cursor = System.Windows.Forms.Cursors.SizeAll;
			this.treeViewMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeViewMain.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.treeViewMain.ImageIndex = -1;
			this.treeViewMain.Name = "treeViewMain";
			this.treeViewMain.SelectedImageIndex = -1;
			this.treeViewMain.Size = new System.Drawing.Size(308, 232);
			this.treeViewMain.TabIndex = 8;
			this.treeViewMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewMain_MouseDown);
			this.treeViewMain.Click += new System.EventHandler(this.treeViewMain_Click);
			this.treeViewMain.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewMain_MouseUp);
			this.treeViewMain.DragOver += new System.Windows.Forms.DragEventHandler(this.treeViewMain_DragOver);
			this.treeViewMain.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeViewMain_BeforeExpand);
			this.treeViewMain.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeViewMain_Drag);
			this.treeViewMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewMain_AfterSelect);
			this.treeViewMain.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeViewMain_DragEnter);
			this.treeViewMain.MouseMove += new System.Windows.Forms.MouseEventHandler(this.treeViewMain_MouseMove);
			this.treeViewMain.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeViewMain_DragDrop);
			this.treeViewMain.DragLeave += new System.EventHandler(this.treeViewMain_DragLeave);
			this.treeViewMain.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.treeViewMain_GiveFeedback);
			// 
			// defaultMenu
			// 
			this.defaultMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.defaultMenuNew,
																						this.menuDivider1,
																						this.defaultMenuRename,
																						this.defaultMenuDelete});
			this.defaultMenu.Popup += new System.EventHandler(this.defaultMenu_Popup);
			// 
			// defaultMenuNew
			// 
			this.defaultMenuNew.Index = 0;
			this.defaultMenuNew.Text = "New";
			this.defaultMenuNew.Click += new System.EventHandler(this.defaultMenuNew_Click);
			// 
			// menuDivider1
			// 
			this.menuDivider1.Index = 1;
			this.menuDivider1.Text = "-";
			// 
			// defaultMenuRename
			// 
			this.defaultMenuRename.Index = 2;
			this.defaultMenuRename.Text = "Rename";
			this.defaultMenuRename.Click += new System.EventHandler(this.DefaultMenuRename_Click);
			// 
			// defaultMenuDelete
			// 
			this.defaultMenuDelete.Index = 3;
			this.defaultMenuDelete.Text = "Delete";
			this.defaultMenuDelete.Click += new System.EventHandler(this.DefaultMenuDelete_Click);
			// 
			// dragDropMenu
			// 
			this.dragDropMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.dragDropMenuMove,
																						 this.dragDropMenuCopy,
																						 this.menuItem3,
																						 this.dragDropMenuCancel});
			this.dragDropMenu.Popup += new System.EventHandler(this.defaultMenu_Popup);
			// 
			// dragDropMenuMove
			// 
			this.dragDropMenuMove.Index = 0;
			this.dragDropMenuMove.Text = "Move";
			this.dragDropMenuMove.Click += new System.EventHandler(this.dragDropMenu_Move);
			// 
			// dragDropMenuCopy
			// 
			this.dragDropMenuCopy.Index = 1;
			this.dragDropMenuCopy.Text = "Copy";
			this.dragDropMenuCopy.Click += new System.EventHandler(this.dragDropMenu_Copy);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "-";
			// 
			// dragDropMenuCancel
			// 
			this.dragDropMenuCancel.Index = 3;
			this.dragDropMenuCancel.Text = "Cancel";
			this.dragDropMenuCancel.Click += new System.EventHandler(this.dragDropMenu_Cancel);
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// rootMenu
			// 
			this.rootMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuRootNew,
																					 this.menuItem2,
																					 this.menuRootCancel});
			this.rootMenu.Popup += new System.EventHandler(this.defaultMenu_Popup);
			// 
			// menuRootNew
			// 
			this.menuRootNew.Index = 0;
			this.menuRootNew.Text = "New";
			this.menuRootNew.Click += new System.EventHandler(this.menuRootNew_Click);
			// 
			// menuRootCancel
			// 
			this.menuRootCancel.Index = 2;
			this.menuRootCancel.Text = "Cancel";
			this.menuRootCancel.Click += new System.EventHandler(this.menuRootCancel_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// ExchangeTreeViewControl
			// 
			this.Controls.Add(this.treeViewMain);
			this.Name = "ExchangeTreeViewControl";
			this.Size = new System.Drawing.Size(308, 232);
			this.ResumeLayout(false);

		}
		#endregion

		private void treeViewMain_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			try
			{
				// get the mouse location
				this.dragMouseX = e.X;
				this.dragMouseY = e.Y;

				// get location in tree
				ExchTreeNode locatedNode = LocateTreeNode ( this.dragMouseX, this.dragMouseY, MOUSE_IN_DRAG);
					
				// ESC out if no node is selected
				if ( locatedNode == null )
					return;
				// select the node under the mouse if it changed
				else if ( !locatedNode.Equals ( this.dragNodes.SelectedDragNode ) )
				{
					// select the node
					this.treeViewMain.SelectedNode = locatedNode;
					this.dragNodes.SelectedDragNode = locatedNode;
				}

			}
			catch ( Exception ex )
			{
				FireControlGeneratedEvent (ex.Message, MethodBase.GetCurrentMethod().ToString() );
			}
		
		}
		private void treeViewMain_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.clientMouseX = e.X;
			this.clientMouseY = e.Y;
		
		}
		private void treeViewMain_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// return if not selected node yet
			if ( this.treeViewMain.SelectedNode == null )
				return;

			// see if this node is selected
			bool returnValue = IsSameNode ( e.X, e.Y, (ExchTreeNode) this.treeViewMain.SelectedNode, MOUSE_NOT_IN_DRAG );

			// find selected node in tree
			ExchTreeNode selectedNode = LocateTreeNode ( e.X, e.Y, MOUSE_NOT_IN_DRAG );

			// remember whether the left button is pressed
			if (e.Button.ToString() == "Left")
				this.isMouseButtonLeft = true;
			else 
				this.isMouseButtonLeft = false;

			// select the node under the mouse if it is not the selected one
			if ( returnValue == false )
			{
				if ( selectedNode == null )
					return;
				this.treeViewMain.SelectedNode = selectedNode;
			}
			



		}
		private void treeViewMain_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.clientMouseX = e.X;
			this.clientMouseY = e.Y;
		}
		private void treeViewMain_Click(object sender, System.EventArgs e)
		{
			// exit if context menus are disabled
			if (!ContextMenuEnabled)
				return;

			// on single click
            bool returnValue = IsSameNode ( this.clientMouseX, this.clientMouseY, (ExchTreeNode) this.treeViewMain.SelectedNode, MOUSE_NOT_IN_DRAG );

			// The context menu appears only for a non-left click on the selected node, and only
			// outside a drag. The root menu has no rename or delete.
			if ( (returnValue == true) && (this.isMouseButtonLeft == false) && (this.inDragMode == false))
			{
				if ( IsRoot ( (ExchTreeNode) this.treeViewMain.SelectedNode ) )
				{
					// show root menu
					this.menuRootNew.Text = this.Loc_contextMenuNew;
					this.ContextMenu = this.rootMenu;
					// this shows the context menu in the correct place
					this.ContextMenu.Show(this.treeViewMain,new Point(this.clientMouseX,this.clientMouseY)) ;
				}
				// if this is not the root node then show the default context menu
				else
                {
					this.defaultMenuNew.Text = this.Loc_contextMenuNew;
					this.defaultMenuRename.Text = this.Loc_contextMenuRename;
					this.defaultMenuDelete.Text = this.Loc_contextMenuDelete;
					this.ContextMenu = this.defaultMenu;
					this.ContextMenu.Show(this.treeViewMain,new Point(this.clientMouseX,this.clientMouseY)) ;
                }
			}

		}
		private void treeViewMain_Drag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			// turn off flag used to display drag drop context menu
			if (this.inDragMode == true)
				this.inDragMode = false;

			try
			{
				// can't move the root nodes
				if ( IsRoot ( (ExchTreeNode)this.treeViewMain.SelectedNode ) )
					return;

				// start drag drop
				if ( this.DragDropEnabled)
					this.treeViewMain.DoDragDrop ( this.treeViewMain.SelectedNode, DragDropEffects.None);        
            
			}
			catch ( Exception ex )
			{
				FireControlGeneratedEvent (ex.Message, MethodBase.GetCurrentMethod().ToString() );
			}
		
		}
		private void treeViewMain_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// get values from node
            ExchTreeNode exNode = (ExchTreeNode) this.treeViewMain.SelectedNode;
            // create event object
            SelectionEventArgs args = new SelectionEventArgs ( exNode.Uri, exNode.RootUri, exNode.Text, this.inDragMode );
			// fire event
			OnSelection ( args );
		}
		private void treeViewMain_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			this.dragMouseX = e.X;
			this.dragMouseY = e.Y;		
		}
		private void treeViewMain_GiveFeedback(object sender, System.Windows.Forms.GiveFeedbackEventArgs e)
		{
			// While dragging, the drag icon replaces the system drag cursors.
			if ( inDragMode )			
			{             
				e.UseDefaultCursors = false;                
				((Control)sender).Cursor = this.dragIcon;              
			}          
			else
				e.UseDefaultCursors = true;       
		}
		private void treeViewMain_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			try
			{
				// Drops the placeholder child (or children loaded earlier) so every expand reloads
				// the folders from the server and never shows duplicates.
				e.Node.Nodes.Clear();
				
				// return if node not set yet
				if ( e.Node == null )
					return;

				// highlight current node
				this.treeViewMain.SelectedNode = e.Node;
				this.treeViewMain.Refresh();

				// display wait cursor 
				this.treeViewMain.Cursor = Cursors.WaitCursor;

				// load the child nodes of the expanded node
				ExchTreeNode workExchTreeNode = (ExchTreeNode) e.Node;
				// The expanded node's RootUri picks the connection row and so the credentials,
				// while its Uri is the folder whose children are listed.
				this.PopulateTreeView ( e.Node.Nodes, workExchTreeNode.RootUri, workExchTreeNode.Uri );

				// reset cursor pointer
				this.treeViewMain.Cursor = Cursors.Default;

			}
			catch ( Exception ex )
			{
				// reset cursor pointer
				this.treeViewMain.Cursor = Cursors.Default;
				FireControlGeneratedEvent (ex.Message, MethodBase.GetCurrentMethod().ToString() );
			}

		
		}
		private void treeViewMain_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// return if node not set yet, or if the item dragged is not a node of the tree
			if ( this.treeViewMain.SelectedNode == null || !e.Data.GetDataPresent ( typeof ( ExchTreeNode ) ) )
			{
				this.dragNodes.StartingDragNode = null;
				return;
			}

			// create local vars
			ExchTreeNode tempSelectedNode;

			// flagt that we are in drag
			this.inDragMode = true;       

			try
			{ 
				// save starting drag node        
				this.dragNodes.StartingDragNode =  (ExchTreeNode) this.treeViewMain.SelectedNode;       
            
				// set cursor and drag options
				e.Effect = DragDropEffects.None;
				this.treeViewMain.Cursor = this.dragIcon;
            
				// get right spot in the y dimension by locating the related treenode
				tempSelectedNode = LocateTreeNode ( e.X, e.Y, MOUSE_IN_DRAG);
            
				// mouse is not over a node
				if ( tempSelectedNode == null )
				{
					 // When the cursor is not over a node, the current selection is used as the
					 // drop target so DragLeave always has a node to compare.
					 this.dragNodes.SelectedDragNode =  (ExchTreeNode) this.treeViewMain.SelectedNode;
					 return;
				} 
				// set current node as drag node        
				// select the drop node so that information can be accessed in drag event handlers 
				this.treeViewMain.SelectedNode = tempSelectedNode;     
				this.dragNodes.SelectedDragNode =  tempSelectedNode;
			}
			catch ( Exception ex )
			{
				FireControlGeneratedEvent (ex.Message, MethodBase.GetCurrentMethod().ToString() );
			}


		}
		private void treeViewMain_DragLeave(object sender, System.EventArgs e)
		{
			// process messages
			this.treeViewMain.Cursor = System.Windows.Forms.Cursors.Default;
			this.inDragMode = false;

			// validate and set starting and drop nodes
			// DragEnter gave no starting node: the item was not dragged from this tree
			if ( this.dragNodes.StartingDragNode == null )
				return;

			// ##can't move a node across servers
			if ( this.dragNodes.StartingDragNode.RootUri != this.dragNodes.SelectedDragNode.RootUri )
			{
				if (this.ErrorsReturnedNotDisplayed)
					FireErrorEvent ( Loc_dragNotAllowedAcrossServers, ApplicationName,(int) ControlEventArgs.UCEventType.DragDropNotAllowedAcrossServers );
				else
					MessageBox.Show ( Loc_dragNotAllowedAcrossServers, ApplicationName );
				return;
			}

			try 
			{

				// ##mouse just moved off the same node (no change)
				bool moveResult = IsSameNode ( this.dragMouseX, this.dragMouseY, this.dragNodes.StartingDragNode, MOUSE_IN_DRAG );
				// Leaving the start node's own row means nothing moved, so the drag state is reset
				// and no action is taken.
				if ( moveResult == true )
				{
					this.dragNodes.StartingDragNode = null;
					return;
				}

				// ##get drop location
				ExchTreeNode locatedNode = LocateTreeNode ( this.dragMouseX, this.dragMouseY, MOUSE_IN_DRAG );				
					
				// ESC out if no node is selected
				if ( locatedNode == null )
				{
					this.dragNodes.StartingDragNode = null;
					return;
				}

				// ##can't move parents under their own child nodes
				if ( IsNodeParentOfDestination ( this.dragNodes.StartingDragNode, locatedNode ) )
				{
					this.dragNodes.StartingDragNode = null;
					return;
				}

				// ##can't drop outside of the tree view
				int mouseCaptureX;
				int mouseCaptureY;
				Point screenPoint;
				Point clientPoint;

				// get screen and treeview coordinates
				mouseCaptureX =  Control.MousePosition.X;
				mouseCaptureY =  Control.MousePosition.Y;
				screenPoint = new Point ( mouseCaptureX, mouseCaptureY ); 
				clientPoint = this.PointToClient ( screenPoint );

				// convert mouse coordinates to client treeview coordinates
				Point releasePoint = new Point(this.dragMouseX,this.dragMouseY);        
				releasePoint = this.PointToClient( releasePoint );

				// determine position of mouse at release
				if ( ( releasePoint.X < 20 ) || ( clientPoint.X < 0 ) )
				{
					this.dragNodes.SelectedDragNode = null;
					return;
				}

				if ( ( releasePoint.Y < 0 ) || ( clientPoint.Y < 0 ))
				{
					this.dragNodes.SelectedDragNode = null;
					return;
				}

				if ( this.treeViewMain.Bounds.Contains ( releasePoint) == false)
				{
					this.dragNodes.SelectedDragNode = null;
					return;
				}
                
				if ( this.treeViewMain.Bounds.Contains ( clientPoint) == false)
				{
					this.dragNodes.SelectedDragNode = null;
					return;
				}

				// ##can't drag back to the same directory
				if ( this.dragNodes.StartingDragNode.Parent.Equals ( locatedNode ) )
				{
					this.dragNodes.StartingDragNode = null;
					return;
				}

				// do default drag action move without waiting for a dialog
				// move action is left drag
				// copy action is right drag
				// can only grab right flag on release
				if ( isMouseButtonLeft )
				{
					MoveNode ( this.dragNodes.StartingDragNode, locatedNode );
					this.dragNodes.StartingDragNode = null;
				}
				else
				{
					// show msg box and determine selection
					this.dragDropMenuMove.Text = this.Loc_contextDragMenuMove;
					this.dragDropMenuCopy.Text = this.Loc_contextDragMenuCopy;
					this.dragDropMenuCancel.Text = this.Loc_contextDragMenuCancel;
					this.ContextMenu = this.dragDropMenu;
					this.ContextMenu.Show(this.treeViewMain,releasePoint) ;

				}

			}
			catch ( Exception exAll )
			{
				this.dragNodes.StartingDragNode = null;
				FireControlGeneratedEvent (exAll.Message, MethodBase.GetCurrentMethod().ToString() );
			}

		}

		private void FireFolderNotFoundError ( string message, string title )
		{
			if (this.ErrorsReturnedNotDisplayed)
				FireErrorEvent ( message, title,(int) ControlEventArgs.UCEventType.FolderNotFound );
			else
				MessageBox.Show ( message, title );

		}
		private void FireErrorEvent( string errorText, string errorContext, int errorEnum )
		{

			ControlEventArgs e = new ControlEventArgs ( errorText, errorContext, errorEnum );
			OnControlError( e );
		}
		// control defined handlers
		public event EventHandler ControlError;
		private void OnControlError(ControlEventArgs e)
		{
			if ( ControlError != null )
				ControlError ( this, e );
		}
		// control defined handlers
		public event EventHandler ControlGeneratedError;
		private void OnControlGeneratedError(ControlGeneratedEventArgs e)
		{
			if ( ControlGeneratedError != null )
				ControlGeneratedError ( this, e );
		}

		private void FireControlGeneratedEvent( string errorText, string errorMethod )
		{

			ControlGeneratedEventArgs e = new ControlGeneratedEventArgs ( errorText, errorMethod );
			OnControlGeneratedError( e );
		}

		// control defined handlers
		public event EventHandler Selection;
		private void OnSelection(SelectionEventArgs e)
		{
			if ( Selection != null )
				Selection ( this, e );
		}

		// context menu routines
		private void InputFormButtonSelection ( object o, EventArgs e )
		{
           
            // This handler runs when the input form closes. UserContext tells a new folder
            // (INPUT_BOX_NEW) from a rename (INPUT_BOX_RENAME).
            this.treeViewMain.Cursor = Cursors.WaitCursor;

			// clear context menus when dialog is closed
			this.ClearContextMenu();

			// return if this form was closed with the cancel button
			// just return and do nothing
			if ( ((InputFormArgs) e).Canceled )
            {
                this.treeViewMain.Cursor = Cursors.Default;
                return ;
            }

            // get currently selected node
            ExchTreeNode workExchTreeNode = (ExchTreeNode) this.treeViewMain.SelectedNode;
            string workNodeUri = workExchTreeNode.Uri;
            string workNodeRootUri = workExchTreeNode.RootUri;

			// get connector object
			DataRow connectRow = this.connectDataClass.GetConnection ( workNodeRootUri );

            // set credentials for web connection
			this.webDavAccessor.SetCredentials ( connectRow );

			// try updates with extensive error handling
			try 
			{
                // if action is new then create the folder 
                if ( ((InputFormArgs) e).UserContext == INPUT_BOX_NEW )
                {
                    // The new folder goes directly under the selected node's URI, with the entered
                    // text added as is.
                    string newFolderUri = RemoveTrailingWacks ( workNodeUri ) + "/" + ((InputFormArgs)e).EnteredText;
                    // error handling for renaming and creating folders
                    try
                    {
                        this.webDavAccessor.CreateFolder ( newFolderUri,"" );
                    }
                    catch ( Exception webEx )
                    {
                        // reset mouse cursor to default
                        this.treeViewMain.Cursor = Cursors.Default;
                        // 404 means the folder was not found; 405 or 403 is reported as "folder
                        // already exists". Any other failure is raised as a control-generated
                        // error.
                        if ( WebDavAccessor.WEBDAV_ERROR_NOT_FOUND == this.webDavAccessor.CoreResponse  )
                        {
							// folder not found name
							FireFolderNotFoundError ( Loc_folderNotFound, ApplicationName );
                        }
                        else if ( (WebDavAccessor.WEBDAV_ERROR_METHOD_NOT_ALLOWED == this.webDavAccessor.CoreResponse) || (WebDavAccessor.WEBDAV_ERROR_FORBIDDEN == this.webDavAccessor.CoreResponse) )
                        {
							if (this.ErrorsReturnedNotDisplayed)
								FireErrorEvent ( Loc_folderAlreadyExists, ApplicationName,(int) ControlEventArgs.UCEventType.FolderAlreadyExists );
							else
								MessageBox.Show( Loc_folderAlreadyExists, ApplicationName);
                            return;
                        }
                        else
                        {
							FireControlGeneratedEvent (webEx.Message, MethodBase.GetCurrentMethod().ToString() );
                            return;
                        }
                            
                    }

					// populate this node with sub folders if any are present				
					this.treeViewMain.SelectedNode.Nodes.Clear();
					this.PopulateTreeView ( this.treeViewMain.SelectedNode.Nodes, workNodeRootUri, workNodeUri );

					this.treeViewMain.Cursor = Cursors.Default;

                }

				else if ( ((InputFormArgs) e).UserContext == INPUT_BOX_RENAME )
                {
					// get parent node
					ExchTreeNode parentNode = (ExchTreeNode) this.treeViewMain.SelectedNode.Parent;

					// create new folder name by concatenating other chunks of nodeURI
					// split the node string into string tokens
					string[] tokenStr = workNodeUri.Split ( '/' );
					// A URI with no '/' cannot yield a parent path, so the rename is abandoned.
					if ( tokenStr.Length < 2 )
						return;

					// get the fixed part of the url
					string processingStr = tokenStr[0]+'/'+'/';
					for(int x=2; x < (tokenStr.Length -2); x++)
						processingStr = processingStr + tokenStr[x]+'/';

					string newFolderUri = processingStr + ((InputFormArgs)e).EnteredText;

                    // error handling for renaming and creating folders
                    try
                    {
                        this.webDavAccessor.Rename ( workNodeUri,newFolderUri );
						
                    }
                    catch ( Exception webEx )
                    {
                        // reset mouse cursor to default
                        this.treeViewMain.Cursor = Cursors.Default;
                        if ( WebDavAccessor.WEBDAV_ERROR_NOT_FOUND == webDavAccessor.CoreResponse  )
                        {
							// folder not found name
							FireFolderNotFoundError ( Loc_folderNotFound, ApplicationName );
                        }
                        else if ( (WebDavAccessor.WEBDAV_ERROR_METHOD_NOT_ALLOWED == this.webDavAccessor.CoreResponse) || (WebDavAccessor.WEBDAV_ERROR_FORBIDDEN == this.webDavAccessor.CoreResponse)  )
                        {
							if (this.ErrorsReturnedNotDisplayed)
								FireErrorEvent ( Loc_folderAlreadyExists, ApplicationName,(int) ControlEventArgs.UCEventType.FolderAlreadyExists );
							else
								MessageBox.Show ( Loc_folderAlreadyExists, ApplicationName);
                            return;
                        }
                        else
                            throw webEx;
                            
                    }

					// populate parent node of the one just renamed
					parentNode.Nodes.Clear();
					// The renamed folder's URI changes, so the parent is reloaded rather than the
					// node's text being edited.
					PopulateTreeView ( parentNode.Nodes, workNodeRootUri, parentNode.Uri );

                }
            }
			catch ( Exception ex0 )
            {
				// set mouse pointer back to default
				this.treeViewMain.Cursor = Cursors.Default;
				FireControlGeneratedEvent (ex0.Message, MethodBase.GetCurrentMethod().ToString() );
            }


			// return the mouse cursor to default
			this.treeViewMain.Cursor = Cursors.Default;
	
		}		
		private void defaultMenu_Popup(object sender, System.EventArgs e)
        {
			this.ClearContextMenu();
        }		
		private void defaultMenuNew_Click(object sender, System.EventArgs e)
		{
			try
			{
				string workNodeText = this.treeViewMain.SelectedNode.Text;
                // set title and prompt test
				this.folderInputForm.SetUIText ( this.Loc_inputBoxPrompt, this.Loc_inputBoxAccept, this.Loc_inputBoxCancel, this.Loc_inputBoxTitleNew ) ;
				// set working node
				this.folderInputForm.UserContext = INPUT_BOX_NEW;
				// set default value
				this.folderInputForm.SetDefaultValue ( "" );
				// display the form
                this.folderInputForm.Display ();
				// close the context menu
				this.ClearContextMenu();
			}
			catch ( Exception ex )
			{
				FireControlGeneratedEvent (ex.Message, MethodBase.GetCurrentMethod().ToString() );
			}

		}
		private void DefaultMenuRename_Click(object sender, System.EventArgs e)
		{
			try
			{
				string workNodeText = this.treeViewMain.SelectedNode.Text;
				// set title and prompt test
				this.folderInputForm.SetUIText ( this.Loc_inputBoxPrompt, this.Loc_inputBoxAccept, this.Loc_inputBoxCancel, this.Loc_inputBoxTitleRename ) ;
				// save current node
				this.folderInputForm.UserContext = INPUT_BOX_RENAME;
				// set default value
				this.folderInputForm.SetDefaultValue ( workNodeText );
				// display the form
                this.folderInputForm.Display ();
				// close the context menu
				this.ClearContextMenu();
			}
			catch ( Exception ex )
			{
				FireControlGeneratedEvent (ex.Message, MethodBase.GetCurrentMethod().ToString() );
			}
		}
		private void DefaultMenuDelete_Click(object sender, System.EventArgs e)
		{
			DialogResult defaultMsgBoxDR;
			defaultMsgBoxDR = MessageBox.Show ( this.Loc_promptConfirmDelete, ApplicationName, MessageBoxButtons.YesNo );
			if ( defaultMsgBoxDR==DialogResult.Yes )
			{
				// try delete and node refresh with extensive error handling
				try 
				{
					// process messages  
					string workNodeUri;
					string workNodeRootUri;
				
					workNodeUri = ((ExchTreeNode) this.treeViewMain.SelectedNode).Uri;
					workNodeRootUri = ((ExchTreeNode) this.treeViewMain.SelectedNode).RootUri;

					// get connector object
					DataRow connectRow = this.connectDataClass.GetConnection ( workNodeRootUri );

					// set credentials for web connection
					this.webDavAccessor.SetCredentials ( connectRow );

					// error handling for deleting folders
					try
					{
						this.webDavAccessor.DeleteItem ( workNodeUri );
					}
					catch ( Exception webEx )
					{
						if ( WebDavAccessor.WEBDAV_ERROR_NOT_FOUND == this.webDavAccessor.CoreResponse  )
						{
							// folder not found name
							FireFolderNotFoundError ( Loc_folderNotFound, ApplicationName );
						}

							// Missing folder delete no longer returns error in override message
							// instead the folder has a bad name and this error is thrown
						else if ( WebDavAccessor.WEBDAV_ERROR_FAILED_UNKNOWN == this.webDavAccessor.CoreResponse  )
						{
							FireControlGeneratedEvent (Loc_unableToDeleteFolder, MethodBase.GetCurrentMethod().ToString() );
							return;
						}
						else
							throw webEx;
                            
					}

					// populate this node with sub folders if any are present
					// on top of that, the delete can only happen on a subfolder so parent will be affected
					ExchTreeNode parentNode = (ExchTreeNode) this.treeViewMain.SelectedNode.Parent;
					parentNode.Nodes.Clear();
					this.PopulateTreeView ( parentNode.Nodes, workNodeRootUri, parentNode.Uri );
				}
				catch ( Exception ex0 )
				{
					this.ClearContextMenu();
					FireControlGeneratedEvent (ex0.Message, MethodBase.GetCurrentMethod().ToString() );
				}
				// close the context menu
				this.ClearContextMenu();
			}


		}

		// the drag drop context menu
		private void dragDropMenu_Move(object sender, System.EventArgs e)
		{
			try
			{
                // locate the node
                ExchTreeNode locatedNode = LocateTreeNode ( this.dragMouseX, this.dragMouseY, MOUSE_IN_DRAG );
                // The drop node is located again from the last recorded drag coordinates, since
                // the menu click comes after the drag has finished.
                MoveNode ( this.dragNodes.StartingDragNode, locatedNode );

			}
			catch ( Exception ex )
			{
				FireControlGeneratedEvent (ex.Message, MethodBase.GetCurrentMethod().ToString() );
			}

		}
		private void dragDropMenu_Copy(object sender, System.EventArgs e)
		{
			try
			{
                // locate the node
                ExchTreeNode locatedNode = LocateTreeNode ( this.dragMouseX, this.dragMouseY, MOUSE_IN_DRAG );
                CopyNode ( this.dragNodes.StartingDragNode, locatedNode );

			}
			catch ( Exception ex )
			{
				FireControlGeneratedEvent (ex.Message, MethodBase.GetCurrentMethod().ToString() );
			}

		}
		private void dragDropMenu_Cancel(object sender, System.EventArgs e)
		{
		}

		private void menuRootNew_Click(object sender, System.EventArgs e)
		{
			try
			{
				string workNodeText = this.treeViewMain.SelectedNode.Text;
				// set title and prompt test
				this.folderInputForm.SetUIText ( this.Loc_inputBoxPrompt, this.Loc_inputBoxAccept, this.Loc_inputBoxCancel, this.Loc_inputBoxTitleNew ) ;
				// set working node
				this.folderInputForm.UserContext = INPUT_BOX_NEW;
				// set default value
				this.folderInputForm.SetDefaultValue ( "" );
				// display the form
                this.folderInputForm.Display ();
				// close the context menu
				this.ClearContextMenu();
			}
			catch ( Exception ex )
			{
				FireControlGeneratedEvent (ex.Message, MethodBase.GetCurrentMethod().ToString() );
			}
		}
		private void menuRootCancel_Click(object sender, System.EventArgs e)
		{
		
		}

		// non event private methods
		private void ClearContextMenu() 
		{
			// Removing the control's menu stops a right-click elsewhere from showing a stale
			// context menu; menus are assigned and shown only from Click or DragLeave.
			this.ContextMenu = null;         
		}
		private void CopyNode(ExchTreeNode fromNode, ExchTreeNode toNode)
		{
			try
			{
				// get connector object
				DataRow connectRow = this.connectDataClass.GetConnection ( fromNode.RootUri );

				// set credentials for web connection
				this.webDavAccessor.SetCredentials ( connectRow );

				string fromUri = fromNode.Uri;
				string folderName = GetFolderNameFromUri ( fromUri );
				// return if can't get this information
				if ( folderName.Length == 0 )
					return;

	
				// create string for uri for toNode
				string toUri = RemoveTrailingWacks ( toNode.Uri ) + "/" + folderName;
                                
				// creat try/catch block to catch web errors
				try
				{
					this.webDavAccessor.CopyFolder ( fromUri, toUri );

				}
				catch ( Exception webEx )
				{
					// A 409 and a 401 get their own localized messages; any other failure is
					// reported with its raw message. In every case the tree is left unchanged.
					if ( WebDavAccessor.WEBDAV_ERROR_CONFLICT == this.webDavAccessor.CoreResponse )
					{
						FireControlGeneratedEvent ( Loc_unableToCopyFolder, MethodBase.GetCurrentMethod().ToString() );
					}
					else if ( WebDavAccessor.WEBDAV_ERROR_UNAUTHORIZED == this.webDavAccessor.CoreResponse )
					{
						FireControlGeneratedEvent ( Loc_authorizationFailure, MethodBase.GetCurrentMethod().ToString() );
					}
					else
						FireControlGeneratedEvent ( "CopyNode default error handler: " + webEx.Message, MethodBase.GetCurrentMethod().ToString() );
					
					return;
				}

				// populate the parent node so it reflects physical storage
				toNode.Nodes.Clear();
				this.PopulateTreeView ( toNode.Nodes, toNode.RootUri, toNode.Uri ); 
			}
			catch ( Exception ex1 )
			{
				FireControlGeneratedEvent (ex1.Message, MethodBase.GetCurrentMethod().ToString() );
			}

		}
		private void MoveNode(ExchTreeNode fromNode, ExchTreeNode toNode)
		{
			try
			{
				// get connector object
				DataRow connectRow = this.connectDataClass.GetConnection ( fromNode.RootUri );

				// set credentials for web connection
				this.webDavAccessor.SetCredentials ( connectRow );

				string fromUri = fromNode.Uri;
				string folderName = GetFolderNameFromUri ( fromUri );
				// return if can't get this information
				if ( folderName.Length == 0 )
					return;
	
				// create string for uri for toNode
				string toUri = RemoveTrailingWacks ( toNode.Uri ) + "/" + folderName;

				// if uri is same return
				if ( toUri.IndexOf ( fromUri ) == 0 )
					return;
                
				// creat try/catch block to catch web errors
				try
				{
					this.webDavAccessor.MoveFolder ( fromUri, toUri ) ;

				}
				catch ( Exception webEx )
				{
					if ( WebDavAccessor.WEBDAV_ERROR_CONFLICT == this.webDavAccessor.CoreResponse )
					{
						FireControlGeneratedEvent ( Loc_unableToMoveFolder, MethodBase.GetCurrentMethod().ToString() );
					}
					else if ( WebDavAccessor.WEBDAV_ERROR_UNAUTHORIZED == this.webDavAccessor.CoreResponse )
					{
						FireControlGeneratedEvent ( Loc_authorizationFailure, MethodBase.GetCurrentMethod().ToString() );
					}
					else
						FireControlGeneratedEvent ( "MoveNode default error handler: " + webEx.Message, MethodBase.GetCurrentMethod().ToString() );
					return;
				}

				// update trees
				fromNode.Remove ();
				toNode.Nodes.Clear();
				this.PopulateTreeView ( toNode.Nodes, toNode.RootUri, toNode.Uri ); 

			}
			catch ( Exception ex1 )
			{
				FireControlGeneratedEvent (ex1.Message, MethodBase.GetCurrentMethod().ToString() );
			}

		}
		private bool IsRoot(ExchTreeNode workNode)
		{
			// A node is a root when its Uri equals its RootUri. AddRoot sets both to the
			// connection URI; child nodes get their own folder URI.
			if ( workNode.RootUri == workNode.Uri )
				return true;
			else
				return false;
		}
		private bool IsLocationXYSelectedNode (int x, int y, bool pointToClient )
		{
			// find drop node in tree
			ExchTreeNode dropNode = LocateTreeNode ( x, y, pointToClient );
            
			// if it's null, then it's not in the same node
			if ( dropNode == null )
				return false;

			// compare for navigability
			if ( dropNode.IsSelected )
				return true;
			else
				return false;

		}
		private bool IsSameNode (int X, int Y, ExchTreeNode workNode, bool pointToClient )
		{
			//return if node not set yet
			if ( workNode == null )
				return false;

			Point point = new Point ( X, Y );

            // convert to client coordinates
			if ( pointToClient )
				point = PointToClient ( point );

            // Hit test against the node's own label bounds, so a click on the empty area to the
            // right of the text does not count as the same node.
            if ( workNode.Bounds.Contains ( point ) )
				return true;
			else
				return false;
		
		}
		private bool IsNodeParentOfDestination(ExchTreeNode sourceNode, ExchTreeNode destinationNode )
		{
			// walk up the branch to the parent and stop at the top

			for ( ExchTreeNode workNode=destinationNode; workNode != null; )
			{
				// The source node is compared with each ancestor of the destination. The
				// destination itself is not compared, so a drop onto the source node is not caught
				// here.
				if ( sourceNode.Equals ( workNode.Parent ) )
					return true; 

				workNode = (ExchTreeNode) workNode.Parent;
			}
			return false;
		}
		private ExchTreeNode LocateTreeNode (int x, int y, bool pointToClient )
		{      

			// walk down the visible tree until the node is discovered by the y coordinate
			for ( ExchTreeNode workNode = (ExchTreeNode) this.treeViewMain.TopNode; workNode != null; )
			{
                Point point = new Point( x , y );
				// convert to client coordinates
				if ( pointToClient )
					point = PointToClient ( point );

				// in vertical direction, set x to legit value
				point.X = workNode.Bounds.X;
				// return if point is in found box
				if ( workNode.Bounds.Contains ( point ) )
					return workNode;
				
				// advance to next node
				workNode = (ExchTreeNode) workNode.NextVisibleNode;
			}
			// return not found value
			return null;
		}
		private string GetFolderNameFromUri ( string workUri )
		{
			// get folder based on '/'
			if ( workUri.Length == 0 )
				return "";

			// get end position of last /
			string[] tokenStr = workUri.Split ( '/' );
			// With no '/' in the URI there is no folder segment, and callers treat "" as a reason
			// to stop.
			if ( tokenStr.Length < 2 )
				return "";

			// check if last chunk is a /
			if ( tokenStr[(tokenStr.Length -1 )].Length == 0 )
				return ( tokenStr[(tokenStr.Length-2)] );

			return ( tokenStr[(tokenStr.Length-1)] );
		}
		private string RemoveTrailingWacks( string uri )
		{

			// *** checks if sufficient length
			if ( uri.Length < 6 )
				return uri;

			// *** this assumes it's a http server which are what we use
			// chop off the last chunk of the path if it is a trailing 
			for ( int x = uri.Length-1; x > 0; x-- )
			{
				if ( uri[x] != '/' )
				{
					// size of whole string
					if ( uri.Length == x )
						return uri;
					else
					{
						// length is index + 1, 0 indexed;
						string newUri = uri.Substring ( 0, x+1 );
						return newUri ;
					}

				}
			}

			// this was only wacks so return what was passed in
			return uri;
			
		}
	}
}
