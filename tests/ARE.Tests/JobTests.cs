/*
 * Drives the program end to end through its windows and keyboard shortcuts. Each test starts from
 * a fresh preference folder and the sample project that Harness opens. Shortcuts go through the
 * main window's own key handling, dialogs are answered ahead of time by Harness.Answers, and
 * private members are reached by reflection. Results are read back from editor text, selections
 * and colours, status labels, match-list cells and the project files written to disk. Tests run
 * one at a time, since they share the clipboard and the static PrefTool settings.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Sgry.Azuki;
using Xunit;
using static ARE.Tests.Harness;

namespace ARE.Tests
{
	/// <summary>
	/// One test for each job of the program, run through its windows on the sample project:
	/// pattern (\d{4})-(\d{2})-(\d{2}), replacement $3/$2/$1.
	/// </summary>
	public class JobTests
	{
		/// <summary>
		/// Lines start at offsets 0, 16, 31 and 38, so the three dates sit at 0 to 10, 16 to 26 and
		/// 38 to 48; the third line has no date.
		/// </summary>
		const string SOURCE = "2024-01-15 リリース\n2024-03-02 修正版\n日付なしの行\n2025-12-31 次版";
		/// <summary>
		/// Each replacement is as long as its date, so match and replacement offsets agree, which
		/// the selection checks in both editors rely on.
		/// </summary>
		const string RESULT = "15/01/2024 リリース\n02/03/2024 修正版\n日付なしの行\n31/12/2025 次版";

		/// <summary>
		/// Only copied from here; the tests open and write the copies.
		/// </summary>
		static string Sample { get { return PrefTool.GetAppPath(Path.Combine("default", "sample.ARD")); } }

		/// <summary>
		/// The tab for the copy takes the file name without its extension, as the tab-name checks
		/// below show.
		/// </summary>
		static string CopySample(string dir, string name)
		{
			string path = Path.Combine(dir, name);
			File.Copy(Sample, path);
			return path;
		}

		static string[] TabNames(MainWindow w)
		{
			return Tabs(w).TabPages.Cast<TabPage>().Select(t => t.Text).ToArray();
		}

		/// <summary>
		/// Offsets count a line break as one character, as Text does, so they can be compared with
		/// string offsets.
		/// </summary>
		static (int, int) Selection(AzukiEx editor)
		{
			int begin, end;
			editor.Document.GetSelection(out begin, out end);
			return (begin, end);
		}

		/// <summary>
		/// Runs Program.Main with the arguments; inspect sees the main window once it shows, and
		/// the window is then closed as the user closes it.
		/// </summary>
		static void RunMain(string[] args, Action<MainWindow> inspect)
		{
			// An exception thrown in the timer handler would surface in the message loop inside
			// Main, so it is kept here and rethrown once Main returns.
			Exception failure = null;
			Timer timer = new Timer { Interval = 50 };
			// Polls every 50 ms until the main window is visible; the timer is disposed first so
			// that inspect runs only once, even if it pumps messages.
			timer.Tick += (s, e) => {
				MainWindow w = Application.OpenForms.OfType<MainWindow>().FirstOrDefault(x => x.Visible);
				if (w == null) return;
				timer.Dispose();
				try { inspect(w); } catch (Exception x) { failure = x; }
				// Closing the window ends Main's message loop so the Call below returns, and the
				// closing code writes the preferences read back below.
				w.Close();
			};
			timer.Start();
			// Main is private, so it is reached by reflection; the array is cast to object so it
			// passes as the single argument instead of being spread as the params array.
			Call(typeof(MainWindow).Assembly.GetType("ARE.Program"), "Main", (object)args);
			if (failure != null) throw failure;
		}

		[Fact]
		public void StartOpensArgumentsAndRestoresTheProjectsWrittenOnClose()
		{
			// TempFile with null text only makes a fresh folder, which serves as both the
			// configuration home and the place for the extra project.
			string dir = Path.GetDirectoryName(TempFile("x", null));
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
			string other = CopySample(dir, "other.ARD");

			// A fresh preference folder starts with the sample tab, the argument is added after it
			// and selected, and selecting tab 0 before closing sets what is saved.
			RunMain(new[] { other }, w => {
				Assert.Equal(new[] { "sample", "other" }, TabNames(w));
				Assert.Equal(1, Tabs(w).SelectedIndex);
				Tabs(w).SelectedIndex = 0;
			});
			XmlDocument xml = new XmlDocument();
			// Projects holds the selected index and one child per open path; the sample's path is
			// its copy inside the preference folder.
			xml.Load(Path.Combine(dir, "ARE", "ARE.XML"));
			XmlElement projects = xml.DocumentElement["Projects"];
			Assert.Equal("0", projects.GetAttribute("selected"));
			Assert.Equal(new[] { Path.Combine(dir, "ARE", "sample.ARD"), other }, projects.ChildNodes.Cast<XmlNode>().Select(n => n.InnerText));

			// With no arguments, the saved list and selection come back as they were.
			RunMain(new string[0], w => {
				Assert.Equal(new[] { "sample", "other" }, TabNames(w));
				Assert.Equal(0, Tabs(w).SelectedIndex);
			});
			// A path already in the list is selected and not opened twice.
			RunMain(new[] { other }, w => {
				Assert.Equal(new[] { "sample", "other" }, TabNames(w));
				Assert.Equal(1, Tabs(w).SelectedIndex);
			});
		}

		[Fact]
		public void ExecuteListsMatchesHighlightsAndBuildsTheResult()
		{
			MainWindow w = Window();
			AnalyserClass a = Tab(w).Analyser;
			// F6 runs Execute, and Key returns true because the main window takes the shortcut.
			Assert.True(Key(w, Keys.F6));

			// SL3 shows the current match and the count, and SL2 the selection's begin and end;
			// the first match, 0 to 10, is selected after running.
			Assert.Equal("0 / 3", Status(w, "SL3"));
			Assert.Equal((0, 10), Selection(a.SourceEditor));
			Assert.Equal("0, 10", Status(w, "SL2"));
			// Four rows per match, one for each of groups 0 to 3, so 3 matches give 12 rows.
			Assert.Equal(12, a.MatchList.Items.Count);
			// Row 6 is match 1, group 2, capture 0: the month 03 of 2024-03-02, at offset 16 + 5 =
			// 21 with length 2.
			Assert.Equal(new[] { "", "1", "2", "0", "21", "2", "", "03" },
				a.MatchList.Items[6].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text));
			Assert.True(a.MatchList.Items[0].Selected);
			Assert.Equal(RESULT, a.ResultEditor.Text);
			// The whole match in the first mark's colour, groups in the next ones, the rest plain.
			Assert.Equal(PrefTool.es_source.marks[0].fg.ToArgb(), ColorAt(a.SourceEditor, 4).ToArgb());
			// Offset 5 starts group 2, the month, so it takes marks[2], while offset 12, past the
			// date, keeps the plain colour.
			Assert.Equal(PrefTool.es_source.marks[2].fg.ToArgb(), ColorAt(a.SourceEditor, 5).ToArgb());
			Assert.Equal(PrefTool.es_source.text.fg.ToArgb(), ColorAt(a.SourceEditor, 12).ToArgb());
			// In the result, the replacement at 0 to 10 takes the result set's first mark and the
			// text after it stays plain.
			Assert.Equal(PrefTool.es_result.marks[0].fg.ToArgb(), ColorAt(a.ResultEditor, 0).ToArgb());
			Assert.Equal(PrefTool.es_result.text.fg.ToArgb(), ColorAt(a.ResultEditor, 12).ToArgb());
			Shut(w);
		}

		[Theory]
		[InlineData("(", "■■■ 正規表現エラー ■■■")]
		[InlineData("xyz", "■■■ 検索エラー ■■■\n\nひとつも検索一致しません")]
		public void ExecuteReportsABadPatternOrNoMatchInTheResult(string pattern, string report)
		{
			MainWindow w = Window();
			AnalyserClass a = Tab(w).Analyser;
			// An unbalanced parenthesis fails to compile, and xyz finds nothing in the sample;
			// either way the report goes into the result text, the result tab (index 2) is shown
			// and the list stays empty.
			a.RegexPanel.RegexEditor.Text = pattern;
			Item(w.CommandBar.Items, CommandType.Execute).PerformClick();
			Assert.StartsWith(report, a.ResultEditor.Text);
			Assert.Equal(2, a.TC2.SelectedIndex);
			Assert.Empty(a.MatchList.Items);
			Shut(w);
		}

		[Fact]
		public void ResultMarksReplacementsThatSpanLines()
		{
			MainWindow w = Window();
			AnalyserClass a = Tab(w).Analyser;
			a.RegexPanel.RegexEditor.Text = "b";
			a.RegexPanel.ReplaceEditor.Text = "x\ny";
			// Each b becomes three characters across a line break, giving replacements at offsets
			// 1 to 4 and 7 to 10.
			a.SourceEditor.Text = "abc abc";
			Key(w, Keys.F6);
			Assert.Equal("ax\nyc ax\nyc", a.ResultEditor.Text);
			// Offset 9 is the y after the second break and is still marked, while offset 4, the c
			// between replacements, is plain.
			Assert.Equal(PrefTool.es_result.marks[0].fg.ToArgb(), ColorAt(a.ResultEditor, 9).ToArgb());
			Assert.Equal(PrefTool.es_result.text.fg.ToArgb(), ColorAt(a.ResultEditor, 4).ToArgb());
			// Ctrl+. moves to the next match, and its replacement is selected whole, 7 to 10, line
			// break included.
			Key(w, Keys.OemPeriod | Keys.Control);
			Assert.Equal((7, 10), Selection(a.ResultEditor));
			Shut(w);
		}

		[Fact]
		public void StepsWrapAtBothEndsTheBaseRenumbersAndResetClears()
		{
			MainWindow w = Window();
			AnalyserClass a = Tab(w).Analyser;
			Key(w, Keys.F6);
			// Ctrl+, from match 0 wraps to the last match, 2: the date at 38 to 48 is selected in
			// both editors, and its whole-match row, 2 × 4 = 8, in the list.
			Key(w, Keys.Oemcomma | Keys.Control);
			Assert.Equal("2 / 3", Status(w, "SL3"));
			Assert.Equal((38, 48), Selection(a.SourceEditor));
			Assert.Equal((38, 48), Selection(a.ResultEditor));
			Assert.True(a.MatchList.Items[8].Selected);
			// Ctrl+. from the last match wraps back to 0.
			Key(w, Keys.OemPeriod | Keys.Control);
			Assert.Equal("0 / 3", Status(w, "SL3"));
			Assert.Equal((0, 10), Selection(a.SourceEditor));

			// Ctrl+B numbers from 1, so the counter reads 1 / 3 and row 0 shows match 1 and
			// capture 1; changing the base marks the tab as edited.
			Key(w, Keys.B | Keys.Control);
			Assert.Equal("1 / 3", Status(w, "SL3"));
			Assert.Equal("1", w.BaseButton.Text);
			Assert.Equal(new[] { "1", "1" }, new[] { a.MatchList.Items[0].SubItems[1].Text, a.MatchList.Items[0].SubItems[3].Text });
			Assert.True(Tab(w).EditorIsDirty);

			// F7 resets: the counter shows a dash, the list and result are empty, the source loses
			// its marks, and FindNext is disabled with nothing to step through.
			Key(w, Keys.F7);
			Assert.Equal("-", Status(w, "SL3"));
			Assert.Empty(a.MatchList.Items);
			Assert.Equal("", a.ResultEditor.Text);
			Assert.Equal(PrefTool.es_source.text.fg.ToArgb(), ColorAt(a.SourceEditor, 4).ToArgb());
			Assert.False(Item(w.CommandBar.Items, CommandType.FindNext).Enabled);
			Shut(w);
		}

		[Fact]
		public void NewDuplicateAndOpenProjects()
		{
			MainWindow w = Window();
			// Ctrl+N appends a new project named Constants.FNAME after the sample.
			Key(w, Keys.N | Keys.Control);
			Assert.Equal(new[] { "sample", Constants.FNAME }, TabNames(w));
			Tabs(w).SelectedIndex = 0;
			// Ctrl+D duplicates the selected sample; the copy has the sample's source and counts
			// as edited.
			Key(w, Keys.D | Keys.Control);
			Assert.Equal(3, Tabs(w).TabCount);
			Assert.Equal(SOURCE, Tab(w).Analyser.SourceEditor.Text);
			Assert.True(Tab(w).EditorIsDirty);

			// A folder: two projects, a file that is no project, and a text file that is passed over.
			string dir = Path.GetDirectoryName(TempFile("broken.ARD", "<data id='other'/>"));
			string a = CopySample(dir, "a.ARD");
			CopySample(dir, "b.ARD");
			File.WriteAllText(Path.Combine(dir, "notes.txt"), "x");
			// The text file is not counted at all, broken.ARD is the one failure, and the two
			// copies open as the fourth and fifth tabs.
			Call(w, "OpenProjects", (object)new[] { dir });
			Assert.Equal("New Open = 2, Already Open = 0, Failure = 1", Status(w, "SL1"));
			Assert.Equal(5, Tabs(w).TabCount);

			Tabs(w).SelectedIndex = 0;
			// An open path is not loaded again; its tab is selected instead, so the selection
			// moves from 0 to a.
			Call(w, "OpenProjects", (object)new[] { a });
			Assert.Equal("New Open = 0, Already Open = 1, Failure = 0", Status(w, "SL1"));
			Assert.Equal("a", Tab(w).Text);
			Shut(w);
		}

		[Fact]
		public void SaveSaveAsAndRenameRefusingAnExistingTarget()
		{
			MainWindow w = Window();
			TabPageEx t = Tab(w);
			// Setting Text marks the project as edited, which enables Save.
			t.Analyser.SourceEditor.Text = "edited";
			Assert.True(Item(w.CommandBar.Items, CommandType.Save).Enabled);
			// Ctrl+S writes to the project's own path without asking and clears the edited state.
			Key(w, Keys.S | Keys.Control);
			Assert.False(t.EditorIsDirty);
			Assert.Equal("edited", PrefTool.LoadProjectData(t.project.path).txt_source);

			// taken.ARD holds a single x, so the check below can tell whether it was overwritten.
			string dir = Path.GetDirectoryName(TempFile("taken.ARD", "x"));
			string copy = Path.Combine(dir, "copy.ARD");
			t.Analyser.RegexPanel.ReplaceEditor.Text = "[$1]";
			// The answer is queued before the key press because the save dialog is modal and
			// blocks until it is answered.
			Answers(TypePath(copy));
			// Save As moves the tab to the new path, names it after the file and writes the
			// current data there.
			Key(w, Keys.S | Keys.Shift | Keys.Control);
			Assert.Equal(copy, t.project.path);
			Assert.Equal("copy", t.Text);
			Assert.Equal("[$1]", PrefTool.LoadProjectData(copy).txt_replace);
			Assert.False(t.EditorIsDirty);

			// The taken name is refused (after the dialog's own overwrite question) and asked again.
			string renamed = Path.Combine(dir, "renamed.ARD");
			// Three answers, in order: the taken path, Yes to the file dialog's overwrite
			// question, then the free name once the program refuses the taken one.
			Answers(TypePath(Path.Combine(dir, "taken.ARD")), Result(DialogResult.Yes), TypePath(renamed));
			// F2 renames: the file moves, so copy.ARD is gone and renamed.ARD holds the data.
			Key(w, Keys.F2);
			Assert.Equal("x", File.ReadAllText(Path.Combine(dir, "taken.ARD")));
			Assert.False(File.Exists(copy));
			Assert.Equal("[$1]", PrefTool.LoadProjectData(renamed).txt_replace);
			Assert.Equal("renamed", t.Text);
			Shut(w);
		}

		[Theory]
		[InlineData(0, "UTF-8")]
		[InlineData(1, "UTF-8N")]
		[InlineData(2, "UTF-16LE")]
		[InlineData(3, "UTF-16BE")]
		[InlineData(4, "UTF-32LE")]
		[InlineData(5, "UTF-32BE")]
		[InlineData(6, "Shift-JIS")]
		[InlineData(7, "JIS")]
		[InlineData(8, "EUC")]
		public void ImportDetectsEachEncoding(int index, string name)
		{
			MainWindow w = Window();
			TabPageEx t = Tab(w);
			string text = "日本語のテキスト\nABC";
			// Index 0 is UTF-8 with a byte-order mark and 1 without, 2 to 5 are UTF-16 and UTF-32,
			// and 6 to 8 the Japanese encodings, as the test data names them.
			Encoding enc = FileTool.GetEncode(index);
			string path = TempFile("in.txt", null);
			// Only UTF-8 with a mark gets a preamble here; the next line rewrites the UTF-16 and
			// UTF-32 files with theirs, so the remaining encodings must be recognised from their
			// bytes alone.
			File.WriteAllBytes(path, (index == 0 ? enc.GetPreamble() : new byte[0]).Concat(enc.GetBytes(text)).ToArray());
			if (index >= 2 && index <= 5)
				File.WriteAllBytes(path, enc.GetPreamble().Concat(enc.GetBytes(text)).ToArray());
			// ImportFile puts the decoded text in the source editor and ends the status line with
			// the name of the encoding it found.
			Call(t, "ImportFile", path);
			Assert.Equal(text, t.Analyser.SourceEditor.Text);
			Assert.EndsWith("(エンコード：" + name + ")", Status(w, "SL1"));
			Shut(w);
		}

		[Fact]
		public void ExportWritesTheResultText()
		{
			MainWindow w = Window();
			// The result exists only after Execute; Ctrl+E then asks for a path, which is answered
			// in advance.
			Key(w, Keys.F6);
			string path = TempFile("out.txt", null);
			Answers(TypePath(path));
			Key(w, Keys.E | Keys.Control);
			Assert.Equal(RESULT, File.ReadAllText(path));
			Shut(w);
		}

		[Fact]
		public void ClosingTabsAsksToSaveEditedOnes()
		{
			MainWindow w = Window();
			string dir = Path.GetDirectoryName(TempFile("x", null));
			string a = CopySample(dir, "a.ARD"), b = CopySample(dir, "b.ARD");
			// Tabs are sample 0, a 1, b 2 and c 3; b is selected and only a is edited.
			Call(w, "OpenProjects", (object)new[] { a, b, CopySample(dir, "c.ARD") });
			Assert.Equal(new[] { "sample", "a", "b", "c" }, TabNames(w));
			TabPageEx ta = (TabPageEx)Tabs(w).TabPages[1], tb = (TabPageEx)Tabs(w).TabPages[2];
			Tabs(w).SelectedIndex = 2;
			ta.Analyser.SourceEditor.Text = "changed a";

			// Cancel keeps every tab; the prompt names the file.
			string asked = null;
			Answers(f => { asked = f.Controls.OfType<Label>().First().Text; f.DialogResult = DialogResult.Cancel; });
			// Ctrl+Alt+L closes the tabs to the left of the selected one; a asks, and after Cancel
			// a's tab is the one selected.
			Key(w, Keys.L | Keys.Control | Keys.Alt);
			Assert.Contains("a.ARD", asked);
			Assert.Equal(4, Tabs(w).TabCount);
			Assert.Equal(ta, Tab(w));
			// No closes the tabs on the left without writing.
			Tabs(w).SelectedIndex = 2;
			Answers(Result(DialogResult.No));
			Key(w, Keys.L | Keys.Control | Keys.Alt);
			Assert.Equal(new[] { "b", "c" }, TabNames(w));
			Assert.Equal(SOURCE, PrefTool.LoadProjectData(a).txt_source);
			// An unedited tab closes without a question.
			Key(w, Keys.R | Keys.Control | Keys.Alt);
			Assert.Equal(new[] { "b" }, TabNames(w));

			// Yes on the tab's close box writes the file; the last tab gives way to a new one.
			tb.Analyser.SourceEditor.Text = "changed b";
			Answers(Result(DialogResult.Yes));
			// A press 10 pixels in from the tab's right edge lands on its close box, while 30
			// pixels in, as in the next test, selects the tab.
			Rectangle r = Tabs(w).GetTabRect(0);
			// OnMouseDown is protected, so it is called by reflection with a left click at the
			// middle of the tab's height.
			Call(Tabs(w), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, r.Right - 10, r.Top + r.Height / 2, 0));
			Assert.Equal("changed b", PrefTool.LoadProjectData(b).txt_source);
			Assert.Equal(new[] { Constants.FNAME }, TabNames(w));

			// That new, unedited tab is replaced by the next project opened.
			Call(w, "OpenProjects", (object)new[] { a, b });
			// The new tab was unedited, so a takes its place instead of being added as a second
			// tab.
			Assert.Equal(new[] { "a", "b" }, TabNames(w));
			Tabs(w).SelectedIndex = 0;
			// Ctrl+Alt+T closes every tab except the selected one.
			Key(w, Keys.T | Keys.Control | Keys.Alt);
			Assert.Equal(new[] { "a" }, TabNames(w));
			// Ctrl+T closes the selected tab, and since it is the last one, a new FNAME tab takes
			// its place.
			Key(w, Keys.T | Keys.Control);
			Assert.Equal(new[] { Constants.FNAME }, TabNames(w));
			Shut(w);
		}

		[Fact]
		public void ClickingATabSelectsItAndClosingTheSelectedFirstTabShowsTheNext()
		{
			MainWindow w = Window();
			string dir = Path.GetDirectoryName(TempFile("x", null));
			Call(w, "OpenProjects", (object)new[] { CopySample(dir, "a.ARD"), CopySample(dir, "b.ARD") });
			// Sends both mouse down and up at the given distance from the tab's right edge, then
			// pumps messages so the chosen page shows.
			Action<int, int> click = (index, fromRight) => {
				Rectangle r = Tabs(w).GetTabRect(index);
				Call(Tabs(w), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, r.Right - fromRight, r.Top + r.Height / 2, 0));
				Call(Tabs(w), "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, r.Right - fromRight, r.Top + r.Height / 2, 0));
				Pump();
			};
			// A shown tab is the selected page, is visible, and is named at the start of the
			// window title and in the first status label.
			Action<string> shows = name => {
				Assert.Equal(name, Tab(w).Text);
				Assert.True(Tab(w).Visible);
				Assert.StartsWith(name + " / ", w.Text);
				Assert.Contains(name, Status(w, "SL1"));
			};
			click(1, 30);
			shows("a");
			click(0, 30);
			shows("sample");

			// The close box of the selected first tab, then Ctrl+Alt+T on b with the first tab asking.
			click(0, 10);
			shows("a");
			Tab(w).Analyser.SourceEditor.Text = "changed a";
			// b is selected while a, now first and edited, stays behind; closing the other tabs
			// makes a ask, and No drops it.
			click(1, 30);
			Answers(Result(DialogResult.No));
			Key(w, Keys.T | Keys.Control | Keys.Alt);
			shows("b");
			Shut(w);
		}

		[Fact]
		public void OptionsReplaceTheEditorSetsAndOpenTabsTakeThemUp()
		{
			MainWindow w = Window();
			AnalyserClass a = Tab(w).Analyser;
			EditorSet source = PrefTool.es_source;
			a.RegexPanel.RegexEditor.Text = "abc|d";
			string lastGroup = null;
			bool groupsEdited = false;
			Answers(f => {
				// MENU picks the editor set to edit: index 2 is the source set, whose mark count
				// is checked below, and index 0 is the regex set.
				ComboBox menu = Get<ComboBox>(f, "MENU");
				menu.SelectedIndex = 2;
				// C8 toggles line numbers for that set, checked below as ShowsLineNumber on the
				// open source editor.
				CheckBox lines = Get<CheckBox>(f, "C8");
				lines.Checked = !lines.Checked;
				// Deleting the group before the last renumbers the last.
				ListView rows = Get<ListView>(f, "LV");
				Call(f, "SelectListItem", rows.Items.Count - 2);
				Get<Button>(f, "B5").PerformClick();
				lastGroup = rows.Items[rows.Items.Count - 1].Text;
				// cedited records that the group rows were changed.
				groupsEdited = ((PrefWindow)f).cedited;
				menu.SelectedIndex = 0;
				// Row 10 of the regex set is its first rule, marks[0]; T2 holds the rule's pattern
				// text, and GB1 ends the dialog keeping the changes, as the checks after F1 show.
				Call(f, "SelectListItem", 10);
				Get<TextBox>(f, "T2").Text = "#keyword,abc";
				Get<Button>(f, "GB1").PerformClick();
			});
			// F1 opens the options dialog, and the queued answer above runs inside it.
			Key(w, Keys.F1);
			Assert.Equal("グループ文字列 2", lastGroup);
			Assert.True(groupsEdited);
			Assert.Equal(source.marks.Count - 1, PrefTool.es_source.marks.Count);
			// Accepting puts new editor-set objects into PrefTool instead of changing the old
			// ones, so source still holds the count from before the deletion.
			Assert.NotSame(source, PrefTool.es_source);
			Assert.Equal(!source.sw_lnum, a.SourceEditor.ShowsLineNumber);
			Assert.Equal("#keyword,abc", ((HighlightPair)PrefTool.es_regex.marks[0]).pattern);
			// The new keyword rule colours abc in the regex editor at once; offset 1 is its b.
			Assert.Equal(PrefTool.es_regex.marks[0].fg.ToArgb(), ColorAt(a.RegexPanel.RegexEditor, 1).ToArgb());
			Shut(w);
		}

		[Fact]
		public void OptionsDuplicateOnlyASelectedHighlightRow()
		{
			MainWindow w = Window();
			bool afterDelete = true, withRow = false;
			int added = 0;
			Answers(f => {
				ListView rows = Get<ListView>(f, "LV");
				Button duplicate = Get<Button>(f, "B4");
				Call(f, "SelectListItem", rows.Items.Count - 1);
				Get<Button>(f, "B5").PerformClick();
				// After the delete no row is selected, so Duplicate is disabled; selecting a row
				// enables it, and one click adds exactly one row.
				afterDelete = duplicate.Enabled;
				Call(f, "SelectListItem", rows.Items.Count - 1);
				withRow = duplicate.Enabled;
				added = rows.Items.Count;
				duplicate.PerformClick();
				added = rows.Items.Count - added;
				f.DialogResult = DialogResult.Cancel;
			});
			Key(w, Keys.F1);
			Assert.False(afterDelete);
			Assert.True(withRow);
			Assert.Equal(1, added);
			Shut(w);
		}

		[Fact]
		public void OptionButtonsReachTheRegexAndHighlightTurnsOff()
		{
			MainWindow w = Window();
			AnalyserClass a = Tab(w).Analyser;
			// The panel's command bar is private; items 2 and 8 toggle IgnoreCase and RightToLeft,
			// as the Options check shows, and item 0 toggles highlighting.
			ToolStripItemCollection bar = Get<ToolStrip>(a.RegexPanel, "CommandBar").Items;
			a.RegexPanel.RegexEditor.Text = "ab";
			a.RegexPanel.ReplaceEditor.Text = "";
			a.SourceEditor.Text = "ab AB";
			bar[2].PerformClick();
			bar[8].PerformClick();
			Assert.Equal(RegexOptions.IgnoreCase | RegexOptions.RightToLeft, a.RegexPanel.CreateRegex().Options);
			// Scanning right to left, the first match found is AB at 3 to 5, so match 0 is the
			// later one in the text.
			Key(w, Keys.F6);
			Assert.Equal("0 / 2", Status(w, "SL3"));
			Assert.Equal((3, 5), Selection(a.SourceEditor));
			// An empty replacement shows as ((null)); the first match from the end selects the last one.
			Assert.Equal("((null)) ((null))", a.ResultEditor.Text);
			// Each replacement shows as eight characters, so in the result the one for AB, the
			// first match found, starts at 8 + 1 = 9 and ends at 17.
			Assert.Equal((9, 17), Selection(a.ResultEditor));

			a.RegexPanel.RegexEditor.Text = "\\d";
			// The escape takes the regex set's first mark until highlighting is turned off.
			Assert.Equal(PrefTool.es_regex.marks[0].fg.ToArgb(), ColorAt(a.RegexPanel.RegexEditor, 0).ToArgb());
			bar[0].PerformClick();
			Assert.False(a.RegexPanel.Highlight);
			Assert.Equal(PrefTool.es_regex.text.fg.ToArgb(), ColorAt(a.RegexPanel.RegexEditor, 0).ToArgb());
			Shut(w);
		}

		[Fact]
		public void HighlightRulesOfEachKindColourThePattern()
		{
			MainWindow w = Window();
			RegexPanelClass p = Tab(w).Analyser.RegexPanel;
			// Each rule's red value is its position plus one, so the colour read at an offset
			// shows which rule won; the empty rule 7 adds nothing, and zz shows that later rules
			// still apply.
			string[] rules = { "#keyword,if,i", "#enclosure,<,>,m", "#line,//", "#regex,\\d+", "@n a*c\"", "@ri x.z", "", "#keyword,zz" };
			PrefTool.es_regex.marks.Clear();
			for (int i = 0; i < rules.Length; i++)
				PrefTool.es_regex.marks.Add(new HighlightPair { pattern = rules[i], fg = Color.FromArgb(i + 1, 0, 0) });
			p.RegexEditor.SetupEditor(PrefTool.es_regex);
			p.SetRegexEditorHighlighter();
			// Offsets checked: 0 is IF, 3 is ifx, 10 is the b after the break inside the angle
			// brackets, 13 is the 12, 17 lies in abbc, 22 is the Y of XYZ, 25 is zz and 31 is the
			// tail after the slashes.
			p.RegexEditor.Text = "IF ifx <a\nb> 12 abbc XYZ zz // tail";
			Func<int, int> mark = offset => ColorAt(p.RegexEditor, offset).R;
			// ifx gets 0 because if does not end a word there, while IF matches the lower-case
			// keyword.
			Assert.Equal(new[] { 1, 0, 2, 4, 5, 6, 8, 3 }, new[] { 0, 3, 10, 13, 17, 22, 25, 31 }.Select(mark));
			Shut(w);
		}

		[Fact]
		public void CSharpMenuExpandsThePlaceholdersAndKeepsAnEditedTemplate()
		{
			MainWindow w = Window();
			RegexPanelClass p = Tab(w).Analyser.RegexPanel;
			ToolStripItemCollection bar = Get<ToolStrip>(p, "CommandBar").Items;
			// The spaces around the pattern are dropped in the output, and each quote is doubled
			// inside the verbatim strings.
			p.RegexEditor.Text = " a\"b ";
			p.ReplaceEditor.Text = "$1\"";
			// Items 2 and 4 turn on IgnoreCase and Multiline, which the options placeholders below
			// spell out.
			bar[2].PerformClick();
			bar[4].PerformClick();
			ToolStripItemCollection menu = p.RegexEditor.CSharpMenu.DropDownItems;
			// Each menu entry keeps its template line in Tag, and clicking the entry copies the
			// expanded text to the clipboard.
			Func<string, string> copy = line => {
				menu.Cast<ToolStripItem>().First(i => line.Equals(i.Tag)).PerformClick();
				return Clipboard.GetText();
			};
			Assert.Equal("Regex.Replace(input, @\"a\"\"b\", @\"$1\"\"\", RegexOptions.IgnoreCase | RegexOptions.Multiline)",
				copy("Regex.Replace(input, {patternQ}, {replaceQ}, {options})"));
			Assert.Equal("@rim a\"b", copy("{optionsY} {pattern}"));
			// The escaped backslash-r-backslash-n in the template becomes a real line break in the
			// copy.
			Assert.Equal("var rex = new Regex(@\"a\"\"b\", RegexOptions.IgnoreCase | RegexOptions.Multiline);\r\nvar m = rex.Match(input);",
				copy("var rex = new Regex({patternQ}, {options});\\r\\nvar m = rex.Match(input);"));

			const string edited = "Regex.IsMatch(s, {patternQ}) // a[b[0]]>c";
			// Entry 0 opens the template editor; closing it after an edit asks whether to save,
			// and Yes stores the new template and builds the entries from it.
			Answers(f => { ((CSharpWindow)f).Editor.Text = edited; f.Close(); }, Result(DialogResult.Yes));
			menu[0].PerformClick();
			Assert.Equal(edited, PrefTool.csharp_menu_template);
			Assert.Equal(3, menu.Count);
			Assert.Equal("Regex.IsMatch(s, @\"a\"\"b\") // a[b[0]]>c", copy(edited));
			// Saving and running Setup again reloads the template from disk.
			PrefTool.Save();
			Assert.True(PrefTool.Setup());
			Assert.Equal(edited, PrefTool.csharp_menu_template);
			Shut(w);
		}

		[Fact]
		public void EditorMenuCommandsAndTheirEnabledStates()
		{
			MainWindow w = Window();
			AnalyserClass a = Tab(w).Analyser;
			SourceEditorClass ed = a.SourceEditor;
			ToolStripItemCollection items = ed.ContextMenuStrip.Items;
			// A freshly loaded editor has no undo history and no selection, so only the whole-text
			// commands are enabled.
			ed.OnEnableMenus();
			Assert.False(Item(items, CommandType.Undo).Enabled);
			Assert.False(Item(items, CommandType.Copy).Enabled);
			Assert.True(Item(items, CommandType.CopyAll).Enabled);

			Item(items, CommandType.SelectAll).PerformClick();
			Assert.True(Item(items, CommandType.Copy).Enabled);
			Item(items, CommandType.Copy).PerformClick();
			Assert.Equal(SOURCE, Clipboard.GetText());
			Item(items, CommandType.Clear).PerformClick();
			Assert.Equal("", ed.Text);
			Assert.False(Item(items, CommandType.Clear).Enabled);
			Item(items, CommandType.Undo).PerformClick();
			Assert.Equal(SOURCE, ed.Text);
			Assert.True(Item(items, CommandType.Redo).Enabled);
			Item(items, CommandType.Redo).PerformClick();
			Assert.Equal("", ed.Text);
			Clipboard.SetText("pasted");
			// PasteAll replaces the empty text with the clipboard, and Paste then inserts the
			// clipboard again at the caret.
			Item(items, CommandType.PasteAll).PerformClick();
			Item(items, CommandType.Paste).PerformClick();
			Assert.Equal("pastedpasted", ed.Text);
			Item(items, CommandType.CopyAll).PerformClick();
			Assert.Equal("pastedpasted", Clipboard.GetText());

			bool wrap = ed.WrapMode;
			// WordWrap changes the editor's mode, its menu check and the text box's WordWrap
			// together.
			Item(items, CommandType.WordWrap).PerformClick();
			Assert.Equal(!wrap, ed.WrapMode);
			Assert.Equal(!wrap, ((ToolStripMenuItem)Item(items, CommandType.WordWrap)).Checked);
			Assert.Equal(!wrap, ed.WordWrap);

			// The result text is read-only.
			a.ResultEditor.OnEnableMenus();
			Assert.False(Item(a.ResultEditor.ContextMenuStrip.Items, CommandType.Paste).Enabled);
			Assert.False(Item(a.ResultEditor.ContextMenuStrip.Items, CommandType.Undo).Enabled);
			Shut(w);
		}

		[Fact]
		public void MatchListSortsCopiesSyncsColoursAndJumps()
		{
			MainWindow w = Window();
			AnalyserClass a = Tab(w).Analyser;
			MatchListClass list = a.MatchList;
			Key(w, Keys.F6);
			Func<int, int[]> column = c => list.Items.Cast<ListViewItem>().Select(i => int.Parse(i.SubItems[c].Text)).ToArray();
			// OnColumnClick is protected; column 4 holds the offset, sorted ascending on the first
			// click and descending on the second.
			Call(list, "OnColumnClick", new ColumnClickEventArgs(4));
			Assert.Equal(new[] { 0, 0, 5, 8, 16, 16, 21, 24, 38, 38, 43, 46 }, column(4));
			Call(list, "OnColumnClick", new ColumnClickEventArgs(4));
			Assert.Equal(new[] { 46, 43, 38, 38, 24, 21, 16, 16, 8, 5, 0, 0 }, column(4));

			ListViewItem row = list.Items.Cast<ListViewItem>().First(i => i.SubItems[7].Text == "2024-03-02");
			list.SelectedItems.Clear();
			row.Selected = true;
			// Copied cells follow the display order, so moving the value column to position 0 puts
			// it first.
			list.Columns[7].DisplayIndex = 0;
			Item(list.ContextMenuStrip.Items, CommandType.CopyAll).PerformClick();
			// The copied row reads: value, blank column 0, match 1, group 0, capture 0, offset 16,
			// length 10.
			Assert.Equal("2024-03-02\t\t1\t0\t0\t16\t10", Clipboard.GetText());
			Item(list.ContextMenuStrip.Items, CommandType.Copy).PerformClick();
			Assert.Equal("2024-03-02", Clipboard.GetText());

			// SyncColor colours each row like its group in the source editor and sets enable_color
			// without marking the project as edited.
			Item(list.ContextMenuStrip.Items, CommandType.SyncColor).PerformClick();
			ListViewItem group2 = list.Items.Cast<ListViewItem>().First(i => i.SubItems[2].Text == "2");
			Assert.Equal(PrefTool.es_source.marks[2].fg, group2.ForeColor);
			Assert.True(Tab(w).EditorIsDirty == false && list.enable_color);

			// Enter jumps to the selected match in the source tab (index 0), and Shift+Enter jumps
			// to its replacement in the result tab (index 2), both at 16 to 26.
			Call(list, "OnKeyUp", new KeyEventArgs(Keys.Enter));
			Assert.Equal(0, a.TC2.SelectedIndex);
			Assert.Equal((16, 26), Selection(a.SourceEditor));
			Call(list, "OnKeyUp", new KeyEventArgs(Keys.Enter | Keys.Shift));
			Assert.Equal(2, a.TC2.SelectedIndex);
			Assert.Equal((16, 26), Selection(a.ResultEditor));
			Shut(w);
		}

		[Fact]
		public void MatchListKeepsMatchOrderTakesItsShortcutsAndJumpsWithEitherBase()
		{
			MainWindow w = Window();
			AnalyserClass a = Tab(w).Analyser;
			MatchListClass list = a.MatchList;
			// Group 3, the single digit, has one capture per digit, and .NET numbers the named
			// group after the two unnamed ones.
			a.RegexPanel.RegexEditor.Text = @"(?<key>\w+)=((\d)+)";
			a.RegexPanel.ReplaceEditor.Text = "<${key}:$1>";
			a.SourceEditor.Text = "a=1 bb=22 c=333\nd=4 e=5 f=6 g=7 h=8 i=9 j=10\nlongname=123456789012345678901234567890";
			Key(w, Keys.F6);
			// The expected order is match, then group number, then capture, built from Regex
			// itself; the rows must follow it, not the offsets.
			var order = Regex.Matches(a.SourceEditor.Text, a.RegexPanel.RegexEditor.Text).Cast<Match>().SelectMany((m, k) => m.Groups.Cast<Group>()
				.SelectMany((g, i) => g.Captures.Cast<Capture>().Select((c, j) => $"{k} {i} {j}")));
			Assert.Equal(order, list.Items.Cast<ListViewItem>().Select(r => $"{r.SubItems[1].Text} {r.SubItems[2].Text} {r.SubItems[3].Text}"));

			// Numbered from 1, the row of the third match still jumps to its replacement.
			Key(w, Keys.B | Keys.Control);
			list.SelectedItems.Clear();
			// c=333 is the third match, and this is its group 0 row; with base 1 its number reads
			// 3, but the jump still finds its replacement.
			list.Items.Cast<ListViewItem>().First(r => r.SubItems[7].Text == "c=333").Selected = true;
			Call(list, "OnKeyUp", new KeyEventArgs(Keys.Enter | Keys.Shift));
			(int begin, int end) = Selection(a.ResultEditor);
			Assert.Equal("<c:333>", a.ResultEditor.Text.Substring(begin, end - begin));

			// The list's shortcuts act on the list.
			Clipboard.SetText("-");
			string pattern = a.RegexPanel.RegexEditor.Text;
			// Keys go to the list's own ProcessCmdKey, as a key press on the list would.
			Func<Keys, bool> press = keys => (bool)Call(list, "ProcessCmdKey", new Message { Msg = 0x100 }, keys);
			Assert.True(press(Keys.A | Keys.Control));
			Assert.Equal(list.Items.Count, list.SelectedItems.Count);
			list.OnEnableMenus();
			press(Keys.C | Keys.Control);
			Assert.Equal(string.Join(Environment.NewLine, list.Items.Cast<ListViewItem>().Select(r => r.SubItems[7].Text)), Clipboard.GetText());
			press(Keys.C | Keys.Control | Keys.Shift);
			// With base 1 the row shows match 3, group 0, capture 1, but offset 10 and length 5
			// are unchanged, followed by the blank column and the value.
			Assert.Contains("\t3\t0\t1\t10\t5\t\tc=333", Clipboard.GetText());
			// Ctrl+M syncs colours in the list and leaves the regex editor untouched.
			press(Keys.M | Keys.Control);
			Assert.True(list.enable_color);
			Assert.Equal(pattern, a.RegexPanel.RegexEditor.Text);

			// Synced rows take the colour that the source editor gives their group.
			a.RegexPanel.RegexEditor.Text = "(a)(b)(c)(d)(e)";
			a.SourceEditor.Text = "abcde.";
			Key(w, Keys.F6);
			// Skipping the whole-match row, each group row's colour equals the source colour at
			// its offset.
			foreach (ListViewItem row in list.Items.Cast<ListViewItem>().Skip(1))
				Assert.Equal(ColorAt(a.SourceEditor, int.Parse(row.SubItems[4].Text)).ToArgb(), row.ForeColor.ToArgb());
			Shut(w);
		}
	}
}
