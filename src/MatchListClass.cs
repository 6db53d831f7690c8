/*
 * Lists every capture of every group of every regex match as one row, with columns for match
 * number, group number, capture number, start index, length, group name and value. SetListItems
 * builds the rows and keeps the first row of each match in mlist, so MoveSelection can pick a
 * match by its zero-based number. The match and capture cells carry zero-based numbers in their
 * Tag, which ChangeBase redraws with base_index added. Double-click or Enter raise events that
 * move the source or result editor, and a context menu copies rows, selects all and toggles
 * colouring by the source editor's marks. Setup must run first, since it creates the sorter, menu
 * and tooltip that the other members use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ARE
{
	public class MatchListClass : ListView
	{
		/// <summary>
		/// Mask telling HDM_GETITEM and HDM_SETITEM to read or write only the fmt field.
		/// </summary>
		private const int HDI_FORMAT  = 0x4;

		private const int HDF_LEFT    = 0x0;
		private const int HDF_STRING  = 0x4000;
		private const int HDF_SORTUP  = 0x0400;
		private const int HDF_SORTDOWN = 0x0200;

		/// <summary>
		/// LVM_FIRST (0x1000) and HDM_FIRST (0x1200) plus the message offsets.
		/// </summary>
		private const int LVM_GETHEADER = 0x1000 + 31;
		private const int HDM_GETITEM   = 0x1200 + 11;
		private const int HDM_SETITEM   = 0x1200 + 12;

		/// <summary>
		/// Row of capture 0 of group 0 for each match, so mlist[m] is the row of zero-based match
		/// m.
		/// </summary>
		private List<ListViewItem> mlist;
		private ListViewItemComparer sorter;
		private ToolStripMenuItem ColorMenu;
		/// <summary>
		/// Click count of the last mouse-down, so OnMouseUp reacts to a single click but not to the
		/// release after a double-click.
		/// </summary>
		private int clicks;
		private Regex rex_spechar;
		private TooltipEx tooltip;
		public bool enable_color;
		/// <summary>
		/// Added to the zero-based match and capture numbers shown; with 1 the first match shows as
		/// 1.
		/// </summary>
		public int base_index;

		public MatchListClass()
		{
			this.DoubleBuffered = true;
			mlist = new List<ListViewItem>();
			// Tab, CR and LF are shown as arrows by ConvertSpecialChars so each value stays on one
			// row.
			rex_spechar = new Regex("\t|\r|\n");
		}

		public void Setup(ProjectData project)
		{
			this.Font = new Font(PrefTool.font_name, 12);

			// One column per stored width, titled from Constants.ColumnNames at the same index;
			// columns 1 to 5 hold numbers and are right-aligned.
			for (var i = 0; i < project.list_columns.Length; i++)
			{
				var col = new ColumnHeader();
				col.Text = Constants.ColumnNames[i];
				col.Width = project.list_columns[i];
				Columns.Add(col);
				if(1 <= i && i <= 5) col.TextAlign = HorizontalAlignment.Right;
			}
			// Display order is applied only after every column exists, since a display index must
			// refer to an existing column.
			for (var i = 0; i < Columns.Count; i++)
			{
				Columns[i].DisplayIndex = project.list_orders[i];
			}

			sorter = new ListViewItemComparer();
			// One mode per column: columns 1 to 5 compare as integers, so "10" sorts after "9".
			sorter.ColumnModes = new ListViewItemComparer.ComparerMode[] {
				ListViewItemComparer.ComparerMode.String,
				ListViewItemComparer.ComparerMode.Integer ,
				ListViewItemComparer.ComparerMode.Integer ,
				ListViewItemComparer.ComparerMode.Integer ,
				ListViewItemComparer.ComparerMode.Integer ,
				ListViewItemComparer.ComparerMode.Integer ,
				ListViewItemComparer.ComparerMode.String ,
				ListViewItemComparer.ComparerMode.String ,
			};
			ListViewItemSorter = sorter;

			// Every menu item shares this handler, which picks the action from the item's
			// CommandType Tag.
			var eh = new System.EventHandler(OnMenuClick);
			ContextMenuStrip = new ContextMenuStrip();
			var menu = ContextMenuStrip.Items;
			ToolStripMenuItem mitem;
			menu.Add(mitem = ToolStripTool.NewMenuItem(CommandType.CopyAll, Keys.C | Keys.Shift | Keys.Control, eh));
			mitem.Text = "全カラムをコピー";
			menu.Add(mitem = ToolStripTool.NewMenuItem(CommandType.Copy, Keys.C | Keys.Control, eh));
			mitem.Text = "Valueカラムをコピー";
			menu.Add(ToolStripTool.NewSeparator());
			menu.Add(ToolStripTool.NewMenuItem(CommandType.SelectAll, Keys.A | Keys.Control, eh));
			menu.Add(ToolStripTool.NewSeparator());
			menu.Add(ColorMenu = ToolStripTool.NewMenuItem(CommandType.SyncColor, Keys.M | Keys.Control, eh));

			tooltip = new TooltipEx(this);

			base_index = project.base_index;
			// The check mark and the flag are set together, and OnMenuClick toggles them together,
			// so they stay in step.
			ColorMenu.Checked = enable_color = project.enable_color;

			// Also clears the sorter and any header arrow.
			ClearList();
			OnEnableMenus();
		}

		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			// None leaves sorter.Order untouched here; only the column is changed.
			SetSort(e.Column, SortOrder.None);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// The SetAutoFocus event needs a handler attached, or raising it throws.
			SetAutoFocus();
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Keys that move the selection refresh the menu states after the move.
			switch (e.KeyCode)
			{
				case Keys.Up   :
				case Keys.Down :
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Home :
				case Keys.End  :
				OnEnableMenus();
				break;

				case Keys.Enter:
				// Shift+Enter goes to the result editor; Enter with any other modifiers goes to
				// the source editor.
				if (e.Modifiers == Keys.Shift) GotoResultEditor(); else GotoSourceEditor();
				break;

				case Keys.Left:
				break;

				case Keys.Right:
				break;
			}
		}

		/// <summary>
		/// A shortcut of this list's own menu goes to that menu, as the focused control's menu
		/// takes it in .NET; Mono would hand it to the first menu of the form that has it.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			foreach (ToolStripItem item in ContextMenuStrip.Items)
			{
				// keyData includes the modifiers, so only an exact shortcut matches; a disabled
				// item still swallows the key so no other menu gets it.
				if (item is ToolStripMenuItem menu && menu.ShortcutKeys == keyData)
				{
					if (menu.Enabled) menu.PerformClick();
					return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnMouseHover(EventArgs e)
		{
			// Hovering takes focus only when the EnableFocus handler answers true.
			if (EnableFocus() && !Focused) Focus();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			clicks = e.Clicks;
			// The double-click acts on the row selected by the first click.
			if (clicks == 2)
			{
				if (Control.ModifierKeys == Keys.Shift) GotoResultEditor(); else GotoSourceEditor();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (clicks == 1)
			{
				OnEnableMenus();
				tooltip.HideToolTip();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// The position is read from Control.MousePosition rather than from e.
			var pt = PointToClient(Control.MousePosition);
			var item = GetItemAt(pt.X, pt.Y);
			if (item != null)
			{
				var index = HoverColumnIndex(item, pt);
				// The tooltip is decided again only when the row or column changes, except over
				// column 0, which is checked on every move.
				if (index == 0 || item != prevItem || index != prevIndex)
				{
					switch(index)
					{
						case -1:
						tooltip.HideToolTip();
						index = -1;
						break;

						default:
						// A cell whose text fits hides the tooltip and stores -1, so it is
						// measured again on the next move.
						if (VisibleColumn(item.SubItems[index]))
						{
							tooltip.HideToolTip();
							index = -1;
						}
						else tooltip.ShowToolTip(pt, item.SubItems[index].Text);
						break;
					}
					prevItem  = item;
					prevIndex = index;
				}
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			tooltip.HideToolTip();
			prevItem  = null;
			prevIndex = -1;
		}

		private int HoverColumnIndex(ListViewItem inItem, Point inP)
		{
			// Searches from the last column down so a later column is found before column 0, whose
			// bounds can span the whole row.
			for (var i = inItem.SubItems.Count - 1; 0 <= i; i--) { if (inItem.SubItems[i].Bounds.Contains(inP)) return i; }
			return -1;
		}

		private bool VisibleColumn(ListViewItem.ListViewSubItem subItem)
		{
			var visible = true;
			using (var g = CreateGraphics())
			{
				var width = g.MeasureString(subItem.Text, Font);
				var bound = subItem.Bounds.Width;
				// A cell running past the control's right edge plus 16 px counts only its visible
				// part: with a cell right of 500 and a control right of 400, 84 px are taken off.
				if (subItem.Bounds.Right > Bounds.Right + 16) bound -= (subItem.Bounds.Right - Bounds.Right - 16);
				// 4 px of margin: text 97 px wide in a 100 px cell counts as clipped.
				if (((int)width.Width) > (bound - 4)) visible = false;
			}
			return visible;
		}

		public void OnEnableMenus()
		{
			// Both copy commands need a selection and SelectAll needs any row; SyncColor is never
			// disabled.
			var selected = (SelectedItems.Count > 0);
			var all = (Items.Count > 0);
			foreach (ToolStripItem item in ContextMenuStrip.Items)
			{
				if (item.Tag != null && item.Tag.GetType() == typeof(CommandType))
				{
					switch ((CommandType)item.Tag)
					{
						case CommandType.CopyAll:
						case CommandType.Copy   : item.Enabled = selected; break;
						case CommandType.SelectAll: item.Enabled = all; break;
					}
				}
			}
		}

		private void OnMenuClick(object sender, System.EventArgs e)
		{
			var item = (ToolStripItem)sender;
			if (item.Tag != null && item.Tag.GetType() == typeof(CommandType))
			{
				var com = (CommandType)item.Tag;
				DispMessage(Constants.GetTitle(com));
				switch (com)
				{
					case CommandType.CopyAll:
					case CommandType.Copy:
					var text = new StringBuilder();
					if (com == CommandType.CopyAll)
					{
						// Pairs of column index and display index, sorted by display index, so
						// CopyAll writes cells in on-screen order: display indexes 2, 0, 1 give
						// columns 1, 2, 0.
						var inv = new int[Columns.Count][];
						for (var i = 0; i < Columns.Count; i++) inv[i] = new int[]{Columns[i].Index, Columns[i].DisplayIndex};
						Array.Sort(inv, delegate(int[] o1, int[] o2) { return o1[1] - o2[1]; });
						foreach (ListViewItem i in SelectedItems)
						{
							text.Append(i.SubItems[inv[0][0]].Text);
							for (var j = 1; j < Columns.Count; j++)
							{
								text.Append(Constants.TAB);
								text.Append(i.SubItems[inv[j][0]].Text);
							}
							text.AppendLine();
						}
					}
					else
					{
						// Copy takes only the last column, the value, with tabs and line breaks as
						// arrows.
						foreach (ListViewItem i in SelectedItems) text.AppendLine(i.SubItems[Columns.Count - 1].Text);
					}
					// Trim drops the final line break and any whitespace at either end of the
					// whole text.
					Clipboard.SetDataObject(text.ToString().Trim());
					break;

					case CommandType.SelectAll:
					BeginUpdate();
					foreach (ListViewItem i in Items) i.Selected = true;
					EndUpdate();
					break;

					case CommandType.SyncColor:
					// Toggles colouring, repaints every row and lets the EnableButtons handler
					// update its buttons.
					ColorMenu.Checked = enable_color = !enable_color;
					SetColor();
					EnableButtons();
					break;
				}
			}
		}

		public void SetColor()
		{
			BeginUpdate();
			foreach (ListViewItem item in Items)
			{
				// Column 2 is the group number.
				if (int.TryParse(item.SubItems[2].Text, out var i))
				{
					// Rows whose group text is not a number keep their colours.
					i = MarkIndex(i);
					if (enable_color)
					{
						item.BackColor = PrefTool.es_source.BG(PrefTool.es_source.marks[i].bg);
						item.ForeColor = PrefTool.es_source.FG(PrefTool.es_source.marks[i].fg);
					}
					else
					{
						item.BackColor = this.BackColor;
						item.ForeColor = this.ForeColor;
					}
				}
			}
			EndUpdate();
		}

		/// <summary>
		/// The mark of a group as the source editor colours it: the first for the whole match, and
		/// the others in turn for groups 1 and up, e.g. with 4 marks group 4 uses mark 1.
		/// </summary>
		private static int MarkIndex(int group)
		{
			// max counts the marks after the first; with fewer than two marks every group uses
			// mark 0.
			var max = PrefTool.es_source.marks.Count - 1;
			return (group == 0 || max < 1) ? 0 : 1 + (group - 1) % max;
		}

		// Set Sort icon in Header
		private void SetSort(int inColumn, SortOrder inOrder)
		{
			// The old column is kept so its header arrow can be cleared.
			var col = sorter.Column;
			sorter.Column = inColumn;
			if (inOrder != SortOrder.None) sorter.Order = inOrder;
			// Reassigned because ResetSort sets ListViewItemSorter to null.
			ListViewItemSorter = sorter;
			Sort();
			SetSortIcons(col, sorter.Column, sorter.Order);
		}

		private void ResetSort()
		{
			// -1 as the new column clears the arrow without setting another.
			SetSortIcons(sorter.Column, -1, SortOrder.None);
			sorter.Reset();
			// Unsorted rows keep the order they are added in only without a sorter: one answering
			// 0 for every pair may still reorder them (Mono's sort is not stable).
			ListViewItemSorter = null;
		}

		private void SetSortIcons(int inPrev, int inNew, SortOrder inOrder)
		{
			// Get HeaderControlHandle from ListView
			var hchwnd = SendMessage(this.Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);

			// Clear Icon from PrevColumn
			var pc = new IntPtr(inPrev);
			var nc = new IntPtr(inNew);
			// The old arrow is cleared only on another column; on the same column the code below
			// overwrites it.
			if (inPrev != -1 && inPrev != inNew)
			{
				var item = new HDITEM();
				item.mask = HDI_FORMAT;
				// fmt is read first and only the sort bits change, so the other format flags
				// survive.
				var rlt = SendMessageITEM(hchwnd, HDM_GETITEM, pc, ref item);
				item.fmt = item.fmt & ~(HDF_SORTUP | HDF_SORTDOWN);
				rlt = SendMessageITEM(hchwnd, HDM_SETITEM, pc, ref item);
			}

			// Set Icon to NewColumn
			if (inNew != -1)
			{
				var item = new HDITEM();
				item.mask = HDI_FORMAT;
				var rlt = SendMessageITEM(hchwnd, HDM_GETITEM, nc, ref item);

				// Ascending gets the up arrow; any other order, None included, gets the down
				// arrow.
				if(inOrder == SortOrder.Ascending)
				{
					item.fmt = item.fmt & ~(HDF_SORTDOWN);
					item.fmt = item.fmt | HDF_SORTUP;
				}
				else
				{
					item.fmt = item.fmt & ~(HDF_SORTUP);
					item.fmt = item.fmt | HDF_SORTDOWN;
				}
				rlt = SendMessageITEM(hchwnd, HDM_SETITEM, nc, ref item);
			}
		}

		/// <summary>
		/// Passed by ref to SendMessage, so the field order follows the native header item layout;
		/// only mask and fmt are used here.
		/// </summary>
		public struct HDITEM
		{
			public int mask;
			public int cxy;
			[MarshalAs(UnmanagedType.LPTStr)] public string pszText;
			public IntPtr hbm;
			public int cchTextMax;
			public int fmt;
			public int lParam;
			public int iImage;
			public int iOrder;
		}

		/// <summary>
		/// The same user32 entry point, declared twice: once for handle-only messages and once
		/// marshalling an HDITEM by ref.
		/// </summary>
		[DllImport("user32.dll", EntryPoint="SendMessage")]
		private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint="SendMessage")]
		private static extern IntPtr SendMessageITEM(IntPtr Handle, int msg, IntPtr wParam, ref HDITEM lParam);

		/* ----- Link Action ----- */

		public event StringEventHandler DispMessage;
		/// <summary>
		/// Raised without a null check, so each event used needs a handler before its trigger
		/// fires.
		/// </summary>
		public event RetBoolEventHandler EnableFocus;
		public event NoArgEventHandler SetAutoFocus;
		public event NoArgEventHandler EnableButtons;
		public event DispSelectionEventHandler SelectAndScroll;
		public event IntegerEventHandler SelectAndScroll2;

		private void GotoSourceEditor()
		{
			if (SelectedItems.Count > 0)
			{
				var item = SelectedItems[0];
				// Columns 4 and 5 hold the capture's start index and length: start 10 with length
				// 3 selects 10 to 13. Only the first selected row counts.
				if (int.TryParse(item.SubItems[4].Text, out var i) && int.TryParse(item.SubItems[5].Text, out var l)) SelectAndScroll(i, i + l);
			}
		}

		private void GotoResultEditor()
		{
			if (SelectedItems.Count > 0)
			{
				var item = SelectedItems[0];
				// The Tag holds the zero-based match number; the text is offset by base_index.
				SelectAndScroll2((int)item.SubItems[1].Tag);
			}
		}

		/* ----- Convert CRLF ----- */

		private string ConvertSpecialChars(string text)
		{
			// Each tab, CR or LF is swapped for its own arrow character.
			return rex_spechar.Replace(text, delegate(Match m)
			{
				switch (m.Value)
				{
					case "\t": return "→";
					case "\r": return "←";
					case "\n": return "↓";
				}
				return m.Value;
			});
		}

		/* ----- List Actions ----- */

		public void SetListItems(Regex rex, MatchCollection matches)
		{
			// mlist is rebuilt alongside the rows.
			mlist.Clear();
			var itemList = new List<ListViewItem>();
			for (var m = 0; m < matches.Count; m++)
			{
				var match = matches[m];
				for (var i = 0; i < match.Groups.Count; i++)
				{
					var group = match.Groups[i];
					var gname = rex.GroupNameFromNumber(i);
					// GroupNameFromNumber answers an unnamed group's number as text; such groups
					// get Constants.NLSPC, so only named groups show a name.
					if (gname == i.ToString()) gname = Constants.NLSPC;
					var index = MarkIndex(i);
					// One row per capture: a group that did not take part yields no row, and (\d)+
					// on "12" yields two rows for group 1, with captures 0 and 1.
					for (var j = 0; j < group.Captures.Count; j++)
					{
						var capture = group.Captures[j];
						// Column 0 is empty; the match and capture numbers are shifted by
						// base_index, while the start index and length are not.
						var item = new ListViewItem(new string[]{string.Empty, (m + base_index).ToString(), i.ToString(), (j + base_index).ToString(), capture.Index.ToString(), capture.Length.ToString(), gname, ConvertSpecialChars(capture.Value)});
						// Zero-based numbers used by ChangeBase and GotoResultEditor.
						item.SubItems[1].Tag = m;
						item.SubItems[3].Tag = j;
						if (enable_color)
						{
							item.BackColor = PrefTool.es_source.BG(PrefTool.es_source.marks[index].bg);
							item.ForeColor = PrefTool.es_source.FG(PrefTool.es_source.marks[index].fg);
						}
						itemList.Add(item);
						if (i == 0 && j == 0) mlist.Add(item);
					}
				}
			}

			// Rows are added in one batch after the sort is reset, so they appear in build order.
			BeginUpdate();
			Items.Clear();
			ResetSort();
			Items.AddRange(itemList.ToArray());
			EndUpdate();

			OnEnableMenus();
		}

		public void ClearList()
		{
			Items.Clear();
			ResetSort();
		}

		/// <summary>
		/// Last row and column the tooltip was decided for; -1 means none.
		/// </summary>
		private ListViewItem prevItem = null;
		private int prevIndex = -1;

		public void MoveSelection(int index)
		{
			if (0 <= index && index < mlist.Count)
			{
				// MultiSelect is off while selecting, so the match row becomes the only selection.
				MultiSelect = false;
				var item = mlist[index];
				item.Selected = true;
				item.EnsureVisible();
				MultiSelect = true;
				OnEnableMenus();
			}
		}

		public void ChangeBase()
		{
			// Rewrites the match and capture cells from their zero-based tags: tag 0 with
			// base_index 1 shows "1". Set base_index before calling.
			var action = new Action<ListViewItem.ListViewSubItem>((ListViewItem.ListViewSubItem item) => { item.Text = string.Format("{0}", base_index + (int)item.Tag); } );
			BeginUpdate();
			foreach (ListViewItem item in Items) { action(item.SubItems[1]); action(item.SubItems[3]); }
			EndUpdate();
		}
	}
}
