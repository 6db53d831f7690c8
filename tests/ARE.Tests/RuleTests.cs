/*
 * Checks the rules the jobs rest on: encoding detection, reading and saving the preference file,
 * round trips of project files in the current and an old layout, and the match list's column
 * ordering. Each test drives the code through the harness helpers (Call, TempFile, Answers,
 * NewPrefs) and checks only the visible results.
 */
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static ARE.Tests.Harness;

namespace ARE.Tests
{
	/// <summary>
	/// The rules that the jobs rest on: encoding detection, the preference and project files, and
	/// the match list's ordering.
	/// </summary>
	public class RuleTests
	{
		[Theory]
		[InlineData(new byte[] { 0x1b, 0x24, 0x28, 0x44, 0x21, 0x21 }, 7)]	// JIS X 0212 escape
		[InlineData(new byte[] { 0xc2, 0xa9 }, 6)]							// UTF-8 and EUC score alike
		[InlineData(new byte[] { 0x41, 0x42 }, 6)]							// ASCII
		[InlineData(new byte[] { 0x61, 0xef, 0xbb, 0xbf, 0xe3, 0x81, 0x82 }, 1)]	// a mark inside the text is no BOM
		[InlineData(new byte[0], 6)]
		public void EncodingDetection(byte[] bytes, int index)
		{
			// The array is handed to Call whole, so DetectEncode receives both the bytes and the
			// false flag as its arguments.
			object[] args = { bytes, false };
			Assert.Equal(index, Call(typeof(FileTool), "DetectEncode", args));
		}

		[Fact]
		public void PreferencesOfAnotherVersionOverrideTheDefaultsAndABrokenFileFallsBackToThem()
		{
			string dir = Path.GetDirectoryName(TempFile("x", null));
			// Pointing XDG_CONFIG_HOME at the temporary directory makes Setup read and write
			// ARE/ARE.XML beneath it.
			System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
			string pref = Path.Combine(dir, "ARE", "ARE.XML");
			Directory.CreateDirectory(Path.GetDirectoryName(pref));
			// The file gives only a width and three tab colours, with an empty middle one, so
			// every other setting has to come from the defaults.
			File.WriteAllText(pref, "<pref id='ARE' version='0.1'><Window2 W='777' /><TabPage bg='#FF0000;;#0000FF' /></pref>");
			Assert.True(PrefTool.Setup());
			Assert.Equal(777, PrefTool.win_size.Width);
			// The file sets no height, so the default of 700 stays.
			Assert.Equal(700, PrefTool.win_size.Height);
			// The file lists no columns, yet one width per column name is still expected.
			Assert.Equal(Constants.ColumnNames.Length, PrefTool.list_columns.Length);
			// An empty tab colour keeps its slot, also through a save.
			PrefTool.Save();
			Assert.True(PrefTool.Setup());
			// The empty slot reads back as ARGB 0 between red and blue instead of being dropped.
			Assert.Equal(new[] { Color.Red.ToArgb(), 0, Color.Blue.ToArgb() }, PrefTool.tabColors.Select(c => c.ToArgb()));

			File.WriteAllText(pref, "<pref id='ARE'");
			int boxes = 0;
			// The truncated XML is expected to raise exactly two dialogs, both answered OK, after
			// which the default width of 900 applies.
			Answers(f => { boxes++; f.DialogResult = DialogResult.OK; }, f => { boxes++; f.DialogResult = DialogResult.OK; });
			Assert.True(PrefTool.Setup());
			Assert.Equal(2, boxes);
			Assert.Equal(900, PrefTool.win_size.Width);
		}

		[Fact]
		public void ProjectFilesRoundTripAndOldElementNamesAreRead()
		{
			NewPrefs();
			ProjectData p = new ProjectData();
			p.path = TempFile("p.ARD", null);
			// "]]>" would end a CDATA section, so the round trip shows that the pattern survives
			// saving.
			p.txt_regex = "a]]>b";
			p.txt_replace = "$1";
			p.txt_source = "1\n2";
			p.regex_options = new[] { true, false, false, false, false, false, true };
			p.highlight = p.wrap_source = false;
			p.enable_color = true;
			p.base_index = 1;
			p.list_columns[7] = 123;
			PrefTool.SavaProjectData(p);
			ProjectData q = PrefTool.LoadProjectData(p.path);
			Assert.Equal(new object[] { "a]]>b", "$1", "1\n2", false, false, true, 1, 123, Constants.dataVER },
				new object[] { q.txt_regex, q.txt_replace, q.txt_source, q.highlight, q.wrap_source, q.enable_color, q.base_index, q.list_columns[7], q.version });
			Assert.Equal(p.regex_options, q.regex_options);

			// This uses the old layout: the Pattern, Input and Output elements carry the regex,
			// the source text and the attributes.
			string old = TempFile("old.ARD", "<data id='ARE_DATA' version='1.0b'><Pattern meta='False' options='1'><![CDATA[x]]></Pattern>"
				+ "<Input><![CDATA[y]]></Input><Output marker='True' /></data>");
			ProjectData o = PrefTool.LoadProjectData(old);
			Assert.Equal(new object[] { false, "x", "y", true }, new object[] { o.highlight, o.txt_regex, o.txt_source, o.enable_color });
			Assert.Equal(new[] { true }, o.regex_options);

			// A file whose root id is not ARE_DATA loads as null.
			Assert.Null(PrefTool.LoadProjectData(TempFile("other.ARD", "<data id='other' />")));
		}

		[Fact]
		public void ListOrderByNumberOrTextTogglesOnTheSameColumn()
		{
			ListViewItemComparer sorter = new ListViewItemComparer();
			sorter.ColumnModes = new[] { ListViewItemComparer.ComparerMode.String, ListViewItemComparer.ComparerMode.Integer };
			IComparer c = sorter;
			ListViewItem nine = new ListViewItem(new[] { "b", "9" }), ten = new ListViewItem(new[] { "a", "10" });
			Assert.Equal(0, c.Compare(nine, ten));
			sorter.Column = 1;
			// In Integer mode, 9 sorts before 10, although as text "9" would sort after "10".
			Assert.True(c.Compare(nine, ten) < 0);
			// Setting the same column again reverses the order.
			sorter.Column = 1;
			Assert.True(c.Compare(nine, ten) > 0);
			sorter.Column = 0;
			Assert.True(c.Compare(nine, ten) > 0);
		}
	}
}
