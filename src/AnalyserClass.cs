/*
 * Builds a user control split horizontally into two panes. The top pane has a fixed size and holds
 * the regex panel. The bottom pane holds three fixed-size tabs for the source editor, the match
 * list and the result editor.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Sgry.Azuki;
using Sgry.Azuki.WinForms;

namespace ARE
{
	public class AnalyserClass : UserControl
	{
		private System.ComponentModel.IContainer components = null;
		public SourceEditorClass SourceEditor;
		public MatchListClass MatchList;
		public ResultEditorClass ResultEditor;
		private TabPage TP21;
		private TabPage TP22;
		private TabPage TP23;
		public SplitContainer Splitter;
		public RegexPanelClass RegexPanel;
		public TabControl TC2;

		public AnalyserClass()
		{
			InitializeComponent();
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
			FontInfo fontInfo1 = new FontInfo();
			FontInfo fontInfo2 = new FontInfo();
			this.Splitter = new SplitContainer();
			this.TC2 = new TabControl();
			this.TP21 = new TabPage();
			this.TP22 = new TabPage();
			this.TP23 = new TabPage();
			this.RegexPanel = new RegexPanelClass();
			this.SourceEditor = new SourceEditorClass();
			this.MatchList = new MatchListClass();
			this.ResultEditor = new ResultEditorClass();
			((System.ComponentModel.ISupportInitialize) (this.Splitter)).BeginInit();
			this.Splitter.Panel1.SuspendLayout();
			this.Splitter.Panel2.SuspendLayout();
			this.Splitter.SuspendLayout();
			this.TC2.SuspendLayout();
			this.TP21.SuspendLayout();
			this.TP22.SuspendLayout();
			this.TP23.SuspendLayout();
			this.SuspendLayout();
			this.Splitter.Dock = DockStyle.Fill;
			this.Splitter.FixedPanel = FixedPanel.Panel1;
			this.Splitter.Location = new System.Drawing.Point(10,15);
			this.Splitter.Name = "Splitter";
			this.Splitter.Orientation = Orientation.Horizontal;
			this.Splitter.Panel1.Controls.Add(this.RegexPanel);
			this.Splitter.Panel2.Controls.Add(this.TC2);
			this.Splitter.Size = new System.Drawing.Size(780,375);
			this.Splitter.SplitterDistance = 150;
			this.Splitter.SplitterWidth = 10;
			this.Splitter.TabIndex = 1;
			this.TC2.Controls.Add(this.TP21);
			this.TC2.Controls.Add(this.TP22);
			this.TC2.Controls.Add(this.TP23);
			this.TC2.Dock = DockStyle.Fill;
			this.TC2.Font = new System.Drawing.Font("MS UI Gothic",9.75F,System.Drawing.FontStyle.Bold,System.Drawing.GraphicsUnit.Point,((byte) (128)));
			this.TC2.ItemSize = new System.Drawing.Size(180,24);
			this.TC2.Location = new System.Drawing.Point(0,0);
			this.TC2.Name = "TC2";
			this.TC2.SelectedIndex = 0;
			this.TC2.ShowToolTips = true;
			this.TC2.Size = new System.Drawing.Size(780,215);
			this.TC2.SizeMode = TabSizeMode.Fixed;
			this.TC2.TabIndex = 0;
			this.TP21.Controls.Add(this.SourceEditor);
			this.TP21.Location = new System.Drawing.Point(4,28);
			this.TP21.Name = "TP21";
			this.TP21.Padding = new Padding(3);
			this.TP21.Size = new System.Drawing.Size(772,183);
			this.TP21.TabIndex = 0;
			this.TP21.Text = "入力テキスト";
			this.TP21.UseVisualStyleBackColor = true;
			this.TP22.Controls.Add(this.MatchList);
			this.TP22.Location = new System.Drawing.Point(4,28);
			this.TP22.Name = "TP22";
			this.TP22.Padding = new Padding(3);
			this.TP22.Size = new System.Drawing.Size(772,183);
			this.TP22.TabIndex = 1;
			this.TP22.Text = "検索一致リスト";
			this.TP22.UseVisualStyleBackColor = true;
			this.TP23.Controls.Add(this.ResultEditor);
			this.TP23.Location = new System.Drawing.Point(4,28);
			this.TP23.Name = "TP23";
			this.TP23.Size = new System.Drawing.Size(772,183);
			this.TP23.TabIndex = 2;
			this.TP23.Text = "結果テキスト";
			this.TP23.UseVisualStyleBackColor = true;
			this.RegexPanel.Dock = DockStyle.Fill;
			this.RegexPanel.Highlight = false;
			this.RegexPanel.Location = new System.Drawing.Point(0,0);
			this.RegexPanel.Name = "RegexPanel";
			this.RegexPanel.Options = new bool[7];
			this.RegexPanel.Size = new System.Drawing.Size(780,150);
			this.RegexPanel.TabIndex = 0;
			this.SourceEditor.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))),((int) (((byte) (250)))),((int) (((byte) (240)))));
			this.SourceEditor.Cursor = Cursors.IBeam;
			this.SourceEditor.Dock = DockStyle.Fill;
			this.SourceEditor.DrawingOption = ((DrawingOption) (830));
			this.SourceEditor.FirstVisibleLine = 0;
			this.SourceEditor.Font = new System.Drawing.Font("MS UI Gothic",9F);
			fontInfo1.Name = "MS UI Gothic";
			fontInfo1.Size = 9;
			fontInfo1.Style = System.Drawing.FontStyle.Regular;
			this.SourceEditor.FontInfo = fontInfo1;
			this.SourceEditor.ForeColor = System.Drawing.Color.Black;
			this.SourceEditor.Location = new System.Drawing.Point(3,3);
			this.SourceEditor.Name = "SourceEditor";
			this.SourceEditor.ScrollPos = new System.Drawing.Point(0,0);
			this.SourceEditor.Size = new System.Drawing.Size(766,177);
			this.SourceEditor.TabIndex = 0;
			this.SourceEditor.ViewWidth = 4129;
			this.SourceEditor.WrapMode = false;
			this.MatchList.AllowColumnReorder = true;
			this.MatchList.Dock = DockStyle.Fill;
			this.MatchList.FullRowSelect = true;
			this.MatchList.GridLines = true;
			this.MatchList.HideSelection = false;
			this.MatchList.Location = new System.Drawing.Point(3,3);
			this.MatchList.Name = "MatchList";
			this.MatchList.ShowGroups = false;
			this.MatchList.Size = new System.Drawing.Size(766,177);
			this.MatchList.TabIndex = 0;
			this.MatchList.UseCompatibleStateImageBehavior = false;
			this.MatchList.View = View.Details;
			this.ResultEditor.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))),((int) (((byte) (250)))),((int) (((byte) (240)))));
			this.ResultEditor.Cursor = Cursors.IBeam;
			this.ResultEditor.Dock = DockStyle.Fill;
			this.ResultEditor.DrawingOption = ((DrawingOption) (830));
			this.ResultEditor.FirstVisibleLine = 0;
			this.ResultEditor.Font = new System.Drawing.Font("MS UI Gothic",9F);
			fontInfo2.Name = "MS UI Gothic";
			fontInfo2.Size = 9;
			fontInfo2.Style = System.Drawing.FontStyle.Regular;
			this.ResultEditor.FontInfo = fontInfo2;
			this.ResultEditor.ForeColor = System.Drawing.Color.Black;
			this.ResultEditor.Location = new System.Drawing.Point(0,0);
			this.ResultEditor.Name = "ResultEditor";
			this.ResultEditor.ScrollPos = new System.Drawing.Point(0,0);
			this.ResultEditor.Size = new System.Drawing.Size(772,183);
			this.ResultEditor.TabIndex = 0;
			this.ResultEditor.ViewWidth = 4129;
			this.ResultEditor.WrapMode = false;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F,12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.Splitter);
			this.Margin = new Padding(0);
			this.Name = "AnalyserClass";
			this.Padding = new Padding(10,15,10,10);
			this.Size = new System.Drawing.Size(800,400);
			this.Splitter.Panel1.ResumeLayout(false);
			this.Splitter.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize) (this.Splitter)).EndInit();
			this.Splitter.ResumeLayout(false);
			this.TC2.ResumeLayout(false);
			this.TP21.ResumeLayout(false);
			this.TP22.ResumeLayout(false);
			this.TP23.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
