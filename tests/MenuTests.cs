/*
 * Covers the menu jobs outside conversion: switching language, opening help pages, the Edit menu's
 * clipboard items, backup and restore, the registration form and Exit. Each test resets the
 * database. Dispose writes back language.xml as it was read when the test class was built, deletes
 * any generated lngGerman.dll and closes the main window. Two helpers set things up: MakeGerman
 * writes a second language assembly next to the English one, and Opened records which files the
 * program asked to open by putting a logging xdg-open first on the PATH.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using CalcMeasures;
using reg_test;
using Xunit;

namespace CalcMeasuresTests
{
	/// <summary>
	/// Languages, Help, clipboard, backup, registration and Exit.
	/// </summary>
	public class MenuTests : IDisposable
	{
		/// <summary>
		/// The Languages folder sits beside the directory Ui.Dir names, not inside it.
		/// </summary>
		static readonly string LangDir = Path.GetDirectoryName(Ui.Dir) + "/Languages/";
		/// <summary>
		/// This is read before any test changes the file, so Dispose can write it back.
		/// </summary>
		string languageXml = File.ReadAllText(LangDir + "language.xml");
		CalcMeasures.CalcMeasures form;

		public MenuTests()
		{
			Ui.ResetDatabase();
		}

		public void Dispose()
		{
			File.WriteAllText(LangDir + "language.xml", languageXml);
			File.Delete(LangDir + "lngGerman.dll");
			if (form != null)
				form.Dispose();
		}

		/// <summary>A second language for the test: every English text with "[de] " before it.</summary>
		static void MakeGerman()
		{
			// The saved assembly and its resource follow the English one's naming
			// (lngX.lngX.resources), so the program can load it the same way.
			AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("lngGerman"), AssemblyBuilderAccess.Save, LangDir);
			IResourceWriter writer = ab.DefineDynamicModule("lngGerman", "lngGerman.dll").DefineResource("lngGerman.lngGerman.resources", "", ResourceAttributes.Public);
			ResourceSet english = new ResourceSet(Assembly.LoadFrom(LangDir + "lngEnglish.dll").GetManifestResourceStream("lngEnglish.lngEnglish.resources"));
			foreach (DictionaryEntry entry in english)
				writer.AddResource((string)entry.Key, "[de] " + entry.Value);
			ab.Save("lngGerman.dll");
		}

		/// <summary>Runs act with a stand-in xdg-open on the PATH and gives the files it was asked to open.</summary>
		static string[] Opened(Action act, out List<string> dialogs)
		{
			string bin = Path.Combine(Ui.Dir, "opener");
			Directory.CreateDirectory(bin);
			string log = Path.Combine(bin, "opened");
			File.Delete(log);
			// The script only appends its first argument to the log, so nothing is really opened.
			File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> \"" + log + "\"\n");
			System.Diagnostics.Process.Start("chmod", "+x " + bin + "/xdg-open").WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			// The folder is prepended only once; later calls find it already at the front.
			if (!path.StartsWith(bin))
				Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
			dialogs = Ui.Modal(act);
			// Process.Start returns before the script runs, so the test waits up to 50 × 100 ms =
			// 5 seconds for the log to appear.
			for (int i = 0; i < 50 && !File.Exists(log); i++)
				Thread.Sleep(100);
			return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
		}

		[Fact]
		public void LanguagesListsLoadsAndTheMainWindowFollows()
		{
			MakeGerman();
			Lang none = new Lang(LangDir);
			none.Show();
			// With nothing selected in the list, Load leaves language.xml as it was.
			Ui.Get<Button>(none, "butLoad").PerformClick();
			Assert.Equal(languageXml, File.ReadAllText(LangDir + "language.xml"));
			none.Dispose();
			form = Ui.Start();
			Ui.Modal(delegate { Ui.Get<MenuItem>(form, "miLanguages").PerformClick(); }, delegate(Form lang)
			{
				ListBox list = Ui.Get<ListBox>(lang, "lbLang");
				Assert.Equal(new object[] { "English", "German" }, new ArrayList(list.Items).ToArray());
				list.SelectedItem = "German";
				Ui.Get<Button>(lang, "butLoad").PerformClick();
			});
			// Loading German writes its assembly name into language.xml and relabels the open main
			// window at once.
			Assert.Contains("<Lang>lngGerman</Lang>", File.ReadAllText(LangDir + "language.xml"));
			Assert.Equal("[de] File", Ui.Get<MenuItem>(form, "miFile").Text);
			Assert.Equal("[de] Accuracy:", Ui.Get<Control>(form, "labRound").Text);
		}

		[Fact]
		public void HelpOpensThePageOfTheLanguageElseSaysSoAndOpensEnglish()
		{
			form = Ui.Start();
			List<string> dialogs;
			string[] opened = Opened(delegate { Ui.Get<MenuItem>(form, "miHelp").PerformClick(); }, out dialogs);
			Assert.Empty(dialogs);
			// English is the current language, so the How to page opens with no dialog.
			Assert.Equal(new[] { Ui.Dir + "/Help_English/CVEnglish_How_to.htm" }, opened);

			MakeGerman();
			// German becomes the current language with no German help pages. The program says so
			// and falls back to the English page, from the main window and from the Lang form
			// alike.
			File.WriteAllText(LangDir + "language.xml", languageXml.Replace("lngEnglish", "lngGerman"));
			opened = Opened(delegate { Ui.Get<MenuItem>(form, "miAbout").PerformClick(); }, out dialogs);
			Assert.Equal(new[] { "Info: There is no German help installed." }, dialogs);
			Assert.Equal(new[] { Ui.Dir + "/Help_English/CVEnglish_About_GalsaLio.htm" }, opened);

			Lang lang = new Lang(LangDir);
			opened = Opened(delegate { Ui.Get<MenuItem>(lang, "menuHowTo").PerformClick(); }, out dialogs);
			Assert.Equal(new[] { "Info: There is no German help installed." }, dialogs);
			Assert.Equal(new[] { Ui.Dir + "/Help_English/CVEnglish_How_to.htm" }, opened);
		}

		[Fact]
		public void EditMenuCutsCopiesAndPastesOnTheFocusedRow()
		{
			form = Ui.Start();
			// The clipboard is made non-empty so that Paste is enabled later.
			Clipboard.SetText(" ");
			TextBox row = Ui.Get<Detail[]>(form, "arrDetails")[1].txtBox;
			row.Focus();
			row.Text = "1234";
			// This selects '23' out of '1234'; Cut leaves '14' and puts '23' on the clipboard.
			row.Select(1, 2);
			MenuItem edit = Ui.Get<MenuItem>(form, "miEdit");
			// The Edit menu sets its items' Enabled state only when it pops up, so the test raises
			// OnPopup before each check.
			Ui.Call(edit, "OnPopup", EventArgs.Empty);
			Assert.True(Ui.Get<MenuItem>(form, "miCut").Enabled);
			Ui.Get<MenuItem>(form, "miCut").PerformClick();
			Assert.Equal("14", row.Text);
			Assert.Equal("23", Clipboard.GetText());

			// An empty selection disables Copy, and pasting '23' at position 1 turns '14' back
			// into '1234'.
			row.Select(1, 0);
			Ui.Call(edit, "OnPopup", EventArgs.Empty);
			Assert.False(Ui.Get<MenuItem>(form, "miCopy").Enabled);
			Assert.True(Ui.Get<MenuItem>(form, "miPaste").Enabled);
			Ui.Get<MenuItem>(form, "miPaste").PerformClick();
			Assert.Equal("1234", row.Text);

			row.Select(0, 4);
			Ui.Get<MenuItem>(form, "miCopy").PerformClick();
			Assert.Equal("1234", Clipboard.GetText());
		}

		[Fact]
		public void BackupCopiesTheDatabaseAndRestoreBringsItBack()
		{
			// The backup goes to the program's folder under the user's documents. Deleting it
			// first makes the first Restore find nothing.
			string copy = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GalsaLio/measures.sdf");
			File.Delete(copy);
			form = Ui.Start();
			BackUpFrm backup = new BackUpFrm("GalsaLio", "measures.sdf", "itopic_id", "measures_topics");
			backup.Show();
			Assert.Equal(new[] { "Restore: There is no backup of the database in " + copy + "." }, Ui.Modal(delegate { Ui.Get<Button>(backup, "butRestore").PerformClick(); }));
			Assert.Equal(new[] { "Backup: The database was saved to " + copy + "." }, Ui.Modal(delegate { Ui.Get<Button>(backup, "butBackup").PerformClick(); }));

			// An eighth category is added to the live database after the backup. Restore counts
			// the seven topics in the backup and copies it back, and menuItem3 reloads the window
			// with seven.
			Ui.Database().ExecuteSQLCEQuery("INSERT INTO measures_topics VALUES (10, 'Energy', NULL, 0)");
			Assert.Equal(new[] { "Restore: The database was restored. It holds 7 categories." }, Ui.Modal(delegate { Ui.Get<Button>(backup, "butRestore").PerformClick(); }));
			backup.Dispose();
			Ui.Modal(delegate { Ui.Get<MenuItem>(form, "menuItem3").PerformClick(); });
			Assert.Equal(7, form.cbTopics.Items.Count);

			// A file that is not a database fails while opening or counting. That happens before
			// the copy, so the live database keeps its seven categories.
			File.WriteAllText(copy, "no database");
			backup = new BackUpFrm("GalsaLio", "measures.sdf", "itopic_id", "measures_topics");
			backup.Show();
			Assert.StartsWith("Restore: The backup cannot be restored", Ui.Modal(delegate { Ui.Get<Button>(backup, "butRestore").PerformClick(); })[0]);
			Assert.Equal(7, Ui.Database().GetCountFromTable("measures_topics", ""));
			backup.Dispose();
			File.Delete(copy);
		}

		[Fact]
		public void RegistrationRefusesTheKeyResetsAndShowsTheSupportAddress()
		{
			zennodor_reg reg = new zennodor_reg("GalsaLio", "BN1", "CN4");
			reg.Show();
			TextBox[] keys = { Ui.Get<TextBox>(reg, "txtKey"), Ui.Get<TextBox>(reg, "txtKey1"), Ui.Get<TextBox>(reg, "txtKey2") };
			keys[0].Text = "1234";
			keys[1].Text = "5678";
			keys[2].Text = "90123";
			// The licence check refuses every key and shows the message itself.
			Assert.Equal(new[] { "Registration: The key is not valid for GalsaLio." }, Ui.Modal(delegate { Ui.Get<Button>(reg, "butOK").PerformClick(); }));
			// Reset empties all three key boxes.
			Ui.Get<Button>(reg, "btnReset").PerformClick();
			Assert.Equal("", keys[0].Text + keys[1].Text + keys[2].Text);
			// Help shows the support text in a message box with an empty caption, and the key
			// label keeps its text.
			Assert.Equal(new[] { ": For any problems concerning this software please write to:  support@vendor.example" },
				Ui.Modal(delegate { Ui.Get<Button>(reg, "butHelp").PerformClick(); }));
			Assert.Equal("Enter KEY: ", Ui.Get<Control>(reg, "labKey").Text);
			reg.Dispose();
		}

		[Fact]
		public void ExitClosesAndSavesTheState()
		{
			form = Ui.Start();
			form.cbTopics.SelectedIndex = 2;
			Ui.Get<Spinbtn>(form, "spnbtn").SetValue(4);
			// Exit hides the window and stores the chosen category index and the accuracy, which
			// GetAutoRunParameters reads back as 2 and 4.
			Ui.Get<MenuItem>(form, "menuItem1").PerformClick();
			Assert.False(form.Visible);
			int topic, scale;
			Ui.Database().GetAutoRunParameters(out topic, out scale);
			Assert.Equal(2, topic);
			Assert.Equal(4, scale);
		}
	}
}
