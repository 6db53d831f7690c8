/*
 * Lets the user edit per-panel editor settings (colours, display switches, spacing and font) for
 * five editor panels. It works on copies taken in the constructor and writes back only the edited
 * copies when the set button is pressed. Choosing a panel in MENU calls DisplayEditorSet, which
 * makes that copy nowSet and rebuilds LV as ten fixed colour rows followed by one row per marks
 * entry; BORDER marks where the marks rows start. Every button, check box and up-down control
 * routes to OnCommandClick, which writes the change into nowSet and sets its edited flag. The
 * block flag stops handlers from doing work while code itself fills the controls, because those
 * assignments raise the same change events.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace ARE {
	public class PrefWindow : Form {
		/* Control layout
		 * 
		 * +---------+-----------+-----------+
		 * |G1       | G2        | G4        |
		 * |         +-----------+           |
		 * |         | G3        |           |
		 * |         |           |           |
		 * |         |           |           |
		 * |         |           |           |
		 * +---------+-----------+-----------+
		 * 
		 * B1, B2 : ListView's color change button
		 * 
		 * G1
		 *   LV   : Color list
		 *   T1   : The list item's title
		 *   T2   : Regex pattern
		 *   
		 * G2
		 *   C1   : Show EOL codes
		 *   C2   : Show end of file codes
		 *   C3   : Show TAB codes
		 *   C4   : Show under lines
		 *   C5   : Show editorial marks (by line-number color)
		 *   C6   : Show paren highlight
		 *   C7   : Show ruler lines
		 *   C8   : Show line numbers
		 *   
		 * G3
		 *   N1   : Left  margin
		 *   N2   : Top   margin
		 *   N3   : Line  space
		 *   N4   : TAB width
		 */
		
		private EditorSet es_regex;    // 正規表現エディタ用の設定
		private EditorSet es_replace;  // 置換テキスト用の設定
		private EditorSet es_source;   // 入力テキスト用の設定
		private EditorSet es_result;   // 結果テキスト用の設定
		private EditorSet es_template; // テンプレートエディタ用の設定
		/// <summary>
		/// Null until OnWindowShown selects the first menu entry; after that it always points at
		/// one of the five copies above, and every handler reads and writes through it.
		/// </summary>
		private EditorSet nowSet;      // 現在設定中のエディタの設定
		/// <summary>
		/// Recorded on mouse down so that mouse up can ignore double clicks.
		/// </summary>
		private int clicks;            // マウスのクリック数
		/// <summary>
		/// Set while code fills controls, so the CheckedChanged, ValueChanged and TextChanged
		/// events that those assignments raise do not write back into nowSet or mark it edited.
		/// </summary>
		private bool block;            // 処理を行うかどうかのフラグ
		
		/// <summary>
		/// With the ten fixed rows this is 9, the last fixed row, whose background follows
		/// number.bg.
		/// </summary>
		private int DIRT;   // LV.Itemsの編集マークの添え字
		/// <summary>
		/// Equals the number of fixed rows (10); marks[i] is shown at LV row BORDER + i, so row 12
		/// is marks[2].
		/// </summary>
		private int BORDER; // LV.Itemsのハイライト設定部分の開始位置の添え字

		/// <summary>
		/// Set when a group is added outside regex mode or when source groups are renumbered after
		/// a delete; this class never clears it, so it stays readable after the dialog closes.
		/// </summary>
		public bool cedited; // ハイライトを編集しているか
		
		// フォントの再描画が必要かどうかを判定する列挙型
		private enum ChangedPart {
			bg_text,   // 通常テキストの変更
			fg_text,   // 通常テキストの変更
			bg_number, // 編集マークの変更
		}
		
		// LV.ItemsのTag値に設定して色編集ボタンを臨機応変に切り替えるのに用いる
		private enum ColorType {
			both, // B1, B2が共に使用可能
			fg,   // B1のみ使用可能
			bg,   // B2のみ使用可能
		}
		
		/// <summary>
		/// Takes the group number; in source mode row BORDER + n is titled group n.
		/// </summary>
		private const string group_format = "グループ文字列 {0}"; // デフォルトタイトル
		
		// デザイナが吐き出した分
		private System.Windows.Forms.GroupBox G1;
		private System.Windows.Forms.Button B5;
		private System.Windows.Forms.Button B3;
		private System.Windows.Forms.Button B2;
		private System.Windows.Forms.Button B1;
		private System.Windows.Forms.ListView LV;
		private System.Windows.Forms.GroupBox G2;
		private System.Windows.Forms.GroupBox G3;
		private System.Windows.Forms.CheckBox C8;
		private System.Windows.Forms.CheckBox C7;
		private System.Windows.Forms.CheckBox C5;
		private System.Windows.Forms.CheckBox C4;
		private System.Windows.Forms.CheckBox C3;
		private System.Windows.Forms.CheckBox C2;
		private System.Windows.Forms.CheckBox C1;
		private System.Windows.Forms.Label L4;
		private System.Windows.Forms.Label L3;
		private System.Windows.Forms.Label L2;
		private System.Windows.Forms.Label L1;
		private System.Windows.Forms.NumericUpDown N4;
		private System.Windows.Forms.NumericUpDown N3;
		private System.Windows.Forms.NumericUpDown N2;
		private System.Windows.Forms.NumericUpDown N1;
		private System.Windows.Forms.GroupBox G4;
		private System.Windows.Forms.Button B8;
		private System.Windows.Forms.Button GB1;
		private System.Windows.Forms.Button GB2;
		private System.Windows.Forms.Label LA;
		private System.Windows.Forms.ComboBox MENU;
		private System.Windows.Forms.ColumnHeader COL;
		private System.Windows.Forms.Button B7;
		private System.Windows.Forms.Button B6;
		private System.Windows.Forms.Label L5;
		private System.Windows.Forms.CheckBox C6;
		private System.Windows.Forms.TextBox T1;
		private System.Windows.Forms.TextBox T2;
		private System.Windows.Forms.Button B4;
		
		/// <summary>
		/// Edits happen on copies of the PrefTool settings, so cancelling the dialog leaves the
		/// shared settings as they were.
		/// </summary>
		public PrefWindow() {
			InitializeComponent();
			
			T1.Font = T2.Font = LV.Font = new Font("ＭＳ ゴシック", 10);
			
			L5.Font = new Font("Tahoma", 9);
			
			block = cedited = false;
			
			es_regex    = PrefTool.es_regex.Copy();
			es_replace  = PrefTool.es_replace.Copy();
			es_source   = PrefTool.es_source.Copy();
			es_result   = PrefTool.es_result.Copy();
			es_template = PrefTool.es_template.Copy();
		}
		
		/// <summary>
		/// Setting index 0 raises SelectedIndexChanged, which loads the regex settings into the
		/// controls.
		/// </summary>
		private void OnWindowShown(object sender, EventArgs e) {
			MENU.SelectedIndex = 0;
		}
		
		// オプション設定の操作系
		private void OnCommandClick(object sender, EventArgs e) {
			// Returns when code rather than the user changed a control, for example when
			// DisplayEditorSet sets C1.Checked.
			if (block) return;
			
			// ここでは共通して使う変数
			ListViewItem item;
			Color color;
			ColorPair pair;
			int selIndex;
			bool isReg;
			Font font;
			
			switch (((Control)sender).Name) {
			// 文字色ボタンをクリック
			case "B1":
				// ColorPicker returns Color.Empty on cancel, and nothing changes then; rows 0 to 9
				// are the fixed rows in the order DisplayEditorSet adds them.
				if ((color = ColorPicker(T1.ForeColor)) != Color.Empty) {
					item = LV.SelectedItems[0];
					T1.ForeColor = item.ForeColor = color;
					switch (item.Index) {
					case 0:
						nowSet.text.fg = color;
						// Marks rows that have no foreground of their own show text.fg, so they
						// are repainted as well.
						SynchronizeColor(ChangedPart.fg_text);
						break;
					case 1:
						nowSet.number.fg = color;
						break;
					case 2:
						return;
					case 3:
						nowSet.select.fg = color;
						break;
					case 4:
						nowSet.bracket.fg = color;
						break;
					case 5:
						nowSet.col_eol = color;
						break;
					case 6:
						nowSet.col_eof = color;
						break;
					case 7:
						nowSet.col_tab = color;
						break;
					case 8:
						nowSet.col_ul = color;
						break;
					case 9:
						nowSet.col_dirt = color;
						break;
					default:
						// A row past the fixed rows maps to marks[Index - BORDER], so row 11 maps
						// to marks[1].
						nowSet.marks[item.Index - BORDER].fg = nowSet.IFG(color);
						break;
					}
					nowSet.edited = true;
				}
				break;
			
			// 背景色ボタンがクリック
			case "B2":
				if ((color = ColorPicker(T1.BackColor)) != Color.Empty) {
					item = LV.SelectedItems[0];
					T1.BackColor = item.BackColor = color;
					switch (item.Index) {
					case 0:
						nowSet.text.bg = color;
						SynchronizeColor(ChangedPart.bg_text);
						break;
					case 1:
						nowSet.number.bg = color;
						// The edit-mark row (DIRT) is drawn on number.bg, so it follows this
						// change.
						SynchronizeColor(ChangedPart.bg_number);
						break;
					case 2:
						nowSet.col_indct = color;
						// The indicator row shows only a background, so its text colour is
						// recomputed for contrast.
						T1.ForeColor = item.ForeColor = ChooseForeColor(color);
						break;
					case 3:
						nowSet.select.bg = color;
						break;
					case 4:
						nowSet.bracket.bg = color;
						break;
					default:
						// Rows 5 to 9 are foreground-only and B2 is disabled for them; this guard
						// keeps a fixed row from indexing marks.
						if (item.Index < BORDER) break;
						nowSet.marks[item.Index - BORDER].bg = nowSet.IBG(color);
						break;
					}
					nowSet.edited = true;
				}
				break;
			
			// 追加ボタンがクリック
			case "B3":
				// Regex panels store named HighlightPair entries and source panels store plain
				// ColorPair groups titled by number. OnMenuIndexChanged disables B3 for result and
				// template panels.
				isReg = (nowSet.marks_type == Marks_Types.Regex);
				pair = (isReg) ? (ColorPair) new HighlightPair() : new ColorPair();
				
				// 正規表現ではない場合デフォルトタイトルをつける必要がある
				nowSet.marks.Add(pair);
				// With three existing groups (whole match, group 1, group 2), Count is 4 after
				// Add, so the title is group 3, which matches the numbering DisplayEditorSet uses.
				item = AddListItem((isReg) ? ((HighlightPair) pair).name : string.Format(group_format, nowSet.marks.Count - 1), pair);
				SelectListItem(item.Index);
				nowSet.edited = true;
				
				// 正規表現ではない場合元の色に戻されたので再描画が必要
				if (!isReg) {
					cedited = true;
				} else {
					// Focus moves to the title box so the new regex entry can be named at once;
					// returning skips the LV.Focus at the end.
					T1.Focus();
					return;
				}
				break;
			
			// 複製ボタンがクリック
			case "B4":
				// B4 is enabled only for regex rows at or past BORDER, so the copied entry is a
				// HighlightPair and the casts below hold.
				selIndex = LV.SelectedItems[0].Index;
				pair = nowSet.marks[selIndex - BORDER].Copy();
				((HighlightPair) pair).name = "複製ハイライト";
				nowSet.marks.Add(pair);
				item = AddListItem(((HighlightPair) pair).name, pair);
				SelectListItem(item.Index);
				nowSet.edited = true;
				T1.Focus();
				return;
			
			// 削除ボタンがクリック
			case "B5":
				item = LV.SelectedItems[0];
				selIndex = item.Index;
				// The marks entry and its row are removed together, so row BORDER + i keeps
				// matching marks[i].
				nowSet.marks.RemoveAt(selIndex - BORDER);
				item.Remove();
				if (nowSet.marks_type == Marks_Types.Source) {
					// In source mode the titles carry group numbers, so the rows after the removed
					// one are retitled. For example, deleting row 12 moves old group 3 to row 12,
					// where it becomes group 2.
					if (selIndex < LV.Items.Count) {
						// グループ１以下をグループ番号で振りなおす
						for (int i = selIndex; i < LV.Items.Count; i++) {
							LV.Items[i].Text = string.Format(group_format, i - BORDER);
						}
						cedited = true;
					}
				}
				// Selects the row that moved into the freed slot, or clears the selection when the
				// last row was deleted, because the index then equals Count.
				SelectListItem(selIndex);
				nowSet.edited = true;
				break;
			
			// 上へボタンがクリック
			case "B6":
				item = LV.SelectedItems[0];
				selIndex = item.Index;
				// B6 is enabled only for rows past BORDER, so the row above is still a marks row.
				SwapListItem(selIndex - 1, selIndex);
				SelectListItem(selIndex - 1);
				nowSet.edited = true;
				break;
			
			// 下へボタンがクリック
			case "B7":
				item = LV.SelectedItems[0];
				selIndex = item.Index;
				// B7 is enabled only above the last row, so row + 1 exists.
				SwapListItem(selIndex + 1, selIndex);
				SelectListItem(selIndex + 1);
				nowSet.edited = true;
				break;
			
			// 表示改行記号チェックボックスが変更
			case "C1":
				nowSet.sw_eol = C1.Checked;
				nowSet.edited = true;
				return;
			// 表示文末記号チェックボックスが変更
			case "C2":
				nowSet.sw_eof = C2.Checked;
				nowSet.edited = true;
				return;
			// 表示TAB記号チェックボックスが変更
			case "C3":
				nowSet.sw_tab = C3.Checked;
				nowSet.edited = true;
				return;
			// 表示下線チェックボックスが変更
			case "C4":
				nowSet.sw_ul = C4.Checked;
				nowSet.edited = true;
				return;
			// 表示編集マークチェックボックスが変更
			case "C5":
				nowSet.sw_dirt = C5.Checked;
				nowSet.edited = true;
				return;
			// 表示括弧強調チェックボックスが変更
			case "C6":
				nowSet.sw_bra = C6.Checked;
				nowSet.edited = true;
				return;
			// 表示ルーラーチェックボックスが変更
			case "C7":
				nowSet.sw_ruler = C7.Checked;
				nowSet.edited = true;
				return;
			// 表示行番号チェックボックスが変更
			case "C8":
				nowSet.sw_lnum = C8.Checked;
				nowSet.edited = true;
				return;
			
			// 左マージン設定が変更
			case "N1":
				nowSet.sp_left = (int) N1.Value;
				nowSet.edited = true;
				return;
			// 上マージン設定が変更
			case "N2":
				nowSet.sp_top = (int) N2.Value;
				nowSet.edited = true;
				return;
			// 行間設定が変更
			case "N3":
				nowSet.sp_line = (int) N3.Value;
				nowSet.edited = true;
				return;
			// TAB幅設定が変更
			case "N4":
				nowSet.sp_tab = (int) N4.Value;
				nowSet.edited = true;
				return;
			
			// フォント設定の変更
			case "B8":
				// Seeds the dialog with the current font; FontPicker returns null on cancel.
				font = new Font(nowSet.font_name, nowSet.font_size);
				if ((font = FontPicker(font)) != null) {
					nowSet.font_name = font.FontFamily.Name;
					nowSet.font_size = font.Size;
					DisplayFontName(nowSet.font_name, nowSet.font_size);
					nowSet.edited = true;
				}
				return;
			
			default:
				break;
			}
			LV.Focus(); // ボタン等だとこの後ウィンドウの割当キーが動かないので
		}
		
		// 色の変更を同期させる
		private void SynchronizeColor(ChangedPart cp) {
			// LV.ForeColorが効かない問題なのでハイライト色の変更も同期する
			LV.BeginUpdate();
			// Rows that take their colour from the text or number colours are repainted so the
			// list matches the new settings.
			switch (cp) {
			case ChangedPart.fg_text: // 文字色変更
				for (int i = 0; i < nowSet.marks.Count; i++) {
					if (nowSet.marks[i].fg == Color.Empty) LV.Items[BORDER + i].ForeColor = nowSet.text.fg;
				}
				break;
			case ChangedPart.bg_text: // 背景色変更
				// Rows 5 to 8 are foreground-only rows drawn on text.bg (see AddListItem(string,
				// Color)); row 9 uses number.bg instead.
				for (int i = 5; i <= 8; i++) LV.Items[i].BackColor = nowSet.text.bg;
				for (int i = 0; i < nowSet.marks.Count; i++) {
					if (nowSet.marks[i].bg == Color.Empty) LV.Items[BORDER + i].BackColor = nowSet.text.bg;
				}
				break;
			case ChangedPart.bg_number:
				LV.Items[DIRT].BackColor = nowSet.number.bg; // 編集マーク
				break;
			}
			LV.EndUpdate();
		}
		
		// Items m1とm2の色とタイトルを交換する
		private void SwapListItem(int m1, int m2) {
			// Colours are swapped in marks first, and the rows are then repainted from them.
			block = true;
			// Converts row indices to marks indices, so rows 11 and 12 become marks 1 and 2.
			int i = m1 - BORDER, j = m2 - BORDER;
			SwapColor(ref nowSet.marks[i].fg, ref nowSet.marks[j].fg);
			SwapColor(ref nowSet.marks[i].bg, ref nowSet.marks[j].bg);
			LV.Items[m1].ForeColor = nowSet.FG(nowSet.marks[i].fg);
			LV.Items[m1].BackColor = nowSet.BG(nowSet.marks[i].bg);
			LV.Items[m2].ForeColor = nowSet.FG(nowSet.marks[j].fg);
			LV.Items[m2].BackColor = nowSet.BG(nowSet.marks[j].bg);
			// Without Ctrl only the colours move, so titles stay in place; source panels always
			// take this path, which keeps their group numbers in order.
			if ((nowSet.marks_type == Marks_Types.Regex || nowSet.marks_type == Marks_Types.Template) && ModifierKeys == Keys.Control) {
				// 正規表現・テンプレートのCtrl+ボタンで色, タイトル, 正規表現を交換する
				HighlightPair hp1 = (HighlightPair) nowSet.marks[i], hp2 = (HighlightPair) nowSet.marks[j];
				SwapString(ref hp1.name, ref hp2.name);
				SwapString(ref hp1.pattern, ref hp2.pattern);
				LV.Items[m1].Text = hp1.name;
				LV.Items[m2].Text = hp2.name;
			}
			block = false;
		}
		
		// a <-> b
		private void SwapColor(ref Color a, ref Color b) {
			Color temp = a;
			a = b;
			b = temp;
		}
		private void SwapString(ref string a, ref string b) {
			string temp = a;
			a = b;
			b = temp;
		}
		
		#region リストビュー関係の操作
		private void OnListMouseDown(object sender, MouseEventArgs e) {
			// OnListMouseUp reads this so that it acts on single clicks only.
			clicks = e.Clicks;
		}
		
		private void OnListMouseUp(object sender, MouseEventArgs e) {
			if (clicks == 1) SelectListItem();
		}
		
		private void OnListKeyUp(object sender, KeyEventArgs e) {
			// 上下ボタンが離されたら
			switch (e.KeyCode) {
			case Keys.Up:
			case Keys.Down:
			case Keys.Prior:
			case Keys.Next:
			case Keys.Home:
			case Keys.End:
				// Keyboard moves change the selection without a click, so the detail controls are
				// refreshed when the key is released.
				SelectListItem();
				break;
			}
		}
		
		// itemを選択しItemのテキスト等を各Controlに表示させる
		private void SelectListItem(int index) {
			// An index out of range, such as Count after deleting the last row, clears the
			// selection and disables the row buttons.
			if (index >= 0 && index < LV.Items.Count) {
				ListViewItem item = LV.Items[index];
				item.Selected = true;
				item.EnsureVisible();
				SelectListItem(item);
			} else {
				SelectListItem(null);
			}
		}
		private void SelectListItem() {
			SelectListItem( (LV.SelectedItems.Count > 0) ? LV.SelectedItems[0] : null );
		}
		// itemをnullにすると操作不能になる
		private void SelectListItem(ListViewItem item) {
			// Blocks OnTextChanged while T1 and T2 are filled from the row.
			block = true;
			bool hasItem = (item != null);
			if (hasItem) {
				// The Tag set by AddListItem decides which colour buttons apply.
				ColorType ct = (ColorType) item.Tag;
				B1.Enabled = (ct != ColorType.bg);
				B2.Enabled = (ct != ColorType.fg);
				// Duplicate works only for regex entries. Delete works for regex entries, and for
				// source groups past the whole-match row at BORDER, so that source row always
				// remains.
				B4.Enabled = (nowSet.marks_type == Marks_Types.Regex && item.Index >= BORDER);
				B5.Enabled = (nowSet.marks_type == Marks_Types.Regex && item.Index >= BORDER
						|| (nowSet.marks_type == Marks_Types.Source && item.Index > BORDER));
				// Up needs a marks row above and down needs one below; both are disabled for
				// result panels.
				B6.Enabled = nowSet.marks_type != Marks_Types.Result && nowSet.marks.Count > 1 && item.Index > BORDER;
				B7.Enabled = nowSet.marks_type != Marks_Types.Result && nowSet.marks.Count > 1 && item.Index >= BORDER
						&& item.Index < LV.Items.Count - 1;
				T1.Text = item.Text;
				T1.ForeColor = item.ForeColor;
				T1.BackColor = item.BackColor;
				// Only regex entries have an editable title and pattern; every other row shows
				// read-only text.
				if (nowSet.marks_type == Marks_Types.Regex && item.Index >= BORDER) {
					T2.Text = ((HighlightPair) nowSet.marks[item.Index - BORDER]).pattern;
					T2.ReadOnly = T1.ReadOnly = false;
				} else {
					T2.Text = Constants.NLSPC;
					T2.ReadOnly = T1.ReadOnly = true;
				}
			} else {
				// With no selection every button that acts on a row is disabled, so the handlers
				// that read SelectedItems[0] cannot run without a row.
				B1.Enabled = B2.Enabled = B4.Enabled = B5.Enabled = B6.Enabled = B7.Enabled = false;
				T1.Text = T2.Text = Constants.NLSPC;
				T1.ForeColor = DefaultForeColor;
				T1.BackColor = DefaultBackColor;
				T2.ReadOnly = T1.ReadOnly = true;
			}
			block = false;
		}
		
		// ハイライトの名前/正規表現を変更した時
		private void OnTextChanged(object sender, EventArgs e) {
			if (block) return;
			
			// Itemが選択されていれば
			if (LV.SelectedItems.Count > 0) {
				// T1 and T2 are writable only for regex rows at or past BORDER, and text set by
				// code runs under block, so this cast finds a HighlightPair.
				ListViewItem item = LV.SelectedItems[0];
				HighlightPair hp = (HighlightPair) nowSet.marks[item.Index - BORDER];
				switch (((Control) sender).Name) {
				case "T1":
					// 名前
					item.Text = hp.name = T1.Text;
					nowSet.edited = true;
					break;
				case "T2":
					// パターン
					hp.pattern = T2.Text;
					nowSet.edited = true;
					break;
				}
			}
		}
		#endregion
		
		// コンボボックスで項目が選択された
		private void OnMenuIndexChanged(object sender, EventArgs e) {
			// The indices follow MENU's item order: regex, replace, source, result, template.
			switch (MENU.SelectedIndex) {
			// 正規表現
			case 0:
				DisplayEditorSet(es_regex);
				break;
			// 置換パターン
			case 1:
				DisplayEditorSet(es_replace);
				break;
			// 入力テキスト
			case 2:
				DisplayEditorSet(es_source);
				break;
			// 結果テキスト
			case 3:
				DisplayEditorSet(es_result);
				// Result panels can neither add entries nor show edit marks, and template panels
				// cannot add entries; the first three cases fall through and enable both.
				C5.Enabled = false;
				B3.Enabled = false;
				return;
			// テンプレート編集
			case 4:
				DisplayEditorSet(es_template);
				C5.Enabled = true;
				B3.Enabled = false;
				return;
			}
			// いずれでもない場合…
			C5.Enabled = true;
			B3.Enabled = true;
		}
		
		// es設定の内容をコントロールに表示する
		private void DisplayEditorSet(EditorSet ed) {
			// nowSet is assigned first because AddListItem and SelectListItem read it.
			nowSet = ed;
			block = true;
			LV.BeginUpdate();
			
			// Rows are rebuilt in a fixed order, and OnCommandClick and SynchronizeColor rely on
			// these indices 0 to 9.
			LV.Items.Clear();
			
			// And LV.Items
			AddListItem("通常テキスト", nowSet.text);
			AddListItem("ルーラー＆行番号", nowSet.number);
			AddListItem("ルーラーのインディケータ", ColorType.bg, ChooseForeColor(nowSet.col_indct), nowSet.col_indct);
			AddListItem("選択テキスト", nowSet.select);
			AddListItem("ペア括弧強調", nowSet.bracket);
			AddListItem("改行記号", nowSet.col_eol);
			AddListItem("文末記号", nowSet.col_eof);
			AddListItem("TAB記号", nowSet.col_tab);
			AddListItem("下線", nowSet.col_ul);
			AddListItem("編集マーク", ColorType.fg, nowSet.col_dirt, nowSet.number.bg);
			// BORDER is 10 here and DIRT is 9.
			BORDER = LV.Items.Count;
			DIRT = BORDER - 1;
			int i = 0;
			foreach (ColorPair pair in nowSet.marks) {
				switch (nowSet.marks_type) {
				// 正規表現
				case Marks_Types.Regex:
					AddListItem(((HighlightPair) pair).name, pair);
					break;
				// 入力テキスト
				case Marks_Types.Source:
					// The first source entry is the whole match and later ones are numbered
					// groups, so i = 2 gives group 2.
					if (i == 0) {
						AddListItem("全体文字列", pair);
					} else {
						AddListItem(string.Format(group_format, i), pair);
					}
					i++;
					break;
				// 結果テキスト
				case Marks_Types.Result:
					AddListItem("置換された文字列", pair);
					break;
				// テンプレート編集
				case Marks_Types.Template:
					AddListItem( ((HighlightPair) pair).name, pair);
					break;
				}
			}
			LV.EndUpdate();
			
			// 表示設定
			C1.Checked = nowSet.sw_eol;
			C2.Checked = nowSet.sw_eof;
			C3.Checked = nowSet.sw_tab;
			C4.Checked = nowSet.sw_ul;
			C5.Checked = nowSet.sw_dirt;
			C6.Checked = nowSet.sw_bra;
			C7.Checked = nowSet.sw_ruler;
			C8.Checked = nowSet.sw_lnum;
			// 空白設定
			N1.Value = nowSet.sp_left;
			N2.Value = nowSet.sp_top;
			N3.Value = nowSet.sp_line;
			N4.Value = nowSet.sp_tab;
			// フォント設定
			DisplayFontName(nowSet.font_name, nowSet.font_size);
			
			// Cleared before SelectListItem(0), which sets and clears block itself.
			block = false;
			SelectListItem(0);
			LV.Focus();
		}
		
		// LV.Itemの初期化もやる
		private ListViewItem AddListItem(string title, ColorType type, Color fg, Color bg) {
			// The ColorType stored in Tag is read by SelectListItem to enable B1 and B2.
			ListViewItem item;
			item = new ListViewItem(title);
			item.Tag       = type;
			item.ForeColor = fg;
			item.BackColor = bg;
			return LV.Items.Add(item);
		}
		private ListViewItem AddListItem(string title, ColorPair pair) {
			// Colour pairs allow editing both colours; their values pass through nowSet.FG and
			// nowSet.BG before display.
			return AddListItem(title, ColorType.both, nowSet.FG(pair.fg), nowSet.BG(pair.bg));
		}
		private ListViewItem AddListItem(string title, Color color) {
			// A single colour is foreground-only and drawn on text.bg, which SynchronizeColor
			// keeps in step.
			return AddListItem(title, ColorType.fg, color, nowSet.text.bg);
		}
		
		// フォントラベルにフォント名と大きさを表示する
		private void DisplayFontName(string name, float size) {
			L5.Text = name + ", " + size + "pt";
		}
		
		// 背景色から文字色を選ぶ
		private Color ChooseForeColor(Color color) {
			// 背景色が不透明でないと読みにくくなるので背景色の文字色を黒にする
			if (color.A < 128) return Color.Black;
			// 関数計算と謎の式
			Func<byte,double> toRgb = (rgb) => {
				// Linearises an sRGB channel as in the WCAG relative luminance definition.
				double c = rgb / 255.0;
				return (c <= 0.03928) ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
			};
			Func<byte,byte,byte,double> ColorRelativeLuminance = (R, G, B) => {
				// Uses the WCAG channel weights, so pure white gives 1.0 and black gives 0.0.
				return 0.2126 * toRgb(R) + 0.7152 * toRgb(G) + 0.0722 * toRgb(B);
			};
			// Contrast ratio (lighter + 0.05) / (darker + 0.05), ranging from 1 to 21. For mid
			// grey 128 the luminance is about 0.216, so white text gives 1.05/0.266 ≈ 3.9 and
			// black text gives 0.266/0.05 ≈ 5.3; the test below then returns black.
			Func<double,double,double> DetermineSuitableColor = (relativeLuminance1, relativeLuminance2) => {
				// 比較する相対輝度を変えれば任意の色を求めることが出来る
				return (Math.Max(relativeLuminance1, relativeLuminance2) + 0.05)
						/ (Math.Min(relativeLuminance1, relativeLuminance2) + 0.05);
			};
			// 色の相対輝度
			double bgLuminance = ColorRelativeLuminance(color.R, color.G, color.B);
			// 判定
			if (DetermineSuitableColor(1.0, bgLuminance) < DetermineSuitableColor(0.0, bgLuminance))
				return Color.Black;
			else
				return Color.White;
		}
		
		// 色編集ダイアログを表示する
		private Color ColorPicker(Color inColor) {
			// Opens at the current colour; Color.Empty is the cancel result that callers test for.
			ColorDialog cd = new ColorDialog();
			cd.AnyColor   = true;
			cd.AllowFullOpen = true;
			cd.FullOpen   = true;
			cd.Color      = inColor;
			if (cd.ShowDialog() == DialogResult.OK) {
				return cd.Color;
			} else {
				return Color.Empty;
			}
		}
		
		// フォント編集ダイアログを表示する
		private Font FontPicker(Font inFont) {
			// Effects are hidden because only the name and size are stored.
			FontDialog fd = new FontDialog();
			fd.ShowEffects = false;
			fd.Font = inFont;
			if (fd.ShowDialog() == DialogResult.OK) {
				return fd.Font;
			} else {
				return null;
			}
		}
		
		#region End & Cancel
		// 設定ボタンをクリック
		private void OnGoButtonClick(object sender, EventArgs e) {
			// Only edited copies replace the PrefTool settings; cancelling through GB2
			// (DialogResult.Cancel) never reaches this, and every copy is dropped.
			if (es_regex.edited   ) PrefTool.es_regex    = es_regex;
			if (es_replace.edited ) PrefTool.es_replace  = es_replace;
			if (es_source.edited  ) PrefTool.es_source   = es_source;
			if (es_result.edited  ) PrefTool.es_result   = es_result;
			if (es_template.edited) PrefTool.es_template = es_template;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		
		#endregion
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.G1 = new System.Windows.Forms.GroupBox();
			this.B4 = new System.Windows.Forms.Button();
			this.T2 = new System.Windows.Forms.TextBox();
			this.T1 = new System.Windows.Forms.TextBox();
			this.B7 = new System.Windows.Forms.Button();
			this.B6 = new System.Windows.Forms.Button();
			this.B5 = new System.Windows.Forms.Button();
			this.B3 = new System.Windows.Forms.Button();
			this.B2 = new System.Windows.Forms.Button();
			this.B1 = new System.Windows.Forms.Button();
			this.LV = new System.Windows.Forms.ListView();
			this.COL = new System.Windows.Forms.ColumnHeader();
			this.G2 = new System.Windows.Forms.GroupBox();
			this.C6 = new System.Windows.Forms.CheckBox();
			this.C8 = new System.Windows.Forms.CheckBox();
			this.C7 = new System.Windows.Forms.CheckBox();
			this.C5 = new System.Windows.Forms.CheckBox();
			this.C4 = new System.Windows.Forms.CheckBox();
			this.C3 = new System.Windows.Forms.CheckBox();
			this.C2 = new System.Windows.Forms.CheckBox();
			this.C1 = new System.Windows.Forms.CheckBox();
			this.G3 = new System.Windows.Forms.GroupBox();
			this.L4 = new System.Windows.Forms.Label();
			this.L3 = new System.Windows.Forms.Label();
			this.L2 = new System.Windows.Forms.Label();
			this.L1 = new System.Windows.Forms.Label();
			this.N4 = new System.Windows.Forms.NumericUpDown();
			this.N3 = new System.Windows.Forms.NumericUpDown();
			this.N2 = new System.Windows.Forms.NumericUpDown();
			this.N1 = new System.Windows.Forms.NumericUpDown();
			this.G4 = new System.Windows.Forms.GroupBox();
			this.L5 = new System.Windows.Forms.Label();
			this.B8 = new System.Windows.Forms.Button();
			this.GB1 = new System.Windows.Forms.Button();
			this.GB2 = new System.Windows.Forms.Button();
			this.LA = new System.Windows.Forms.Label();
			this.MENU = new System.Windows.Forms.ComboBox();
			this.G1.SuspendLayout();
			this.G2.SuspendLayout() ;
			this.G3.SuspendLayout() ;
			( ( System.ComponentModel.ISupportInitialize ) ( this.N4 ) ).BeginInit() ;
			( ( System.ComponentModel.ISupportInitialize ) ( this.N3 ) ).BeginInit() ;
			( ( System.ComponentModel.ISupportInitialize ) ( this.N2 ) ).BeginInit() ;
			( ( System.ComponentModel.ISupportInitialize ) ( this.N1 ) ).BeginInit() ;
			this.G4.SuspendLayout() ;
			this.SuspendLayout() ;
			// 
			// G1
			// 
			this.G1.Controls.Add( this.B4 ) ;
			this.G1.Controls.Add( this.T2 ) ;
			this.G1.Controls.Add( this.T1 ) ;
			this.G1.Controls.Add( this.B7 ) ;
			this.G1.Controls.Add( this.B6 ) ;
			this.G1.Controls.Add( this.B5 ) ;
			this.G1.Controls.Add( this.B3 ) ;
			this.G1.Controls.Add( this.B2 ) ;
			this.G1.Controls.Add( this.B1 ) ;
			this.G1.Controls.Add( this.LV ) ;
			this.G1.Location = new System.Drawing.Point( 12 , 36 ) ;
			this.G1.Name = "G1" ;
			this.G1.Size = new System.Drawing.Size( 260 , 310 ) ;
			this.G1.TabIndex = 1 ;
			this.G1.TabStop = false ;
			this.G1.Text = "配色" ;
			// 
			// B4
			// 
			this.B4.Location = new System.Drawing.Point( 196 , 132 ) ;
			this.B4.Name = "B4" ;
			this.B4.Size = new System.Drawing.Size( 55 , 23 ) ;
			this.B4.TabIndex = 4 ;
			this.B4.Text = "複製" ;
			this.B4.UseVisualStyleBackColor = true ;
			this.B4.Click += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// T2
			// 
			this.T2.Location = new System.Drawing.Point( 9 , 229 ) ;
			this.T2.MaxLength = 0 ;
			this.T2.Multiline = true ;
			this.T2.Name = "T2" ;
			this.T2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical ;
			this.T2.Size = new System.Drawing.Size( 242 , 71 ) ;
			this.T2.TabIndex = 9 ;
			this.T2.TextChanged += new System.EventHandler( this.OnTextChanged ) ;
			// 
			// T1
			// 
			this.T1.Location = new System.Drawing.Point( 9 , 207 ) ;
			this.T1.MaxLength = 0 ;
			this.T1.Name = "T1" ;
			this.T1.Size = new System.Drawing.Size( 242 , 19 ) ;
			this.T1.TabIndex = 8 ;
			this.T1.TextChanged += new System.EventHandler( this.OnTextChanged ) ;
			// 
			// B7
			// 
			this.B7.Location = new System.Drawing.Point( 224 , 180 ) ;
			this.B7.Name = "B7" ;
			this.B7.Size = new System.Drawing.Size( 27 , 23 ) ;
			this.B7.TabIndex = 7 ;
			this.B7.Text = "▼" ;
			this.B7.UseVisualStyleBackColor = true ;
			this.B7.Click += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// B6
			// 
			this.B6.Location = new System.Drawing.Point( 196 , 180 ) ;
			this.B6.Name = "B6" ;
			this.B6.Size = new System.Drawing.Size( 27 , 23 ) ;
			this.B6.TabIndex = 6 ;
			this.B6.Text = "▲" ;
			this.B6.UseVisualStyleBackColor = true ;
			this.B6.Click += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// B5
			// 
			this.B5.Location = new System.Drawing.Point( 196 , 156 ) ;
			this.B5.Name = "B5" ;
			this.B5.Size = new System.Drawing.Size( 55 , 23 ) ;
			this.B5.TabIndex = 5 ;
			this.B5.Text = "削除" ;
			this.B5.UseVisualStyleBackColor = true ;
			this.B5.Click += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// B3
			// 
			this.B3.Location = new System.Drawing.Point( 196 , 109 ) ;
			this.B3.Name = "B3" ;
			this.B3.Size = new System.Drawing.Size( 55 , 23 ) ;
			this.B3.TabIndex = 3 ;
			this.B3.Text = "追加" ;
			this.B3.UseVisualStyleBackColor = true ;
			this.B3.Click += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// B2
			// 
			this.B2.Location = new System.Drawing.Point( 196 , 42 ) ;
			this.B2.Name = "B2" ;
			this.B2.Size = new System.Drawing.Size( 55 , 23 ) ;
			this.B2.TabIndex = 2 ;
			this.B2.Text = "背景色" ;
			this.B2.UseVisualStyleBackColor = true ;
			this.B2.Click += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// B1
			// 
			this.B1.Location = new System.Drawing.Point( 196 , 18 ) ;
			this.B1.Name = "B1" ;
			this.B1.Size = new System.Drawing.Size( 55 , 23 ) ;
			this.B1.TabIndex = 1 ;
			this.B1.Text = "前景色" ;
			this.B1.UseVisualStyleBackColor = true ;
			this.B1.Click += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// LV
			// 
			this.LV.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.COL} ) ;
			this.LV.FullRowSelect = true ;
			this.LV.GridLines = true ;
			this.LV.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None ;
			this.LV.HideSelection = false ;
			this.LV.Location = new System.Drawing.Point( 9 , 18 ) ;
			this.LV.MultiSelect = false ;
			this.LV.Name = "LV" ;
			this.LV.ShowGroups = false ;
			this.LV.Size = new System.Drawing.Size( 180 , 185 ) ;
			this.LV.TabIndex = 0 ;
			this.LV.UseCompatibleStateImageBehavior = false ;
			this.LV.View = System.Windows.Forms.View.Details ;
			this.LV.KeyUp += new System.Windows.Forms.KeyEventHandler( this.OnListKeyUp ) ;
			this.LV.MouseDown += new System.Windows.Forms.MouseEventHandler( this.OnListMouseDown ) ;
			this.LV.MouseUp += new System.Windows.Forms.MouseEventHandler( this.OnListMouseUp ) ;
			// 
			// COL
			// 
			this.COL.Text = "" ;
			this.COL.Width = 250 ;
			// 
			// G2
			// 
			this.G2.Controls.Add( this.C6 ) ;
			this.G2.Controls.Add( this.C8 ) ;
			this.G2.Controls.Add( this.C7 ) ;
			this.G2.Controls.Add( this.C5 ) ;
			this.G2.Controls.Add( this.C4 ) ;
			this.G2.Controls.Add( this.C3 ) ;
			this.G2.Controls.Add( this.C2 ) ;
			this.G2.Controls.Add( this.C1 ) ;
			this.G2.Location = new System.Drawing.Point( 278 , 36 ) ;
			this.G2.Name = "G2" ;
			this.G2.Size = new System.Drawing.Size( 195 , 115 ) ;
			this.G2.TabIndex = 2 ;
			this.G2.TabStop = false ;
			this.G2.Text = "表示" ;
			// 
			// C6
			// 
			this.C6.AutoSize = true ;
			this.C6.Location = new System.Drawing.Point( 106 , 65 ) ;
			this.C6.Name = "C6" ;
			this.C6.Size = new System.Drawing.Size( 72 , 16 ) ;
			this.C6.TabIndex = 5 ;
			this.C6.Text = "括弧強調" ;
			this.C6.UseVisualStyleBackColor = true ;
			this.C6.CheckedChanged += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// C8
			// 
			this.C8.AutoSize = true ;
			this.C8.Location = new System.Drawing.Point( 106 , 87 ) ;
			this.C8.Name = "C8" ;
			this.C8.Size = new System.Drawing.Size( 60 , 16 ) ;
			this.C8.TabIndex = 7 ;
			this.C8.Text = "行番号" ;
			this.C8.UseVisualStyleBackColor = true ;
			this.C8.CheckedChanged += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// C7
			// 
			this.C7.AutoSize = true ;
			this.C7.Location = new System.Drawing.Point( 16 , 87 ) ;
			this.C7.Name = "C7" ;
			this.C7.Size = new System.Drawing.Size( 62 , 16 ) ;
			this.C7.TabIndex = 6 ;
			this.C7.Text = "ルーラー" ;
			this.C7.UseVisualStyleBackColor = true ;
			this.C7.CheckedChanged += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// C5
			// 
			this.C5.AutoSize = true ;
			this.C5.Location = new System.Drawing.Point( 16 , 65 ) ;
			this.C5.Name = "C5" ;
			this.C5.Size = new System.Drawing.Size( 75 , 16 ) ;
			this.C5.TabIndex = 4 ;
			this.C5.Text = "編集マーク" ;
			this.C5.UseVisualStyleBackColor = true ;
			this.C5.CheckedChanged += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// C4
			// 
			this.C4.AutoSize = true ;
			this.C4.Location = new System.Drawing.Point( 106 , 43 ) ;
			this.C4.Name = "C4" ;
			this.C4.Size = new System.Drawing.Size( 48 , 16 ) ;
			this.C4.TabIndex = 3 ;
			this.C4.Text = "下線" ;
			this.C4.UseVisualStyleBackColor = true ;
			this.C4.CheckedChanged += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// C3
			// 
			this.C3.AutoSize = true ;
			this.C3.Location = new System.Drawing.Point( 16 , 43 ) ;
			this.C3.Name = "C3" ;
			this.C3.Size = new System.Drawing.Size( 71 , 16 ) ;
			this.C3.TabIndex = 2 ;
			this.C3.Text = "TAB記号" ;
			this.C3.UseVisualStyleBackColor = true ;
			this.C3.CheckedChanged += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// C2
			// 
			this.C2.AutoSize = true ;
			this.C2.Location = new System.Drawing.Point( 106 , 21 ) ;
			this.C2.Name = "C2" ;
			this.C2.Size = new System.Drawing.Size( 72 , 16 ) ;
			this.C2.TabIndex = 1 ;
			this.C2.Text = "文末記号" ;
			this.C2.UseVisualStyleBackColor = true ;
			this.C2.CheckedChanged += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// C1
			// 
			this.C1.AutoSize = true ;
			this.C1.Location = new System.Drawing.Point( 16 , 21 ) ;
			this.C1.Name = "C1" ;
			this.C1.Size = new System.Drawing.Size( 72 , 16 ) ;
			this.C1.TabIndex = 0 ;
			this.C1.Text = "改行記号" ;
			this.C1.UseVisualStyleBackColor = true ;
			this.C1.CheckedChanged += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// G3
			// 
			this.G3.Controls.Add( this.L4 ) ;
			this.G3.Controls.Add( this.L3 ) ;
			this.G3.Controls.Add( this.L2 ) ;
			this.G3.Controls.Add( this.L1 ) ;
			this.G3.Controls.Add( this.N4 ) ;
			this.G3.Controls.Add( this.N3 ) ;
			this.G3.Controls.Add( this.N2 ) ;
			this.G3.Controls.Add( this.N1 ) ;
			this.G3.Location = new System.Drawing.Point( 278 , 157 ) ;
			this.G3.Name = "G3" ;
			this.G3.Size = new System.Drawing.Size( 195 , 125 ) ;
			this.G3.TabIndex = 3 ;
			this.G3.TabStop = false ;
			this.G3.Text = "空白" ;
			// 
			// L4
			// 
			this.L4.AutoSize = true ;
			this.L4.Location = new System.Drawing.Point( 21 , 97 ) ;
			this.L4.Name = "L4" ;
			this.L4.Size = new System.Drawing.Size( 40 , 12 ) ;
			this.L4.TabIndex = 7 ;
			this.L4.Text = "TAB幅" ;
			// 
			// L3
			// 
			this.L3.AutoSize = true ;
			this.L3.Location = new System.Drawing.Point( 21 , 72 ) ;
			this.L3.Name = "L3" ;
			this.L3.Size = new System.Drawing.Size( 41 , 12 ) ;
			this.L3.TabIndex = 6 ;
			this.L3.Text = "行間隔" ;
			// 
			// L2
			// 
			this.L2.AutoSize = true ;
			this.L2.Location = new System.Drawing.Point( 21 , 47 ) ;
			this.L2.Name = "L2" ;
			this.L2.Size = new System.Drawing.Size( 55 , 12 ) ;
			this.L2.TabIndex = 5 ;
			this.L2.Text = "上マージン" ;
			// 
			// L1
			// 
			this.L1.AutoSize = true ;
			this.L1.Location = new System.Drawing.Point( 21 , 22 ) ;
			this.L1.Name = "L1" ;
			this.L1.Size = new System.Drawing.Size( 55 , 12 ) ;
			this.L1.TabIndex = 4 ;
			this.L1.Text = "左マージン" ;
			// 
			// N4
			// 
			this.N4.Location = new System.Drawing.Point( 106 , 93 ) ;
			this.N4.Name = "N4" ;
			this.N4.Size = new System.Drawing.Size( 45 , 19 ) ;
			this.N4.TabIndex = 3 ;
			this.N4.ValueChanged += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// N3
			// 
			this.N3.Location = new System.Drawing.Point( 106 , 68 ) ;
			this.N3.Name = "N3" ;
			this.N3.Size = new System.Drawing.Size( 45 , 19 ) ;
			this.N3.TabIndex = 2 ;
			this.N3.ValueChanged += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// N2
			// 
			this.N2.Location = new System.Drawing.Point( 106 , 43 ) ;
			this.N2.Name = "N2" ;
			this.N2.Size = new System.Drawing.Size( 45 , 19 ) ;
			this.N2.TabIndex = 1 ;
			this.N2.ValueChanged += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// N1
			// 
			this.N1.Location = new System.Drawing.Point( 106 , 18 ) ;
			this.N1.Name = "N1" ;
			this.N1.Size = new System.Drawing.Size( 45 , 19 ) ;
			this.N1.TabIndex = 0 ;
			this.N1.ValueChanged += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// G4
			// 
			this.G4.Controls.Add( this.L5 ) ;
			this.G4.Controls.Add( this.B8 ) ;
			this.G4.Location = new System.Drawing.Point( 278 , 289 ) ;
			this.G4.Name = "G4" ;
			this.G4.Size = new System.Drawing.Size( 195 , 57 ) ;
			this.G4.TabIndex = 4 ;
			this.G4.TabStop = false ;
			this.G4.Text = "フォント" ;
			// 
			// L5
			// 
			this.L5.AutoEllipsis = true ;
			this.L5.BackColor = System.Drawing.Color.White ;
			this.L5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D ;
			this.L5.Location = new System.Drawing.Point( 11 , 21 ) ;
			this.L5.Name = "L5" ;
			this.L5.Size = new System.Drawing.Size( 130 , 23 ) ;
			this.L5.TabIndex = 1 ;
			this.L5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter ;
			// 
			// B8
			// 
			this.B8.Location = new System.Drawing.Point( 146 , 22 ) ;
			this.B8.Name = "B8" ;
			this.B8.Size = new System.Drawing.Size( 40 , 23 ) ;
			this.B8.TabIndex = 0 ;
			this.B8.Text = "変更" ;
			this.B8.UseVisualStyleBackColor = true ;
			this.B8.Click += new System.EventHandler( this.OnCommandClick ) ;
			// 
			// GB1
			// 
			this.GB1.Font = new System.Drawing.Font( "MS UI Gothic" , 9F , System.Drawing.FontStyle.Bold , System.Drawing.GraphicsUnit.Point , ( ( byte ) ( 128 ) ) ) ;
			this.GB1.Location = new System.Drawing.Point( 318 , 355 ) ;
			this.GB1.Name = "GB1" ;
			this.GB1.Size = new System.Drawing.Size( 75 , 23 ) ;
			this.GB1.TabIndex = 6 ;
			this.GB1.Text = "設定" ;
			this.GB1.UseVisualStyleBackColor = true ;
			this.GB1.Click += new System.EventHandler( this.OnGoButtonClick ) ;
			// 
			// GB2
			// 
			this.GB2.DialogResult = System.Windows.Forms.DialogResult.Cancel ;
			this.GB2.Font = new System.Drawing.Font( "MS UI Gothic" , 9F , System.Drawing.FontStyle.Bold , System.Drawing.GraphicsUnit.Point , ( ( byte ) ( 128 ) ) ) ;
			this.GB2.Location = new System.Drawing.Point( 396 , 355 ) ;
			this.GB2.Name = "GB2" ;
			this.GB2.Size = new System.Drawing.Size( 75 , 23 ) ;
			this.GB2.TabIndex = 7 ;
			this.GB2.Text = "中止" ;
			this.GB2.UseVisualStyleBackColor = true ;
			// 
			// LA
			// 
			this.LA.AutoSize = true ;
			this.LA.Font = new System.Drawing.Font( "MS UI Gothic" , 9.75F , System.Drawing.FontStyle.Bold , System.Drawing.GraphicsUnit.Point , ( ( byte ) ( 128 ) ) ) ;
			this.LA.Location = new System.Drawing.Point( 15 , 13 ) ;
			this.LA.Name = "LA" ;
			this.LA.Size = new System.Drawing.Size( 97 , 13 ) ;
			this.LA.TabIndex = 8 ;
			this.LA.Text = "エディタパネル ：" ;
			// 
			// MENU
			// 
			this.MENU.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList ;
			this.MENU.FormattingEnabled = true ;
			this.MENU.Items.AddRange( new object[] {
            "正規表現" ,
            "置換テキスト" ,
            "入力テキスト" ,
            "結果テキスト" ,
            "テンプレート編集"} ) ;
			this.MENU.Location = new System.Drawing.Point( 118 , 9 ) ;
			this.MENU.Name = "MENU" ;
			this.MENU.Size = new System.Drawing.Size( 100 , 20 ) ;
			this.MENU.TabIndex = 0 ;
			this.MENU.SelectedIndexChanged += new System.EventHandler( this.OnMenuIndexChanged ) ;
			// 
			// PrefWindow
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None ;
			this.CancelButton = this.GB2 ;
			this.ClientSize = new System.Drawing.Size( 484 , 387 ) ;
			this.Controls.Add( this.MENU ) ;
			this.Controls.Add( this.LA ) ;
			this.Controls.Add( this.GB2 ) ;
			this.Controls.Add( this.GB1 ) ;
			this.Controls.Add( this.G4 ) ;
			this.Controls.Add( this.G3 ) ;
			this.Controls.Add( this.G2 ) ;
			this.Controls.Add( this.G1 ) ;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog ;
			this.MaximizeBox = false ;
			this.MinimizeBox = false ;
			this.Name = "PrefWindow" ;
			this.ShowIcon = false ;
			this.ShowInTaskbar = false ;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent ;
			this.Text = "オプション設定" ;
			this.Shown += new System.EventHandler( this.OnWindowShown ) ;
			this.G1.ResumeLayout( false ) ;
			this.G1.PerformLayout() ;
			this.G2.ResumeLayout( false ) ;
			this.G2.PerformLayout() ;
			this.G3.ResumeLayout( false ) ;
			this.G3.PerformLayout() ;
			( ( System.ComponentModel.ISupportInitialize ) ( this.N4 ) ).EndInit() ;
			( ( System.ComponentModel.ISupportInitialize ) ( this.N3 ) ).EndInit() ;
			( ( System.ComponentModel.ISupportInitialize ) ( this.N2 ) ).EndInit() ;
			( ( System.ComponentModel.ISupportInitialize ) ( this.N1 ) ).EndInit() ;
			this.G4.ResumeLayout( false ) ;
			this.ResumeLayout( false ) ;
			this.PerformLayout() ;

		}

		#endregion
		#endregion
	}
}
