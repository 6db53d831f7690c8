/*
 * Wraps user32 calls so that a second launch of the application can find an earlier instance of
 * the same executable and bring its window forward. It then passes that instance the command-line
 * arguments through WM_COPYDATA. SendCommandArg writes the argument count and then a presence flag
 * plus a string for each argument, using BinaryWriter in UTF-8. ReceiveCommandArg reads exactly
 * that layout back, so the two must be changed together. The sound helpers play the standard
 * system sounds.
 */
using System.Runtime.InteropServices;
using System.IO;
using System.Text;

using System;

namespace ARE
{
	public class Win32api{
		/// <summary>
		/// SetForegroundWindow
		/// </summary>
		/// <param name="hWnd">Window Handler</param>
		/// <returns>TRUE for Success</returns>
		[DllImport("user32.dll")]
		private static extern bool 
		SetForegroundWindow(IntPtr hWnd);

		/// <summary>
		/// ShowWindowAsync
		/// </summary>
		/// <param name="hWnd">Window Handler</param>
		/// <param name="nCmdShow">See Microsoft SDK Documentary</param>
		/// <returns>TRUE for Success</returns>
		[DllImport("user32.dll")]
		private static extern bool 
		ShowWindowAsync(IntPtr hWnd , int nCmdShow);

		/// <summary>
		/// The nCmdShow value that restores a minimized window to its previous size and position.
		/// </summary>
		private const int SW_RESTORE = 9;		//Specifies
		/// <summary>
		/// IsIconic
		/// </summary>
		/// <param name="hWnd">Window Handler</param>
		/// <returns>Nozero is ICONIC</returns>
		[DllImport("user32.dll")]
		private static extern bool
		IsIconic(IntPtr hWnd);

		public static void SoundSuccess(){
			System.Media.SystemSounds.Asterisk.Play();
		}
		public static void SoundError(){
			System.Media.SystemSounds.Beep.Play();
		}

		/// <summary>
		/// Wakeup the Specified window then SetForeground it
		/// </summary>
		/// <param name="hWnd">Window Handler</param>
		public static void WakeupWindow(IntPtr hWnd){
			// Restoring only when the window is minimized leaves a maximized window maximized,
			// since a restore would shrink it.
			if(IsIconic(hWnd))
				ShowWindowAsync(hWnd , SW_RESTORE);
			SetForegroundWindow(hWnd);
		}

		/// <summary>
		/// Field order matches the Win32 COPYDATASTRUCT (dwData, cbData, lpData) and must stay that
		/// way for marshalling; dWord is always sent as zero.
		/// </summary>
		struct COPYDATASTRUCT 
		{
			public IntPtr dWord;
			public int size;
			public IntPtr lParam; 
		}
		public const int WM_COPYDATA = 0x4A;

		[DllImport("user32", CharSet=CharSet.Auto)]
		private static extern int SendMessage
			(IntPtr hWnd,  // 送信先ウィンドウのハンドル
			 int msg,  // メッセージ
			 int wParam,  // 第１メッセージ
			 ref COPYDATASTRUCT lParam // 第２メッセージ
			 );

		/// <summary>
		/// Matching the main module path case-insensitively, and not just the process name, ensures
		/// that only another copy of the same executable counts. The first match is returned, or
		/// null if there is none.
		/// </summary>
		public static System.Diagnostics.Process GetPreviousProcess()
		{
			System.Diagnostics.Process curProcess =
				System.Diagnostics.Process.GetCurrentProcess();
			System.Diagnostics.Process[] allProcesses =
				System.Diagnostics.Process.GetProcessesByName(curProcess.ProcessName); 
			foreach(System.Diagnostics.Process checkProcess in allProcesses){
				//自分自身のプロセスのIDは無視する
				if(checkProcess.Id != curProcess.Id){
					//プロセスのメイン·モジュールを比較し、同じファイルならば、同じアプリケーションのプロセスとする
					if(string.Compare(
						checkProcess.MainModule.FileName ,
						curProcess.MainModule.FileName , true) == 0){
						//一番に見つかったプロセスを返す
						return checkProcess;
					}
				}
			}
			//見つからなかった時はnullを返す
			return null;
		}

		public static void SendCommandArg(IntPtr hWnd, string[] args)
		{
			WakeupWindow( hWnd );
			if( args != null && args.Length > 0 ) {
				using( MemoryStream ms = new MemoryStream() ) {
					// leaveOpen keeps the stream usable after the writer is disposed, and that
					// disposal flushes the buffered data into it. For args {"a", null}, the bytes
					// are the int 2, then true, "a" with a length prefix, then false.
					using( BinaryWriter bw = new BinaryWriter( ms, Encoding.UTF8, true ) ) {
						bw.Write( args.Length );
						foreach( string arg in args ) {
							bw.Write( arg != null );
							if( arg != null )
								bw.Write( arg );
						}
					}
					ms.Flush();
					int				size = (int) ms.Length;
					if( size > 0 ) {
						byte[]			data = new byte[ size ];
						ms.Seek( 0, SeekOrigin.Begin );
						ms.Read( data, 0, size );

						// WM_COPYDATA carries a pointer, so the bytes are placed in unmanaged
						// memory. SendMessage blocks until the receiver has handled the message,
						// which makes freeing the memory right after it returns valid.
						IntPtr			ip = Marshal.AllocCoTaskMem( size );
						Marshal.Copy( data, 0, ip, size );
						COPYDATASTRUCT	cds;
						cds.size = size;
						cds.dWord = IntPtr.Zero;
						cds.lParam = ip;
						SendMessage( hWnd, WM_COPYDATA, 0, ref cds );
						Marshal.FreeCoTaskMem( ip );
					}
				}
			}
		}

		/// <summary>
		/// lParam points to the COPYDATASTRUCT from a WM_COPYDATA message. Its buffer is copied
		/// into a managed array at once, because it is only valid while the message is being
		/// handled. The method returns null when the size is zero or the count is negative.
		/// </summary>
		public static string[]	ReceiveCommandArg( IntPtr lParam )
		{
			string[]		sl = null;
			COPYDATASTRUCT	cds = (COPYDATASTRUCT)
				Marshal.PtrToStructure( lParam, typeof(COPYDATASTRUCT) );
			if( cds.size > 0 ) {
				byte[]			data = new byte[ cds.size ];
				Marshal.Copy( cds.lParam, data, 0, cds.size );
				using( MemoryStream ms = new MemoryStream( data ) ) {
					using( BinaryReader br = new BinaryReader( ms, Encoding.UTF8 ) ) {
						int				count = br.ReadInt32();
						if( count >= 0 ) {
							sl = new string[ count ];
							for( int i = 0; i < count; i++ )
								sl[i] = br.ReadBoolean() ? br.ReadString() : null;
						}
					}
				}
			}
			return		sl;
		}
	}
}
