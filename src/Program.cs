/*
 * Starts the application as a single instance: a named mutex decides whether this process runs the
 * main window or passes its arguments to the copy already running. The first instance loads
 * settings, adds command-line paths to the project list, selects one and runs the window.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace ARE
{
	static class Program
	{
		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// 多重起動のチェック
			Mutex mutex = new Mutex(false, Constants.prefID);
			if (mutex.WaitOne(0, false))
			{
				// 初期化
				if (PrefTool.Setup())
				{
					// 引数からパスを登録
					if (args.Length > 0)
					{
						// len marks where new entries start; idx stays -1 when no argument matched
						// or was added.
						int len = PrefTool.project_paths.Count, idx = -1, i;
						foreach (string path in args)
						{
							if ((i = PrefTool.project_paths.IndexOf(path)) >= 0)
							{
								idx = i;
							}
							else
							{
								PrefTool.project_paths.Add(path);
							}
						}
						// A newly added path wins: the last added entry is selected, otherwise the
						// last matched one.
						if (PrefTool.project_paths.Count > len) idx = PrefTool.project_paths.Count - 1;
						if (idx >= 0) PrefTool.project_selected = idx;
					}
					// 効果分からず
					Application.EnableVisualStyles();
					Application.DoEvents();
					// FormのRunメソッドを起動
					Application.Run(new MainWindow());
				}
				mutex.ReleaseMutex();
			}
			else
			{
				// 既に起動してた場合、多重起動扱いのアプリケーション
				Process pre = Win32api.GetPreviousProcess();
				if (pre != null && pre.MainWindowHandle != IntPtr.Zero)
				{
					// 先に起動した奴を引数付きで呼ぶ
					Win32api.SendCommandArg(pre.MainWindowHandle, args);
				}
			}
			mutex.Close();
		}
	}
}
