// Stand-in for the Azuki editor component (Sgry.Azuki): the types around the editor control,
// written from this program's calls alone.
using System;
using System.Drawing;
using Sgry.Azuki.WinForms;

namespace Sgry.Azuki
{
	/// <summary>
	/// Class of a character; the colour it is drawn in comes from ColorScheme.SetColor.
	/// Values past the named ones are free for the caller's own classes.
	/// </summary>
	public enum CharClass : byte
	{
		Normal,
		Keyword,
		Keyword2,
		Keyword3,
		Comment,
		String,
	}

	[Flags]
	public enum DrawingOption
	{
		None = 0,
	}

	public enum ViewType
	{
		Proportional,
		WrappedProportional,
	}

	public enum HRulerIndicatorType
	{
		Arrow,
	}

	public class FontInfo
	{
		public string Name { get; set; }
		public int Size { get; set; }
		public FontStyle Style { get; set; }
	}

	public class ColorScheme
	{
		Color[] fore = new Color[256], back = new Color[256];

		public Color ForeColor = Color.Black;
		public Color BackColor = Color.White;
		public Color SelectionFore, SelectionBack;
		public Color LineNumberFore, LineNumberBack;
		public Color MatchedBracketFore, MatchedBracketBack;
		public Color HRulerIndicator, EofColor, EolColor, WhiteSpaceColor, FullWidthSpaceColor;
		public Color HighlightColor, DirtyLineBar;

		public void SetColor(CharClass klass, Color fore, Color back)
		{
			this.fore[(byte)klass] = fore;
			this.back[(byte)klass] = back;
		}

		/// <summary>
		/// A class with no colour of its own is drawn in the plain text colours.
		/// </summary>
		internal void GetColor(CharClass klass, out Color fore, out Color back)
		{
			fore = this.fore[(byte)klass].IsEmpty ? ForeColor : this.fore[(byte)klass];
			back = this.back[(byte)klass].IsEmpty ? BackColor : this.back[(byte)klass];
		}
	}

	public interface IView
	{
		void SetDesiredColumn();
	}

	public delegate bool AutoIndentHook(AzukiControl ui, char ch);

	public static class AutoIndentHooks
	{
		/// <summary>
		/// A new line starts with the white space that leads the line the caret leaves.
		/// </summary>
		public static readonly AutoIndentHook GenericHook = (ui, ch) => {
			if (ch != '\r' && ch != '\n')
				return false;
			string text = ui.Text;
			int begin, end;
			ui.Document.GetSelection(out begin, out end);
			int head = (begin > 0) ? text.LastIndexOf('\n', begin - 1) + 1 : 0;
			int tail = head;
			while (tail < begin && (text[tail] == ' ' || text[tail] == '\t'))
				tail++;
			ui.SelectedText = "\n" + text.Substring(head, tail - head);
			return true;
		};
	}

	public class SelectionChangedEventArgs : EventArgs { }
	public class ContentChangedEventArgs : EventArgs { }
	public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
	public delegate void ContentChangedEventHandler(object sender, ContentChangedEventArgs e);

	/// <summary>
	/// The text of one editor with a character class for each offset.
	/// </summary>
	public class Document
	{
		readonly AzukiControl owner;

		public event SelectionChangedEventHandler SelectionChanged;
		public event ContentChangedEventHandler ContentChanged;

		internal Document(AzukiControl owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// True once the text changes, until the control's ClearHistory.
		/// </summary>
		public bool IsDirty { get; internal set; }

		/// <summary>
		/// Gives the selected range with begin at most end, whichever end the caret is on.
		/// </summary>
		public void GetSelection(out int begin, out int end)
		{
			owner.GetSelection(out begin, out end);
		}

		public void SetSelection(int anchor, int caret)
		{
			owner.SetSelection(anchor, caret);
		}

		public void SetCharClass(int offset, CharClass klass)
		{
			owner.SetCharClass(offset, klass);
		}

		internal void OnSelectionChanged()
		{
			if (SelectionChanged != null)
				SelectionChanged(this, new SelectionChangedEventArgs());
		}

		internal void OnContentChanged()
		{
			if (ContentChanged != null)
				ContentChanged(this, new ContentChangedEventArgs());
		}
	}
}
