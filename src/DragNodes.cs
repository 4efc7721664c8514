/*
 * Holds the state of one drag in the tree: the node the drag began on, the node currently chosen
 * as the target, and a flag that marks the drag as cancelled.
 */
using System.Windows.Forms;

namespace ExchangeSDK.Tools.ExchangeTreeView
{
	internal class DragNodes
	{
		public bool DragCancel
		{
			get { return this.dragCancel; }
			set { this.dragCancel = value; }
		}

		public ExchTreeNode StartingDragNode
		{
			get { return this.startingDragNode; }
			set { this.startingDragNode = value; }
		}

		public ExchTreeNode SelectedDragNode
		{
			get { return this.selectedDragNode; }
			set { this.selectedDragNode = value; }
		}

		private ExchTreeNode startingDragNode = null;
		private ExchTreeNode selectedDragNode = null;
		private bool dragCancel = false;

		public DragNodes()
		{
		}
	}
}
