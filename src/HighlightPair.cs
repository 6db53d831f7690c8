/*
 * Names a highlight rule and its pattern on top of ColorPair; Copy duplicates fg, bg, name and
 * pattern.
 */
namespace ARE {
	public class HighlightPair : ColorPair {
		public string	name;
		public string	pattern;

		public HighlightPair() {
			name= "新規ハイライト";
			pattern= Constants.NLSPC;
		}

		public override ColorPair Copy() {
			HighlightPair	h= new HighlightPair();
			h.fg= fg;
			h.bg= bg;
			h.name= name;
			h.pattern= pattern;
			return h;
		}
	}
}
