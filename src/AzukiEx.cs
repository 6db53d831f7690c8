/*
 * Extends the Azuki editor control with a context menu of clipboard, undo and wrap commands, and
 * with events that let a host window show messages, decide on hover focus and refresh its buttons.
 * SetupMenuAndEvent builds the menu and hooks the editor events, so it has to run before SetText
 * or OnEnableMenus, which walk that menu. SetupEditor applies an EditorSet's font, switches and
 * colours, including per-class colours for matches or highlights. Menu enabling is recomputed on
 * every selection or content change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sgry.Azuki;
using Sgry.Azuki.Highlighter;
using Sgry.Azuki.WinForms;

namespace ARE {

public class AzukiEx : AzukiControl
{
	private ToolStripMenuItem WrapMenu;
	public ToolStripMenuItem CSharpMenu;

	public event StringEventHandler DispMessage;
	public event RetBoolEventHandler EnableFocus;
	public event NoArgEventHandler SetAutoFocus;
	public event NoArgEventHandler ResetAutoFocus;
	public event NoArgEventHandler EnableButtons;

	public AzukiEx() { }

	/// <summary>
	/// Items tagged with a CommandType are handled by OnMenuClick and enabled by OnEnableMenus; sw
	/// adds the extra C# copy item, which has no handler here.
	/// </summary>
	public void SetupMenuAndEvent(bool sw)
	{
		EventHandler	x;
		ToolStripItemCollection	pool;

		x = new EventHandler(this.OnMenuClick);
		this.ContextMenuStrip = new ContextMenuStrip();
		pool = this.ContextMenuStrip.Items;
		pool.Add(ToolStripTool.NewMenuItem(CommandType.Undo,Keys.Control|Keys.Z,x));
		pool.Add(ToolStripTool.NewMenuItem(CommandType.Redo,Keys.Control|Keys.Y,x));
		pool.Add(ToolStripTool.NewSeparator());
		// CSharpMenu stays null when sw is false, so callers must check it before using it.
		if(sw) {
			pool.Add(CSharpMenu = new ToolStripMenuItem("C#コードをコピー"));
		}
		pool.Add(ToolStripTool.NewMenuItem(CommandType.CopyAll,Keys.Control|Keys.Shift|Keys.C,x));
		pool.Add(ToolStripTool.NewMenuItem(CommandType.Copy,Keys.Control|Keys.C,x));
		pool.Add(ToolStripTool.NewMenuItem(CommandType.PasteAll,Keys.Control|Keys.Shift|Keys.V,x));
		pool.Add(ToolStripTool.NewMenuItem(CommandType.Paste,Keys.Control|Keys.V,x));
		pool.Add(ToolStripTool.NewMenuItem(CommandType.Clear,Keys.None,x));
		pool.Add(ToolStripTool.NewSeparator());
		pool.Add(ToolStripTool.NewMenuItem(CommandType.SelectAll,Keys.Control|Keys.A,x));
		pool.Add(ToolStripTool.NewSeparator());
		pool.Add(WrapMenu = ToolStripTool.NewMenuItem(CommandType.WordWrap,Keys.Control|Keys.W,x));
		// This comes after WrapMenu exists, because the WrapMode setter writes WrapMenu.Checked
		// whenever the value changes from false.
		this.WrapMode = true;
		this.Resize += new EventHandler(this.OnResize);
		this.MouseHover += new EventHandler(this.OnMouseHover);
		this.KeyUp += new KeyEventHandler(this.OnKeyUp);
		this.GotFocus += new EventHandler(this.OnGotFocus);
		this.Document.SelectionChanged += new SelectionChangedEventHandler(this.OnSelectionChanged);
		this.Document.ContentChanged += new ContentChangedEventHandler(this.OnContentChanged);
	}

	public void SetupEditor(EditorSet ed)
	{
		Font = new Font(ed.font_name,ed.font_size);
		HRulerIndicatorType = HRulerIndicatorType.Arrow;
		MarksUri = false;
		ScrollsBeyondLastLine = false;
		DrawsSpace = false;
		DrawsFullWidthSpace = false;
		AutoIndentHook = AutoIndentHooks.GenericHook;

		DrawsEofMark = ed.sw_eof;
		DrawsEolCode = ed.sw_eol;
		DrawsTab = ed.sw_tab;
		HighlightsCurrentLine = ed.sw_ul;
		ShowsDirtBar = ed.sw_dirt;
		HighlightsMatchedBracket = ed.sw_bra;
		ShowsHRuler = ed.sw_ruler;
		ShowsLineNumber = ed.sw_lnum;
		LeftMargin = ed.sp_left;
		TopMargin = ed.sp_top;
		LinePadding = ed.sp_line;
		TabWidth = ed.sp_tab;

		this.ColorScheme = new ColorScheme();
		// Back & Fore
		this.ColorScheme.BackColor = ed.text.bg;
		this.ColorScheme.ForeColor = ed.text.fg;
		// Select
		this.ColorScheme.SelectionBack = ed.BG(ed.select.bg);
		this.ColorScheme.SelectionFore = ed.FG(ed.select.fg);
		// LineNo
		this.ColorScheme.LineNumberBack = ed.BG(ed.number.bg);
		this.ColorScheme.LineNumberFore = ed.FG(ed.number.fg);
		// Bracket
		this.ColorScheme.MatchedBracketBack = ed.BG(ed.bracket.bg);
		this.ColorScheme.MatchedBracketFore = ed.FG(ed.bracket.fg);
		// 各UI
		this.ColorScheme.HRulerIndicator = ed.col_indct;
		this.ColorScheme.EofColor = ed.col_eof;
		this.ColorScheme.EolColor = ed.col_eol;
		this.ColorScheme.WhiteSpaceColor
			= this.ColorScheme.FullWidthSpaceColor
			= ed.col_tab;
		this.ColorScheme.HighlightColor = ed.col_ul;
		this.ColorScheme.DirtyLineBar = ed.col_dirt;
		// マッチ色
		if(ed.marks_type != Marks_Types.Template) {
			byte	cc = Constants.BCC;
			foreach(ColorPair cp in ed.marks) {
				this.ColorScheme.SetColor((CharClass)cc ++,ed.FG(cp.fg),ed.BG(cp.bg));
			}
		}
		else {
			// In template mode every element is cast to HighlightPair and its name must match a
			// CharClass member exactly, or Enum.Parse throws.
			foreach(HighlightPair hp in ed.marks) {
				CharClass	klass =
					(CharClass)Enum.Parse(typeof(CharClass),hp.name);
				this.ColorScheme.SetColor(klass,ed.FG(hp.fg),ed.BG(hp.bg));
			}
		}
	}

	private void OnResize(object sender,EventArgs e)
	{
		// Keeps the view width equal to the visible client width, so wrapped lines break at the
		// window edge.
		this.ViewWidth = this.ClientSize.Width;
	}

	private void OnMouseHover(object sender,EventArgs e)
	{
		// Focus is taken on hover only when the host's EnableFocus handler returns true and the
		// editor is not already focused.
		if(this.EnableFocus != null)
			if(this.EnableFocus() && !this.Focused)
				this.Focus();
	}

	private void OnGotFocus(object sender,EventArgs e)
	{
		if(this.SetAutoFocus != null)
			this.SetAutoFocus();
	}

	private void OnKeyUp(object sender,KeyEventArgs e)
	{
		// Read-only editors never raise ResetAutoFocus.
		if(!this.IsReadOnly)
			if(this.ResetAutoFocus != null)
				this.ResetAutoFocus();
	}

	private void OnSelectionChanged(object sender,SelectionChangedEventArgs e)
	{
		this.OnEnableMenus();
	}

	private void OnContentChanged(object sender,ContentChangedEventArgs e)
	{
		if(this.EnableButtons != null)
			this.EnableButtons();
		this.OnEnableMenus();
	}

	/// <summary>
	/// Items without a tag, and tags that are not a CommandType, are skipped. WordWrap has no case
	/// here, so it stays enabled. Copy is enabled only for a non-empty selection, and editing
	/// commands only when the editor is not read-only.
	/// </summary>
	public void OnEnableMenus()
	{
		bool sw = !this.IsReadOnly;
		bool iv = this.TextLength > 0;
		int begin,end;

		foreach(ToolStripItem item in this.ContextMenuStrip.Items) {
			if(item.Tag == null)
				continue;
			if(item.Tag.GetType() == typeof(CommandType)) {
				switch((CommandType)item.Tag) {
				case CommandType.Undo:
					item.Enabled = sw && this.CanUndo;
					break;
				case CommandType.Redo:
					item.Enabled = sw && this.CanRedo;
					break;
				case CommandType.CopyAll:
					item.Enabled = iv;
					break;
				case CommandType.Copy:
					this.Document.GetSelection(out begin,out end);
					item.Enabled = (begin != end);
					break;
				case CommandType.PasteAll:
				case CommandType.Paste:
					item.Enabled = sw;
					break;
				case CommandType.Clear:
					item.Enabled = sw && iv;
					break;
				case CommandType.SelectAll:
					item.Enabled = iv;
					break;
				}
			}
		}
	}

	private void OnMenuClick(object sender,EventArgs e)
	{
		ToolStripItem	item = (ToolStripItem)sender;

		if(item.Tag != null) {
			if(item.Tag.GetType() == typeof(CommandType)) {
				CommandType ct = (CommandType)item.Tag;
				// The command's title is reported through DispMessage before the command runs.
				this.DispMessage(Constants.GetTitle(ct));
				switch(ct) {
				case CommandType.Undo:
					this.Undo();
					break;
				case CommandType.Redo:
					this.Redo();
					break;
				case CommandType.CopyAll:
					Clipboard.SetDataObject(this.Text);
					break;
				case CommandType.Copy:
					this.Copy();
					break;
				case CommandType.PasteAll:
					// PasteAll replaces the whole text, and only when the clipboard holds text;
					// otherwise nothing changes.
					IDataObject o = Clipboard.GetDataObject();
					if(o.GetDataPresent(DataFormats.Text))
						this.Text = (string)o.GetData(DataFormats.Text);
					break;
				case CommandType.Paste:
					this.Paste();
					break;
				case CommandType.Clear:
					this.Text = Constants.NLSPC;
					break;
				case CommandType.SelectAll:
					this.SelectAll();
					break;
				case CommandType.WordWrap:
					this.WrapMode = !this.WrapMode;
					// Passing true resets the desired column, so the caret keeps its horizontal
					// place after the lines reflow.
					this.ScrollToCaret(true);
					if(this.EnableButtons != null)
						this.EnableButtons();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Clearing the history after loading means the loaded text cannot be undone back to the
	/// previous content.
	/// </summary>
	public void SetText(string text,bool wrap)
	{
		this.Text = text;
		this.WrapMode = wrap;
		this.ClearHistory();
		this.OnEnableMenus();
	}

	/// <summary>
	/// The wrap state lives only in WrapMenu.Checked; with no menu built the getter reports false.
	/// </summary>
	public bool WrapMode
	{
		get {
			return (WrapMenu == null)? false : WrapMenu.Checked;
		}
		set {
			// Only a real change switches the view type and the horizontal scroll bar, because
			// wrapped views do not need horizontal scrolling.
			if(WrapMode != value) {
				this.ShowsHScrollBar = !value;
				this.ViewType = value? ViewType.WrappedProportional : ViewType.Proportional;
				if(this.TextLength > 0)
					OnResize(null,EventArgs.Empty);
				Invalidate();
				WrapMenu.Checked = value;
			}
		}
	}

	/// <summary>
	/// The end is scrolled into view first, then the caret moves to begin with the anchor at end.
	/// For a range 10 to 50, the view reaches 50 and then scrolls back toward 10.
	/// </summary>
	public void SelectAndScroll(int begin,int end)
	{
		this.Document.SetSelection(end,end);
		this.ScrollToCaret();
		this.Document.SetSelection(end,begin);
		this.ScrollToCaret(false);
	}

	private void ScrollToCaret(bool desiredColumn)
	{
		if(desiredColumn)
			this.View.SetDesiredColumn();
		this.ScrollToCaret();
		this.Invalidate();
	}

	/// <summary>
	/// Colours the half-open range [begin, begin+length) one character at a time; for begin 5 and
	/// length 3, offsets 5, 6 and 7 are set, and length 0 changes nothing.
	/// </summary>
	public void SetHighlight(int begin,int length,CharClass klass)
	{
		int end = begin + length;
		for(int offset=begin; offset < end; offset ++)
			this.Document.SetCharClass(offset,klass);
	}
}
}
