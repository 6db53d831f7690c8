/*
 * Shows the replacement result read-only and highlights each replaced span. SetText wraps every
 * replacement in the RPLFMT marker and records where each span lands once the markers are
 * stripped. MoveSelection later selects a span by its index.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Sgry.Azuki;

namespace ARE
{
	public class ResultEditorClass : AzukiEx
	{
		private List<Range> ranges;
		private Regex rex_replace;

		public ResultEditorClass()
		{
			ranges = new List<Range>();
			// Singleline, so that a replacement holding a line break is found too.
			rex_replace = new Regex(string.Format(Constants.RPLFMT, "(.*?)"), RegexOptions.Singleline);
		}

		public void Setup()
		{
			SetupEditor(PrefTool.es_result);
			SetupMenuAndEvent(false);
			this.IsReadOnly = true;
		}

		public void SetText(Regex rex, string input, string replace)
		{
			// An empty replacement is written as "((null))" so that deleted matches still show as
			// visible, highlighted text.
			string output = rex.Replace(input, string.Format(Constants.RPLFMT, (replace.Length > 0) ? replace : "((null))"));
			ranges.Clear();
			ClearText();
			int index = 0;
			var match = rex_replace.Match(output);
			while (match.Success)
			{
				int length = match.Groups[1].Length;
				ranges.Add(new Range(match.Index - index, length));
				match = match.NextMatch();
				// Each earlier marker pair is removed from the final text, so every later span
				// shifts back by two more characters.
				index += 2;
			}
			if ((rex.Options & RegexOptions.RightToLeft) == RegexOptions.RightToLeft)
				ranges.Reverse();
			SetText(rex_replace.Replace(output, "$1"), WrapMode);
			foreach (var item in ranges)
				if (item.end != item.begin) SetHighlight(item.begin, item.end - item.begin, (CharClass)Constants.BCC);
		}

		public void ClearText()
		{
			SetText(Constants.NLSPC, WrapMode);
		}

		public void SetError(string title, string msg)
		{
			Win32api.SoundError();
			SetText("■■■ " + title + " ■■■\r\n\r\n" + msg, WrapMode);
		}

		public void MoveSelection(int index)
		{
			if (index >= 0 && index < ranges.Count)
				SelectAndScroll(ranges[index].begin, ranges[index].end);
		}
	}
}
