using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace CalcMeasuresTests
{
	/// <summary>
	/// Drives the program's forms in a test: a fresh database, private members, modal dialogs answered and closed.
	/// </summary>
	public static class Ui
	{
		/// <summary>
		/// This is the program's folder. The database, the help pages and the opener folder lie
		/// under it.
		/// </summary>
		public static readonly string Dir = Path.GetDirectoryName(typeof(CalcMeasures.CalcMeasures).Assembly.Location);
		/// <summary>
		/// These flags let Get and Call reach private and protected members.
		/// </summary>
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		/// <summary>A fresh copy of the shipped database, and the program's folder as working folder.</summary>
		public static void ResetDatabase()
		{
			// Relative paths used by the program resolve against its folder.
			Environment.CurrentDirectory = Dir;
			// Overwriting lets every test start from the shipped measures.orig, whatever an
			// earlier test wrote.
			File.Copy(Path.Combine(Dir, "measures.orig"), Path.Combine(Dir, "measures.sdf"), true);
		}

		/// <summary>The database of the tests, as the program's classes open it.</summary>
		public static Calc.DBCal Database()
		{
			return new Calc.DBCal("Data Source = " + Dir + "/measures.sdf");
		}

		/// <summary>Starts the main window as Main does, its registration dialog closed.</summary>
		public static CalcMeasures.CalcMeasures Start()
		{
			CalcMeasures.CalcMeasures form = null;
			// The constructor opens the registration dialog. Modal closes it with OK.
			Modal(delegate { form = new CalcMeasures.CalcMeasures(); form.Show(); form.Activate(); });
			return form;
		}

		/// <summary>How many rows (Detail controls) stand on the main window.</summary>
		public static int ShownRows(Form form)
		{
			int shown = 0;
			foreach (Control c in form.Controls)
				if (c is CalcMeasures.Detail)
					shown++;
			return shown;
		}

		public static T Get<T>(object o, string field)
		{
			// GetField looks only at the runtime type, so private fields of a base class are not
			// found. A missing field throws NullReferenceException.
			return (T)o.GetType().GetField(field, All).GetValue(o);
		}

		public static object Call(object o, string method, params object[] args)
		{
			// This walks the base types because the protected On* and WndProc methods are declared
			// there. Matching is by name and argument count only, and the first match wins.
			for (Type t = o.GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(All))
					if (m.Name == method && m.GetParameters().Length == args.Length)
						return m.Invoke(o, args);
			throw new MissingMethodException(method);
		}

		/// <summary>Raises a control's click, as a user's click does.</summary>
		public static void Click(Control c)
		{
			Call(c, "OnClick", EventArgs.Empty);
		}

		/// <summary>
		/// A real press of the mouse on c, one of several in quick succession: the windowing system
		/// hands the second of two quick presses on the same spot on as a double click.
		/// </summary>
		public static void Press(Control c, bool second)
		{
			// These are the standard left-button messages: down, or double-click for the second
			// press, then up.
			Call(c, "WndProc", Message.Create(c.Handle, second ? 0x0203 : 0x0201, (IntPtr)1, IntPtr.Zero));
			Call(c, "WndProc", Message.Create(c.Handle, 0x0202, IntPtr.Zero, IntPtr.Zero));
		}

		/// <summary>Keys typed into the focused control c, each as the windowing system hands it on.</summary>
		public static void Type(Control c, string keys)
		{
			foreach (char key in keys)
				foreach (int msg in new[] { 0x0100, 0x0102, 0x0101 })
					Call(c, "WndProc", Message.Create(c.Handle, msg, (IntPtr)(msg == 0x0102 ? key : char.ToUpper(key)), IntPtr.Zero));
		}

		/// <summary>
		/// Runs act; each modal dialog that opens meanwhile is recorded ("caption: text"), handed to answer and closed.
		/// </summary>
		public static List<string> Modal(Action act, Action<Form> answer = null)
		{
			List<string> seen = new List<string>();
			List<Form> handled = new List<Form>();
			// A Windows Forms timer ticks on the UI thread even inside a dialog's own message
			// loop. So it can close the dialog act is blocked on.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				// Closing forms changes OpenForms, so a copy is enumerated.
				foreach (Form f in new List<Form>(EnumerateForms()))
				{
					// A dialog still closing on the next tick is not recorded twice.
					if (!f.Modal || handled.Contains(f))
						continue;
					handled.Add(f);
					// Forms without msgbox_text are recorded with empty text, as in "Registration
					// Form: ".
					FieldInfo text = f.GetType().GetField("msgbox_text", All);
					seen.Add(f.Text + ": " + (text != null ? text.GetValue(f) : ""));
					if (answer != null)
						answer(f);
					// OK as the result lets the program take the accepted path.
					f.DialogResult = DialogResult.OK;
					f.Close();
				}
			};
			timer.Start();
			try
			{
				act();
				// Messages still queued by act run before the timer stops.
				Application.DoEvents();
			}
			finally
			{
				// Stopping in finally keeps a failed act from leaving the timer closing later
				// tests' dialogs.
				timer.Stop();
			}
			return seen;
		}

		static IEnumerable<Form> EnumerateForms()
		{
			foreach (Form f in Application.OpenForms)
				yield return f;
		}
	}
}
