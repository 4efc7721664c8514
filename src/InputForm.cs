using System;
using System.Windows.Forms;

namespace ExchangeSDK.Tools.ExchangeTreeView
{
	/// <summary>
	/// The text input dialog for a new folder name and for a rename. Each Display shows it modally;
	/// when it closes, by either button, Esc or Enter, ButtonSelection is raised once with the text,
	/// whether it was cancelled, and the UserContext it was given.
	/// </summary>
	internal class InputForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelPrompt;
		private System.Windows.Forms.TextBox textBoxInput;
		private System.Windows.Forms.Button buttonAccept;
		private System.Windows.Forms.Button buttonCancel;
		private string userContext = "";

		public event EventHandler ButtonSelection;

		public string UserContext
		{
			get { return this.userContext; }
			set { this.userContext = value; }
		}

		public InputForm()
		{
			this.labelPrompt = new System.Windows.Forms.Label();
			this.textBoxInput = new System.Windows.Forms.TextBox();
			this.buttonAccept = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();

			this.labelPrompt.Location = new System.Drawing.Point(8, 8);
			this.labelPrompt.Size = new System.Drawing.Size(260, 16);
			this.textBoxInput.Location = new System.Drawing.Point(8, 28);
			this.textBoxInput.Size = new System.Drawing.Size(260, 20);
			this.buttonAccept.Location = new System.Drawing.Point(112, 60);
			this.buttonAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonCancel.Location = new System.Drawing.Point(192, 60);
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;

			this.AcceptButton = this.buttonAccept;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(276, 92);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.labelPrompt, this.textBoxInput, this.buttonAccept, this.buttonCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		}

		public void SetUIText(string prompt, string acceptButtonText, string cancelButtonText, string title)
		{
			this.labelPrompt.Text = prompt;
			this.buttonAccept.Text = acceptButtonText;
			this.buttonCancel.Text = cancelButtonText;
			this.Text = title;
		}

		public void SetDefaultValue(string text)
		{
			this.textBoxInput.Text = text;
		}

		/// <summary>
		/// ShowDialog hides the form on close without disposing it, so the same instance can be
		/// shown again.
		/// </summary>
		public void Display()
		{
			this.textBoxInput.SelectAll();
			this.ActiveControl = this.textBoxInput;
			bool canceled = this.ShowDialog() != System.Windows.Forms.DialogResult.OK;
			if (this.ButtonSelection != null)
				this.ButtonSelection(this, new InputFormArgs(this.textBoxInput.Text, canceled, this.userContext));
		}
	}
}
