using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ARE.Tests
{
	/// <summary>
	/// Runs the program's own start-up in a fresh preference folder and reaches the parts of its
	/// windows that the user sees.
	/// </summary>
	static class Harness
	{
		const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// Points the preference folder (~/.config/ARE under Mono) at a new temporary folder and
		/// runs PrefTool.Setup; returns that preference folder.
		/// </summary>
		public static string NewPrefs()
		{
			string dir = Path.Combine(Path.GetTempPath(), "are-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
			Assert.True(PrefTool.Setup());
			return Path.Combine(dir, Constants.prefID);
		}

		/// <summary>
		/// A shown main window over fresh preferences, with the sample project in its one tab.
		/// </summary>
		public static MainWindow Window()
		{
			NewPrefs();
			MainWindow w = new MainWindow();
			w.Show();
			Pump();
			return w;
		}

		/// <summary>
		/// Disposes the window without the closing prompts.
		/// </summary>
		public static void Shut(MainWindow w)
		{
			Set(w, "inhibitClose", false);
			w.Dispose();
		}

		public static void Pump()
		{
			for (int i = 0; i < 5; i++)
				Application.DoEvents();
		}

		public static TabControlEx Tabs(MainWindow w) { return Get<TabControlEx>(w, "TC0"); }
		public static TabPageEx Tab(MainWindow w) { return (TabPageEx)Tabs(w).SelectedTab; }
		public static string Status(MainWindow w, string label) { return Get<ToolStripStatusLabel>(w, label).Text; }

		public static T Get<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, ANY).GetValue(o);
		}

		public static void Set(object o, string name, object value)
		{
			o.GetType().GetField(name, ANY).SetValue(o, value);
		}

		public static object Call(object o, string name, params object[] args)
		{
			Type t = o as Type ?? o.GetType();
			MethodInfo m = t.GetMethods(ANY).First(x => x.Name == name && x.GetParameters().Length == args.Length);
			try {
				return m.Invoke(o is Type ? null : o, args);
			}
			catch (TargetInvocationException e) {
				throw e.InnerException;
			}
		}

		/// <summary>
		/// Answers the dialogs that open next, one step each, in the order they open. A step runs
		/// from the dialog's own message queue, so a step that opens another dialog does not hold
		/// up the next answer.
		/// </summary>
		public static void Answers(params Action<Form>[] steps)
		{
			int next = 0;
			Form last = null;
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) => {
				Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && !(x is MainWindow));
				if (f == null || f == last) return;
				last = f;
				Action<Form> step = steps[next++];
				if (next == steps.Length) timer.Dispose();
				f.BeginInvoke(step, f);
			};
			timer.Start();
		}

		public static Action<Form> Result(DialogResult r)
		{
			return f => f.DialogResult = r;
		}

		/// <summary>
		/// Types a path into a file dialog and accepts it.
		/// </summary>
		public static Action<Form> TypePath(string path)
		{
			return f => {
				f.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
				f.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
			};
		}

		/// <summary>
		/// Presses a key on the main window as its key handling sees it.
		/// </summary>
		public static bool Key(MainWindow w, Keys keys)
		{
			Message m = new Message { Msg = 0x100 };
			return (bool)Call(w, "ProcessCmdKey", m, keys);
		}

		public static ToolStripItem Item(ToolStripItemCollection items, CommandType type)
		{
			return items.Cast<ToolStripItem>().First(i => type.Equals(i.Tag));
		}

		/// <summary>
		/// The colour the editor shows at an offset.
		/// </summary>
		public static System.Drawing.Color ColorAt(RichTextBox editor, int offset)
		{
			Pump();
			editor.Select(offset, 1);
			return editor.SelectionColor;
		}

		public static string TempFile(string name, string text)
		{
			string dir = Path.Combine(Path.GetTempPath(), "are-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string path = Path.Combine(dir, name);
			if (text != null) File.WriteAllText(path, text);
			return path;
		}
	}
}
