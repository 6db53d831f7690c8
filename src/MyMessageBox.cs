/*
 * A fixed-size modal prompt that writes the given caption into its question. Each button closes it
 * through its own DialogResult, and Enter answers Yes.
 */
using System.Windows.Forms;

namespace ARE
{
	/// <summary>
	/// Asks whether to save the changes to the named item: Yes saves, No discards, and Cancel
	/// (also Escape and the close box) keeps the item open.
	/// </summary>
	public class MyMessageBox : Form
	{
		private Label MSG;
		private Button BYes;
		private Button BNo;
		private Button BCancel;
		private System.ComponentModel.IContainer components = null;

		public MyMessageBox(string caption)
		{
			InitializeComponent();
			// A caption too long for the label is cut off with an ellipsis rather than wrapped.
			MSG.Text = "「" + caption + "」への変更を保存しますか？";
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.MSG = new Label();
			this.BYes = new Button();
			this.BNo = new Button();
			this.BCancel = new Button();
			this.SuspendLayout();

			this.MSG.AutoEllipsis = true;
			this.MSG.Location = new System.Drawing.Point(12,12);
			this.MSG.Name = "MSG";
			this.MSG.Size = new System.Drawing.Size(336,40);
			this.MSG.TabIndex = 0;
			this.MSG.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			this.BYes.DialogResult = DialogResult.Yes;
			this.BYes.Location = new System.Drawing.Point(111,64);
			this.BYes.Name = "BYes";
			this.BYes.Size = new System.Drawing.Size(75,23);
			this.BYes.TabIndex = 1;
			this.BYes.Text = "はい";

			this.BNo.DialogResult = DialogResult.No;
			this.BNo.Location = new System.Drawing.Point(192,64);
			this.BNo.Name = "BNo";
			this.BNo.Size = new System.Drawing.Size(75,23);
			this.BNo.TabIndex = 2;
			this.BNo.Text = "いいえ";

			this.BCancel.DialogResult = DialogResult.Cancel;
			this.BCancel.Location = new System.Drawing.Point(273,64);
			this.BCancel.Name = "BCancel";
			this.BCancel.Size = new System.Drawing.Size(75,23);
			this.BCancel.TabIndex = 3;
			this.BCancel.Text = "キャンセル";

			this.AcceptButton = this.BYes;
			this.CancelButton = this.BCancel;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F,12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(360,99);
			this.Controls.Add(this.MSG);
			this.Controls.Add(this.BYes);
			this.Controls.Add(this.BNo);
			this.Controls.Add(this.BCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MyMessageBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "変更の保存";
			this.ResumeLayout(false);
		}
	}
}
