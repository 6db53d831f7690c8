/*
 * Highlights regex matches in an Azuki-based editor, keeps each match's range so MoveSelection can
 * jump to it by index, and reports every selection change through DispSelection as a start and a
 * length. Setup must run first to wire the preferences and the selection event.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Sgry.Azuki;

namespace ARE {
	public class SourceEditorClass : AzukiEx {
		public event DispSelectionEventHandler	DispSelection;

		private List<Range>	ranges;

		public SourceEditorClass() : base() {
			ranges= new List<Range>();
		}
		public void Setup() {
			SetupEditor(PrefTool.es_source);
			SetupMenuAndEvent(false);
			Document.SelectionChanged+= OnSelectionChanged;
		}
		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
			DoDispSelection();
		}
		public void SetHighlight(MatchCollection matches) {
			ranges.Clear();
			ResetHighlight();
			int	max= PrefTool.es_source.marks.Count - 1;
			Group	group;
			Capture	capture;
			foreach (Match m in matches) {
				ranges.Add(new Range(m.Index, m.Length));
				SetHighlight(m.Index, m.Length, (CharClass)Constants.BCC);
				// Groups are coloured only with at least two marks. Classes cycle through max
				// entries: with max 3, group 4 gets BCC+1 like group 1.
				if (max > 0 && m.Groups.Count > 1) {
					for (int i=1; i<m.Groups.Count; i++) {
						group= m.Groups[i];
						for (int j=0; j<group.Captures.Count; j++) {
							capture= group.Captures[j];
							SetHighlight(capture.Index, capture.Length, (CharClass)(byte)(Constants.BCC + 1 + (i-1)%max));
						}
					}
				}
			}
		}
		public void ResetHighlight() {
			if (TextLength > 0) {
				// Resets every character to class 0 and moves the caret to the start.
				SetHighlight(0, TextLength, (CharClass)0x00);
				Document.SetSelection(0, 0);
			}
		}

		public void MoveSelection(int index) {
			if (0 <= index && index < ranges.Count)
				SelectAndScroll(ranges[index].begin, ranges[index].end);
		}

		public void DoDispSelection() {
			int	begin, end;
			Document.GetSelection(out begin, out end);
			// Sends the start and length; with no subscriber, nothing is sent.
			if (DispSelection != null)
				DispSelection(begin, end - begin);
		}
	}
}
