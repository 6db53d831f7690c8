/*
 * Orders ListViewItem objects by one column. Setting Column to the current column flips the order
 * between ascending and descending, while a new column starts ascending. ColumnModes decides for
 * each column whether cells compare as strings or as parsed integers. Reset returns to column 0
 * with no order.
 */
using System.Collections;
using System.Windows.Forms;

namespace ARE {
	public class ListViewItemComparer : IComparer {
		int						column;
		SortOrder				order;
		ComparerMode[]			compareModes;

		public enum ComparerMode {
			String,
			Integer,
		};

		public ListViewItemComparer() {
			Reset();
		}
		public void Reset() {
			column= 0;
			order= SortOrder.None;
		}

		public int Column {
			get { return column; }
			// After Reset, setting 0 gives Ascending, since None is not Ascending.
			set {
				// 前回設定列に等しい場合
				if (column == value) {
					// 昇順←→降順
					order= order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
				}
				else {
					// 新しい列の場合、昇順に設定しなおす。
					order= SortOrder.Ascending;
				}
				column= value;
			}
		}

		public SortOrder Order {
			get { return order; }
			set { order= value; }
		}

		public ComparerMode[] ColumnModes {
			set { compareModes= value; }
		}

		/// <summary>
		/// Returns 0 (equal) when the order is None or no mode is set for the column.
		/// </summary>
		int IComparer.Compare(object x, object y) {
			int		ans= 0;
			if (order != SortOrder.None) {
				if (compareModes != null && compareModes.Length>column) {
					ListViewItem	vitem= (ListViewItem)x;
					ListViewItem	witem= (ListViewItem)y;

					switch (compareModes[column]) {
					case ComparerMode.String:
						{
							string	vstr= vitem.SubItems[column].Text;
							string	wstr= witem.SubItems[column].Text;
							ans= System.String.Compare(vstr, wstr);
						}
						break;

					case ComparerMode.Integer:
						{
							// int.Parse throws on cells that are not whole numbers, so Integer
							// mode needs numeric text.
							int	vint= int.Parse(vitem.SubItems[column].Text);
							int	wint= int.Parse(witem.SubItems[column].Text);
							ans= vint - wint;
						}
						break;
					}

					// Descending only negates the ascending result; for example, cells 3 and 7
					// give -4, which becomes 4.
					if (ans != 0 && order == SortOrder.Descending)
						ans= -ans;
				}
			}
			return ans;
		}
	}
}
