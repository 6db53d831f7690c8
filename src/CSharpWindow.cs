/*
 * Shows a modal-style window for editing the C# code template, highlighting C# syntax, the current
 * search pattern, separator lines and regex API names. On close it asks whether to keep unsaved
 * edits, and it stores the template, wrap mode and window size in PrefTool.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Sgry.Azuki.Highlighter;

namespace ARE
{
	public class CSharpWindow : Form
	{
		public AzukiEx Editor;
		private StatusStrip SS;
		private ToolStripStatusLabel MSG;
		private System.ComponentModel.IContainer components = null;

		public CSharpWindow(string srch_text)
		{
			InitializeComponent();
			Editor.SetupEditor(PrefTool.es_template);
			Editor.Highlighter = Highlighters.CSharp;
			// The highlighter is cast to KeywordHighlighter so the search pattern and separator
			// lines can share Keyword2 colouring.
			KeywordHighlighter	hi = (KeywordHighlighter)Editor.Highlighter;
			hi.AddRegex(srch_text,true,Sgry.Azuki.CharClass.Keyword2);
			hi.AddLineHighlight(Constants.SEP,Sgry.Azuki.CharClass.Keyword2);
			hi.AddKeywordSet(new string[] {
				"IsMatch","Match","Regex","Replace",
			},Sgry.Azuki.CharClass.Keyword3);
			Editor.SetupMenuAndEvent(false);
			Editor.DispMessage += new StringEventHandler(this.OnDispMessage);
		}

		protected override void OnLoad(EventArgs e)
		{
			// Owner must be set before showing, since the window is centred on it; for an owner at
			// 100,100 sized 800x600 and a 400x300 window, the location is 300,250.
			Form	form = this.Owner;
			this.Size = PrefTool.csharp_win_size;
			this.Location = new System.Drawing.Point(
				form.Location.X + (form.Width - this.Width) / 2,
				form.Location.Y + (form.Height - this.Height) / 2
			);
			Editor.SetText(PrefTool.csharp_menu_template,PrefTool.csharp_ed_wrap);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;

			if(Editor.Document.IsDirty) {
				// Yes saves the text and returns OK, No discards it, and Cancel keeps the window
				// open without saving the wrap mode or size.
				switch(PrefTool.ShowMessageBox(this,this.Text)) {
				case DialogResult.Yes:
					PrefTool.csharp_menu_template = Editor.Text;
					this.DialogResult = DialogResult.OK;
					break;
				case DialogResult.No:
					break;
				case DialogResult.Cancel:
					e.Cancel = true;
					return;
				}
			}

			PrefTool.csharp_ed_wrap = Editor.WrapMode;
			PrefTool.csharp_win_size = this.Size;
		}

		private void OnDispMessage(string s)
		{
			MSG.Text = s;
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
			Sgry.Azuki.FontInfo fontInfo1 = new Sgry.Azuki.FontInfo();
			this.SS = new StatusStrip();
			this.MSG = new ToolStripStatusLabel();
			this.Editor = new AzukiEx();
			this.SS.SuspendLayout();
			this.SuspendLayout();
			
			this.SS.Items.AddRange(new ToolStripItem[]{MSG});
			this.SS.Location = new System.Drawing.Point(0,39);
			this.SS.Name = "SS";
			this.SS.Size = new System.Drawing.Size(120,22);
			this.SS.TabIndex = 0;
			this.SS.Text = "statusStrip1";
			this.MSG.Name = "MSG";
			this.MSG.Size = new System.Drawing.Size(0,17);
			
			this.Editor.BackColor = System.Drawing.Color.FromArgb(255, 250, 240);
			this.Editor.Cursor = Cursors.IBeam;
			this.Editor.Dock = DockStyle.Fill;
			this.Editor.DrawingOption = ((Sgry.Azuki.DrawingOption) (830));
			this.Editor.FirstVisibleLine = 0;
			this.Editor.Font = new System.Drawing.Font("MS UI Gothic",9F);
			fontInfo1.Name = "MS UI Gothic";
			fontInfo1.Size = 9;
			fontInfo1.Style = System.Drawing.FontStyle.Regular;
			this.Editor.FontInfo = fontInfo1;
			this.Editor.ForeColor = System.Drawing.Color.Black;
			this.Editor.Location = new System.Drawing.Point(0,0);
			this.Editor.Name = "Editor";
			this.Editor.ScrollPos = new System.Drawing.Point(0,0);
			this.Editor.Size = new System.Drawing.Size(120,39);
			this.Editor.TabIndex = 1;
			this.Editor.ViewWidth = 4129;
			this.Editor.WrapMode = false;
			
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F,12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(120,61);
			this.Controls.Add(this.Editor);
			this.Controls.Add(this.SS);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CSharpWindow";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "C#コードのテンプレート";
			this.SS.ResumeLayout(false);
			this.SS.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
