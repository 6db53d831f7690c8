/*
 * An owner-drawn tooltip for one control, showing text trimmed to PrefTool.list_tip_length
 * characters and wrapped to PrefTool.list_tip_width. Prepare measures the text, stores the window
 * size and the text rectangle, and calls Show. OnPopup then applies the stored size and OnDraw
 * paints the stored text. The window is placed above and to the right of the given point and
 * pulled back inside the union of all screens. Showing and hiding do nothing unless the control's
 * form is the active form.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ARE {
	public class TooltipEx: ToolTip {

		Control mother;
		Rectangle rScreen;

		StringFormat format;
		Font font;
		Size winSize;
		string content;
		Rectangle rect;

		const int MARGIN = 8;
		const int DMARGIN = 16;
		const int OFFX = 10;
		const int OFFY = 5;

		public TooltipEx(Control inCont) {
			mother = inCont;
			rScreen = new Rectangle(0, 0, 0, 0);
			// The union of every screen's bounds is taken once, in the constructor.
			foreach (Screen si in Screen.AllScreens) rScreen = Rectangle.Union(rScreen, si.Bounds);
			format = new StringFormat();
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Near;
			format.Trimming = StringTrimming.None;
			OwnerDraw = true;
			Popup += OnPopup;
			Draw += OnDraw;
			font = new Font(mother.Font.FontFamily, 10);
		}

		void OnPopup(object sender, PopupEventArgs e) {
			// Uses the size stored by Prepare, which must run before Show.
			e.ToolTipSize = winSize;
		}

		void OnDraw(object sender, DrawToolTipEventArgs e) {
			e.DrawBackground();
			e.DrawBorder();
			if (content != null) {
				using (SolidBrush br = new SolidBrush(Color.Black)) {
					e.Graphics.DrawString(content, font, br, rect, format);
				}
			}
		}

		void Prepare(Point inP, string text) {
			// For example, with a length limit of 5, "abcdefgh" becomes "abcde…".
			content = text.Length > PrefTool.list_tip_length ? text.Substring(0,PrefTool.list_tip_length) + "…" : text;
			using (Graphics g = mother.CreateGraphics()) {
				SizeF sfA = g.MeasureString(content, font, PrefTool.list_tip_width, format);
				rect = new Rectangle(MARGIN, MARGIN, 1 + (int)sfA.Width, 1 + (int)sfA.Height);
				int winH = rect.Height + DMARGIN;
				int winW = rect.Width + DMARGIN;
				winSize = new Size(winW, winH);
				// The window's bottom sits OFFY pixels above the point and its left edge OFFX
				// pixels to the right.
				int winX = inP.X + OFFX, winY = inP.Y - OFFY - winH;
				Point pA = mother.PointToScreen(new Point(winX+winW, winY));
				// Shifts left by the overshoot past the right edge, and down when the top lies
				// above the screen union.
				if (pA.X > rScreen.Right) winX -= pA.X - rScreen.Right;
				if (pA.Y < rScreen.Top) winY += rScreen.Top - pA.Y;
				// The shown text is only a placeholder, because OnDraw paints content itself.
				Show("X", mother, winX, winY);
			}
		}

		public void ShowToolTip(Point inP, string text) {
			if (mother.TopLevelControl != Form.ActiveForm) return;
			if (text == null) {
				HideToolTip();
			} else {
				Prepare(inP, text);
			}
		}

		public void HideToolTip() {
			if (mother.TopLevelControl != Form.ActiveForm) return;
			if (Active) Hide(mother);
		}
	}
}
