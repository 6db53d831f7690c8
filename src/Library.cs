/*
 * Holds the application-wide string constants and the menu title and shortcut tables looked up by
 * CommandType. It also defines the editor settings record that AzukiEx.SetupEditor applies,
 * together with a foreground and background colour pair. In a pair, Color.Empty means the plain
 * text colour is used.
 */
using System;
using Sgry.Azuki;

namespace ARE
{
	public class Constants
	{
		public static string	prefID		= "ARE";
		public static string	prefVER		= "0.49b";
		public static string	dataID		= "ARE_DATA";
		public static string	dataVER		= "1.6b";
		public static string	defPref		= "default.XML";
		public static string	TAB			= "\t";
		public static string	NLSPC		= "";
		public static string	SCLN		= ";";
		public static string	SEP			= "----";
		public static byte		BCC			= 42;
		public static string	FILTER1		= "全てのファイル|*.*|テキストファイル|*.TXT";
		public static string	FILTER2		= "プロジェクト|*.ARD|全てのファイル|*.*";
		public static string	FILTER3		= "プロジェクト|*.ARD|旧プロジェクト|*.XML|全てのファイル|*.*";
		public static string	FNAME		= "名称未設定";
		public static string	RPLFMT		= "\0{0}\u0001";
		public static string[]	ColumnNames	= new string[] { "", "Matches", "Groups", "Captures", "Index", "Length", "Name", "Value" };

		/// <summary>
		/// Indexed by casting CommandType to int, so the order of entries must match the order of
		/// the enum members.
		/// </summary>
		static string[] MenuTitle = new string[]{
			// File
			"スタート","リセット","次へ","前へ",
			"新規作成","複製","開く","保存","別名保存","リネーム",
			"インポート","エクスポート",
			// Edit
			"配列の基数","オプション設定",
			"全てのタブを閉じる","他のタブを閉じる","左側のタブを閉じる","右側のタブを閉じる",
			"多段タブモード",
			"元に戻す","やり直す",
			"全コピー","コピー","全ペースト","ペースト","クリア","すべてを選択",
			"行を折り返す",
			// Highlight
			"入力と同じ配色",
		};

		/// <summary>
		/// Holds only 18 entries, so GetTitleAndKey works only for commands whose index is below
		/// 18, while GetTitle covers all titles.
		/// </summary>
		static string[] KeyTexts = new string[]{
			// File
			"F6","F7","Ctrl+>","Ctrl+<",									// START,RESET,NEXT,PREV
			"Ctrl+N","Ctrl+D","Ctrl+O","Ctrl+S","Ctrl+Shift+S","F2",		// NEW,DUP,OPEN,SAVE,SAVEAS,RENAME
			"Ctrl+I","Ctrl+E",												// IMPORT,EXPORT
			// Edit
			"Ctrl+B","F1",													// RADIX,OPTION
			"Ctrl+T","Ctrl+Alt+T","Ctrl+Alt+L","Ctrl+Alt+R",				// CLOSEALL,OTHERS,TOLEFT,TORIGHT
		};

		public static string GetTitle(CommandType inType)
		{
			return MenuTitle[(int)inType];
		}

		public static string GetTitleAndKey(CommandType inType)
		{
			int at = (int)inType;
			return MenuTitle[at] + " (" + KeyTexts[at] + ")";
		}
	}

	public class EditorSet
	{
		public bool		edited;
		public string	font_name;
		public float	font_size;
		public ColorPair			text;
		public ColorPair			select;
		public ColorPair			number;
		public ColorPair			bracket;
		public System.Drawing.Color	col_indct;
		public System.Drawing.Color	col_eol;
		public System.Drawing.Color	col_eof;
		public System.Drawing.Color	col_tab;
		public System.Drawing.Color	col_ul;
		public System.Drawing.Color	col_dirt;
		public bool		sw_eol;
		public bool		sw_eof;
		public bool		sw_tab;
		public bool		sw_ul;
		public bool		sw_dirt;
		public bool		sw_bra;
		public bool		sw_ruler;
		public bool		sw_lnum;
		public int		sp_left;
		public int		sp_top;
		public int		sp_line;
		public int		sp_tab;
		public Marks_Types				marks_type;
		public System.Collections.Generic.List<ColorPair>	marks;

		public EditorSet(Marks_Types type)
		{
			this.edited = false;
			this.text = new ColorPair();
			this.select = new ColorPair();
			this.number = new ColorPair();
			this.bracket = new ColorPair();
			this.marks_type = type;
			this.marks = new System.Collections.Generic.List<ColorPair>();
		}

		/// <summary>
		/// Colour pairs and marks are copied through ColorPair.Copy, so changing the copy leaves
		/// the original alone; edited is not copied and starts false.
		/// </summary>
		public EditorSet Copy()
		{
			EditorSet es = new EditorSet(this.marks_type);

			es.font_name = this.font_name;
			es.font_size = this.font_size;
			es.text = this.text.Copy();
			es.select = this.select.Copy();
			es.number = this.number.Copy();
			es.bracket = this.bracket.Copy();
			es.col_indct = this.col_indct;
			es.col_eol = this.col_eol;
			es.col_eof = this.col_eof;
			es.col_tab = this.col_tab;
			es.col_ul = this.col_ul;
			es.col_dirt = this.col_dirt;
			es.sw_eol = this.sw_eol;
			es.sw_eof = this.sw_eof;
			es.sw_tab = this.sw_tab;
			es.sw_ul = this.sw_ul;
			es.sw_dirt = this.sw_dirt;
			es.sw_bra = this.sw_bra;
			es.sw_ruler = this.sw_ruler;
			es.sw_lnum = this.sw_lnum;
			es.sp_left = this.sp_left;
			es.sp_top = this.sp_top;
			es.sp_line = this.sp_line;
			es.sp_tab = this.sp_tab;
			foreach(ColorPair cp in this.marks)
				es.marks.Add(cp.Copy());

			return es;
		}

		/// <summary>
		/// FG and BG map Empty to the text colour for drawing. IFG and IBG map the text colour back
		/// to Empty, so a colour equal to the text colour round-trips as Empty.
		/// </summary>
		public System.Drawing.Color FG(System.Drawing.Color color)
		{
			return (color != System.Drawing.Color.Empty)? color : this.text.fg;
		}

		public System.Drawing.Color BG(System.Drawing.Color color)
		{
			return (color != System.Drawing.Color.Empty)? color : this.text.bg;
		}

		public System.Drawing.Color IFG(System.Drawing.Color color)
		{
			return (color != this.text.fg)? color : System.Drawing.Color.Empty;
		}

		public System.Drawing.Color IBG(System.Drawing.Color color)
		{
			return (color != this.text.bg)? color : System.Drawing.Color.Empty;
		}
	}

	public class ColorPair
	{
		public System.Drawing.Color	fg;
		public System.Drawing.Color	bg;

		/// <summary>
		/// Both colours start as Empty, so an untouched pair falls back to the text colours through
		/// FG and BG.
		/// </summary>
		public ColorPair()
		{
			this.fg =
			this.bg = System.Drawing.Color.Empty;
		}

		public virtual ColorPair Copy()
		{
			ColorPair cp = new ColorPair();
			cp.fg = this.fg; cp.bg = this.bg;
			return cp;
		}
	}
}
