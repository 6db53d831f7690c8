/*
 * Draws tabs itself with a close box on each, reorders tabs by dragging, passes file drops to the
 * OnDragDrop2 handler and lists the tabs in a context menu. OnMouseDown either closes the tab
 * whose close box was hit or records a possible drag start. OnMouseMove starts the drag after 10
 * px of movement, OnDragOver tracks highlightTabIndex for OnDrawItem to outline, and OnDragDrop
 * moves the tab. Drawing and hit testing work out the close box from the same geometry. The code
 * casts its form to MainWindow and its pages to TabPageEx.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ARE.Properties;

namespace ARE
{
	public class TabControlEx : TabControl
	{
		public TabControlEx()
		{
			this.DrawMode  = TabDrawMode.OwnerDrawFixed;
			this.AllowDrop = true;
			closeImage = Resources.Close;

			ContextMenuStrip = new ContextMenuStrip();
			// The menu is rebuilt on every opening, so it lists the tabs as they are now.
			ContextMenuStrip.Opening += delegate(object ss, CancelEventArgs ee)
			{
				ContextMenuStrip.Items.Clear();

				// Toggles the stored multiline preference and applies it straight away.
				var eh = new EventHandler(delegate { SuspendLayout(); Multiline = PrefTool.multiline = !PrefTool.multiline; ResumeLayout(); });
				var multi = ToolStripTool.NewMenuItem(CommandType.MultiLine, Keys.None, eh);
				ContextMenuStrip.Items.Add(multi);
				multi.Checked = PrefTool.multiline;
				ContextMenuStrip.Items.Add(ToolStripTool.NewSeparator());

				for (var i = 0; i < TabPages.Count; i++)
				{
					// The handler selects the tab whose index it reads from the clicked item's
					// Tag; the current tab's item is disabled.
					eh = new EventHandler(delegate(object s, EventArgs e) { var m = (ToolStripMenuItem)s; SelectedIndex = (int)m.Tag; } );
					var item = ToolStripTool.NewMenuItem(TabPages[i].Text, i, eh);
					ContextMenuStrip.Items.Add(item);
					if (i == SelectedIndex) item.Enabled = false;
				}
				ee.Cancel = false;
			};
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (e.Index < 0 || e.Index >= TabPages.Count) return;

			var tp = TabPages[e.Index];

			var bounds = GetTabRect(e.Index);
			// The selected tab takes its page's back colour; the others are light gray.
			using (var brush = new SolidBrush(e.Index == SelectedIndex ? tp.BackColor : Color.LightGray))
			{
				e.Graphics.FillRectangle(brush, bounds);
			}

			// Deflated 2 px on each side; the drop highlight sits a further 2 px inside.
			bounds.Inflate(-2, -2);
			if (e.Index == highlightTabIndex)
			{
				using (var pen = new Pen(Color.Blue, 2))
				{
					var hl = new Rectangle(bounds.X + 2, bounds.Y + 2, bounds.Width - 4, bounds.Height - 4);
					e.Graphics.DrawRectangle(pen, hl);
				}
			}

			// The close image sits 3 px in from the right and is centred vertically.
			e.Graphics.DrawImage(closeImage, (bounds.Right - (closeImage.Width + 3)), bounds.Top + (bounds.Height - closeImage.Height) / 2);

			// The text width loses the image plus 3 px on each side, so text stops before the
			// close box.
			bounds.Width -= (closeImage.Width + 3 + 3);
			TextRenderer.DrawText(e.Graphics, tp.Text, tp.Font, bounds, tp.ForeColor, TextFormatFlags.VerticalCenter);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Selects the clicked tab where the control does not do it natively (Mono).
			base.OnMouseDown(e);
			for (var i = 0; i < TabPages.Count; i++)
			{
				var rect = GetTabRect(i);
				rect.Inflate(-2, -2);
				// Close box uses the same deflated rectangle and 3-pixel right inset as drawing.
				var closeRect = new Rectangle(rect.Right - (closeImage.Width + 3), rect.Top + (rect.Height - closeImage.Height) / 2, closeImage.Width, closeImage.Height);
				// The close box lies inside the tab rectangle, so it is tested first.
				if (closeRect.Contains(e.Location))
				{
					var main = (MainWindow)FindForm();
					var tb = (TabPageEx)TabPages[i];
					// Only a true from DirtySave lets the tab close.
					if (tb.DirtySave())
					{
						this.SuspendLayout();
						TabPages.Remove(tb);
						// Closing the last tab creates a new one.
						if (TabPages.Count == 0) main.DoCommand(CommandType.Create);
						// Selects the tab left of the closed one, or the first tab; clearing the
						// selection first makes that a change where the closed tab was the first.
						SelectedIndex = -1;
						// Closing tab 2 selects tab 1; closing tab 0 selects tab 0.
						SelectedIndex = Math.Max(0, i - 1);
						this.ResumeLayout();
					}
					main.OnEnableCloseTabsButton();
					break;
				}
				else if (rect.Contains(e.Location))
				{
					draggedTab = (TabPageEx)TabPages[i];
					mouseDownPoint = e.Location;
					break;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if ((e.Button == MouseButtons.Left) && (draggedTab != null))
			{
				// Movement of more than 10 px on either axis starts the drag.
				if ((Math.Abs(e.X - mouseDownPoint.X) > 10) || (Math.Abs(e.Y - mouseDownPoint.Y) > 10))
				{
					var main = (MainWindow)FindForm();
					main.OnDispMessage("ドラッグ開始");

					string mes;
					// DoDragDrop returns only after the drop ends, with the effect the target
					// chose.
					var eff = this.DoDragDrop(draggedTab, DragDropEffects.Move);
					// The drop consumes the button release, so the drag ends here.
					draggedTab = null;
					if (eff == DragDropEffects.Move) mes = "完了"; else mes = "中止";
					main.OnDispMessage("ドロップ"+mes);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// A release without a drag clears the candidate and any highlight.
			if (draggedTab != null)
			{
				draggedTab = null;
				highlightTabIndex = -1;
				this.Invalidate();
			}
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			// A dragged tab moves, dropped files copy, and anything else is refused.
			if (drgevent.Data.GetDataPresent(typeof(TabPageEx)))
			{
				drgevent.Effect = DragDropEffects.Move;

				var pt = this.PointToClient(new Point(drgevent.X, drgevent.Y));
				var nowOverTabIndex = -1;
				for (var i = 0; i < TabPages.Count; i++)
				{
					if (GetTabRect(i).Contains(pt))
					{
						nowOverTabIndex = i;
						break;
					}
				}
				// Repaints only when the tab under the cursor changes.
				if (nowOverTabIndex != highlightTabIndex)
				{
					highlightTabIndex = nowOverTabIndex;
					this.Invalidate();
				}
			}
			else if (drgevent.Data.GetDataPresent(DataFormats.FileDrop))
			{
				drgevent.Effect = DragDropEffects.Copy;
			}
			else
			{
				drgevent.Effect = DragDropEffects.None;
			}
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			if (drgevent.Data.GetDataPresent(typeof(TabPageEx)))
			{
				var dragTab = (TabPageEx)drgevent.Data.GetData(typeof(TabPageEx));
				var dropIndex = -1;
				var pt = this.PointToClient(new Point(drgevent.X, drgevent.Y));

				for (var i = 0; i < TabPages.Count; i++)
				{
					if(GetTabRect(i).Contains(pt))
					{
						dropIndex = i;
						break;
					}
				}
				// A drop outside every tab or onto the tab's own place reports no effect.
				if (dropIndex >= 0 && TabPages.IndexOf(dragTab) != dropIndex)
				{
					this.SuspendLayout();
					TabPages.Remove(dragTab);
					TabPages.Insert(dropIndex, dragTab);
					SelectedTab = dragTab;
					this.ResumeLayout();
				}
				else
				{
					drgevent.Effect = DragDropEffects.None;
				}

				highlightTabIndex = -1;
				this.Invalidate();
			}
			else if (drgevent.Data.GetDataPresent(DataFormats.FileDrop))
			{
				OnDragDrop2(this, drgevent);
			}
		}

		protected override void OnDragLeave(EventArgs e)
		{
			highlightTabIndex = -1;
			this.Invalidate();
		}

		/* ----- Link Action ----- */

		public event DragEventHandler OnDragDrop2;

		private Image closeImage;
		private TabPageEx draggedTab;
		private Point mouseDownPoint;
		/// <summary>
		/// -1 means no tab is outlined.
		/// </summary>
		private int highlightTabIndex = -1;
	}
}
