/*
 * Builds a keyword highlighter from a list of user patterns, giving each entry its own character
 * class so that its color follows its position in the list. Each pattern may start with a
 * "#keyword", "#enclosure", "#line" or "#regex" tag, and an untagged pattern is read as "#regex".
 * The body is then split on commas into the arguments for the matching base-class Add call. Regex
 * bodies go through CreateRegex, where "@" option letters decide between raw regular expressions
 * and wildcard text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Sgry.Azuki;
using Sgry.Azuki.Highlighter;

namespace ARE
{
	public class UserHighlighter : KeywordHighlighter
	{
		private static Regex			rex1 = new Regex( @"^#(keyword|enclosure|line|regex),?",
													RegexOptions.IgnoreCase );
		private static Regex			rex2 = new Regex( @"^[mi]+$",
													RegexOptions.IgnoreCase );
		private static Regex			rex_sopt = new Regex( @"@([rnismb]+)",
													RegexOptions.IgnoreCase );
		private static char[]			cpk = new char[]{','};

		public UserHighlighter( List<ColorPair> pairs )
		{
			// The class starts at Constants.BCC and goes up by one per list entry; entries that
			// are empty or unrecognized still use up a class number.
			byte					hli = Constants.BCC;
			foreach( HighlightPair hp in pairs ) {
				if( hp.pattern.Length > 0 ) {
					string				hp_type;
					string				hp_body;
					string[]			usl;
					Match				m1 = rex1.Match( hp.pattern );
					if( m1.Success ) {
						hp_type = m1.Groups[1].Value.ToLower();
						hp_body = hp.pattern.Substring( m1.Length );
					} else {
						hp_type = "regex";
						hp_body = hp.pattern;
					}
					if( hp_body.Length > 0 ) {
						CharClass		cc = (CharClass) hli;
						switch( hp_type ) {
						case "keyword":			// キーワード
							// For "#keyword,if,i", the split gives {"if","i"}, so "if" is added
							// ignoring case.
							if( ( usl = hp_body.Split( cpk ) ).Length > 1 )
								AddKeywordSet( new string[]{usl[0]} ,
									cc, usl[1].ToLower()=="i" );
							else
								AddKeywordSet( new string[]{usl[0]} ,
									cc, false );
							break;
						case "enclosure":		// 文字列や注釈括り
								//	括りの開き,括り閉じ,行跨ぎ可否,(エスケープ文字、大文字小文字区別否)
							if( ( usl = hp_body.Split( cpk ) ).Length > 1 ) {
								string			sf,ef;
								sf = ef = Constants.NLSPC;
								// A field after the closing delimiter that holds only m and i
								// letters sets the flags; any other field becomes the escape text,
								// and only its first character is used. A later field of the same
								// kind overrides an earlier one.
								if( usl.Length > 2 )
									for( int i = 2; i < usl.Length; i++ ) {
										usl[i] = usl[i].Trim();
										if( rex2.IsMatch( usl[i] ) )
											sf = usl[i];
										else
											ef = usl[i];
									}
								bool multiline = sf.ToLower().Contains("m");
								bool icase = sf.ToLower().Contains("i");
								if( ef.Length > 0 ) {
									AddEnclosure( usl[0], usl[1], cc,
										multiline, ef[0], icase );
								} else
									AddEnclosure( usl[0], usl[1], cc,
										multiline, '\0', icase );
							}
							break;
						case "line":			// 行単位
							if( ( usl = hp_body.Split( cpk ) ).Length > 1 )
								AddLineHighlight( usl[0], cc,
									usl[1].ToLower()=="i" );
							else
								AddLineHighlight( usl[0], cc, false );
							break;
						case "regex":			// 正規表現
							Regex			rx2;
							// Passing "r" makes raw regex the default unless the body already has
							// its own "@" options; null from an invalid pattern just skips the
							// entry.
							if( ( rx2 = CreateRegex( hp_body, "r" ) ) != null )
								base.AddRegex( rx2, cc );
							break;
						}
					}
				}
				hli++;
			}
		}

		private Regex		CreateRegex( string inText, string inOpt )
		{
			return CreateRegex( AppendOptions(inText,inOpt) );
		}
		private Regex		CreateRegex( string inText )
		{
			string				s = inText;
			string				o = Constants.NLSPC;
			bool				rplc = false;
			RegexOptions		option = RegexOptions.None;
			Match				m = rex_sopt.Match( s );
			if( m.Success ) {
				o = m.Groups[1].Value.ToLower();
				// Raw regex mode needs "r" and no "n"; otherwise the text is treated as a wildcard
				// pattern.
				if( !rplc && o.Contains("r") && !o.Contains("n") )
					rplc = true;
				foreach( char c in o ) {
					switch( c ) {
					case 'i':			//	大文字小文字
						option |= RegexOptions.IgnoreCase;			break;
					case 's':			//	.
						// s and m only matter in raw mode, because wildcard text produces no "."
						// or "^" "$" of its own.
						if( rplc )	option |= RegexOptions.Singleline;		break;
					case 'm':			//	^ $
						if( rplc )	option |= RegexOptions.Multiline;		break;
					case 'b':			//	逆方向
						option |= RegexOptions.RightToLeft;			break;
					}
				}
				// Options are read from the first "@" group only, but every "@" group is removed
				// from the text.
				s = rex_sopt.Replace( s, Constants.NLSPC );
			}
			s = s.Trim();
			if( !rplc ) {
				// The wildcards are swapped for placeholder characters before escaping, so they
				// survive Regex.Escape. For example, "foo*ba?" becomes "foo.+?ba.", and a double
				// quote becomes a word boundary.
				s = s.Replace('*','\0').Replace('?','\x1');
				s = Regex.Escape( s );
				s = s.Replace("\0",".+?").Replace("\x1",".");
				s = s.Replace("\"","\\b");
			}
			try {
				return new Regex( s, option );
			} catch {}
			return null;
		}
		private string		AppendOptions( string inText, string inOpt )
		{
			// Options are prepended only when the text has none, so "@i x" keeps "i" and does not
			// gain "r".
			if( inOpt.Length > 0 && !rex_sopt.IsMatch(inText) )
				inText = "@" + inOpt + " " + inText;
			return inText;
		}
	}
}
