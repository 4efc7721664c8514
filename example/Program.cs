using System;
using System.Windows.Forms;

namespace ExchangeSDK.Tools.ExchangeTreeView.Example
{
	/// <summary>
	/// A short host for ExchangeTreeViewControl: the control fills a form, its events are written to
	/// standard output, and once the form is shown a root is added for each five arguments
	/// (uri, root name, user name, password, domain).
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			Form form = new Form();
			form.Text = "ExchangeTreeViewControl example";
			ExchangeTreeViewControl control = new ExchangeTreeViewControl();
			control.Dock = DockStyle.Fill;
			control.ErrorsReturnedNotDisplayed = true;
			control.ControlError += delegate(object sender, EventArgs e)
			{
				ControlEventArgs error = (ControlEventArgs) e;
				Console.WriteLine("ControlError: " + (ControlEventArgs.UCEventType) error.ErrorConstant + ", " + error.ErrorText + ", " + error.ErrorContext);
			};
			control.ControlGeneratedError += delegate(object sender, EventArgs e)
			{
				ControlGeneratedEventArgs error = (ControlGeneratedEventArgs) e;
				Console.WriteLine("ControlGeneratedError: " + error.ErrorMessage + ", " + error.ErrorMethod);
			};
			control.Selection += delegate(object sender, EventArgs e)
			{
				SelectionEventArgs selection = (SelectionEventArgs) e;
				Console.WriteLine("Selection: " + selection.Uri + ", " + selection.RootUri + ", " + selection.DisplayName + ", InDrag " + selection.InDrag);
			};
			form.Controls.Add(control);
			form.Shown += delegate
			{
				for (int i = 0; i + 4 < args.Length; i += 5)
					Console.WriteLine("AddRoot " + args[i] + ": " + control.AddRoot(args[i], args[i + 1], args[i + 2], args[i + 3], args[i + 4]));
			};
			Application.Run(form);
		}
	}
}
