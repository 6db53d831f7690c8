/*
 * A user control with two tabs: the regex editor under a toolbar of toggle buttons, and the
 * replacement editor. The toolbar's first button switches highlighting on both editors, and the
 * buttons from index 2 onward each carry a RegexOptions flag in their Tag. CreateRegexOptions ORs
 * the checked flags, and CreateRegex builds the pattern with them and a timeout. Setup must run
 * after construction to configure the editors and build the regex editor's C# menu from a text
 * template, whose entries copy filled-in code to the clipboard. Messages and errors go out through
 * the events rather than being shown here.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Sgry.Azuki;

namespace ARE
{
	public class RegexPanelClass : UserControl
	{
		private TabPage TP11;
		private TabPage TP12;

		public AzukiEx RegexEditor;
		public AzukiEx ReplaceEditor;
		private ToolStrip CommandBar;
		public TabControl TC1;

		public event StringEventHandler DispMessage;
		public event StringEventHandler DispError;
		public event String2EventHandler DispError2;
		public event NoArgEventHandler EnableButtons;

		public bool Highlight
		{
			// Item 0 is the highlight button added first in the constructor, and the cast depends
			// on that order.
			get { return GetButtonState((ToolStripButton)CommandBar.Items[0]); }
			set
			{
				SetButtonState((ToolStripButton)CommandBar.Items[0], value);
				SetHighlighter(value);
			}
		}

		public bool[] Options
		{
			get
			{
				// There are seven slots, one for each option button from index 2 onward, after the
				// highlight button and the separator, in the order the constructor adds them.
				bool[] flag = new bool[7];
				for (int i=2; i<CommandBar.Items.Count; i++)
					flag[i-2] = GetButtonState((ToolStripButton)CommandBar.Items[i]);
				return flag;
			}
			set
			{
				// value needs at least as many elements as there are option buttons, or the
				// indexing throws.
				for (int i=2; i<CommandBar.Items.Count; i++)
					SetButtonState((ToolStripButton)CommandBar.Items[i], value[i-2]);
			}
		}

		private System.ComponentModel.IContainer components = null;
		public RegexPanelClass()
		{
			InitializeComponent();

			//コマンドバー生成
			var onClick = new EventHandler(OnCommandClick);
			var items = CommandBar.Items;

			// Each button's first argument is read back from its Tag as a RegexOptions value, and
			// None marks the highlight button.
			items.Add(ToolStripTool.NewToolStripButton(RegexOptions.None, "ハイライト表示", onClick));
			items.Add(ToolStripTool.NewSeparator());
			items.Add(ToolStripTool.NewToolStripButton(RegexOptions.IgnoreCase, "大小文字を区別しない", onClick));
			items.Add(ToolStripTool.NewToolStripButton(RegexOptions.IgnorePatternWhitespace, "拡張表記を許可する", onClick));
			items.Add(ToolStripTool.NewToolStripButton(RegexOptions.Multiline, "各行で^と$を認識する", onClick));
			items.Add(ToolStripTool.NewToolStripButton(RegexOptions.Singleline, "改行も一般文字とみなす", onClick));
			items.Add(ToolStripTool.NewToolStripButton(RegexOptions.ExplicitCapture, "明示的に命名されたグループのみキャプチャ", onClick));
			items.Add(ToolStripTool.NewToolStripButton(RegexOptions.CultureInvariant, "言語の違いを無視する", onClick));
			items.Add(ToolStripTool.NewToolStripButton(RegexOptions.RightToLeft, "検索を末尾から実行する", onClick));
		}

		public void Setup()
		{
			RegexEditor.SetupEditor(PrefTool.es_regex);
			RegexEditor.SetupMenuAndEvent(true);
			SetupCSharpMenu();
			ReplaceEditor.SetupEditor(PrefTool.es_replace);
			ReplaceEditor.SetupMenuAndEvent(false);
		}

		private void SetupCSharpMenu()
		{
			//カスタムメニュー処理
			string search_text = @"\{(patternQ?|optionsY?|replaceQ?)\}|\\[rnt]";
			var onClickSetting = new EventHandler((object s, EventArgs e) =>
			{
			   	var frm = new CSharpWindow(search_text);
			   	frm.Owner = this.FindForm();	//親のスクリーンで中央で開く
			   	if (frm.ShowDialog() == DialogResult.OK)
			   	{
			   		// Rebuilding shows an edited template at once, because each call clears and
			   		// refills the same drop-down.
			   		SetupCSharpMenu();
			   	}
				frm.Dispose();
			});
			var onClick = new EventHandler((object s, EventArgs e) =>
			{
				try
				{
					// Doubling a quote is how a double quote is written inside a C# verbatim
					// @"..." string.
					Func<string,string> TrimAndEscape = (t) => { return t.Trim().Replace("\"","\"\""); };	// 前後スペースを除去してダブルクォートをエスケープする
					Clipboard.SetDataObject(Regex.Replace((string)((ToolStripMenuItem)s).Tag, search_text, m => {
						switch (m.Groups[0].Value.ToLower())
						{
						case @"{patternq}": return "@\"" + TrimAndEscape(RegexEditor.Text) + "\"";	// 正規表現式を安全に@""形式にする
						case @"{pattern}": return RegexEditor.Text.Trim();
						// The flags enum's ToString yields, for example, "IgnoreCase, Multiline",
						// which becomes "RegexOptions.IgnoreCase | RegexOptions.Multiline". With
						// no flags set it gives "RegexOptions.None".
						case @"{options}": return string.Format("RegexOptions.{0}", CreateRegexOptions()).Replace(", ", " | RegexOptions.");
						case @"{optionsy}":
							// Builds a short suffix: IgnoreCase plus Multiline gives "@rim". Other
							// flags are not represented.
							var name = "@r";
							var flg = CreateRegexOptions();
							if ((flg & RegexOptions.IgnoreCase) != 0) name += "i";
							if ((flg & RegexOptions.Multiline)  != 0) name += "m";
							if ((flg & RegexOptions.Singleline) != 0) name += "s";
							if ((flg & RegexOptions.RightToLeft)!= 0) name += "b";
							return name;
						case @"{replaceq}": return "@\"" + TrimAndEscape(ReplaceEditor.Text) + "\"";	// 正規表現式を安全に@""形式にする
						case @"{replace}": return ReplaceEditor.Text.Trim();
						// Turns the two-character sequences \r, \n and \t in the template into
						// real control characters.
						case @"\r": return "\r";
						case @"\n": return "\n";
						case @"\t": return "\t";
						}
					return m.Value; }, RegexOptions.IgnoreCase));
					DispMessage("「" + ((ToolStripMenuItem)s).Text + "」をコピー");
				}
				catch (Exception ex)
				{
					// Any failure, such as the clipboard being busy, is reported through DispError
					// instead of leaving the click handler.
					DispError("エラー：" + ex.Message);
				}
			});

			var menu = RegexEditor.CSharpMenu.DropDownItems;
			menu.Clear();
			menu.Add(ToolStripTool.NewMenuItem("テンプレートを編集", null, onClickSetting));
			menu.Add(ToolStripTool.NewSeparator());
			using (var tr = new StringReader(PrefTool.csharp_menu_template))
			{
				// Long labels are cut to one less than the limit and an ellipsis is added. With a
				// limit of 10, a 15-character line shows 9 characters plus "…".
				Func<string,string> trim = (t) => { return (t.Length > PrefTool.csharp_menu_max_length ? t.Substring(0, PrefTool.csharp_menu_max_length - 1) + "…" : t); };
				string line;
				while ((line = tr.ReadLine()) != null)
				{
					line = line.Trim();
					if (line.Length == 0)
					{
						continue;
					}
					if (line.StartsWith(Constants.SEP))
					{
						menu.Add(ToolStripTool.NewSeparator());
					}
					else
					{
						// The full line goes into Tag, which onClick expands, and into the
						// tooltip, so truncation only affects the label.
						var item = ToolStripTool.NewMenuItem(trim(line), line, onClick);
						menu.Add(item);
						item.ToolTipText = line;
					}
				}
			}
		}

		private void OnCommandClick(object sender, EventArgs e)
		{
			var com = (ToolStripButton)sender;
			if (com.Tag != null)
			{
				var opt = (RegexOptions)com.Tag;
				// Flips the button, and r is its new state, used for both the highlighter and the
				// status message.
				bool r = InverseButtonState(com);
				if ((RegexOptions)com.Tag == RegexOptions.None)
					SetHighlighter(r);
				if (EnableButtons != null)
					EnableButtons();
				var s = (r) ? "オン" : "オフ";
				DispMessage(com.Text + " " + s);
			}
		}

		public Regex CreateRegex()
		{
			try {
				// The timeout bounds each match operation. A bad pattern throws here, raises
				// DispError2 and returns null, so callers must check for null.
				return new Regex(RegexEditor.Text, CreateRegexOptions(), TimeSpan.FromSeconds(PrefTool.regex_timeout));
			}
			catch (Exception ex)
			{
				DispError2("正規表現エラー", ex.Message);
				return null;
			}
		}

		private RegexOptions CreateRegexOptions()
		{
			var options = RegexOptions.None;
			foreach (var item in CommandBar.Items)
			{
				// Skips the separator, which has no Tag, and the highlight button, tagged None, so
				// only option buttons add flags.
				if (((ToolStripItem)item).Tag is null) continue;
				var opt = (RegexOptions)((ToolStripItem)item).Tag;
				if (opt == RegexOptions.None) continue;
				if (GetButtonState((ToolStripButton)item))
					options |= opt;
			}
			return options;
		}

		private void SetButtonState(ToolStripButton inButton, bool b)
		{
			inButton.CheckState = b ? CheckState.Checked : CheckState.Unchecked;
		}

		private bool GetButtonState(ToolStripButton inButton)
		{
			return inButton.CheckState == CheckState.Checked;
		}

		private bool InverseButtonState(ToolStripButton inButton)
		{
			bool r = !GetButtonState(inButton);
			SetButtonState(inButton, r);
			return r;
		}
		
		private void SetHighlighter(bool b)
		{
			if (b)
			{
				SetRegexEditorHighlighter();
				SetReplaceEditorHighlighter();
			}
			else
			{
				RegexEditor.Highlighter = ReplaceEditor.Highlighter = null;
			}
		}

		public void SetRegexEditorHighlighter() {
			// A new highlighter is built from the current preference marks on each call, so
			// changed settings take effect when highlighting is turned back on.
			RegexEditor.Highlighter = new UserHighlighter(PrefTool.es_regex.marks);
		}
		
		public void SetReplaceEditorHighlighter()
		{
			ReplaceEditor.Highlighter = new UserHighlighter(PrefTool.es_replace.marks);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			FontInfo fontInfo1 = new FontInfo();
			FontInfo fontInfo2 = new FontInfo();
			this.TC1 = new TabControl();
			this.TP11 = new TabPage();
			this.RegexEditor = new AzukiEx();
			this.CommandBar = new ToolStrip();
			this.TP12 = new TabPage();
			this.ReplaceEditor = new AzukiEx();
			this.TC1.SuspendLayout();
			this.TP11.SuspendLayout();
			this.TP12.SuspendLayout();
			this.SuspendLayout();
			// 
			// TC1
			// 
			this.TC1.Controls.Add(this.TP11);
			this.TC1.Controls.Add(this.TP12);
			this.TC1.Dock = DockStyle.Fill;
			this.TC1.Font = new Font("MS UI Gothic", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(128)));
			this.TC1.ItemSize = new Size(180, 24);
			this.TC1.Location = new Point(0, 0);
			this.TC1.Name = "TC1";
			this.TC1.SelectedIndex = 0;
			this.TC1.Size = new Size(850, 231);
			this.TC1.SizeMode = TabSizeMode.Fixed;
			this.TC1.TabIndex = 0;
			// 
			// TP11
			// 
			this.TP11.BackColor = Color.Transparent;
			this.TP11.Controls.Add(this.RegexEditor);
			this.TP11.Controls.Add(this.CommandBar);
			this.TP11.Location = new Point(4, 28);
			this.TP11.Name = "TP11";
			this.TP11.Padding = new Padding(3);
			this.TP11.Size = new Size(842, 199);
			this.TP11.TabIndex = 0;
			this.TP11.Text = "正規表現";
			this.TP11.UseVisualStyleBackColor = true;
			// 
			// RegexEditor
			// 
			this.RegexEditor.BackColor = Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(240)))));
			this.RegexEditor.Cursor = Cursors.IBeam;
			this.RegexEditor.Dock = DockStyle.Fill;
			this.RegexEditor.DrawingOption = ((DrawingOption)(830));
			this.RegexEditor.FirstVisibleLine = 0;
			this.RegexEditor.Font = new Font("MS UI Gothic", 9F);
			fontInfo1.Name = "MS UI Gothic";
			fontInfo1.Size = 9;
			fontInfo1.Style = FontStyle.Regular;
			this.RegexEditor.FontInfo = fontInfo1;
			this.RegexEditor.ForeColor = Color.Black;
			this.RegexEditor.Location = new Point(3, 28);
			this.RegexEditor.Name = "RegexEditor";
			this.RegexEditor.ScrollPos = new Point(0, 0);
			this.RegexEditor.Size = new Size(836, 168);
			this.RegexEditor.TabIndex = 0;
			this.RegexEditor.ViewWidth = 815;
			this.RegexEditor.WrapMode = false;
			// 
			// CommandBar
			// 
			this.CommandBar.Font = new Font("Meiryo UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(128)));
			this.CommandBar.GripStyle = ToolStripGripStyle.Hidden;
			this.CommandBar.Location = new Point(3, 3);
			this.CommandBar.Name = "CommandBar";
			this.CommandBar.Size = new Size(836, 25);
			this.CommandBar.Stretch = true;
			this.CommandBar.TabIndex = 1;
			// 
			// TP12
			// 
			this.TP12.BackColor = Color.Transparent;
			this.TP12.Controls.Add(this.ReplaceEditor);
			this.TP12.Location = new Point(4, 28);
			this.TP12.Name = "TP12";
			this.TP12.Padding = new Padding(3);
			this.TP12.Size = new Size(842, 199);
			this.TP12.TabIndex = 1;
			this.TP12.Text = "置換テキスト";
			this.TP12.UseVisualStyleBackColor = true;
			// 
			// ReplaceEditor
			// 
			this.ReplaceEditor.BackColor = Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(240)))));
			this.ReplaceEditor.Cursor = Cursors.IBeam;
			this.ReplaceEditor.Dock = DockStyle.Fill;
			this.ReplaceEditor.DrawingOption = ((DrawingOption)(830));
			this.ReplaceEditor.FirstVisibleLine = 0;
			this.ReplaceEditor.Font = new Font("MS UI Gothic", 9F);
			fontInfo2.Name = "MS UI Gothic";
			fontInfo2.Size = 9;
			fontInfo2.Style = FontStyle.Regular;
			this.ReplaceEditor.FontInfo = fontInfo2;
			this.ReplaceEditor.ForeColor = Color.Black;
			this.ReplaceEditor.Location = new Point(3, 3);
			this.ReplaceEditor.Name = "ReplaceEditor";
			this.ReplaceEditor.ScrollPos = new Point(0, 0);
			this.ReplaceEditor.Size = new Size(836, 193);
			this.ReplaceEditor.TabIndex = 0;
			this.ReplaceEditor.ViewWidth = 815;
			this.ReplaceEditor.WrapMode = false;
			// 
			// RegexPanelClass
			// 
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.None;
			this.Controls.Add(this.TC1);
			this.Name = "RegexPanelClass";
			this.Size = new Size(850, 231);
			this.TC1.ResumeLayout(false);
			this.TP11.ResumeLayout(false);
			this.TP11.PerformLayout();
			this.TP12.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
