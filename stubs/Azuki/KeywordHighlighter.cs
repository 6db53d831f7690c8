// Stand-in for the Azuki editor component (Sgry.Azuki): the rule-based highlighter, written from
// this program's calls alone.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Sgry.Azuki.Highlighter
{
	/// <summary>
	/// Gives characters a class by rules, tried in the order they were added at each position:
	/// the first that matches there takes its text, and the scan goes on after it.
	/// </summary>
	public class KeywordHighlighter
	{
		class Rule
		{
			public string open, close;	// close null: to the end of the line
			public string[] words;
			public Regex regex;
			public CharClass klass;
			public bool multiline, ignoreCase;
			public char escape;
		}

		List<Rule> rules = new List<Rule>();

		public void AddKeywordSet(string[] keywords, CharClass klass)
		{
			AddKeywordSet(keywords, klass, false);
		}

		public void AddKeywordSet(string[] keywords, CharClass klass, bool ignoreCase)
		{
			rules.Add(new Rule { words = keywords, klass = klass, ignoreCase = ignoreCase });
		}

		public void AddEnclosure(string openPair, string closePair, CharClass klass, bool multiline)
		{
			AddEnclosure(openPair, closePair, klass, multiline, '\0', false);
		}

		public void AddEnclosure(string openPair, string closePair, CharClass klass, bool multiline, char escapeChar, bool ignoreCase)
		{
			rules.Add(new Rule { open = openPair, close = closePair, klass = klass, multiline = multiline, escape = escapeChar, ignoreCase = ignoreCase });
		}

		public void AddLineHighlight(string openPair, CharClass klass)
		{
			AddLineHighlight(openPair, klass, false);
		}

		public void AddLineHighlight(string openPair, CharClass klass, bool ignoreCase)
		{
			rules.Add(new Rule { open = openPair, klass = klass, ignoreCase = ignoreCase });
		}

		public void AddRegex(Regex regex, CharClass klass)
		{
			rules.Add(new Rule { regex = regex, klass = klass });
		}

		public void AddRegex(string regex, bool ignoreCase, CharClass klass)
		{
			AddRegex(new Regex(regex, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None), klass);
		}

		internal void Highlight(string text, List<byte> classes)
		{
			// The matches of each regular expression in text order, dropped as the scan passes them.
			var found = new Dictionary<Rule, Queue<Match>>();
			foreach (Rule r in rules) {
				if (r.regex != null)
					found[r] = new Queue<Match>(r.regex.Matches(text).Cast<Match>().OrderBy(m => m.Index));
			}
			for (int pos = 0; pos < text.Length; ) {
				int end = -1;
				CharClass klass = CharClass.Normal;
				foreach (Rule r in rules) {
					end = (r.regex != null) ? RegexEnd(found[r], pos) : (r.words != null) ? KeywordEnd(text, pos, r) : EnclosureEnd(text, pos, r);
					if (end > pos) {
						klass = r.klass;
						break;
					}
				}
				if (end <= pos) {
					classes[pos++] = 0;
					continue;
				}
				for (; pos < end; pos++)
					classes[pos] = (byte)klass;
			}
		}

		static int RegexEnd(Queue<Match> matches, int pos)
		{
			while (matches.Count > 0 && matches.Peek().Index < pos)
				matches.Dequeue();
			return (matches.Count > 0 && matches.Peek().Index == pos) ? pos + matches.Peek().Length : -1;
		}

		/// <summary>
		/// The longest word of the set that starts a word at pos and ends one.
		/// </summary>
		static int KeywordEnd(string text, int pos, Rule r)
		{
			int end = -1;
			if (pos > 0 && IsWordChar(text[pos - 1]) && IsWordChar(text[pos]))
				return end;
			foreach (string w in r.words) {
				int e = pos + w.Length;
				if (w.Length > 0 && e > end && StartsAt(text, pos, w, r.ignoreCase)
					&& (e == text.Length || !IsWordChar(w[w.Length - 1]) || !IsWordChar(text[e])))
					end = e;
			}
			return end;
		}

		static int EnclosureEnd(string text, int pos, Rule r)
		{
			if (!StartsAt(text, pos, r.open, r.ignoreCase))
				return -1;
			return (r.close == null) ? LineEnd(text, pos) : CloseEnd(text, pos + r.open.Length, r);
		}

		static bool IsWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}

		static bool StartsAt(string text, int pos, string s, bool ignoreCase)
		{
			return pos + s.Length <= text.Length && string.Compare(text, pos, s, 0, s.Length, ignoreCase) == 0;
		}

		static int LineEnd(string text, int pos)
		{
			int end = text.IndexOf('\n', pos);
			return (end < 0) ? text.Length : end;
		}

		/// <summary>
		/// An enclosure left open runs to the end of its line, or with multiline to the end of the
		/// text.
		/// </summary>
		static int CloseEnd(string text, int pos, Rule r)
		{
			while (pos < text.Length) {
				if (r.escape != '\0' && text[pos] == r.escape) {
					pos += 2;
					continue;
				}
				if (StartsAt(text, pos, r.close, r.ignoreCase))
					return pos + r.close.Length;
				if (!r.multiline && text[pos] == '\n')
					return pos;
				pos++;
			}
			return text.Length;
		}
	}

	public static class Highlighters
	{
		/// <summary>
		/// A new highlighter on each call, so rules a caller adds stay its own.
		/// </summary>
		public static KeywordHighlighter CSharp
		{
			get {
				KeywordHighlighter h = new KeywordHighlighter();
				h.AddKeywordSet(new string[] {
					"abstract", "as", "base", "bool", "break", "byte", "case", "catch", "char", "class",
					"const", "continue", "default", "do", "double", "else", "enum", "false", "finally",
					"for", "foreach", "if", "in", "int", "is", "long", "namespace", "new", "null",
					"object", "out", "override", "private", "protected", "public", "ref", "return",
					"static", "string", "switch", "this", "throw", "true", "try", "using", "var",
					"virtual", "void", "while",
				}, CharClass.Keyword);
				h.AddEnclosure("@\"", "\"", CharClass.String, true);
				h.AddEnclosure("\"", "\"", CharClass.String, false, '\\', false);
				h.AddEnclosure("'", "'", CharClass.String, false, '\\', false);
				h.AddEnclosure("/*", "*/", CharClass.Comment, true);
				h.AddLineHighlight("//", CharClass.Comment);
				return h;
			}
		}
	}
}
