/*
 * Holds one project's editor texts, regex flags, layout and match-navigation state, with defaults
 * copied from PrefTool on construction.
 */
namespace ARE
{
	public class ProjectData
	{
		public bool dirty;
		public string path;
		public string version;

		public int splitter;
		public int[] list_columns;
		public int[] list_orders;
		public int matches_count;
		public int matches_index;

		public bool highlight;
		public bool[] regex_options;
		public string txt_regex;
		public string txt_replace;
		public string txt_source;
		public bool wrap_regex;
		public bool wrap_replace;
		public bool wrap_source;
		public bool wrap_result;

		public bool enable_color;
		public int base_index;

		public ProjectData()
		{
			dirty = false;
			path = Constants.FNAME;
			version = "0.0b";

			splitter = PrefTool.splitter;
			// Each array is copied element by element, so later edits to this project leave the
			// PrefTool arrays unchanged.
			list_columns = new int[PrefTool.list_columns.Length];
			for (int i=0; i<list_columns.Length; i++)
				list_columns[i] = PrefTool.list_columns[i];
			list_orders = new int[PrefTool.list_orders.Length];
			for (int i=0; i<list_orders.Length; i++)
				list_orders[i] = PrefTool.list_orders[i];
			matches_count = 0;
			// -1 means no match is selected yet; NextMatch moves on from there.
			matches_index = -1;

			highlight = wrap_regex = wrap_replace = wrap_source = wrap_result = true;
			enable_color = false;
			regex_options = new bool[PrefTool.regex_options.Length];
			for (int i=0; i<PrefTool.regex_options.Length; i++)
				regex_options[i] = PrefTool.regex_options[i];

			base_index = PrefTool.base_index;

			txt_regex = txt_replace = txt_source = Constants.NLSPC;
		}

		/// <summary>
		/// Any command other than FindNext steps backward, and both directions wrap around: with 3
		/// matches, index 2 goes forward to 0 and index 0 goes back to 2.
		/// </summary>
		public void NextMatch(CommandType inType)
		{
			if (inType == CommandType.FindNext) {
				matches_index = matches_index + 1;
				if (matches_index >= matches_count)
					matches_index = 0;
			}
			else {
				matches_index = matches_index - 1;
				if (matches_index < 0)
					matches_index = matches_count - 1;
			}
		}
	}
}
