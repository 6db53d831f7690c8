/*
 * Main form of a tabbed editor in which each tab holds one project loaded from an .ARD file. It
 * builds a command toolbar and maps keyboard shortcuts. Commands that act on one tab go to the
 * selected TabPageEx, and commands that act on the set of tabs go to this form's DoCommand.
 * Projects are opened from drag and drop, from WM_COPYDATA messages, from the open dialog and from
 * the paths saved in PrefTool. Closing the window takes two passes: the first close is cancelled
 * while FinishAllTabs saves and records the tabs, and only the second close stores the window
 * preferences.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace ARE {
	public class MainWindow : System.Windows.Forms.Form {

		/// <summary>
		/// Another process can hand over paths with this message; WndProc turns the payload into
		/// strings with Win32api.ReceiveCommandArg and opens them as projects.
		/// </summary>
		private const int WM_COPYDATA = 0x004A;
		/// <summary>
		/// ProcessCmdKey maps shortcuts only for key-down messages, so all other messages go
		/// straight to the base handler.
		/// </summary>
		private const int WM_KEYDOWN = 0x0100;

		public ToolStrip			CommandBar;
		public ToolStripButton		BaseButton;
		private ImageList			IconList;
		private StatusStrip			CommandStatus;
		private ToolStripContainer	TSC;
		private ToolStripStatusLabel	SL1;
		private ToolStripStatusLabel	SL4;
		private ToolStripStatusLabel	SL5;
		private ToolStripStatusLabel	SL6;
		/// <summary>
		/// This first holds the SaveAs split button and is then reassigned to the close-tabs split
		/// button, which is the button OnEnableCloseTabsButton walks.
		/// </summary>
		private ToolStripSplitButton	CloseTabsButton;
		private ToolStripStatusLabel	SL7;
		private ToolStripStatusLabel	SL2;
		private ToolStripStatusLabel	SL3;
		/// <summary>
		/// Holds one TabPageEx per open project; CurrentTabPage and other code cast its pages to
		/// that type.
		/// </summary>
		private TabControlEx		TC0;

		private System.ComponentModel.IContainer	components = null;

		/// <summary>
		/// These hold the last shown values, so UpdateKeyboardStat rewrites a status label only
		/// when its value changes.
		/// </summary>
		private ImeMode				prev_ime;
		private bool				prev_ins;
		private bool				prev_caps;
		private bool				prev_num;

		/// <summary>
		/// EnableFocus returns this only while this form is the active form.
		/// </summary>
		private bool				autoFocus;
		/// <summary>
		/// Stays true until FinishAllTabs has saved every tab; while it is true, OnClosing cancels
		/// each close request.
		/// </summary>
		private bool				inhibitClose;
		/// <summary>
		/// Set during bulk tab adds and removes so that TC0_SelectedIndexChanged ignores the
		/// selection changes those cause.
		/// </summary>
		private bool				blockEvent;

		public MainWindow() {
			InitializeComponent();

			ToolStripManager.VisualStylesEnabled = PrefTool.ts_vstyle;

			// Items wired to click1 act on the selected tab, and items wired to click2 act on the
			// window as a whole (create, duplicate, open, options, close tabs).
			EventHandler click1 = new EventHandler( this.OnCommandClick1 );
			EventHandler click2 = new EventHandler( this.OnCommandClick2 );

			CommandBar = new ToolStrip();
			CommandBar.Stretch = true;
			CommandBar.Font = new Font( CommandBar.Font.FontFamily ,10.0f ,FontStyle.Bold );
			CommandBar.ImageScalingSize = IconList.ImageSize;
			CommandBar.ImageList = IconList;
			{
				ToolStripItemCollection items = CommandBar.Items;
			items.Add( ToolStripTool.NewToolStripButton( CommandType.Execute	,IconType.Execute	,click1 ) );
			items.Add( ToolStripTool.NewToolStripButton( CommandType.Reset		,IconType.Reset		,click1 ) );
			items.Add( ToolStripTool.NewSeparator() );
			items.Add( ToolStripTool.NewToolStripButton( CommandType.FindNext	,IconType.Next		,click1 ) );
			items.Add( ToolStripTool.NewToolStripButton( CommandType.FindPrev	,IconType.Prev		,click1 ) );
			items.Add( ToolStripTool.NewSeparator() );
			// This button carries a text label rather than an icon, and the next line gives it a
			// larger font.
			items.Add( BaseButton = ToolStripTool.NewToolStripButton( CommandType.ToggleBase	,"みく"		,click1 ) );
				BaseButton.Font = new Font( CommandBar.Font.FontFamily ,16.0f ,FontStyle.Bold );
			items.Add( ToolStripTool.NewSeparator() );
			items.Add( ToolStripTool.NewToolStripButton( CommandType.Create		,IconType.Create	,click2 ) );
			items.Add( ToolStripTool.NewToolStripButton( CommandType.Duplicate	,IconType.Duplicate	,click2 ) );
			items.Add( ToolStripTool.NewToolStripButton( CommandType.Open		,IconType.Load		,click2 ) );
			items.Add( ToolStripTool.NewToolStripButton( CommandType.Save		,IconType.Save		,click1 ) );
			// Its menu also holds Rename; ProcessCmdKey handles the same shortcuts shown on these
			// menu items.
			items.Add( CloseTabsButton = ToolStripTool.NewToolStripSplitButton( CommandType.SaveAs	,IconType.SaveAs	,click1 ,new ToolStripItem[]{	// S-^S
			                            			ToolStripTool.NewMenuItem( CommandType.SaveAs	,(Keys.S | Keys.Shift | Keys.Control)	,click1 ),
							                   		ToolStripTool.NewMenuItem( CommandType.Rename	,Keys.F2							,click1 ),
			            } ) );
			items.Add( ToolStripTool.NewToolStripButton( CommandType.Import		,IconType.Import	,click1 ) );
			items.Add( ToolStripTool.NewToolStripButton( CommandType.Export		,IconType.Export	,click1 ) );
			items.Add( ToolStripTool.NewSeparator() );
			items.Add( ToolStripTool.NewToolStripButton( CommandType.Option		,IconType.Option	,click2 ) );
				ToolStripItemCollection items2 = items;
				// The close-tabs split button replaces the SaveAs reference in CloseTabsButton and
				// is placed at the right end of the bar.
				CloseTabsButton = ToolStripTool.NewToolStripSplitButton( CommandType.CloseAll ,IconType.CloseTabs ,click2 ,new ToolStripItem[]{		// ^T
								ToolStripTool.NewMenuItem( CommandType.CloseAll		,Keys.T | Keys.Control					,click2 ),
								ToolStripTool.NewSeparator(),
								ToolStripTool.NewMenuItem( CommandType.CloseOther	,(Keys.T | Keys.Control | Keys.Alt)		,click2 ),	// ALT + ^T	
								ToolStripTool.NewMenuItem( CommandType.CloseLeft	,(Keys.L | Keys.Control | Keys.Alt)		,click2 ),	// ALT + ^L
								ToolStripTool.NewMenuItem( CommandType.CloseRight	,(Keys.R | Keys.Control | Keys.Alt)		,click2 ),	// ALT + ^R
				} );
				items2.Add( CloseTabsButton );
			}
			CloseTabsButton.Alignment = ToolStripItemAlignment.Right;

			// Files dropped on the tab strip are opened the same way as files dropped on the form.
			TC0.OnDragDrop2 += new DragEventHandler( this.OnDragDrop );

			this.ImeMode = ImeMode.Off;
			// Passing true makes the method write every keyboard status label once, whatever the
			// previous values hold.
			UpdateKeyboardStat( true );
			Application.Idle += new System.EventHandler( this.OnApplicationIdle );

			this.SetAutoFocus();

			// Arms the two-pass close, so the first close request goes through FinishAllTabs.
			this.inhibitClose = true;
			this.blockEvent = false;
		}

		/// <summary>
		/// Returns null when no tab is selected.
		/// </summary>
		private TabPageEx CurrentTabPage {
			get {
				return TC0.SelectedTab != null ?(TabPageEx)TC0.SelectedTab : null;
			}
		}

		/// <summary>
		/// The handler tells the page it was selected, arms auto focus again, and refreshes the
		/// title, the status message and the enabled state of the close menu. OnLoad also calls it
		/// directly with a null sender.
		/// </summary>
		private void TC0_SelectedIndexChanged( object sender ,EventArgs e ) {
			if (!blockEvent && CurrentTabPage != null) {
				CurrentTabPage.HasSelected();
				SetAutoFocus();
				DispTitle( CurrentTabPage.Text );
				OnDispMessage( "「" + CurrentTabPage.Text + "」タブを選択しました" );
				OnEnableCloseTabsButton();
			}
		}

		public bool EnableFocus() {
			return autoFocus && this == Form.ActiveForm;
		}
		
		public void SetAutoFocus() {
			autoFocus = true;
		}

		public void ResetAutoFocus() {
			autoFocus = false;
		}

		/// <summary>
		/// The IME mode is read from whichever of the selected tab's four editors has focus, and
		/// from the form itself otherwise. Modes that are not listed in the switch leave SL4
		/// unchanged.
		/// </summary>
		private void UpdateKeyboardStat( bool init ) {
			ImeMode current_ime = this.ImeMode;
			
			if (TC0.TabPages.Count > 0 && TC0.SelectedTab != null) {
				TabPageEx TE = (TabPageEx)TC0.SelectedTab;
				if (TE.Analyser.RegexPanel.RegexEditor.Focused ) {
					current_ime = TE.Analyser.RegexPanel.RegexEditor.ImeMode;
				}
				else if (TE.Analyser.RegexPanel.ReplaceEditor.Focused ) {
					current_ime = TE.Analyser.RegexPanel.ReplaceEditor.ImeMode;
				}
				else if (TE.Analyser.SourceEditor.Focused ) {
					current_ime = TE.Analyser.SourceEditor.ImeMode;
				}
				else if (TE.Analyser.ResultEditor.Focused ) {
					current_ime = TE.Analyser.ResultEditor.ImeMode;
				}
			}
			// For example, moving focus from an editor in Hiragana mode to one whose mode is Off
			// makes the modes differ, so the form's mode becomes Off and SL4 is rewritten.
			if (init || prev_ime != current_ime) {
				prev_ime  = current_ime;
				this.ImeMode = prev_ime;
			switch( prev_ime )
			{
				case ImeMode.Hiragana:	SL4.Text = "あ";	break;
				case ImeMode.Katakana:	SL4.Text = "ア";	break;
				case ImeMode.AlphaFull:	SL4.Text = "Ａ";	break;
				case ImeMode.KatakanaHalf:	SL4.Text = "_ｱ";	break;
				case ImeMode.Alpha:		SL4.Text = "_A";		break;
				case ImeMode.Off	:	SL4.Text = "A";			break;
			}
			}

			// Insert, Caps Lock and Num Lock are polled the same way, on change only; the Insert
			// label shows overwrite while the key is toggled on.
			// Mono polls only Caps Lock, Num Lock and Scroll Lock and throws for Insert, which then
			// reads as off.
			bool ins = false; try { ins = Control.IsKeyLocked( Keys.Insert ); } catch (NotSupportedException) {}
			if (init || prev_ins != ins) { prev_ins  = ins;  SL5.Text = prev_ins ? "上書" : "挿入"; }
			// The Caps Lock and Num Lock labels keep fixed text and are only shown or hidden.
			if (init || prev_caps != Control.IsKeyLocked( Keys.Capital )) { prev_caps = Control.IsKeyLocked( Keys.Capital );  SL6.Visible = prev_caps; }
			if (init || prev_num != Control.IsKeyLocked( Keys.NumLock  )) { prev_num  = Control.IsKeyLocked( Keys.NumLock  );  SL7.Visible = prev_num;  }
		}

		/// <summary>
		/// The message is still passed to the base handler after the paths are opened.
		/// </summary>
		protected override void WndProc( ref Message m ) {
			if (m.Msg == WM_COPYDATA) {
				string[] args = Win32api.ReceiveCommandArg( m.LParam );
				if (args != null && args.Length!=0) OpenProjects( args );
			}
			base.WndProc( ref m);
		}

		/// <summary>
		/// Tab and Shift+Tab break out of the switch so the base handler keeps focus navigation.
		/// Returning true marks a key as handled so the focused control never receives it.
		/// </summary>
		protected override bool ProcessCmdKey( ref Message msg ,Keys keyData ) {
			if (msg.Msg == WM_KEYDOWN) {switch( keyData ){
				case Keys.Tab	:
				case (Keys.Tab|Keys.Shift):
					break;

				case Keys.F6:
					CurrentTabPage.DoCommand( CommandType.Execute ); return true;
				case Keys.F7:
					CurrentTabPage.DoCommand( CommandType.Reset ); return true;

				case (Keys.Oemcomma|Keys.Control):
					CurrentTabPage.DoCommand( CommandType.FindPrev ); return true;
				case (Keys.OemPeriod|Keys.Control):
					CurrentTabPage.DoCommand( CommandType.FindNext ); return true;

				case (Keys.B|Keys.Control):
					CurrentTabPage.DoCommand( CommandType.ToggleBase   ); return true;
				case (Keys.N|Keys.Control):
					DoCommand( CommandType.Create   ); return true;
				case (Keys.D|Keys.Control):
					DoCommand( CommandType.Duplicate   ); return true;
				case (Keys.O|Keys.Control):
					DoCommand( CommandType.Open   ); return true;
				case (Keys.S|Keys.Control):
					CurrentTabPage.DoCommand( CommandType.Save   ); return true;
				case (Keys.S|Keys.Shift|Keys.Control):
					CurrentTabPage.DoCommand( CommandType.SaveAs   ); return true;
				case Keys.F2:
					CurrentTabPage.DoCommand( CommandType.Rename   ); return true;
				case (Keys.I|Keys.Control):
					CurrentTabPage.DoCommand( CommandType.Import   ); return true;
				case (Keys.E|Keys.Control):
					CurrentTabPage.DoCommand( CommandType.Export   ); return true;
				case Keys.F1:
					DoCommand( CommandType.Option   ); return true;

				case (Keys.T|Keys.Control):
					DoCommand( CommandType.CloseAll    ); return true;
				case (Keys.T|Keys.Control|Keys.Alt):
					DoCommand( CommandType.CloseOther  ); return true;
				case (Keys.L|Keys.Control|Keys.Alt):
					DoCommand( CommandType.CloseLeft   ); return true;
				case (Keys.R|Keys.Control|Keys.Alt):
					DoCommand( CommandType.CloseRight  ); return true;
			} }
			return base.ProcessCmdKey( ref msg ,keyData );
		}
		private void OnApplicationIdle( object sender ,EventArgs e ) {
			UpdateKeyboardStat( false );
		}

		/// <summary>
		/// An unknown dock letter leaves the bar outside every panel. Adding the bar to a panel
		/// fires OnToolBarAdded, which writes that panel's letter back to PrefTool.
		/// </summary>
		protected override void OnLoad( EventArgs e ) {
			Location = PrefTool.win_pos;
			Size     = PrefTool.win_size;
			
			switch( PrefTool.ts_dock ) {
			case "T":	TSC.TopToolStripPanel  .Controls.Add( CommandBar );	break;
			case "B":	TSC.BottomToolStripPanel.Controls.Add( CommandBar );	break;
			case "L":	TSC.LeftToolStripPanel .Controls.Add( CommandBar );	break;
			case "R":	TSC.RightToolStripPanel.Controls.Add( CommandBar );	break;
			}
			CommandBar.Location = PrefTool.ts_location;

			if (PrefTool.project_paths.Count > 0) OpenProjects( PrefTool.project_paths.ToArray() );
			// If nothing could be reopened, an empty project is opened so at least one tab exists.
			if (TC0.TabPages.Count == 0) OpenProject( new ProjectData() );

			// The handler is attached only after the opens above, so those opens do not run it.
			// The saved tab is selected only when every saved path reopened and that tab is not
			// the last one. OpenProjects has already selected the last tab, so that case, like
			// every other, calls the handler directly. For example, with 3 tabs and a saved index
			// of 1, index 1 is selected.
			TC0.SelectedIndexChanged += new System.EventHandler(this.TC0_SelectedIndexChanged);
			if (PrefTool.project_paths.Count == TC0.TabPages.Count && TC0.TabPages.Count > 1 && PrefTool.project_selected < TC0.TabPages.Count-1) {
				TC0.SelectedIndex = PrefTool.project_selected;
			}
			else {
				TC0_SelectedIndexChanged( null,EventArgs.Empty );
			}
			
			TC0.Multiline = PrefTool.multiline;
		}

		/// <summary>
		/// First pass: the close is cancelled and FinishAllTabs runs. Second pass, after
		/// FinishAllTabs clears inhibitClose: the window position, size and toolbar location are
		/// saved.
		/// </summary>
		protected override void OnClosing( CancelEventArgs e ) {
			if (inhibitClose) {
				e.Cancel = true;
				FinishAllTabs();
			}
			else {
				PrefTool.win_pos = Location;
				PrefTool.win_size = Size;
				PrefTool.ts_location = CommandBar.Location;
				PrefTool.Save();
			}
		}

		/// <summary>
		/// Only file drops are accepted, and only as a copy.
		/// </summary>
		private void OnDragEnter( object sender, DragEventArgs drgevent ) {
			drgevent.Effect = drgevent.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
		}
		private void OnDragDrop ( object sender, DragEventArgs drgevent ) {
			string[] paths = (string[])drgevent.Data.GetData( DataFormats.FileDrop ,false );
			if (paths.Length != 0) OpenProjects( paths );
		}

		/// <summary>
		/// Each panel's Tag, set in InitializeComponent to T, B, L or R, is saved so the next
		/// OnLoad docks the bar in the same place.
		/// </summary>
		private void OnToolBarAdded( object sender ,ControlEventArgs e ) {
			ToolStripPanel self = (ToolStripPanel)sender;
			if (self.Tag != null) PrefTool.ts_dock = (string)self.Tag;
		}

		public void OnDispMessage( string msg ) {
			SL1.Text = msg;
		}
		public void OnDispCancel() {
			OnDispMessage( "操作中止" );
		}
		public void OnDispError( string msg ) {
			Win32api.SoundError();
			OnDispMessage( msg );
		}
		public void OnDispSelection( int n1 ,int n2 ) {
			SL2.Text = string.Format( "{0}, {1}" ,n1 ,n2 );
		}
		/// <summary>
		/// For example, (3, 10) is shown as "3 / 10", and any negative n1 shows "-".
		/// </summary>
		public void OnDispCount( int n1 ,int n2 ) {
			SL3.Text = n1 >= 0 ? string.Format( "{0} / {1}" ,n1 ,n2 ) : "-";
		}
		public void DispTitle( string title ) {
			this.Text = title + " / " + Constants.prefID + " Ver." + Constants.prefVER;
		}

		/// <summary>
		/// Only items whose Tag is a CommandType act; any other item is ignored. The command goes
		/// to the selected tab.
		/// </summary>
		private void OnCommandClick1( object sender ,EventArgs e ) {
			ToolStripItem item = (ToolStripItem) sender;
			if (item.Tag!=null && item.Tag.GetType()==typeof(CommandType)) {
				CommandType cmd = (CommandType)item.Tag;
				CurrentTabPage.DoCommand( cmd );
			}
		}
		private void OnCommandClick2( object sender ,EventArgs e ) {
			ToolStripItem item = (ToolStripItem) sender;
			if (item.Tag!=null && item.Tag.GetType()==typeof(CommandType)) {
				CommandType cmd = (CommandType)item.Tag;
				DoCommand( cmd );
			}
		}

		/// <summary>
		/// CloseAll is never disabled here. For example, with 3 tabs and index 0 selected, Other
		/// and Right are enabled and Left is disabled.
		/// </summary>
		public void OnEnableCloseTabsButton() {
			foreach(ToolStripItem item in CloseTabsButton.DropDownItems) {
				if (item.Tag != null) {
					CommandType cmd = (CommandType)item.Tag;
					switch( cmd ) {
					case CommandType.CloseOther:	item.Enabled = TC0.TabPages.Count > 1;		break;
					case CommandType.CloseLeft:		item.Enabled = TC0.SelectedIndex > 0;		break;
					case CommandType.CloseRight:	item.Enabled = TC0.SelectedIndex < TC0.TabPages.Count - 1;	break;
					}
				}
			}
		}
		
		/// <summary>
		/// The command's title is shown first; a command missing from the switch only shows its
		/// title.
		/// </summary>
		public void DoCommand( CommandType inType ) {
			OnDispMessage( Constants.GetTitle( inType ) );

			switch( inType ) {
			case CommandType.Create:	OpenProject( new ProjectData() );	break;
			case CommandType.Duplicate:
				{
				TabPageEx tp = CurrentTabPage;
				if (tp!=null) {
					ProjectData pd = new ProjectData();
					tp.CopyControlToProjectData( pd );
					tp.CopyEditorToProjectData( pd );
					// The copy starts marked dirty.
					pd.dirty = true;
					OpenProject( pd );
				}
				break;
				}
			case CommandType.Open:
				{
				string path = FileTool.MyOpenFileDialog( Constants.FILTER3 );
				if (path != null) OpenProjects( new string[]{ path } );
				else OnDispCancel();
				}
				break;

			case CommandType.Option:	OpenPrefWindow();	break;

			case CommandType.CloseAll:
			case CommandType.CloseOther:
			case CommandType.CloseLeft:
			case CommandType.CloseRight:
					CloseTabs( inType );
					break;
			}
		}

		/// <summary>
		/// old_one stays non-null only for a lone tab that still has the default path
		/// Constants.FNAME and a clean editor. That tab is removed once another tab exists.
		/// </summary>
		private void OpenProjects( string[] paths ) {
			TabPageEx old_one = CurrentTabPage;
			if (old_one != null) {
				if (TC0.TabPages.Count > 1 || old_one.project.path != Constants.FNAME || old_one.EditorIsDirty) old_one = null;
			}

			TC0.SuspendLayout();
			this.SuspendLayout();

			var new_tabs = new List<TabPageEx>();
			var old_tab = (TabPageEx) null;
			int err = 0;
			int old_count = 0;
			// The variable is declared before the lambda is assigned so the lambda can call itself
			// for nested folders.
			Action<string> OpenFiles = null;
			OpenFiles = (string path) => {
				if (FileTool.IsFolder( path )) {
					foreach (string e in Directory.GetFileSystemEntries( path )) {
						OpenFiles.Invoke( e );
					}
				}
				else if (path.EndsWith( ".ARD" ,System.StringComparison.CurrentCultureIgnoreCase )) {
					for(int i = 0 ; i < TC0.TabPages.Count ; i++ ) {
						TabPageEx tab = (TabPageEx)TC0.TabPages[ i ];
						// Paths are compared as exact strings. A match counts as already open, and
						// the last match found is the tab that is selected.
						if (tab.project.path == path) {
							old_tab = tab;
							old_count++;
							return;
						}
					}
					ProjectData data = PrefTool.LoadProjectData( path );
					if (data != null) new_tabs.Add( new TabPageEx( data ,this ) );
					else err++;
				}
			};

			foreach (string path in paths) {
				if (FileTool.Exists( path )) OpenFiles.Invoke( path );
			}

			// Tabs are added and loaded with blockEvent set; selecting the last tab afterwards
			// runs the handler once. For example, if a folder holding a.ARD and b.txt is dropped
			// on the lone default tab, a opens, b is skipped and the default tab is removed.
			if (new_tabs.Count > 0) {
				blockEvent = true;
				TC0.TabPages.AddRange( new_tabs.ToArray() );
				new_tabs.ForEach( x =>x.Load() );
				blockEvent = false;
				TC0.SelectedIndex = TC0.TabPages.Count-1;
				OnEnableCloseTabsButton();
			}
			else if (old_count > 0) {
				TC0.SelectedTab = old_tab;
				OnEnableCloseTabsButton();
			}
			OnDispMessage( $"New Open = {new_tabs.Count}, Already Open = {old_count}, Failure = {err}" );

			if (TC0.TabPages.Count > 1 && old_one != null) TC0.TabPages.Remove( old_one );

			this.ResumeLayout();
			TC0.ResumeLayout();
		}
		
		/// <summary>
		/// Unlike OpenProjects, blockEvent is not set here, so adding and selecting the tab run the
		/// selection handler.
		/// </summary>
		private void OpenProject( ProjectData newProject ) {
			TabPageEx loader = new TabPageEx( newProject ,this );
			TC0.TabPages.Add( loader );
			loader.Load();
			TC0.SelectedIndex = TC0.TabPages.Count-1;
			OnEnableCloseTabsButton();
		}

		/// <summary>
		/// Edited settings are applied to every tab only when the dialog returns OK; the dialog is
		/// disposed either way.
		/// </summary>
		private void OpenPrefWindow() {
			PrefWindow	wnd = new PrefWindow();
			
			if (wnd.ShowDialog() == DialogResult.OK) {
				foreach (TabPageEx te in TC0.TabPages) te.UpdateEditorSet( wnd.cedited );
			}
			wnd.Dispose();
		}
		
		/// <summary>
		/// Which tabs to close is worked out from the selected index. For example, with 4 tabs and
		/// index 1 selected, CloseRight picks tabs 2 and 3, and CloseOther picks tabs 0, 2 and 3.
		/// </summary>
		private void CloseTabs( CommandType inType ) {
			TabPageEx old_tp = CurrentTabPage;
			List<TabPage> closed_tabs = new List<TabPage>();

			switch( inType ) {
			case CommandType.CloseLeft:
				for ( int i = 0; i < TC0.SelectedIndex; i++) closed_tabs.Add( TC0.TabPages[i] );
				break;
			case CommandType.CloseRight:
				for ( int i = TC0.SelectedIndex + 1; i < TC0.TabPages.Count; i++) closed_tabs.Add( TC0.TabPages[i] );
				break;
			default:
				for ( int i = 0; i < TC0.TabPages.Count; i++) {
					if (inType == CommandType.CloseAll || i != TC0.SelectedIndex) closed_tabs.Add( TC0.TabPages[i] );
				}
				break;
			}

			// The first tab whose DirtySave returns false stops the command before any tab is
			// removed, including tabs that were already saved.
			foreach (TabPageEx tp in closed_tabs) {
				if (!tp.DirtySave()) return;
			}
			blockEvent = true;
			TC0.SuspendLayout();
			foreach (TabPage tp in closed_tabs) TC0.TabPages.Remove( tp );
			TC0.ResumeLayout();
			blockEvent = false;
			
			if (inType == CommandType.CloseAll) {
				// A fresh empty project is opened so at least one tab remains.
				DoCommand( CommandType.Create );
			}
			else {
				// Cleared first, so that the tab is shown again where a closed first tab was selected.
				TC0.SelectedIndex = -1;
				TC0.SelectedTab = old_tp;
			}
			OnEnableCloseTabsButton();
		}
			
		/// <summary>
		/// project_paths is rebuilt from the tabs. If a DirtySave returns false, the method stops
		/// and inhibitClose stays set, so the window remains open.
		/// </summary>
		public void FinishAllTabs() {
			PrefTool.project_paths.Clear();
			PrefTool.project_selected = -1;
			var selected = TC0.SelectedIndex >= 0 ? (TabPageEx)TC0.TabPages[ TC0.SelectedIndex ] :null;
			foreach (TabPageEx te in TC0.TabPages) {
				if (!te.DirtySave()) return;
				// Only tabs whose file exists are recorded, and the selected index points into
				// that filtered list. For example, with tabs a, an unsaved tab and b, and b
				// selected, the paths are a and b and the saved index is 1.
				if (File.Exists( te.project.path )) {
					PrefTool.project_paths.Add( te.project.path );
					if (te == selected) PrefTool.project_selected = PrefTool.project_paths.Count-1;
				}
			}
			// If the selected tab had no file, the first recorded path is selected instead.
			if (PrefTool.project_paths.Count > 0 && PrefTool.project_selected == -1) PrefTool.project_selected = 0;

			inhibitClose = false;
			// Posted, so the second close starts after this cancelled one ends; Mono skips the
			// closing handler of a close started inside it.
			BeginInvoke( new MethodInvoker( Close ) );
		}

		/// <summary>
		/// Disposes the designer components, such as the icon list, before the base form is
		/// disposed.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the designer layout. The T, B, L and R panel tags and their ControlAdded handlers
		/// feed OnToolBarAdded, and the form and TC0 allow drops so files can be dropped onto them.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
			IconList = new System.Windows.Forms.ImageList(components);
			CommandStatus = new System.Windows.Forms.StatusStrip();
			SL1 = new System.Windows.Forms.ToolStripStatusLabel();
			SL2 = new System.Windows.Forms.ToolStripStatusLabel();
			SL3 = new System.Windows.Forms.ToolStripStatusLabel();
			SL4 = new System.Windows.Forms.ToolStripStatusLabel();
			SL5 = new System.Windows.Forms.ToolStripStatusLabel();
			SL6 = new System.Windows.Forms.ToolStripStatusLabel();
			SL7 = new System.Windows.Forms.ToolStripStatusLabel();
			TSC = new System.Windows.Forms.ToolStripContainer();
			TC0 = new ARE.TabControlEx();
			CommandStatus.SuspendLayout();
			this.TSC.ContentPanel.SuspendLayout();
			this.TSC.SuspendLayout();
			this.SuspendLayout();
			// 
			// IconList
			// 
			IconList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("IconList.ImageStream")));
			IconList.TransparentColor = System.Drawing.Color.Transparent;
			IconList.Images.SetKeyName( 0 ,"match.png" );
			IconList.Images.SetKeyName( 1 ,"reset.png" );
			IconList.Images.SetKeyName( 2 ,"next.png" );
			IconList.Images.SetKeyName( 3 ,"prev.png" );
			IconList.Images.SetKeyName( 4 ,"new.png" );
			IconList.Images.SetKeyName( 5 ,"Copy.png" );
			IconList.Images.SetKeyName( 6 ,"load.png" );
			IconList.Images.SetKeyName( 7 ,"save.png" );
			IconList.Images.SetKeyName( 8 ,"save_as.png" );
			IconList.Images.SetKeyName( 9 ,"import.png" );
			IconList.Images.SetKeyName( 10 ,"export.png" );
			IconList.Images.SetKeyName( 11 ,"option.png" );
			IconList.Images.SetKeyName( 12 ,"CloseOther.png" );
			// 
			// CommandStatus
			// 
			this.CommandStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SL1,
            this.SL2,
            this.SL3,
            this.SL4,
            this.SL5,
            this.SL6,
            this.SL7});
			this.CommandStatus.Location = new System.Drawing.Point(0, 388);
			this.CommandStatus.Name = "CommandStatus";
			this.CommandStatus.ShowItemToolTips = true;
			this.CommandStatus.Size = new System.Drawing.Size(784, 24);
			this.CommandStatus.TabIndex = 0;
			// 
			// SL1
			// 
			this.SL1.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.SL1.Name = "SL1";
			this.SL1.Size = new System.Drawing.Size(675, 19);
			this.SL1.Spring = true;
			this.SL1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// SL2
			// 
			this.SL2.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.SL2.Name = "SL2";
			this.SL2.Size = new System.Drawing.Size(4, 19);
			this.SL2.ToolTipText = "入力テキスト： 位置, 長さ";
			// 
			// SL3
			// 
			this.SL3.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.SL3.Name = "SL3";
			this.SL3.Size = new System.Drawing.Size(4, 19);
			this.SL3.ToolTipText = "Matches： 番号 / 総数";
			// 
			// SL4
			// 
			this.SL4.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.SL4.Name = "SL4";
			this.SL4.Size = new System.Drawing.Size(4, 19);
			// 
			// SL5
			// 
			this.SL5.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.SL5.Name = "SL5";
			this.SL5.Size = new System.Drawing.Size(4, 19);
			// 
			// SL6
			// 
			this.SL6.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.SL6.Name = "SL6";
			this.SL6.Size = new System.Drawing.Size(39, 19);
			this.SL6.Text = "CAPS";
			// 
			// SL7
			// 
			this.SL7.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.SL7.Name = "SL7";
			this.SL7.Size = new System.Drawing.Size(39, 19);
			this.SL7.Text = "NUM";
			// 
			// TSC
			// 
			// 
			// TSC.BottomToolStripPanel
			// 
			this.TSC.BottomToolStripPanel.Tag = "B";
			this.TSC.BottomToolStripPanel.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.OnToolBarAdded);
			// 
			// TSC.ContentPanel
			// 
			this.TSC.ContentPanel.Controls.Add(this.TC0);
			this.TSC.ContentPanel.Size = new System.Drawing.Size(784, 363);
			this.TSC.Dock = System.Windows.Forms.DockStyle.Fill;
			// 
			// TSC.LeftToolStripPanel
			// 
			this.TSC.LeftToolStripPanel.Tag = "L";
			this.TSC.LeftToolStripPanel.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.OnToolBarAdded);
			this.TSC.LeftToolStripPanelVisible = false;
			this.TSC.Location = new System.Drawing.Point(0, 0);
			this.TSC.Name = "TSC";
			// 
			// TSC.RightToolStripPanel
			// 
			this.TSC.RightToolStripPanel.Tag = "R";
			this.TSC.RightToolStripPanel.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.OnToolBarAdded);
			this.TSC.RightToolStripPanelVisible = false;
			this.TSC.Size = new System.Drawing.Size(784, 388);
			this.TSC.TabIndex = 1;
			this.TSC.Text = "toolStripContainer1";
			// 
			// TSC.TopToolStripPanel
			// 
			this.TSC.TopToolStripPanel.Tag = "T";
			this.TSC.TopToolStripPanel.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.OnToolBarAdded);
			// 
			// TC0
			// 
			this.TC0.AllowDrop = true;
			this.TC0.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.TC0.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TC0.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
			this.TC0.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.TC0.ItemSize = new System.Drawing.Size(180, 30);
			this.TC0.Location = new System.Drawing.Point(0, 0);
			this.TC0.Multiline = true;
			this.TC0.Name = "TC0";
			this.TC0.RightToLeftLayout = true;
			this.TC0.SelectedIndex = 0;
			this.TC0.ShowToolTips = true;
			this.TC0.Size = new System.Drawing.Size(784, 363);
			this.TC0.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			this.TC0.TabIndex = 0;
			// 
			// MainWindow
			// 
			this.AllowDrop = true;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(784, 412);
			this.Controls.Add(this.TSC);
			this.Controls.Add(this.CommandStatus);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainWindow";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
			this.CommandStatus.ResumeLayout(false);
			this.CommandStatus.PerformLayout();
			this.TSC.ContentPanel.ResumeLayout(false);
			this.TSC.ResumeLayout(false);
			this.TSC.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

	}
}
