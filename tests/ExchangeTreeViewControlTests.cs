using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ExchangeSDK.Tools.ExchangeTreeView.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExchangeSDK.Tools.ExchangeTreeView.Tests
{
	/// <summary>
	/// Hosts the control on a form as the example does, against the stand-in server over a
	/// temporary directory, and drives it through the tree's own mouse and drag events.
	/// </summary>
	public class ExchangeTreeViewControlTests : IDisposable
	{
		private readonly string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		private readonly WebDavServer server;
		private readonly string baseUrl;
		private readonly Form form = new Form();
		private readonly ExchangeTreeViewControl control = new ExchangeTreeViewControl();
		private readonly TreeView tree;
		private readonly List<ControlEventArgs> errors = new List<ControlEventArgs>();
		private readonly List<ControlGeneratedEventArgs> generatedErrors = new List<ControlGeneratedEventArgs>();
		private readonly List<SelectionEventArgs> selections = new List<SelectionEventArgs>();
		private string dialogTexts;

		public ExchangeTreeViewControlTests()
		{
			foreach (string folder in new string[] { "exchange/user/Inbox/Old/Older", "exchange/user/Sent", "exchange/other/Notes" })
				Directory.CreateDirectory(Path.Combine(this.directory, folder));
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			this.server = new WebDavServer(port, this.directory);
			this.server.Start();
			this.baseUrl = "http://127.0.0.1:" + port + "/exchange/";

			this.control.Dock = DockStyle.Fill;
			this.control.ErrorsReturnedNotDisplayed = true;
			this.control.ControlError += (sender, e) => this.errors.Add((ControlEventArgs)e);
			this.control.ControlGeneratedError += (sender, e) => this.generatedErrors.Add((ControlGeneratedEventArgs)e);
			this.control.Selection += (sender, e) => this.selections.Add((SelectionEventArgs)e);
			this.form.Controls.Add(this.control);
			this.form.Show();
			Application.DoEvents();
			this.tree = (TreeView)this.control.Controls[0];
		}

		public void Dispose()
		{
			this.form.Dispose();
			this.server.Stop();
			Directory.Delete(this.directory, true);
		}

		[Fact]
		public void CreatedControlLoadsItsResourcesAndReportsAnEmptyTree()
		{
			Assert.Equal(2, this.tree.ImageList.Images.Count);
			this.control.RemoveAllRoots();
			this.control.RemoveRoot(this.baseUrl + "user/");

			Assert.Equal(new string[] { "There are no folders to remove.", "There are no folders to remove." }, this.errors.Select(e => e.ErrorText));
			Assert.All(this.errors, e => Assert.Equal((int)ControlEventArgs.UCEventType.NoNodesToRemove, e.ErrorConstant));
		}

		[Fact]
		public void AddRootShowsTheFirstLevelFoldersAndSelectsTheRoot()
		{
			Assert.True(this.control.AddRoot(this.baseUrl + "user/", "User", "user", "secret", "domain"));

			TreeNode root = this.tree.Nodes.Cast<TreeNode>().Single();
			Assert.Equal("User", root.Text);
			Assert.Equal(new string[] { "Inbox", "Sent" }, Names(root.Nodes));
			Assert.Equal(1, root.Nodes[0].Nodes.Count);
			Assert.Equal(0, root.Nodes[1].Nodes.Count);
			Assert.Same(root, this.tree.SelectedNode);
		}

		[Fact]
		public void AddRootRefusesSpecialCharactersDuplicatesUnreachableFoldersAndAnEleventhRoot()
		{
			Assert.False(this.control.AddRoot(this.baseUrl + "user/", "User", "us#er", "secret", "domain"));
			Assert.True(this.control.AddRoot(this.baseUrl + "user/", "User", "user", "secret", "domain"));
			Assert.False(this.control.AddRoot(this.baseUrl + "user/", "Again", "user", "secret", "domain"));
			Assert.False(this.control.AddRoot(this.baseUrl + "missing/", "Missing", "user", "secret", "domain"));
			Assert.Equal(1, this.tree.Nodes.Count);
			for (int i = 2; i <= 10; i++)
			{
				Directory.CreateDirectory(Path.Combine(this.directory, "exchange/root" + i));
				Assert.True(this.control.AddRoot(this.baseUrl + "root" + i + "/", "Root " + i, "user", "secret", "domain"));
			}
			Assert.False(this.control.AddRoot(this.baseUrl + "root11/", "Root 11", "user", "secret", "domain"));

			Assert.Equal(10, this.tree.Nodes.Count);
			Assert.Equal(new ControlEventArgs.UCEventType[] { ControlEventArgs.UCEventType.SpecialCharsInCredentials, ControlEventArgs.UCEventType.RootAlreadyExists, ControlEventArgs.UCEventType.ControlGeneratedError, ControlEventArgs.UCEventType.RootLimit },
				this.errors.Select(e => (ControlEventArgs.UCEventType)e.ErrorConstant).ToArray());
			Assert.Contains("404", this.errors[2].ErrorText);
		}

		[Fact]
		public void ExpandLoadsTheSubfoldersFromTheServerAtEachExpand()
		{
			this.AddRoot("other/", "Other");
			TreeNode inbox = this.AddRoot("user/", "User").Nodes[0];

			inbox.Expand();
			Assert.Equal(new string[] { "Old" }, Names(inbox.Nodes));
			inbox.Nodes[0].Expand();
			Assert.Equal(new string[] { "Older" }, Names(inbox.Nodes[0].Nodes));
			Directory.CreateDirectory(Path.Combine(this.directory, "exchange/user/Inbox/Archive"));
			inbox.Collapse();
			inbox.Expand();

			Assert.Equal(new string[] { "Archive", "Old" }, Names(inbox.Nodes));
			Assert.Equal(1, inbox.Nodes[1].Nodes.Count);
			Assert.Empty(this.generatedErrors);
		}

		[Fact]
		public void SelectingAFolderRaisesSelectionWithItsData()
		{
			this.AddRoot("user/", "User");
			this.Click(this.tree.Nodes[0].Nodes[1], MouseButtons.Left);

			SelectionEventArgs selection = this.selections.Last();
			Assert.Equal(this.baseUrl + "user/Sent/", selection.Uri);
			Assert.Equal(this.baseUrl + "user/", selection.RootUri);
			Assert.Equal("Sent", selection.DisplayName);
			Assert.False(selection.InDrag);
		}

		[Fact]
		public void RemoveRootRemovesAKnownRootAndReportsAnUnknownOne()
		{
			this.control.AddRoot(this.baseUrl + "user/", "User", "user", "secret", "domain");
			this.control.AddRoot(this.baseUrl + "other/", "Other", "user", "secret", "domain");

			this.control.RemoveRoot(this.baseUrl + "nobody/");
			Assert.Equal(2, this.tree.Nodes.Count);
			this.control.RemoveRoot(this.baseUrl + "user/");
			Assert.Equal(new string[] { "Other" }, Names(this.tree.Nodes));
			this.control.RemoveAllRoots();
			Assert.Equal(0, this.tree.Nodes.Count);

			Assert.Equal((int)ControlEventArgs.UCEventType.FolderDoesNotExist, this.errors.Single().ErrorConstant);
			Assert.True(this.control.AddRoot(this.baseUrl + "user/", "User", "user", "secret", "domain"));
		}

		[Fact]
		public void NewFolderIsCreatedUnderTheSelectedFolderAndAnExistingNameIsReported()
		{
			TreeNode inbox = this.AddRoot("user/", "User").Nodes[0];

			this.ChooseFromMenu(inbox, "New", "Drafts", "OK");
			Assert.Equal("New Folder|Folder name:||OK|Cancel", this.dialogTexts);
			Assert.True(Directory.Exists(Path.Combine(this.directory, "exchange/user/Inbox/Drafts")));
			Assert.Equal(new string[] { "Drafts", "Old" }, Names(inbox.Nodes));

			this.ChooseFromMenu(inbox, "New", "Cancelled", "Cancel");
			Assert.False(Directory.Exists(Path.Combine(this.directory, "exchange/user/Inbox/Cancelled")));
			this.ChooseFromMenu(inbox, "New", "Old", "OK");
			Assert.Equal((int)ControlEventArgs.UCEventType.FolderAlreadyExists, this.errors.Single().ErrorConstant);
			this.ChooseFromMenu(this.tree.Nodes[0], "New", "Root Child", "OK");
			Assert.Equal(new string[] { "Inbox", "Root Child", "Sent" }, Names(this.tree.Nodes[0].Nodes));
			Assert.Empty(this.generatedErrors);
		}

		[Fact]
		public void RenameShowsTheCurrentNameAndRenamesTheFolder()
		{
			this.AddRoot("user/", "User");

			this.ChooseFromMenu(this.tree.Nodes[0].Nodes[1], "Rename", "Outbox", "OK");

			Assert.Equal("Rename Folder|Folder name:|Sent|OK|Cancel", this.dialogTexts);
			Assert.True(Directory.Exists(Path.Combine(this.directory, "exchange/user/Outbox")));
			Assert.False(Directory.Exists(Path.Combine(this.directory, "exchange/user/Sent")));
			Assert.Equal(new string[] { "Inbox", "Outbox" }, Names(this.tree.Nodes[0].Nodes));
		}

		[Fact]
		public void DeleteRemovesTheFolderOnlyWhenConfirmed()
		{
			this.AddRoot("user/", "User");

			this.ChooseFromMenu(this.tree.Nodes[0].Nodes[1], "Delete", null, "No");
			Assert.True(Directory.Exists(Path.Combine(this.directory, "exchange/user/Sent")));
			this.ChooseFromMenu(this.tree.Nodes[0].Nodes[1], "Delete", null, "Yes");

			Assert.False(Directory.Exists(Path.Combine(this.directory, "exchange/user/Sent")));
			Assert.Equal(new string[] { "Inbox" }, Names(this.tree.Nodes[0].Nodes));
		}

		[Fact]
		public void LeftDragMovesAFolderWithinItsRootAndNotAcrossRoots()
		{
			// an item from outside dragged across the tree while no folder is selected is ignored
			this.Raise("OnDragEnter", new DragEventArgs(new DataObject("mail.eml"), 0, 0, 0, DragDropEffects.All, DragDropEffects.None));
			this.Raise("OnDragLeave", EventArgs.Empty);
			TreeNode user = this.AddRoot("user/", "User");
			this.AddRoot("other/", "Other");
			user.Nodes[0].Expand();

			this.Drag(user.Nodes[0].Nodes[0], user.Nodes[1], MouseButtons.Left);
			Assert.True(Directory.Exists(Path.Combine(this.directory, "exchange/user/Sent/Old/Older")));
			Assert.False(Directory.Exists(Path.Combine(this.directory, "exchange/user/Inbox/Old")));
			Assert.Equal(new string[] { "Old" }, Names(user.Nodes[1].Nodes));
			Assert.Empty(user.Nodes[0].Nodes);

			this.Drag(this.tree.Nodes[1].Nodes[0], user.Nodes[0], MouseButtons.Left);
			Assert.Equal((int)ControlEventArgs.UCEventType.DragDropNotAllowedAcrossServers, this.errors.Single().ErrorConstant);
			Assert.True(Directory.Exists(Path.Combine(this.directory, "exchange/other/Notes")));

			// a file from another program dropped on a folder moves no folder
			this.Drag(user.Nodes[0], user.Nodes[1], MouseButtons.Left, "mail.eml");
			Assert.True(Directory.Exists(Path.Combine(this.directory, "exchange/user/Inbox")));
		}

		[Fact]
		public void RightDragOffersMoveCopyAndCancel()
		{
			TreeNode user = this.AddRoot("user/", "User");
			user.Nodes[0].Expand();

			Assert.Equal(new string[] { "Move", "Copy", "-", "Cancel" }, Names(this.Drag(user.Nodes[0].Nodes[0], user.Nodes[1], MouseButtons.Right).MenuItems));
			this.Drag(user.Nodes[0].Nodes[0], user.Nodes[1], MouseButtons.Right).MenuItems[3].PerformClick();
			Assert.False(Directory.Exists(Path.Combine(this.directory, "exchange/user/Sent/Old")));
			this.Drag(user.Nodes[0].Nodes[0], user.Nodes[1], MouseButtons.Right).MenuItems[1].PerformClick();
			Assert.True(Directory.Exists(Path.Combine(this.directory, "exchange/user/Sent/Old/Older")));
			Assert.True(Directory.Exists(Path.Combine(this.directory, "exchange/user/Inbox/Old")));
			Assert.Equal(new string[] { "Old" }, Names(user.Nodes[1].Nodes));

			Directory.Delete(Path.Combine(this.directory, "exchange/user/Sent/Old"), true);
			this.Drag(user.Nodes[0].Nodes[0], user.Nodes[1], MouseButtons.Right).MenuItems[0].PerformClick();
			Assert.True(Directory.Exists(Path.Combine(this.directory, "exchange/user/Sent/Old/Older")));
			Assert.False(Directory.Exists(Path.Combine(this.directory, "exchange/user/Inbox/Old")));
			Assert.Empty(this.generatedErrors);
		}

		[Fact]
		public void UnexpectedFailuresRaiseControlGeneratedError()
		{
			TreeNode user = this.AddRoot("user/", "User");
			user.Nodes[0].Expand();
			Directory.CreateDirectory(Path.Combine(this.directory, "exchange/user/Sent/Old"));

			this.Drag(user.Nodes[0].Nodes[0], user.Nodes[1], MouseButtons.Right).MenuItems[1].PerformClick();
			this.server.Stop();
			user.Nodes[0].Collapse();
			user.Nodes[0].Expand();

			Assert.Equal(2, this.generatedErrors.Count);
			Assert.Contains("412", this.generatedErrors[0].ErrorMessage);
			Assert.Contains("CopyNode", this.generatedErrors[0].ErrorMethod);
			Assert.Contains("treeViewMain_BeforeExpand", this.generatedErrors[1].ErrorMethod);
		}

		[Fact]
		public void TextsSetAfterConstructionReplaceTheResourceTexts()
		{
			TreeNode user = this.AddRoot("user/", "User");
			user.Nodes[0].Expand();
			this.control.SetInputFormText("Name:", "Accept", "Drop", "Rename it", "Create it");
			this.control.SetContextDefaultMenuText("Create", "Retitle", "Erase");
			this.control.SetContextDragMenuText("Shift", "Duplicate", "Abort");

			Assert.Equal("Create", this.RightClick(user).MenuItems[0].Text);
			Assert.Equal(new string[] { "Create", "-", "Retitle", "Erase" }, Names(this.RightClick(user.Nodes[1]).MenuItems));
			Assert.Equal(new string[] { "Shift", "Duplicate", "-", "Abort" }, Names(this.Drag(user.Nodes[0].Nodes[0], user.Nodes[1], MouseButtons.Right).MenuItems));
			this.ChooseFromMenu(user.Nodes[1], "Create", null, "Drop");
			Assert.Equal("Create it|Name:||Accept|Drop", this.dialogTexts);
		}

		[Fact]
		public void DisabledContextMenuShowsNoMenu()
		{
			this.AddRoot("user/", "User");
			this.control.ContextMenuEnabled = false;

			Assert.Null(this.RightClick(this.tree.Nodes[0].Nodes[1]));
		}

		[Fact]
		public void TheFirstFolderShownInAScrolledTreeCanBeDraggedAndARootCannot()
		{
			for (int i = 1; i <= 25; i++)
				Directory.CreateDirectory(Path.Combine(this.directory, "exchange/user/F" + i.ToString("00")));
			TreeNode user = this.AddRoot("user/", "User");
			this.tree.TopNode = user.Nodes[4];

			Assert.True(this.DragStarts(user.Nodes[4]));
			Assert.False(this.DragStarts(user));
		}

		[Fact]
		public void ClosedMenusAreNotLeftOnTheControl()
		{
			TreeNode user = this.AddRoot("user/", "User");
			user.Nodes[0].Expand();

			this.Drag(user.Nodes[0].Nodes[0], user.Nodes[1], MouseButtons.Right).MenuItems[3].PerformClick();
			Assert.Null(this.control.ContextMenu);
			Assert.NotNull(this.RightClick(user));
			Assert.Null(this.control.ContextMenu);
		}

		/// <summary>
		/// Adds a root and expands it, as a user does before working in its folders.
		/// </summary>
		private TreeNode AddRoot(string folder, string name)
		{
			Assert.True(this.control.AddRoot(this.baseUrl + folder, name, "user", "secret", "domain"));
			TreeNode root = this.tree.Nodes[this.tree.Nodes.Count - 1];
			root.Expand();
			return root;
		}

		private static string[] Names(System.Collections.IEnumerable items)
		{
			return items.Cast<object>().Select(item => item is TreeNode ? ((TreeNode)item).Text : ((MenuItem)item).Text).ToArray();
		}

		private void Raise(string method, EventArgs args)
		{
			typeof(TreeView).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { args.GetType() }, null).Invoke(this.tree, new object[] { args });
		}

		private static Point Middle(TreeNode node)
		{
			return new Point(node.Bounds.X + node.Bounds.Width / 2, node.Bounds.Y + node.Bounds.Height / 2);
		}

		private void Click(TreeNode node, MouseButtons button)
		{
			Point point = Middle(node);
			this.Raise("OnMouseDown", new MouseEventArgs(button, 1, point.X, point.Y, 0));
			this.Raise("OnMouseUp", new MouseEventArgs(button, 1, point.X, point.Y, 0));
			this.Raise("OnClick", EventArgs.Empty);
		}

		/// <summary>
		/// Runs act on the form's thread every 50 ms, inside whatever modal loop the control is in,
		/// until it returns true.
		/// </summary>
		private void Repeat(Func<bool> act)
		{
			Thread watcher = new Thread(() =>
			{
				try
				{
					while (!(bool)this.form.Invoke(act))
						Thread.Sleep(50);
				}
				catch (Exception)
				{
				}
			});
			watcher.IsBackground = true;
			watcher.Start();
		}

		/// <summary>
		/// Runs the action and returns the context menu that it shows, closed again, or null.
		/// </summary>
		private ContextMenu MenuShownBy(Action action)
		{
			ContextMenu shown = null;
			bool finished = false;
			EventHandler changed = (sender, e) => shown = this.control.ContextMenu ?? shown;
			this.control.ContextMenu = null;
			this.control.ContextMenuChanged += changed;
			this.Repeat(() =>
			{
				if (shown != null)
					typeof(ContextMenu).GetMethod("Hide", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shown, null);
				return finished;
			});
			action();
			finished = true;
			this.control.ContextMenuChanged -= changed;
			return shown;
		}

		private ContextMenu RightClick(TreeNode node)
		{
			this.tree.SelectedNode = node;
			return this.MenuShownBy(() => this.Click(node, MouseButtons.Right));
		}

		/// <summary>
		/// Right clicks the node, chooses the menu item, and answers the dialog that opens: text
		/// (unless null) into its text box, then the button.
		/// </summary>
		private void ChooseFromMenu(TreeNode node, string item, string text, string button)
		{
			MenuItem chosen = this.RightClick(node).MenuItems.Cast<MenuItem>().Single(menuItem => menuItem.Text == item);
			Func<Form> dialog = () => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != this.form && f.Visible);
			this.Repeat(() =>
			{
				Form shown = dialog();
				if (shown == null)
					return false;
				this.dialogTexts = string.Join("|", new string[] { shown.Text }.Concat(shown.Controls.Cast<Control>().Select(c => c.Text)));
				if (text != null)
					shown.Controls.OfType<TextBox>().Single().Text = text;
				shown.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
				return true;
			});
			chosen.PerformClick();
		}

		/// <summary>
		/// Raises the tree's ItemDrag for the node with the left button and tells whether the
		/// control starts a drag; Escape, posted to the tree as a key press, ends Mono's drag loop.
		/// </summary>
		private bool DragStarts(TreeNode node)
		{
			bool started = false, finished = false;
			Assembly forms = typeof(Control).Assembly;
			Type message = forms.GetType("System.Windows.Forms.Msg");
			MethodInfo post = forms.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.NonPublic | BindingFlags.Static, null, new Type[] { typeof(IntPtr), message, typeof(IntPtr), typeof(IntPtr) }, null);
			this.Repeat(() =>
			{
				// before ItemDrag returns, only a drag's own message loop runs this
				if (!finished)
					started = (bool)post.Invoke(null, new object[] { this.tree.Handle, Enum.ToObject(message, 0x100), (IntPtr)Keys.Escape, IntPtr.Zero });
				return finished;
			});
			this.tree.SelectedNode = node;
			this.Raise("OnItemDrag", new ItemDragEventArgs(MouseButtons.Left, node));
			finished = true;
			// the drag's last X messages are handled while the form still has its window
			Application.DoEvents();
			return started;
		}

		/// <summary>
		/// Drags one node onto another with the button, raising the tree's drag events in the order
		/// a drag gives them, with the pointer left over the drop node. Returns the menu shown.
		/// The item dragged is the node, or data from outside the tree.
		/// </summary>
		private ContextMenu Drag(TreeNode from, TreeNode to, MouseButtons button, object data = null)
		{
			this.tree.SelectedNode = from;
			Point start = this.tree.PointToScreen(Middle(from));
			Point end = this.tree.PointToScreen(Middle(to));
			this.Raise("OnMouseDown", new MouseEventArgs(button, 1, Middle(from).X, Middle(from).Y, 0));
			this.Raise("OnDragEnter", new DragEventArgs(new DataObject(data ?? from), 0, start.X, start.Y, DragDropEffects.All, DragDropEffects.None));
			this.Raise("OnDragOver", new DragEventArgs(null, 0, end.X, end.Y, DragDropEffects.All, DragDropEffects.None));
			Cursor.Position = end;
			return this.MenuShownBy(() => this.Raise("OnDragLeave", EventArgs.Empty));
		}
	}
}
