/*
 * Static factories that build the toolbar buttons, split buttons and menu items used by the main
 * window. Each item gets its Click handler and a Tag: a CommandType, a RegexOptions value, a
 * template string or an integer index. Handlers such as the tab page's OnEnableButtons read that
 * Tag to tell the items apart. Tooltips and titles come from Constants, looked up by command.
 */
using System;
using System.Windows.Forms;

namespace ARE {

	public class ToolStripTool {

		public static ToolStripButton NewToolStripButton(CommandType inType, IconType inIcon, EventHandler inEvent) {
			ToolStripButton tsBtn = new ToolStripButton();
			tsBtn.AutoToolTip = false;
			tsBtn.ToolTipText = Constants.GetTitleAndKey(inType);
			// Only Execute and Reset show a label next to their icon; every other command button
			// shows its image alone.
			if (inType == CommandType.Execute || inType == CommandType.Reset) {
				tsBtn.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
				tsBtn.TextImageRelation = TextImageRelation.ImageBeforeText;
				tsBtn.Text = Constants.GetTitle(inType);
			} else {
				tsBtn.DisplayStyle = ToolStripItemDisplayStyle.Image;
			}
			tsBtn.Tag = inType;
			// The icon enum value is used as an index into the owning ToolStrip's ImageList.
			tsBtn.ImageIndex = (int)inIcon;
			tsBtn.Click += inEvent;
			return tsBtn;
		}

		/// <summary>
		/// A text-only command button, which has no image index.
		/// </summary>
		public static ToolStripButton NewToolStripButton(CommandType inType, string text, EventHandler inEvent) {
			ToolStripButton tsBtn = new ToolStripButton();
			tsBtn.AutoToolTip = false;
			tsBtn.ToolTipText = Constants.GetTitleAndKey(inType);
			tsBtn.DisplayStyle = ToolStripItemDisplayStyle.Text;
			tsBtn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			tsBtn.Text = text;
			tsBtn.Tag = inType;
			tsBtn.Click += inEvent;
			return tsBtn;
		}

		/// <summary>
		/// The Tag holds the option flag instead of a command.
		/// </summary>
		public static ToolStripButton NewToolStripButton(System.Text.RegularExpressions.RegexOptions inOption, string inTip, EventHandler inEvent) {
			ToolStripButton tsBtn = new ToolStripButton();
			tsBtn.AutoToolTip = false;
			tsBtn.DisplayStyle = ToolStripItemDisplayStyle.Text;
			// The zero option (RegexOptions.None) has no useful enum name, so that button shows
			// the tip text; all other buttons show the option name.
			tsBtn.Text = (int)inOption == 0 ? inTip : inOption.ToString();
			tsBtn.ToolTipText = inTip;
			tsBtn.Tag = inOption;
			tsBtn.Click += inEvent;
			return tsBtn;
		}

		/// <summary>
		/// Clicking the main part raises inEvent through ButtonClick, and the drop-down shows the
		/// given items.
		/// </summary>
		public static ToolStripSplitButton NewToolStripSplitButton(CommandType inType, IconType inIcon, EventHandler inEvent, ToolStripItem[] inItems) {
			ToolStripSplitButton tssb = new ToolStripSplitButton();
			tssb.AutoToolTip = false;
			tssb.DisplayStyle = ToolStripItemDisplayStyle.Image;
			tssb.ImageIndex = (int)inIcon;
			tssb.ToolTipText = Constants.GetTitleAndKey(inType);
			tssb.Tag = inType;
			tssb.ButtonClick += inEvent;
			tssb.DropDownItems.AddRange(inItems);
			return tssb;
		}

		public static ToolStripMenuItem NewMenuItem(CommandType inType, Keys inKey, EventHandler inEvent) {
			ToolStripMenuItem m = new ToolStripMenuItem();
			m.Text = Constants.GetTitle(inType);
			m.ShortcutKeys = inKey;
			m.Tag = inType;
			m.Click += inEvent;
			return m;
		}

		/// <summary>
		/// The Tag holds the template string for the shared handler to read.
		/// </summary>
		public static ToolStripMenuItem NewMenuItem(string text, string template, EventHandler inEvent) {
			ToolStripMenuItem m = new ToolStripMenuItem();
			m.Text = text;
			m.Tag = template;
			m.Click += inEvent;
			return m;
		}

		/// <summary>
		/// The Tag holds a boxed int index for the shared handler to read.
		/// </summary>
		public static ToolStripMenuItem NewMenuItem(string text, int index, EventHandler inEvent) {
			ToolStripMenuItem m = new ToolStripMenuItem();
			m.Text = text;
			m.Tag = index;
			m.Click += inEvent;
			return m;
		}

		public static ToolStripItem NewSeparator() {
			return new ToolStripSeparator();
		}
	}
}
