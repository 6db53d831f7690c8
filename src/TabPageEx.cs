/*
 * Each instance is one tab page that hosts an analyser view for a single ProjectData and wires its
 * regex, replace, source, match-list and result editors to the main window's message, focus and
 * button handlers. Load copies the saved project into the controls. DoCommand runs the toolbar
 * commands, such as executing the regex, stepping through matches, switching the index base,
 * saving and importing. DirtySave, ControlIsDirty and EditorIsDirty compare the controls with the
 * project to decide whether to ask or to write. The rex field holds the regex from the last
 * successful Execute and is cleared by Reset; HasSelected and UpdateEditorSet use it to tell
 * whether matches are live.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;

namespace ARE {
	public class TabPageEx: TabPage {

		public ProjectData project;

		public AnalyserClass Analyser;

		MainWindow mWin;

		/// <summary>
		/// Set by Execute, possibly to null when CreateRegex fails, and set to null by Reset. Null
		/// means no match count is shown and highlights are not rebuilt.
		/// </summary>
		Regex rex;

		/// <summary>
		/// The number added to the zero-based match index when it is shown, either 0 or 1.
		/// ToggleBase flips it, and EditorIsDirty compares it with project.base_index.
		/// </summary>
		public int base_index;

		/// <summary>
		/// Handlers go to mWin when they report status or control focus, and to this tab when they
		/// depend on its own state, such as the button enabling and the error display on the result
		/// tab.
		/// </summary>
		public TabPageEx(ProjectData project, MainWindow inWin) {
			this.project = project;
			mWin = inWin;
			Text = Path.GetFileNameWithoutExtension(project.path);
			ToolTipText = project.path;
			Analyser = new AnalyserClass();
			Analyser.Dock = DockStyle.Fill;
			Controls.Add(Analyser);

			// Takes the shared tab colour index modulo the palette length before using it, so the
			// index stays in range and each new tab takes the next colour in a cycle.
			PrefTool.tabColorIndex %= PrefTool.tabColors.Length;
			BackColor = PrefTool.tabColors[PrefTool.tabColorIndex];
			PrefTool.tabColorIndex++;

			Analyser.RegexPanel.DispMessage += mWin.OnDispMessage;
			Analyser.RegexPanel.DispError	+= mWin.OnDispError;
			Analyser.RegexPanel.DispError2	+= OnDispError2;
			Analyser.RegexPanel.EnableButtons += OnEnableButtons;
			Analyser.RegexPanel.Setup();

			Analyser.RegexPanel.RegexEditor.DispMessage += mWin.OnDispMessage;
			Analyser.RegexPanel.RegexEditor.EnableFocus	+= mWin.EnableFocus;
			Analyser.RegexPanel.RegexEditor.SetAutoFocus += mWin.SetAutoFocus;
			Analyser.RegexPanel.RegexEditor.ResetAutoFocus += mWin.ResetAutoFocus;
			Analyser.RegexPanel.RegexEditor.EnableButtons += OnEnableButtons;

			Analyser.RegexPanel.ReplaceEditor.DispMessage	+= mWin.OnDispMessage;
			Analyser.RegexPanel.ReplaceEditor.EnableFocus	+= mWin.EnableFocus;
			Analyser.RegexPanel.ReplaceEditor.SetAutoFocus += mWin.SetAutoFocus;
			Analyser.RegexPanel.ReplaceEditor.ResetAutoFocus += mWin.ResetAutoFocus;
			Analyser.RegexPanel.ReplaceEditor.EnableButtons += OnEnableButtons;

			Analyser.SourceEditor.Setup();
			Analyser.SourceEditor.DispMessage	+= mWin.OnDispMessage;
			Analyser.SourceEditor.EnableFocus	+= mWin.EnableFocus;
			Analyser.SourceEditor.SetAutoFocus	+= mWin.SetAutoFocus;
			Analyser.SourceEditor.ResetAutoFocus += mWin.ResetAutoFocus;
			Analyser.SourceEditor.EnableButtons += OnEnableButtons;
			Analyser.SourceEditor.DispSelection += mWin.OnDispSelection;

			Analyser.MatchList.Setup(project);
			Analyser.MatchList.DispMessage	+= mWin.OnDispMessage;
			Analyser.MatchList.EnableFocus	+= mWin.EnableFocus;
			Analyser.MatchList.SetAutoFocus	+= mWin.SetAutoFocus;
			Analyser.MatchList.EnableButtons += OnEnableButtons;
			// Jumps from a match-list entry to the source tab (TC2 index 0) and selects that
			// match's character span there.
			Analyser.MatchList.SelectAndScroll += (int begin, int end) => {
				Analyser.TC2.SelectedIndex = 0;
				Analyser.SourceEditor.SelectAndScroll(begin, end);
			};
			// Jumps to the result tab (TC2 index 2) and moves its selection to the given match
			// index.
			Analyser.MatchList.SelectAndScroll2 += (int index) => {
				Analyser.TC2.SelectedIndex = 2;
				Analyser.ResultEditor.MoveSelection(index);
			};

			Analyser.ResultEditor.Setup();
			Analyser.ResultEditor.DispMessage	+= mWin.OnDispMessage;
			Analyser.ResultEditor.EnableFocus	+= mWin.EnableFocus;
			Analyser.ResultEditor.SetAutoFocus	+= mWin.SetAutoFocus;
			Analyser.ResultEditor.ResetAutoFocus += mWin.ResetAutoFocus;
			Analyser.ResultEditor.EnableButtons += OnEnableButtons;

			// Both tab controls share one handler, which looks at the sender to decide which
			// editor gets focus.
			Analyser.RegexPanel.TC1.SelectedIndexChanged += OnTabSelectedIndexChanged;
			Analyser.TC2.SelectedIndexChanged += OnTabSelectedIndexChanged;

			Analyser.RegexPanel.RegexEditor.ImeMode = ImeMode.Off;
			Analyser.RegexPanel.ReplaceEditor.ImeMode = ImeMode.Off;
			Analyser.SourceEditor.ImeMode = ImeMode.Off;
			Analyser.ResultEditor.ImeMode = ImeMode.Off;

			base_index = project.base_index;
			rex = null;
		}

		/// <summary>
		/// Must run after construction; it pushes the saved texts, wrap modes and options into the
		/// controls. The splitter distance never falls below PrefTool.splitter.
		/// </summary>
		public void Load() {
			Analyser.Splitter.SplitterDistance = Math.Max(project.splitter, PrefTool.splitter);
			Analyser.RegexPanel.Highlight = project.highlight;
			Analyser.RegexPanel.Options = project.regex_options;
			Analyser.RegexPanel.RegexEditor.SetText(project.txt_regex, project.wrap_regex);
			Analyser.RegexPanel.ReplaceEditor.SetText(project.txt_replace, project.wrap_replace);
			Analyser.SourceEditor.SetText(project.txt_source, project.wrap_source);
			Analyser.ResultEditor.SetText(Constants.NLSPC, project.wrap_result);

			Analyser.SourceEditor.DoDispSelection();
			mWin.BaseButton.Text = $"{base_index}";
			// Sets each tab index away and back so that SelectedIndexChanged fires even when the
			// index is already 0, which runs the focus handler and leaves the regex editor and the
			// source editor focused.
			Analyser.RegexPanel.TC1.SelectedIndex = 1;
			Analyser.RegexPanel.TC1.SelectedIndex = 0;
			Analyser.TC2.SelectedIndex = 2;
			Analyser.TC2.SelectedIndex = 0;
		}

		/// <summary>
		/// Refreshes the main window's count, selection and button state when this tab becomes the
		/// selected one. With no live regex the count is sent as -1 and 0.
		/// </summary>
		public void HasSelected() {
			if (rex != null) {
				mWin.OnDispCount(project.matches_index + base_index, project.matches_count);
			} else {
				mWin.OnDispCount(-1, 0);
			}
			Analyser.SourceEditor.DoDispSelection();
			mWin.BaseButton.Text = $"{base_index}";
			OnEnableButtons();
		}

		/// <summary>
		/// Returns false only when the user cancels, or when Yes was chosen but the editors are
		/// still dirty afterwards (for example, the Save As dialog was closed without a path).
		/// </summary>
		public bool DirtySave() {
			// Writes only the layout settings (the ControlIsDirty fields) into the project before
			// saving it, and only when the project file already exists on disk. Edited texts are
			// not copied here.
			Action cOk = () => {
				if (File.Exists(project.path)) {
					CopyControlToProjectData();
					PrefTool.SavaProjectData(project);
				}
			};
			bool bOk = true;
			if (EditorIsDirty) {
				((TabControlEx)Parent).SelectedTab = this;
				switch (PrefTool.ShowMessageBox(Parent.FindForm(), Path.GetFileName(project.path))) {
				case DialogResult.Yes:
					DoCommand(CommandType.Save);
					// A save that leaves edits behind is treated like Cancel.
					if (EditorIsDirty) goto case DialogResult.Cancel;
					break;
				case DialogResult.No:
					if (ControlIsDirty) cOk.Invoke();
					break;
				case DialogResult.Cancel:
					mWin.OnDispCancel();
					bOk = false;
					break;
				}
			} else if (ControlIsDirty) {
				cOk.Invoke();
			}
			return bOk;
		}

		/// <summary>
		/// True when layout state differs from the project: an older data version, the splitter,
		/// the column widths or order, the colour flag, or any editor wrap mode.
		/// </summary>
		bool ControlIsDirty {
			get {
				// Walks the live column collection and indexes the project's arrays by the same
				// position, so those arrays must be at least as long as the column count.
				Func<ListView.ColumnHeaderCollection, int[], int[], bool> cCol = (_columns, _widths, _displayIndexes) => {
					for (int i = 0; i < _columns.Count; i++) {
						if (_columns[i].Width != _widths[i]) return true;
						if (_columns[i].DisplayIndex != _displayIndexes[i]) return true;
					}
					return false;
				};
				// A project whose version string sorts before Constants.dataVER always counts as
				// dirty, so loading old data leads to a rewrite with the current version.
				return string.Compare(project.version, Constants.dataVER) < 0
						  || Analyser.Splitter.SplitterDistance != project.splitter
						  || cCol.Invoke(Analyser.MatchList.Columns, project.list_columns, project.list_orders)
						  || project.enable_color != Analyser.MatchList.enable_color
						  || project.wrap_regex != Analyser.RegexPanel.RegexEditor.WrapMode
						  || project.wrap_replace != Analyser.RegexPanel.ReplaceEditor.WrapMode
						  || project.wrap_source != Analyser.SourceEditor.WrapMode
						  || project.wrap_result != Analyser.ResultEditor.WrapMode;
			}
		}

		/// <summary>
		/// True when content differs from the project: the explicit dirty flag, the base, the
		/// highlight flag, any regex option, or the document of the regex, replace or source
		/// editor. The result editor is not checked.
		/// </summary>
		public bool EditorIsDirty {
			get {
				Func<bool[], bool[], bool> cOpt = (_new, _old) => {
					for (int i = 0; i < _new.Length; i++) {
						if (_new[i] != _old[i]) return true;
					}
					return false;
				};
				return project.dirty
					  || base_index != project.base_index
					  || project.highlight != Analyser.RegexPanel.Highlight
					  || cOpt.Invoke(Analyser.RegexPanel.Options, project.regex_options)
					  || Analyser.RegexPanel.RegexEditor.Document.IsDirty
					  || Analyser.RegexPanel.ReplaceEditor.Document.IsDirty
					  || Analyser.SourceEditor.Document.IsDirty;
			}
		}

		/// <summary>
		/// Copies the layout fields that ControlIsDirty compares and stamps the current data
		/// version. It is public so the caller can fill another ProjectData object.
		/// </summary>
		public void CopyControlToProjectData(ProjectData inProject) {
			inProject.version = Constants.dataVER;
			inProject.splitter = Analyser.Splitter.SplitterDistance;
			for (int i = 0; i < Analyser.MatchList.Columns.Count; i++) {
				inProject.list_columns[i] = Analyser.MatchList.Columns[i].Width;
				inProject.list_orders[i] = Analyser.MatchList.Columns[i].DisplayIndex;
			}
			inProject.enable_color = Analyser.MatchList.enable_color;
			inProject.wrap_regex = Analyser.RegexPanel.RegexEditor.WrapMode;
			inProject.wrap_replace = Analyser.RegexPanel.ReplaceEditor.WrapMode;
			inProject.wrap_source = Analyser.SourceEditor.WrapMode;
			inProject.wrap_result = Analyser.ResultEditor.WrapMode;
		}

		void CopyControlToProjectData() {
			CopyControlToProjectData(project);
		}

		/// <summary>
		/// Copies the content fields that EditorIsDirty compares, apart from the document dirty
		/// flags. Save resets those by calling ClearHistorys.
		/// </summary>
		public void CopyEditorToProjectData(ProjectData inProject) {
			inProject.base_index = base_index;
			inProject.highlight = Analyser.RegexPanel.Highlight;
			inProject.regex_options = Analyser.RegexPanel.Options;
			inProject.txt_regex = Analyser.RegexPanel.RegexEditor.Text;
			inProject.txt_replace = Analyser.RegexPanel.ReplaceEditor.Text;
			inProject.txt_source = Analyser.SourceEditor.Text;
		}

		void CopyEditorToProjectData() {
			CopyEditorToProjectData(project);
		}

		void ClearHistorys() {
			Analyser.RegexPanel.RegexEditor.ClearHistory();
			Analyser.RegexPanel.ReplaceEditor.ClearHistory();
			Analyser.SourceEditor.ClearHistory();
			Analyser.ResultEditor.ClearHistory();
		}

		/// <summary>
		/// Sends focus to the editor behind the newly selected page. TC2 pages 0, 1 and 2 are
		/// source, match list and result; TC1 pages 0 and 1 are regex and replace.
		/// </summary>
		void OnTabSelectedIndexChanged(object sender, EventArgs e) {
			if ((Control)sender == Analyser.TC2) {
				switch (Analyser.TC2.SelectedIndex) {
				case 0:
					Analyser.SourceEditor.Focus();
					break;
				case 1:
					Analyser.MatchList.Focus();
					break;
				case 2:
					Analyser.ResultEditor.Focus();
					break;
				}
			} else {
				switch (Analyser.RegexPanel.TC1.SelectedIndex) {
				case 0:
					Analyser.RegexPanel.RegexEditor.Focus();
					break;
				case 1:
					Analyser.RegexPanel.ReplaceEditor.Focus();
					break;
				}
			}
		}

		/// <summary>
		/// Recomputes which command bar items are enabled. Execute and SaveAs need both a regex and
		/// source text. Reset, FindNext, FindPrev and ToggleBase need at least one match. Export
		/// needs result text.
		/// </summary>
		void OnEnableButtons() {
			bool m = Analyser.RegexPanel.RegexEditor.TextLength > 0 && Analyser.SourceEditor.TextLength > 0;
			bool l = project.matches_count > 0;
			// A project whose path equals Constants.FNAME never enables Save, because Save sends
			// that path to SaveAs.
			bool s = EditorIsDirty && project.path != Constants.FNAME;
			bool r = Analyser.ResultEditor.TextLength > 0;
			foreach (ToolStripItem i in mWin.CommandBar.Items) {
				// Items without a Tag are skipped, and tagged items whose command is not listed
				// keep their current Enabled state.
				if (i.Tag is null) continue;
				switch ((CommandType)i.Tag) {
				case CommandType.Execute:
					i.Enabled = m;
					break;
				case CommandType.Reset:
				case CommandType.FindNext:
				case CommandType.FindPrev:
				case CommandType.ToggleBase:
					i.Enabled = l;
					break;
				case CommandType.Save:
					i.Enabled = s;
					break;
				case CommandType.SaveAs:
					i.Enabled = m;
					break;
				case CommandType.Export:
					i.Enabled = r;
					break;
				}
			}
		}

		void OnDispError2(string title, string msg) {
			Analyser.TC2.SelectedIndex = 2;
			Analyser.ResultEditor.SetError(title, msg);
		}

		/// <summary>
		/// Shows the command title first. The final OnEnableButtons runs after every case,
		/// including the ones reached through goto.
		/// </summary>
		public void DoCommand(CommandType inType) {
			mWin.OnDispMessage(Constants.GetTitle(inType));
			string path;
			switch (inType) {
			case CommandType.Execute:
				// When CreateRegex returns null, rex becomes null and nothing more happens.
				// Exceptions from matching are shown as an error on the result tab.
				if ((rex = Analyser.RegexPanel.CreateRegex()) != null) {
					try {
						MatchCollection mc = rex.Matches(Analyser.SourceEditor.Text);
						if (mc != null && mc.Count > 0) {
							project.matches_count = mc.Count;
							// Resets the index to -1 before falling into FindNext, so the stepping
							// code starts from before the first match.
							project.matches_index = -1;
							Analyser.SourceEditor.SetHighlight(mc);
							Analyser.SourceEditor.Refresh();
							Analyser.MatchList.SetListItems(rex, mc);
							Analyser.ResultEditor.SetText(rex, Analyser.SourceEditor.Text, Analyser.RegexPanel.ReplaceEditor.Text);
							Win32api.SoundSuccess();
							// Changes inType so that FindNext receives FindNext rather than
							// Execute.
							inType = CommandType.FindNext;
							Analyser.TC2.SelectedIndex = 0;
							goto case CommandType.FindNext;
						} 
						OnDispError2("検索エラー", "ひとつも検索一致しません");
					} catch (Exception ex) {
						OnDispError2("正規表現エラー", ex.Message);
					}
				}
				break;
			case CommandType.Reset:
				Analyser.SourceEditor.ResetHighlight();
				Analyser.SourceEditor.Refresh();
				Analyser.MatchList.ClearList();
				Analyser.ResultEditor.ClearText();
				project.matches_count = 0;
				mWin.OnDispCount(-1, 0);
				OnEnableButtons();
				Win32api.SoundSuccess();
				rex = null;
				break;
			case CommandType.FindNext:
				// inType is passed through as is, so when this case is reached from FindPrev,
				// NextMatch receives FindPrev.
				project.NextMatch(inType);
				Analyser.SourceEditor.MoveSelection(project.matches_index);
				Analyser.MatchList.MoveSelection(project.matches_index);
				Analyser.ResultEditor.MoveSelection(project.matches_index);
				mWin.OnDispCount(project.matches_index + base_index, project.matches_count);
				break;
			case CommandType.FindPrev:
				goto case CommandType.FindNext;
			case CommandType.ToggleBase:
				// Keeps the match list's base and this tab's base equal. For example, with
				// matches_index 2, the count reads 2 under base 0 and 3 under base 1.
				Analyser.MatchList.base_index = base_index = base_index != 0 ? 0 : 1;
				mWin.BaseButton.Text = $"{base_index}";
				if (project.matches_count > 0) {
					mWin.OnDispCount(project.matches_index + base_index, project.matches_count);
					Analyser.MatchList.ChangeBase();
				}
				break;
			case CommandType.Save:
				// Projects still at the Constants.FNAME path are sent to the file dialog instead
				// of being written.
				if (project.path == Constants.FNAME) goto case CommandType.SaveAs;
				CopyControlToProjectData();
				CopyEditorToProjectData();
				PrefTool.SavaProjectData(project);
				ClearHistorys();
				project.dirty = false;
				break;
			case CommandType.SaveAs:
				// SaveAs and Rename share this loop, and inType tells them apart. A null path from
				// the dialog ends the loop and is reported as a cancel.
				while ((path = FileTool.MySaveFileDialog(inType, project.path, Constants.FILTER2, 1)) != null) {
					// Rename moves the existing file and will not overwrite. When the target
					// exists, it sounds an error and reopens the dialog.
					if (inType == CommandType.Rename) {
						if (File.Exists(path)) {
							Win32api.SoundError();
							continue;
						}
						File.Move(project.path, path);
					}
					project.path = path;
					mWin.DispTitle(Text = Path.GetFileNameWithoutExtension(path));
					ToolTipText = path;
					if (inType == CommandType.Rename) break;
					// After Save As has set the new path, Save writes the project there and clears
					// the undo history and the dirty flag.
					goto case CommandType.Save;
				}
				if (path == null) {
					mWin.OnDispCancel();
				}
				break;
			case CommandType.Rename:
				goto case CommandType.SaveAs;
			case CommandType.Import:
				if ((path = FileTool.MyOpenFileDialog(Constants.FILTER1)) != null) {
					ImportFile(path);
				} else {
					mWin.OnDispCancel();
				}
				break;
			case CommandType.Export:
				if ((path = FileTool.MySaveFileDialog(inType, "結果.txt", Constants.FILTER1, 2)) != null) {
					FileTool.Save(path, Analyser.ResultEditor.Text);
					mWin.OnDispMessage("「" + Path.GetFileName(path) + "」をエクスポートしました");
				} else {
					mWin.OnDispCancel();
				}
				break;
			}
			OnEnableButtons();
		}

		/// <summary>
		/// Loads a file into the source editor only; it does not touch the project's saved text
		/// until the next save. When the load returns null, an error is shown.
		/// </summary>
		void ImportFile(string inPath) {
			string s;
			int enco;
			if ((s = FileTool.Load(inPath, out enco)) != null) {
				Analyser.SourceEditor.Text = s;
				Analyser.TC2.SelectedIndex = 0;
				// The encoding code returned by FileTool.Load is used directly as an index into
				// this name table, so it must be between 0 and 8.
				string[] encoName = { "UTF-8", "UTF-8N", "UTF-16LE", "UTF-16BE", "UTF-32LE", "UTF-32BE", "Shift-JIS", "JIS", "EUC" };
				mWin.OnDispMessage("「" + Path.GetFileName(inPath) + "」をインポートしました\u3000(エンコード：" + encoName[enco] + ")");
			} else {
				mWin.OnDispError("インポートに失敗しました");
			}
		}

		/// <summary>
		/// Reapplies editor settings only for the editor sets flagged as edited. When edited is
		/// true and matches exist, it reruns the last regex to rebuild the source highlights.
		/// </summary>
		public void UpdateEditorSet(bool edited) {
			if (PrefTool.es_regex.edited) {
				Analyser.RegexPanel.RegexEditor.SetupEditor(PrefTool.es_regex);
				if (Analyser.RegexPanel.Highlight) Analyser.RegexPanel.SetRegexEditorHighlighter();
			}
			if (PrefTool.es_replace.edited) { 
				Analyser.RegexPanel.ReplaceEditor.SetupEditor(PrefTool.es_replace);
				if (Analyser.RegexPanel.Highlight) Analyser.RegexPanel.SetReplaceEditorHighlighter();
			}
			if (PrefTool.es_source.edited) { 
				Analyser.SourceEditor.SetupEditor(PrefTool.es_source);
				if (Analyser.MatchList.enable_color && project.matches_count > 0) Analyser.MatchList.SetColor();
			}
			if (PrefTool.es_result.edited) Analyser.ResultEditor.SetupEditor(PrefTool.es_result);
			// Needs both the match count and a live regex. After a Reset, rex is null and nothing
			// is re-highlighted.
			if (edited && project.matches_count > 0) {
				if (rex != null) {
					try {
						MatchCollection mc = rex.Matches(Analyser.SourceEditor.Text);
						if (mc != null && mc.Count > 0) {
							Analyser.SourceEditor.SetHighlight(mc);
							Analyser.SourceEditor.Refresh();
						}
					} catch (Exception ex) {
						OnDispError2("正規表現エラー", ex.Message);
					}
				}
			}
		}
	}
}
