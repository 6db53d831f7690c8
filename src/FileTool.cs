/*
 * Reads text files of unknown encoding, writes text back, and wraps the WinForms file dialogs.
 * Load reads the whole file, and DetectEncode picks an index into GetEncode's table by checking,
 * in this order, byte-order marks, JIS escape sequences, pure 7-bit bytes, and then scores from
 * three multi-byte scanners. The index is returned to the caller with the text, and -99 marks a
 * failed load.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ARE {
	internal class FileTool {
		public static bool Exists(string inPath) {
			// True for a file or a folder; check this before IsFolder, because GetAttributes
			// throws when nothing exists at the path.
			return File.Exists(inPath) || Directory.Exists(inPath);
		}

		public static bool IsFolder(string inPath) {
			FileAttributes	att= File.GetAttributes(inPath);
			return (att & FileAttributes.Directory) != 0;
		}

		/// <summary>
		/// Creates or overwrites the file with StreamWriter's default UTF-8 and no byte-order mark,
		/// whatever index Load reported.
		/// </summary>
		public static void Save(string inPath, string text) {
			using (StreamWriter	wr= new StreamWriter(inPath)) {
				wr.Write(text);
				wr.Close();
			}
		}

		public static string Load(string inPath, out int index) {
			try {
				using (FileStream	fs= new FileStream(inPath, FileMode.Open, FileAccess.Read)) {
					byte[]	bytes= new byte[fs.Length];
					fs.Read(bytes, 0, bytes.Length);

					bool	existsBOM;
					// existsBOM is set only when a byte-order mark matched, so the chosen
					// encoding's preamble length is skipped rather than decoded as a character.
					index= DetectEncode(bytes, out existsBOM);
					Encoding	enc= GetEncode(index);
					if (existsBOM) {
						int	len= enc.GetPreamble().Length;
						return enc.GetString(bytes, len, bytes.Length-len);
					}
					else {
						return enc.GetString(bytes);
					}
				}
			}
			catch {}
			// Any exception from opening, reading or decoding lands here; callers must test for
			// null and must not pass -99 to GetEncode, whose table only has indices 0 to 8.
			index= -99;
			return null;
		}

		public static Encoding GetEncode(int index) {
			// Indices 0 to 8 map in order onto these values; index 1 has no code page and yields a
			// UTF8Encoding that emits no byte-order mark.
			int[]	cps= new int[] {65001, -1, 1200, 1201, 12000, 12001, 932, 50220, 51932};
			int		cp= cps[index];
			return cp > 0 ? Encoding.GetEncoding(cp) : new UTF8Encoding(false);
		}

		private static int DetectEncode(byte[] bytes, out bool existsBOM) {
			existsBOM= false;
			if (bytes.Length == 0)
				return 6;	// 空ファイルはASCIIと判断

			int	ret;
			if ((ret=DetectEncodeFromBOM(bytes)) != -1) {
				existsBOM= true;
				return ret;
			}

			// Escape sequences are tested before the 7-bit check, because such text is itself all
			// 7-bit and would otherwise come back as 6.
			if (IsJis(bytes)) return 7;
			if (IsAscii(bytes)) return 6;

			int		hitSJIS, hitEUC, hitUTF8;
			bool	u8= IsUTF8(bytes, out hitUTF8, out existsBOM);
			bool	sj= IsShiftJis(bytes, out hitSJIS);
			bool	eu= IsEUC(bytes, out hitEUC);
			// A scanner that rejects the buffer still reports the bytes it counted before
			// stopping, and those counts still compete. Only a strict maximum wins: with hitEUC 4,
			// hitSJIS 4 and hitUTF8 0, no branch matches and the result is 6.
			if (u8 | sj | eu) {
				if (hitEUC > hitSJIS && hitEUC > hitUTF8) return 8;
				if (hitSJIS > hitEUC && hitSJIS > hitUTF8) return 6;
				if (hitUTF8 > hitEUC && hitUTF8 > hitSJIS)
					return existsBOM ? 0 : 1;
			}
			return 6;	// よくわからないのでとりあえずAscii
		}

		private static int DetectEncodeFromBOM(byte[] bytes) {
			if (bytes.Length < 2) return -1;

			if (bytes[0] == 0xfe && bytes[1] == 0xff)
				return 3;

			if (bytes[0] == 0xff && bytes[1] == 0xfe) {
				if (4 <= bytes.Length && bytes[2] == 0 && bytes[3] == 0)
					return 4;
				return 2;
			}

			if (bytes.Length < 3) return -1;
			if (bytes[0] == 0xef && bytes[1] == 0xbb && bytes[2] == 0xbf)
				return 0;

			if (bytes.Length < 4) return -1;
			if (bytes[0] == 0x00 && bytes[1] == 0x00 && bytes[2] == 0xfe && bytes[3] == 0xff)
				return 5;

			return -1;
		}

		private static bool IsJis(byte[] bytes) {
			int		len= bytes.Length;
			int		n= 0;
			byte	a, b, c, d, e, f;
			while (n<len) {
				a= bytes[n];
				if (a > 0x7f)
					return false;
				// Each longer pattern is tested only when enough bytes remain, so the reads at n+1
				// to n+5 stay inside the array; the first sequence found returns true.
				if (n < len-2) {
					b= bytes[n+1];
					c= bytes[n+2];
					if		(a==0x1b && b==0x28 && c==0x42) return true;
					else if	(a==0x1b && b==0x28 && c==0x4a) return true;
					else if	(a==0x1b && b==0x28 && c==0x49) return true;
					else if	(a==0x1b && b==0x24 && c==0x40) return true;
					else if	(a==0x1b && b==0x24 && c==0x42) return true;
				}
				if (n < len-3) {
					b= bytes[n+1];
					c= bytes[n+2];
					d= bytes[n+3];
					if		(a==0x1b && b==0x24 && c==0x28 && d==0x44) return true;
				}
				if (n < len-5) {
					b= bytes[n+1];
					c= bytes[n+2];
					d= bytes[n+3];
					e= bytes[n+4];
					f= bytes[n+5];
					if (a == 0x1b && b == 0x26 && c == 0x40 && d == 0x1b && e == 0x24 && f == 0x42) {
						return true;
					}
				}
				n++;
			}
			return false;
		}

		private static bool IsAscii(byte[] bytes) {
			int	len= bytes.Length;
			for (int n=0; n<len; n++) {
				if (bytes[n] > 0x7f) {
					return false;
				}
			}
			return true;
		}

		private static bool IsShiftJis(byte[] bytes, out int hitSJIS) {
			int	len= bytes.Length;
			hitSJIS= 0;
			int		n= 0;
			byte	a, b;
			while (n<len) {
				a= bytes[n];
				if ((a >= 0x00 && a <= 0x7f) ||		// 1byte文字
					(a >= 0xa1 && a <= 0xdf))		// カタカナ
				{
					n++;
					continue;
				}
				// A lead byte at the last position has no partner and is stepped over rather than
				// rejected. For example, 0x82 0xA0 is an accepted pair and adds 2 to hitSJIS;
				// single bytes add nothing.
				if (n < len-1) {
					b= bytes[n+1];
					if (((a >= 0x81 && a <= 0x9f) || (a >= 0xe0 && a <= 0xfc)) &&
						((b >= 0x40 && b <= 0x7e) || (b >= 0x80 && b <= 0xfc)))
					{
						n+= 2;
						hitSJIS+= 2;
						continue;
					}
					return false;	// 規定外のバイト列が出たら終了
				}
				n++;
			}
			return true;
		}

		private static bool IsEUC(byte[] bytes, out int hitEUC) {
			int	len= bytes.Length;
			hitEUC= 0;
			int		n= 0;
			byte	a, b, c;
			while (n<len) {
				a= bytes[n];
				if (a <= 0x7f) {		// 1byte文字
					n++;
					continue;
				}
				// The three-byte form is tried only when neither two-byte form matched and two
				// more bytes follow; a high byte at the last position is skipped.
				if (n < len-1) {
					b= bytes[n+1];
					if ((a >= 0xa1 && a <= 0xfe) &&	// 漢字
						(b >= 0xa1 && b <= 0xfe))
					{
						n+= 2;
						hitEUC+= 2;
						continue;
					}
					else if (a == 0x8e &&			// カタカナ(ライン)
						(b >= 0xa1 && b <= 0xdf))
					{
						n+= 2;
						hitEUC+= 2;
						continue;
					}
					else if (n < len-2) {
						c= bytes[n+2];
						if (a == 0x8f &&			// 補助漢字
							(b >= 0xa1 && b <= 0xfe) &&
							(c >= 0xa1 && c <= 0xfe))
						{
							n+= 3;
							hitEUC+= 3;
							continue;
						}
					}
					return false;	// 規定外のバイト列が出たら終了
				}
				n++;
			}
			return true;
		}

		/// <summary>
		/// existsBOM is set only when EF BB BF is met at the start; one later in the text is a
		/// character.
		/// </summary>
		private static bool IsUTF8(byte[] bytes, out int hitUTF8, out bool existsBOM) {
			int	len= bytes.Length;
			hitUTF8= 0;
			existsBOM= false;
			int		n= 0;
			byte	a, b, c, d;
			while (n<len) {
				a= bytes[n];
				if (a <= 0x7f) {		// 1byte文字
					n++;
					continue;
				}
				if (n < len-1) {
					b= bytes[n+1];
					if (a >= 0xc0 && a <= 0xdf &&	// 2byte文字
						b >= 0x80 && b <= 0xbf)
					{
						n+= 2;
						hitUTF8+= 2;
						continue;
					}
					else if (n < len-2) {
						c= bytes[n+2];
						// The mark is matched ahead of the general three-byte rule and scores 3
						// wherever it appears.
						if (a == 0xef && b == 0xbb && c == 0xbf) {	// BOM
							if (n == 0) existsBOM= true;
							n+= 3;
							hitUTF8+= 3;
							continue;
						}
						else if (a >= 0xe0 && a <= 0xef &&	// 3byte文字
							b >= 0x80 && b <= 0xbf &&
							c >= 0x80 && c <= 0xbf)
						{
							n+= 3;
							hitUTF8+= 3;
							continue;
						}
						else if (n < len-3) {
							d= bytes[n+3];
							if (a >= 0xf0 && a <= 0xf7 &&	// 4byte文字
								b >= 0x80 && b <= 0xbf &&
								c >= 0x80 && c <= 0xbf &&
								d >= 0x80 && d <= 0xbf)
							{
								n+= 4;
								hitUTF8+= 4;
								continue;
							}
						}
						else {
							return false;	// 規定外のバイト列が出たら終了
						}
					}
				}
				n++;
			}
			return true;
		}

		/// <summary>
		/// Returns the chosen path, or null when the dialog is cancelled.
		/// </summary>
		public static string MyOpenFileDialog(string inFilter) {
			OpenFileDialog	ofd= new OpenFileDialog();
			ofd.InitialDirectory= Constants.NLSPC;
			ofd.Filter= inFilter;
			if (ofd.ShowDialog() == DialogResult.OK) {
				return ofd.FileName;
			}
			else {
				return null;
			}
		}

		public static string MySaveFileDialog(CommandType inType, string inPath, string inFilter, int index) {
			SaveFileDialog	sfd= new SaveFileDialog();
			// inPath must not be null; an empty string falls back to the default name and folder
			// from Constants.
			if (inPath.Length > 0) {
				sfd.FileName= Path.GetFileName(inPath);
				sfd.InitialDirectory= Path.GetDirectoryName(inPath);
			}
			else {
				sfd.FileName= Constants.FNAME;
				sfd.InitialDirectory= Constants.NLSPC;
			}
			sfd.Filter= inFilter;
			sfd.FilterIndex= index;
			sfd.Title= Constants.GetTitle(inType);
			return sfd.ShowDialog() == DialogResult.OK ? sfd.FileName : null;
		}

	}
}
