/*
 * Keeps the application's settings in static fields and moves them between those fields and one
 * XML settings file, and reads and writes separate per-project XML files the same way. Setup must
 * run first: it picks the settings folder, copies in a sample file, creates the editor sets and
 * empty lists, then loads the settings file, falling back to the default copy when that load
 * fails. Save writes the same element tree that Load reads, and both use shared attribute helpers
 * plus packers that turn int, bool and colour arrays into single attribute strings. Editor sets
 * pass through overloads that descend into fonts, colour pairs, switches, spacing and marks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Diagnostics;

namespace ARE
{
	/// <summary>
	/// All members are static, so the values read by Setup are shared by every caller until Save
	/// writes them back.
	/// </summary>
	public class PrefTool
	{
		//++++++++
		// decl.
		//++++++++

		static string path_pref, path_dir_pref, path_dir_default;

		/// <summary>
		/// Point and Size are structs, so Load sets their parts one by one and a missing attribute
		/// keeps the part's current value.
		/// </summary>
		public static Point win_pos;
		public static Size win_size;

		/// <summary>
		/// Splitter position of the main window, stored as the split attribute of Window2.
		/// </summary>
		public static int splitter;
		public static bool multiline;

		public static bool ts_vstyle;
		/// <summary>
		/// Dock name kept as the raw attribute text; it is written back exactly as held.
		/// </summary>
		public static string ts_dock;
		public static Point ts_location;

		public static string font_name;
		public static float font_size;

		/// <summary>
		/// Editor settings for the four main panes; the regex and replace panes both use the Regex
		/// marks type, so their marks carry a name and a pattern.
		/// </summary>
		public static EditorSet es_regex, es_replace, es_source, es_result;
		/// <summary>
		/// Column widths and orders for the list, packed into one attribute each by IPack; Save
		/// reads their Length, so they must be set before Save runs.
		/// </summary>
		public static int[] list_columns, list_orders;
		public static int list_tip_width, list_tip_length;
		public static int base_index;

		/// <summary>
		/// Regex timeout, stored as a plain integer attribute under Regex.
		/// </summary>
		public static int regex_timeout;
		/// <summary>
		/// One flag per option, stored as a string of 1 and 0 characters; the array takes the
		/// length of the stored string, so a shorter string gives fewer flags.
		/// </summary>
		public static bool[] regex_options;

		public static Size csharp_win_size;
		public static int csharp_menu_max_length;
		public static bool csharp_ed_wrap;
		public static string csharp_menu_template;
		/// <summary>
		/// Editor settings for the template editor, saved under CSharp as the editor element rather
		/// than under Panes.
		/// </summary>
		public static EditorSet es_template;

		/// <summary>
		/// Paths of open projects; Load combines each stored entry with the settings folder, and
		/// Path.Combine returns an absolute entry unchanged.
		/// </summary>
		public static List<string> project_paths;
		/// <summary>
		/// Index into project_paths; it is read as stored and not checked against the list's length
		/// here.
		/// </summary>
		public static int project_selected;

		/// <summary>
		/// Background colour per tab, where Color.Empty marks a slot with no colour; CPack and
		/// CUnpack keep those slots so later colours keep their positions.
		/// </summary>
		public static Color[] tabColors;
		public static int tabColorIndex;

		//++++++++
		// init.
		//++++++++

		public static bool Setup()
		{
			// Defaults sit in a default folder beside the executable; the settings folder is
			// chosen in order: a single folder beside it, else a per-user folder under a users
			// folder, else the roaming application-data folder.
			path_dir_default = GetAppPath("default");

			path_dir_pref = GetAppPath("single");
			if (!Directory.Exists(path_dir_pref))
			{
				path_dir_pref = GetAppPath("users");
				if (Directory.Exists(path_dir_pref))
				{
					// GetPrefPath combines with the current path_dir_pref, which here is the users
					// folder, so this gives users plus the login name.
					path_dir_pref = GetPrefPath(Environment.UserName);
				}
				else
				{
					path_dir_pref = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.prefID);
				}
			}
			// Created here so the sample copy and a later Save have a folder to write into.
			if (!Directory.Exists(path_dir_pref)) Directory.CreateDirectory(path_dir_pref);

			string name = "sample.ARD";
			string path = GetPrefPath(name);
			// The sample is copied only when absent, so an existing copy in the settings folder is
			// left as it is.
			if (!File.Exists(path)) File.Copy(GetDefaultPath(name), path);

			path_pref = GetPrefPath(Constants.prefID + ".XML");

			// The editor sets must exist before Load, because Load writes into their fields and
			// replaces their marks.
			es_regex = new EditorSet(Marks_Types.Regex);
			es_replace = new EditorSet(Marks_Types.Regex);
			es_source = new EditorSet(Marks_Types.Source);
			es_result = new EditorSet(Marks_Types.Result);
			es_template = new EditorSet(Marks_Types.Template);

			project_paths = new List<string>();
			project_selected = 0;

			// Stays empty until a TabPage element with a bg attribute is read.
			tabColors = new Color[]{};
			tabColorIndex = 0;

			// pref.XMLが壊れたらバックアップを読む
			if (!Load(path_pref, true))
			{
				// Reached when the user's file is missing, fails to parse or has the wrong id or
				// version; the default file is then loaded with the same check, and if that fails
				// too Setup returns false.
				if (!Load(GetDefaultPath(Constants.defPref), true))
				{
					return false;
				}
				// The user's file is read again without the id and version check, so any values it
				// holds overlay the defaults; the result of this call is ignored.
				Load(path_pref, false);
			}

			return true;
		}

		public static string GetAppPath(string inName)
		{
			return Path.Combine(Application.StartupPath, inName);
		}

		public static string GetDefaultPath(string inName)
		{
			return Path.Combine(path_dir_default, inName);
		}

		private static string GetPrefPath(string inName)
		{
			return Path.Combine(path_dir_pref, inName);
		}

		private static bool Load(string inPath, bool check)
		{
			// Stays false for a missing file, a rejected id or version, or any exception, so
			// callers get one failure signal.
			bool res = false;
			if (File.Exists(inPath))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					// ネットは使わない
					doc.XmlResolver = null;
					doc.Load(inPath);
					XmlElement pref = doc.DocumentElement;

					if (check)
					{
						// With check on, a file whose root id or version differs from the
						// constants is rejected before any field is changed.
						if (pref.GetAttribute("id") != Constants.prefID || pref.GetAttribute("version") != Constants.prefVER)
						{
							// Only the default file reports this mismatch; a mismatched user file
							// fails silently and Setup falls back.
							if (inPath.EndsWith(Constants.defPref)) ShowErrorMessageBox("初期設定のバージョンが一致しません");
							return res;
						}
					}

					//
					int i = 0;
					// i and s are reused scratch values; each Get call leaves them unchanged when
					// the attribute is missing, which is why each use is guarded by the call's
					// result.
					string s = Constants.NLSPC;

					XmlElement e;
					// windows
					if ((e = pref["Window2"]) != null)
					{
						// Point
						if (GetInt32(ref i, "X", e)) win_pos.X = i;
						if (GetInt32(ref i, "Y", e)) win_pos.Y = i;
						// Size
						if (GetInt32(ref i, "W", e)) win_size.Width = i;
						if (GetInt32(ref i, "H", e)) win_size.Height = i;
						// SplitContainer
						GetInt32(ref splitter, "split", e);
						// TextBox
						GetBoolean(ref multiline, "multiline", e);
					}
					// tool bar
					if ((e = pref["ToolStrip"]) != null)
					{
						// visualStyle
						GetBoolean(ref ts_vstyle, "visualStyle", e);
						// dock
						GetString(ref ts_dock, "dock", e);
						// Point
						if (GetInt32(ref i, "X", e)) ts_location.X = i;
						if (GetInt32(ref i, "Y", e)) ts_location.Y = i;
					}
					// tabPage
					if ((e = pref["TabPage"]) != null)
					{
						// back
						if (GetString(ref s, "bg", e)) tabColors = CUnpack(s);
					}
					// panes
					if ((e = pref["Panes"]) != null)
					{
						XmlElement f;
						// font
						if ((f = e[ "font" ]) != null)
						{
							GetString(ref font_name, "name", f);
							GetFloat(ref font_size, "size", f);
						}
						// Pane sets are read after the shared font, so a pane with no font element
						// of its own can copy it.
						Load(e, "regex", es_regex);
						Load(e, "replace", es_replace);
						Load(e, "source", es_source);
						Load(e, "result", es_result);
						// list
						if ((f = e["list"]) != null)
						{
							XmlElement g;
							// layout
							if ((g = f["layout"]) != null)
							{
								// These names differ from the columns2 and orders2 attributes used
								// in project files.
								if (GetString(ref s, "columns0", g)) list_columns = IUnpack(s);
								if (GetString(ref s, "orders0", g)) list_orders = IUnpack(s);
							}
							// tooltip
							if ((g = f["tooltip"]) != null)
							{
								GetInt32(ref list_tip_width, "width", g);
								GetInt32(ref list_tip_length, "length", g);
							}
							// options
							if ((g = f["options"]) != null) GetInt32(ref base_index, "base_index", g);
						}
					}
					// regex
					if ((e = pref["Regex"]) != null)
					{
						// timeout
						GetInt32(ref regex_timeout, "timeout", e);
						// options
						if (GetString(ref s, "options", e)) regex_options = BUnpack(s);
					}
					// CSharp
					if ((e = pref["CSharp"]) != null)
					{
						// window
						if (GetInt32(ref i, "W", e)) csharp_win_size.Width = i;
						if (GetInt32(ref i, "H", e)) csharp_win_size.Height = i;
						// menu
						GetInt32(ref csharp_menu_max_length, "max", e);
						GetBoolean(ref csharp_ed_wrap, "wrap", e);
						XmlElement g;// template
						// The template is stored as CDATA text with each ']]>' escaped, so it is
						// unescaped here.
						if ((g = e["template"]) != null) csharp_menu_template = UnescapeCData(g.InnerText);
						Load(e, "editor", es_template);
					}
					// projects
					if ((e = pref["Projects"]) != null)
					{
						// selected
						GetInt32(ref project_selected, "selected", e);
						// paths
						project_paths.Clear();
						// Every child element is taken as a path, whatever its name; the list is
						// cleared only when a Projects element exists.
						foreach (XmlElement path in e.ChildNodes)
						{
							// Relative entries become paths inside the settings folder; absolute
							// ones come through Path.Combine as they are.
							project_paths.Add(GetPrefPath(path.InnerText));
						}
					}

					// Reached only when every section parsed; a failure part-way leaves earlier
					// fields already changed.
					res = true;
				}
				catch (Exception error)
				{
					// Any exception, such as a malformed number, is shown with its stack trace and
					// the load counts as failed.
					PrefTool.ShowErrorMessageBox(error.Message + "\r\n-----\r\n" + error.StackTrace);
				}
			}
			else
			{
				// A missing user file fails silently, while a missing default file is reported.
				if (inPath.EndsWith(Constants.defPref)) ShowErrorMessageBox("初期設定が見つかりません");
			}
			return res;
		}

		private static void ShowErrorMessageBox(string msg)
		{
			MessageBox.Show(msg, Constants.prefID + " " + "Ver." + Constants.prefVER, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private static void Load(XmlElement inE, string name, EditorSet ed)
		{
			XmlElement e;
			// A missing pane element leaves the whole editor set untouched.
			if ((e = inE[ name]) != null)
			{
				XmlElement f;
				// font
				if ((f = e[ "font" ]) != null)
				{
					GetString(ref ed.font_name, "name", f);
					GetFloat(ref ed.font_size, "size", f);
				}
				else
				{
					// Without its own font element the pane takes the shared pane font, which the
					// caller has already read.
					ed.font_name = font_name;
					ed.font_size = font_size;
				}
				//
				Load(e, "text", ed.text);
				Load(e, "select", ed.select);
				Load(e, "number", ed.number);
				Load(e, "bracket", ed.bracket);
				// special
				if ((f = e[ "special" ]) != null)
				{
					GetColor(ref ed.col_indct, "indct", f);
					GetColor(ref ed.col_eol, "eol", f);
					GetColor(ref ed.col_eof, "eof", f);
					GetColor(ref ed.col_tab, "tab", f);
					GetColor(ref ed.col_ul, "ul", f);
					GetColor(ref ed.col_dirt, "dirt", f);
				}
				// switch
				if ((f = e[ "switch" ]) != null)
				{
					GetBoolean(ref ed.sw_eol, "eol", f);
					GetBoolean(ref ed.sw_eof, "eof", f);
					GetBoolean(ref ed.sw_tab, "tab", f);
					GetBoolean(ref ed.sw_ul, "ul", f);
					GetBoolean(ref ed.sw_dirt, "dirt", f);
					GetBoolean(ref ed.sw_bra, "bra", f);
					GetBoolean(ref ed.sw_ruler,  "ruler", f);
					GetBoolean(ref ed.sw_lnum,  "lnum", f);
				}
				// space
				if ((f = e[ "space" ]) != null)
				{
					GetInt32(ref ed.sp_left, "left", f);
					GetInt32(ref ed.sp_top, "top", f);
					GetInt32(ref ed.sp_line, "line", f);
					GetInt32(ref ed.sp_tab, "tab", f);
				}
				// marks
				if ((f = e[ "marks" ]) != null)
				{
					// Existing marks are dropped only when a marks element is present.
					ed.marks.Clear();
					foreach (XmlElement g in f.ChildNodes)
					{
						// HighlightPair <- Regex || Template
						ColorPair pair = (ed.marks_type == Marks_Types.Regex || ed.marks_type == Marks_Types.Template) ? new HighlightPair() : new ColorPair();
						Load(g, pair);
						if(ed.marks_type == Marks_Types.Regex || ed.marks_type == Marks_Types.Template)
						{
							HighlightPair hp = (HighlightPair)pair;
							GetString(ref hp.name, "name", g);
							// Regex
							if (ed.marks_type == Marks_Types.Regex) hp.pattern = UnescapeCData(g.InnerText);
						}
						ed.marks.Add(pair);
					}
				}
			}
		}

		private static void Load(XmlElement inE, string name, ColorPair pair)
		{
			XmlElement e;
			// A missing element leaves both colours of the pair unchanged.
			if ((e = inE[ name]) != null) Load(e, pair);
		}

		private static void Load(XmlElement inE, ColorPair pair)
		{
			GetColor(ref pair.fg, "fg", inE);
			GetColor(ref pair.bg, "bg", inE);
		}

		public static void Save()
		{
			// XmlTextWriter creates or overwrites the settings file directly; the writes below
			// mirror the element and attribute names that Load reads.
			XmlTextWriter xw = new XmlTextWriter(path_pref, Encoding.UTF8);
			xw.Formatting = Formatting.Indented;
			xw.WriteStartDocument();
			xw.WriteStartElement("pref");
			xw.WriteAttributeString("id", Constants.prefID);
			xw.WriteAttributeString("version", Constants.prefVER);

			// windows
			xw.WriteStartElement("Window2");
			xw.WriteAttributeString("X", win_pos.X.ToString());
			xw.WriteAttributeString("Y", win_pos.Y.ToString());
			xw.WriteAttributeString("W", win_size.Width.ToString());
			xw.WriteAttributeString("H", win_size.Height.ToString());
			xw.WriteAttributeString("split", splitter.ToString());
			xw.WriteAttributeString("multiline", multiline.ToString());
			xw.WriteEndElement();

			// tool bar
			xw.WriteStartElement("ToolStrip");
			xw.WriteAttributeString("visualStyle", ts_vstyle.ToString());
			xw.WriteAttributeString("dock", ts_dock);
			xw.WriteAttributeString("X", ts_location.X.ToString());
			xw.WriteAttributeString("Y", ts_location.Y.ToString());
			xw.WriteEndElement();

			// Tabs
			xw.WriteStartElement("TabPage");
			// back
			xw.WriteAttributeString("bg", CPack(tabColors));
			xw.WriteEndElement();

			// panes
			xw.WriteStartElement("Panes");
			// default font
			xw.WriteStartElement("font");
			xw.WriteAttributeString("name", font_name);
			xw.WriteAttributeString("size", font_size.ToString());
			xw.WriteEndElement();

			Save(xw, "regex", es_regex);
			Save(xw, "replace", es_replace);
			Save(xw, "source", es_source);
			Save(xw, "result", es_result);

			// list
			xw.WriteStartElement("list");
			// layout
			xw.WriteStartElement("layout");
			xw.WriteAttributeString("columns0", IPack(list_columns));
			xw.WriteAttributeString("orders0", IPack(list_orders));
			xw.WriteEndElement();
			// tooltip
			xw.WriteStartElement("tooltip");
			xw.WriteAttributeString("width", list_tip_width.ToString());
			xw.WriteAttributeString("length", list_tip_length.ToString());
			xw.WriteEndElement();
			// options
			xw.WriteStartElement("options");
			xw.WriteAttributeString("base_index", base_index.ToString());
			xw.WriteEndElement();

			xw.WriteEndElement();// list
			xw.WriteEndElement();//Panes

			// regex
			xw.WriteStartElement("Regex");
			xw.WriteAttributeString("timeout", regex_timeout.ToString());
			xw.WriteAttributeString("options", BPack(regex_options));
			xw.WriteEndElement();

			// CSharp
			xw.WriteStartElement("CSharp");
			xw.WriteAttributeString("W", csharp_win_size.Width.ToString());
			xw.WriteAttributeString("H", csharp_win_size.Height.ToString());
			xw.WriteAttributeString("max", csharp_menu_max_length.ToString());
			xw.WriteAttributeString("wrap", csharp_ed_wrap.ToString());
			// template
			xw.WriteStartElement("template");
			// EscapeCData turns each ']]>' into ']]\>' so the text cannot close the CDATA section
			// early; Load reverses it.
			xw.WriteCData(EscapeCData(csharp_menu_template));
			xw.WriteEndElement();
			Save(xw, "editor", es_template);
			xw.WriteEndElement();

			// projects
			xw.WriteStartElement("Projects");
			// selected
			xw.WriteAttributeString("selected", project_selected.ToString());
			// paths
			foreach (string path in project_paths)
			{
				xw.WriteStartElement("p");
				xw.WriteCData(path);
				xw.WriteEndElement();
			}
			xw.WriteEndElement();

			// WriteFullEndElement closes pref with a separate end tag instead of the short empty
			// form.
			xw.WriteFullEndElement();//pref
			xw.WriteEndDocument();
			xw.Close();
		}

		private static void Save(XmlTextWriter inXW, string name, EditorSet ed)
		{
			inXW.WriteStartElement(name);
			// font
			if (ed.font_name != font_name || ed.font_size != font_size)
			{
				inXW.WriteStartElement("font");
				inXW.WriteAttributeString("name", ed.font_name);
				inXW.WriteAttributeString("size", ed.font_size.ToString());
				inXW.WriteEndElement();
			}
			//
			Save(inXW, "text", ed.text);
			Save(inXW, "select", ed.select);
			Save(inXW, "number", ed.number);
			Save(inXW, "bracket", ed.bracket);
			// special
			inXW.WriteStartElement("special");
			inXW.WriteAttributeString("indct", ColorText(ed.col_indct));
			inXW.WriteAttributeString("eol", ColorText(ed.col_eol));
			inXW.WriteAttributeString("eof", ColorText(ed.col_eof));
			inXW.WriteAttributeString("tab", ColorText(ed.col_tab));
			inXW.WriteAttributeString("ul", ColorText(ed.col_ul));
			inXW.WriteAttributeString("dirt", ColorText(ed.col_dirt));
			inXW.WriteEndElement();
			// switch
			inXW.WriteStartElement("switch");
			inXW.WriteAttributeString("eol", ed.sw_eol.ToString());
			inXW.WriteAttributeString("eof", ed.sw_eof.ToString());
			inXW.WriteAttributeString("tab", ed.sw_tab.ToString());
			inXW.WriteAttributeString("ul", ed.sw_ul.ToString());
			inXW.WriteAttributeString("dirt", ed.sw_dirt.ToString());
			inXW.WriteAttributeString("bra", ed.sw_bra.ToString());
			inXW.WriteAttributeString("ruler", ed.sw_ruler.ToString());
			inXW.WriteAttributeString("lnum", ed.sw_lnum.ToString());
			inXW.WriteEndElement();
			// space
			inXW.WriteStartElement("space");
			inXW.WriteAttributeString("left", ed.sp_left.ToString());
			inXW.WriteAttributeString("top", ed.sp_top.ToString());
			inXW.WriteAttributeString("line", ed.sp_line.ToString());
			inXW.WriteAttributeString("tab", ed.sp_tab.ToString());
			inXW.WriteEndElement();
			// marks
			inXW.WriteStartElement("marks");
			// Each mark is written with the pane's marks type, which decides whether a name and
			// pattern follow.
			foreach (ColorPair pair in ed.marks)
			{
				Save(inXW, "mark", pair, ed.marks_type);
			}
			inXW.WriteEndElement();
			//
			inXW.WriteEndElement();
		}

		private static void Save(XmlTextWriter inXW, string name, ColorPair pair)
		{
			// Plain colour pairs use the Result type, so no name or pattern is written.
			Save(inXW, name, pair, Marks_Types.Result);
		}

		private static void Save(XmlTextWriter inXW, string name, ColorPair pair, Marks_Types type)
		{
			inXW.WriteStartElement(name);
			// Empty colours are left out; on load a missing attribute leaves that colour field as
			// it is.
			if (pair.fg != Color.Empty) inXW.WriteAttributeString("fg", ColorText(pair.fg));
			if (pair.bg != Color.Empty) inXW.WriteAttributeString("bg", ColorText(pair.bg));
			// name & pattern
			if (type == Marks_Types.Regex || type == Marks_Types.Template)
			{
				// Relies on every mark of a Regex or Template pane being a HighlightPair, as Load
				// builds them.
				HighlightPair hp = (HighlightPair)pair;
				inXW.WriteAttributeString("name", hp.name);
				// Regex
				if (type == Marks_Types.Regex) inXW.WriteCData(EscapeCData(hp.pattern));
			}
			//
			inXW.WriteEndElement();
		}

		//++++++++
		// project
		//++++++++

		public static ProjectData LoadProjectData(string path)
		{
			// Returns null for a missing file, a root id other than dataID, or any parse error.
			if (File.Exists(path))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					// ネットは使わない
					doc.XmlResolver = null;
					doc.Load(path);
					XmlElement data = doc.DocumentElement;

					// 旧：プロジェクトなし
					if (data.GetAttribute("id") != Constants.dataID) return null;

					ProjectData project = new ProjectData();
					// The file's version is kept as read and not compared with dataVER.
					project.version = data.GetAttribute("version");
					project.path = path;

					string s = Constants.NLSPC;
					// Each section also accepts an older element name (Pattern, Input, Output),
					// and highlight and color fall back to the older meta and marker attributes
					// when absent.
					XmlElement e;
					// window
					if ((e = data["Window"]) != null)
					{
						// splitter
						GetInt32(ref project.splitter, "split", e);
					}
					// list
					if ((e = data["List"]) != null)
					{
						XmlElement f;
						// layout
						if ((f = e["layout"]) != null)
						{
							// Uses columns2 and orders2, separate from the columns0 and orders0 of
							// the settings file.
							if (GetString(ref s, "columns2", f)) project.list_columns = IUnpack(s);
							if (GetString(ref s, "orders2", f)) project.list_orders = IUnpack(s);
						}
						// options
						if ((f = e["options"]) != null) GetInt32(ref project.base_index, "base_index", f);
					}
					// regex
					if ((e = data["Regex"]) != null || (e = data["Pattern"]) != null)
					{
						// highlight
						if (!GetBoolean(ref project.highlight, "highlight", e)) GetBoolean(ref project.highlight, "meta", e);// for old
						// options
						if (GetString(ref s, "options", e)) project.regex_options = BUnpack(s);
						// wrap
						GetBoolean(ref project.wrap_regex, "wrap", e);
						// text
						project.txt_regex = UnescapeCData(e.InnerText);
					}
					// replace
					if ((e = data["Replace"]) != null)
					{
						// wrap
						GetBoolean(ref project.wrap_replace, "wrap", e);
						// text
						project.txt_replace = UnescapeCData(e.InnerText);
					}
					// source
					if ((e = data["Source"]) != null || (e = data["Input"]) != null)
					{
						// wrap
						GetBoolean(ref project.wrap_source, "wrap", e);
						// text
						project.txt_source = UnescapeCData(e.InnerText);
					}
					// result
					if ((e = data["Result"]) != null || (e = data["Output"]) != null)
					{
						// wrap
						GetBoolean(ref project.wrap_result, "wrap", e);
						// color
						if (!GetBoolean(ref project.enable_color, "color", e)) GetBoolean(ref project.enable_color, "marker", e);// for old
					}
					// Missing sections leave those ProjectData fields at their initial values.
					return project;
				}
				catch (Exception)
				{
					// A parse failure is reported the same way as an unrecognised file.
					return null;
				}
			}
			return null;
		}

		public static void SavaProjectData(ProjectData project)
		{
			// Writes only the current element names, so a file read through an older name is saved
			// in the current form, with dataVER as its version.
			XmlTextWriter xw = new XmlTextWriter(project.path, Encoding.UTF8);
			xw.Formatting = Formatting.Indented;
			xw.WriteStartDocument();
			xw.WriteStartElement("data");
			xw.WriteAttributeString("id", Constants.dataID);
			xw.WriteAttributeString("version", Constants.dataVER);

			// window
			xw.WriteStartElement("Window");
			xw.WriteAttributeString("split", project.splitter.ToString());
			xw.WriteEndElement();
			// list
			xw.WriteStartElement("List");
			// layout
			xw.WriteStartElement("layout");
			xw.WriteAttributeString("columns2", IPack(project.list_columns));
			xw.WriteAttributeString("orders2", IPack(project.list_orders));
			xw.WriteEndElement();
			// options
			xw.WriteStartElement("options");
			xw.WriteAttributeString("base_index", project.base_index.ToString());
			xw.WriteEndElement();
			//
			xw.WriteEndElement();

			// regex
			xw.WriteStartElement("Regex");
			xw.WriteAttributeString("highlight", project.highlight.ToString());
			xw.WriteAttributeString("options", BPack(project.regex_options));
			xw.WriteAttributeString("wrap", project.wrap_regex.ToString());
			xw.WriteCData(EscapeCData(project.txt_regex));
			xw.WriteEndElement();

			// replace
			xw.WriteStartElement("Replace");
			xw.WriteAttributeString("wrap", project.wrap_replace.ToString());
			xw.WriteCData(EscapeCData(project.txt_replace));
			xw.WriteEndElement();

			// source
			xw.WriteStartElement("Source");
			xw.WriteAttributeString("wrap", project.wrap_source.ToString());
			xw.WriteCData(EscapeCData(project.txt_source));
			xw.WriteEndElement();

			// result
			xw.WriteStartElement("Result");
			xw.WriteAttributeString("wrap", project.wrap_result.ToString());
			// Result keeps only its flags; no result text is stored.
			xw.WriteAttributeString("color", project.enable_color.ToString());
			xw.WriteEndElement();

			xw.WriteFullEndElement();//project
			xw.WriteEndDocument();
			xw.Close();
		}

		//++++++++
		// util
		//++++++++

		// element

		public static bool GetString(ref string val, string attr, XmlElement inXE)
		{
			// Returns whether the attribute exists and changes val only then, so callers keep
			// their current value otherwise.
			if (inXE.HasAttribute(attr))
			{
				val = inXE.GetAttribute(attr);
				return true;
			}
			return false;
		}

		public static bool GetInt32(ref int val, string attr, XmlElement inXE)
		{
			string buf = null;
			if (GetString(ref buf, attr, inXE))
			{
				// int.Parse throws on malformed text; inside Load or LoadProjectData that aborts
				// the whole load.
				val = int.Parse(buf);
				return true;
			}
			return false;
		}

		public static bool GetFloat(ref float val, string attr, XmlElement inXE)
		{
			string buf = null;
			if (GetString(ref buf, attr, inXE))
			{
				// float.Parse uses the current culture, as does the ToString that Save writes
				// with.
				val = float.Parse(buf);
				return true;
			}
			return false;
		}

		public static bool GetBoolean(ref bool val, string attr, XmlElement inXE)
		{
			string buf = null;
			if (GetString(ref buf, attr, inXE))
			{
				// bool.Parse accepts True or False in any letter case, matching what bool.ToString
				// writes in Save.
				val = bool.Parse(buf);
				return true;
			}
			return false;
		}

		public static bool GetColor(ref Color val, string attr, XmlElement inXE)
		{
			string buf = Constants.NLSPC;
			// A missing attribute returns false without touching val; a present but unreadable
			// colour also returns false.
			return GetString(ref buf, attr, inXE) ? GetColor(ref val, buf) : false;
		}

		public static bool GetColor(ref Color val, string inText)
		{
			bool res = false;
			try {
				// XPの素のrgbを#付きの形式に判定し直す
				if(!inText.StartsWith("#") && Regex.IsMatch(inText, @"^[0-9a-f]{3,6}$", RegexOptions.IgnoreCase)) inText = "#" + inText;

				// ColorTranslator.FromHtml reads #RGB, #RRGGBB and named colours; any exception is
				// swallowed and val keeps its old value, e.g. ff0000 gains a # above and reads as
				// red.
				val = ColorTranslator.FromHtml(inText);
				res = true;
			} catch {}
			return res;
		}

		// string

		public static string Pack(string[] inArray)
		{
			// Null or empty arrays pack to the NLSPC constant.
			return (inArray != null && inArray.Length > 0) ? string.Join(Constants.SCLN, inArray) : Constants.NLSPC;
		}

		public static string[] Unpack(string inText)
		{
			// Empty entries are kept, so the blank slots CPack writes for empty colours stay in
			// place and the later colours keep their positions.
			return inText.Split(Constants.SCLN.ToCharArray(), StringSplitOptions.None);
		}

		private static string IPack(int[] inArray)
		{
			// Example: {80, 120} gives 80 and 120 joined by the SCLN separator.
			string[] buf = new string[inArray.Length];
			for (int i = 0; i < inArray.Length; i++) buf[i] = inArray[i].ToString();
			return Pack(buf);
		}

		private static int[] IUnpack(string inText)
		{
			string[] buf = Unpack(inText);
			int[] res = new int[buf.Length];
			for (int i = 0; i < buf.Length; i++)
			{
				// Entries that fail to parse, blank ones included, stay 0 instead of failing the
				// load.
				try {res[i] = int.Parse(buf[i]);} catch{}
			}
			return res;
		}

		public static string BPack(bool[] inArray)
		{
			StringBuilder sb = new StringBuilder();
			// Example: {true, false, true} gives 101.
			for (int i = 0; i < inArray.Length; i++) sb.Append(inArray[i] ? "1" : "0");
			return sb.ToString();
		}

		public static bool[] BUnpack(string inText)
		{
			bool[] res = new bool[inText.Length];
			// Any character other than '1' reads as false.
			for (int i = 0; i < res.Length; i++) res[i] = inText[i] == '1';
			return res;
		}

		public static string ColorText(Color inColor)
		{
			// ToHtml writes known colours by name and others as #RRGGBB, both of which FromHtml
			// reads back.
			return ColorTranslator.ToHtml(inColor);
		}

		public static string CPack(Color[] inArray)
		{
			string[] buf = new string[inArray.Length];
			for (int i = 0; i < inArray.Length; i++)
			{
				if (inArray[i] == Color.Empty)
				{
					// An empty colour still takes a slot, so the colours after it keep their
					// positions.
					buf[i] = Constants.NLSPC;
				}
				else {
					buf[i] = ColorText(inArray[i]);
				}
			}
			return Pack(buf);
		}

		public static Color[] CUnpack(string inText)
		{
			string[] buf = Unpack(inText);
			Color[] res = new Color[buf.Length];
			for (int i = 0; i < buf.Length; i++)
			{
				// Blank or unreadable entries become Color.Empty at the same position.
				if ( buf[i].Length == 0 || !GetColor(ref res[i], buf[i])) res[i] = Color.Empty;
			}
			return res;
		}

		// string - CData

		public static string EscapeCData(string inText)
		{
			// Example: a]]>b becomes a]]\>b.
			return inText.Replace("]]>", "]]\\>");
		}

		public static string UnescapeCData(string inText)
		{
			return inText.Replace("]]\\>", "]]>");
		}

		public static DialogResult ShowMessageBox(Form owner, string caption)
		{
			DialogResult res;
			// Returns whichever DialogResult the box closed with.
			MyMessageBox mmb = new MyMessageBox(caption);
			mmb.Owner = owner;

			// ダイアログを表示するw
			res = mmb.ShowDialog();

			//オーナーをクリアする
			mmb.Owner = null;

			//オブジェクトを解放する
			mmb.Dispose();

			return res;
		}
	}
}
