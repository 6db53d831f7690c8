// Stand-in for the Azuki editor component (Sgry.Azuki): the editor control, built on the
// Windows Forms RichTextBox, written from this program's calls alone.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Sgry.Azuki.Highlighter;

namespace Sgry.Azuki.WinForms
{
	/// <summary>
	/// A text editor that draws each character in the colours of its class. Line breaks are kept
	/// as LF, so offsets in Text, the selection and the classes all agree.
	/// </summary>
	public class AzukiControl : RichTextBox, IView
	{
		const byte UNKNOWN = 255;

		readonly Document document;
		ColorScheme colorScheme = new ColorScheme();
		KeywordHighlighter highlighter;
		// classes: what each character should show; drawn: what it shows now (UNKNOWN when not
		// known, e.g. for new text).
		List<byte> classes = new List<byte>(), drawn = new List<byte>();
		List<string> undoStack = new List<string>(), redoStack = new List<string>();
		string lastText = "";
		bool quiet, restoring, replacing, colorPending, caretAtBegin;

		public AzukiControl()
		{
			document = new Document(this);
			HideSelection = false;
		}

		public Document Document { get { return document; } }
		public IView View { get { return this; } }

		/// <summary>
		/// The caret keeps its column by the text box's own up and down keys.
		/// </summary>
		void IView.SetDesiredColumn() { }

		public ColorScheme ColorScheme
		{
			get { return colorScheme; }
			set { colorScheme = value; InvalidateColors(); }
		}

		/// <summary>
		/// While set, the classes of the whole text are computed from its rules after each change;
		/// null clears them.
		/// </summary>
		public KeywordHighlighter Highlighter
		{
			get { return highlighter; }
			set { highlighter = value; Rehighlight(); ApplyColors(); }
		}

		public bool IsReadOnly
		{
			get { return ReadOnly; }
			set { ReadOnly = value; }
		}

		public ViewType ViewType
		{
			get { return WordWrap ? ViewType.WrappedProportional : ViewType.Proportional; }
			set { WordWrap = (value == ViewType.WrappedProportional); }
		}

		public bool ShowsHScrollBar
		{
			get { return ScrollBars == RichTextBoxScrollBars.Both; }
			set { ScrollBars = value ? RichTextBoxScrollBars.Both : RichTextBoxScrollBars.Vertical; }
		}

		// Display settings that this stand-in keeps as set but does not draw.
		public int ViewWidth { get; set; }
		public int FirstVisibleLine { get; set; }
		public Point ScrollPos { get; set; }
		public FontInfo FontInfo { get; set; }
		public DrawingOption DrawingOption { get; set; }
		public HRulerIndicatorType HRulerIndicatorType { get; set; }
		public AutoIndentHook AutoIndentHook { get; set; }
		public bool DrawsEofMark { get; set; }
		public bool DrawsEolCode { get; set; }
		public bool DrawsTab { get; set; }
		public bool DrawsSpace { get; set; }
		public bool DrawsFullWidthSpace { get; set; }
		public bool HighlightsCurrentLine { get; set; }
		public bool HighlightsMatchedBracket { get; set; }
		public bool ShowsDirtBar { get; set; }
		public bool ShowsHRuler { get; set; }
		public bool ShowsLineNumber { get; set; }
		public bool MarksUri { get; set; }
		public bool ScrollsBeyondLastLine { get; set; }
		public int LeftMargin { get; set; }
		public int TopMargin { get; set; }
		public int LinePadding { get; set; }
		public int TabWidth { get; set; }

		public override string Text
		{
			get { return base.Text; }
			set { Replace((value ?? "").Replace("\r\n", "\n")); }
		}

		public new bool CanUndo { get { return undoStack.Count > 0; } }
		public new bool CanRedo { get { return redoStack.Count > 0; } }
		public new void Undo() { Restore(undoStack, redoStack); }
		public new void Redo() { Restore(redoStack, undoStack); }

		/// <summary>
		/// The clipboard carries plain text only; the text box's rich text loses braces on its way
		/// back in.
		/// </summary>
		public new void Copy()
		{
			if (SelectedText.Length > 0)
				Clipboard.SetDataObject(SelectedText);
		}

		public new void Paste()
		{
			if (!ReadOnly && Clipboard.ContainsText())
				SelectedText = Clipboard.GetText().Replace("\r\n", "\n");
		}

		public void ClearHistory()
		{
			undoStack.Clear();
			redoStack.Clear();
			document.IsDirty = false;
		}

		void Restore(List<string> from, List<string> to)
		{
			if (from.Count == 0)
				return;
			string text = from[from.Count - 1], old = lastText;
			from.RemoveAt(from.Count - 1);
			to.Add(old);
			restoring = true;
			Replace(text);
			restoring = false;
			int head = Head(text, old);
			SetSelection(head, head);
		}

		static int Head(string a, string b)
		{
			int head = 0;
			while (head < a.Length && head < b.Length && a[head] == b[head])
				head++;
			return head;
		}

		/// <summary>
		/// A whole new text drops all classes and the colours the text box showed.
		/// </summary>
		void Replace(string text)
		{
			replacing = true;
			base.Text = text;
			replacing = false;
		}

		/// <summary>
		/// Keeps the classes in step with the text: after an edit the unchanged head and tail keep
		/// theirs, and new characters start as Normal.
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			string text = base.Text;
			int head = replacing ? 0 : Head(text, lastText), tail = 0;
			while (!replacing && tail < text.Length - head && tail < lastText.Length - head
				&& text[text.Length - 1 - tail] == lastText[lastText.Length - 1 - tail])
				tail++;
			int removed = lastText.Length - head - tail, added = text.Length - head - tail;
			classes.RemoveRange(head, removed);
			drawn.RemoveRange(head, removed);
			byte[] unknown = new byte[added];
			for (int i = 0; i < added; i++)
				unknown[i] = UNKNOWN;
			classes.InsertRange(head, new byte[added]);
			drawn.InsertRange(head, unknown);
			// New text joins the format run of the character before it, and colouring the new text
			// alone may recolour that character too, so it is drawn again.
			if (head > 0)
				drawn[head - 1] = UNKNOWN;
			if (!restoring) {
				undoStack.Add(lastText);
				redoStack.Clear();
			}
			lastText = text;
			document.IsDirty = true;
			Rehighlight();
			ApplyColors();
			document.OnContentChanged();
		}

		protected override void OnSelectionChanged(EventArgs e)
		{
			if (quiet)
				return;
			caretAtBegin = false;
			base.OnSelectionChanged(e);
			document.OnSelectionChanged();
		}

		internal void GetSelection(out int begin, out int end)
		{
			// SelectionLength counts a line break as two characters here, SelectedText does not.
			begin = SelectionStart;
			end = begin + SelectedText.Length;
		}

		/// <summary>
		/// The text box reports a new selection before its length is set, so the event is raised
		/// here once both ends are in place.
		/// </summary>
		internal void SetSelection(int anchor, int caret)
		{
			quiet = true;
			Select(Math.Min(anchor, caret), Math.Abs(caret - anchor));
			quiet = false;
			caretAtBegin = caret < anchor;
			document.OnSelectionChanged();
		}

		public new void ScrollToCaret()
		{
			if (!caretAtBegin) {
				base.ScrollToCaret();
				return;
			}
			int begin, end;
			GetSelection(out begin, out end);
			quiet = true;
			Select(begin, 0);
			base.ScrollToCaret();
			Select(begin, end - begin);
			quiet = false;
		}

		internal void SetCharClass(int offset, CharClass klass)
		{
			classes[offset] = (byte)klass;
			ScheduleColors();
		}

		/// <summary>
		/// Colours are drawn once the caller's run of changes is over.
		/// </summary>
		void ScheduleColors()
		{
			if (!colorPending && IsHandleCreated) {
				colorPending = true;
				BeginInvoke(new MethodInvoker(ApplyColors));
			}
		}

		void Rehighlight()
		{
			if (highlighter == null) {
				for (int i = 0; i < classes.Count; i++)
					classes[i] = 0;
			}
			else {
				highlighter.Highlight(lastText, classes);
			}
		}

		void InvalidateColors()
		{
			for (int i = 0; i < drawn.Count; i++)
				drawn[i] = UNKNOWN;
			ScheduleColors();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			InvalidateColors();
		}

		public override void Refresh()
		{
			ApplyColors();
			base.Refresh();
		}

		/// <summary>
		/// Recolours each run of characters whose class differs from what they show, leaving the
		/// user's selection where it was. A run stops before a line break, which is not coloured:
		/// the text box colours one character too many for a selection across a line break.
		/// </summary>
		void ApplyColors()
		{
			colorPending = false;
			if (!IsHandleCreated)
				return;
			base.BackColor = colorScheme.BackColor;
			base.ForeColor = colorScheme.ForeColor;
			int begin, end;
			GetSelection(out begin, out end);
			bool changed = false;
			quiet = true;
			for (int i = 0; i < classes.Count; ) {
				if (classes[i] == drawn[i] || lastText[i] == '\n') {
					drawn[i] = classes[i];
					i++;
					continue;
				}
				int j = i;
				while (j < classes.Count && classes[j] == classes[i] && classes[j] != drawn[j] && lastText[j] != '\n')
					drawn[j++] = classes[i];
				Color fore, back;
				colorScheme.GetColor((CharClass)classes[i], out fore, out back);
				Select(i, j - i);
				SelectionColor = fore;
				SelectionBackColor = back;
				changed = true;
				i = j;
			}
			if (changed)
				Select(begin, end - begin);
			quiet = false;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (!ReadOnly && AutoIndentHook != null && AutoIndentHook(this, e.KeyChar))
				e.Handled = true;
			else
				base.OnKeyPress(e);
		}

		/// <summary>
		/// A shortcut of this editor's own menu goes to that menu, and its other keys to this
		/// control: Mono would hand the shortcut to the first menu of the form that has it.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (ContextMenuStrip != null) {
				foreach (ToolStripItem item in ContextMenuStrip.Items) {
					ToolStripMenuItem menu = item as ToolStripMenuItem;
					if (menu != null && menu.ShortcutKeys == keyData) {
						if (menu.Enabled)
							menu.PerformClick();
						return true;
					}
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
	}
}
