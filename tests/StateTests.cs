/*
 * Checks the hidden-measures context menu, the Settings dialog and the state kept when the main
 * window closes. Each test starts from a fresh database copy. Ui.Start opens the main window with
 * its registration dialog closed. The two helpers read the codes of the shown rows and the item
 * texts of the static context menu.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CalcMeasures;
using Xunit;

namespace CalcMeasuresTests
{
	/// <summary>
	/// Hidden measures menu, Settings and the state saved on exit.
	/// </summary>
	public class StateTests
	{
		public StateTests()
		{
			Ui.ResetDatabase();
		}

		static string[] Codes(CalcMeasures.CalcMeasures form)
		{
			return Array.ConvertAll(Ui.Get<Detail[]>(form, "arrDetails"), delegate(Detail d) { return d.sCode; });
		}

		static string[] MenuTexts()
		{
			List<string> texts = new List<string>();
			foreach (MenuItem item in CalcMeasures.CalcMeasures.contextMenu1.MenuItems)
				texts.Add(item.Text);
			return texts.ToArray();
		}

		[Fact]
		public void PickingAHiddenMeasureTakesThePlaceOfThePressedRow()
		{
			CalcMeasures.CalcMeasures form = Ui.Start();
			form.cbTopics.SelectedIndex = form.cbTopics.FindStringExact("Length");
			Assert.Equal(new[] { "dm", "um", "nm" }, MenuTexts());

			Detail km = Ui.Get<Detail[]>(form, "arrDetails")[1];
			Control label = Ui.Get<Control>(Ui.Get<Control>(km, "lab1"), "labRef");
			MouseEventArgs press = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
			// OnMouseDown is raised on the row's inner label through reflection; the static
			// Detail.DetailPushed then holds km, the row the menu choice below replaces.
			Ui.Call(label, "OnMouseDown", press);
			Assert.Equal("km", Detail.DetailPushed);
			Assert.Equal(112 + 2 * 7, km.Width);
			// Choosing dm puts it at km's position among the rows, and km takes dm's place in the
			// menu.
			CalcMeasures.CalcMeasures.contextMenu1.MenuItems[0].PerformClick();

			Assert.Equal(new[] { "m", "dm", "cm", "mm", "mi", "yd", "ft", "in", "nmi" }, Codes(form));
			Assert.Equal(new[] { "km", "um", "nm" }, MenuTexts());
			form.Dispose();
		}

		[Fact]
		public void SettingsRefusesOverNineShownAndKeepsTheSaveTick()
		{
			Settings settings = null;
			Ui.Modal(delegate { settings = new Settings(2); settings.Show(); });
			ListView list = Ui.Get<ListView>(settings, "custLV");
			foreach (ListViewItem item in list.Items)
				item.Checked = true;
			// With every measure ticked, closing shows the over-nine warning and the dialog stays
			// open.
			List<string> dialogs = Ui.Modal(delegate { settings.Close(); });
			Assert.StartsWith("Warning: The number of the parameters is more than 9.", dialogs[0]);
			Assert.True(settings.Visible);

			// Unticking three leaves nine, as the count of iview = 1 rows confirms after the
			// close.
			list.Items[2].Checked = false;
			list.Items[5].Checked = false;
			list.Items[6].Checked = false;
			Ui.Get<CheckBox>(settings, "chbSave").Checked = true;
			// This close raises no dialog and writes both the ticks and the save option to the
			// database.
			Assert.Empty(Ui.Modal(delegate { settings.Close(); }));

			Calc.DBCal db = Ui.Database();
			Assert.Equal(9, db.GetCountFromTable("measures_details", "itopic = 2 AND iview = 1"));
			Assert.Equal(1, db.GetCountFromTable("measures_sys", "isave = 1"));
			// A second dialog for the same category reads the save tick back when it loads.
			Settings again = new Settings(2);
			Ui.Call(again, "OnLoad", EventArgs.Empty);
			Assert.True(Ui.Get<CheckBox>(again, "chbSave").Checked);
		}

		[Fact]
		public void ClosingSavesCategoryAndAccuracyWhichTheNextStartRestores()
		{
			CalcMeasures.CalcMeasures form = Ui.Start();
			form.cbTopics.SelectedIndex = 2;
			Ui.Get<Spinbtn>(form, "spnbtn").SetValue(5);
			// With isave still 0, the close keeps nothing: the next start shows the first category
			// and accuracy 3.
			form.Close();

			form = Ui.Start();
			Assert.Equal(0, form.cbTopics.SelectedIndex);
			Assert.Equal(3, Ui.Get<Spinbtn>(form, "spnbtn").GetValue());
			form.Dispose();

			// Once isave is 1, a start restores category 2 and accuracy 5, along with its six
			// shown rows and two hidden measures.
			Ui.Database().ExecuteSQLCEQuery("UPDATE measures_sys SET isave = 1, itopic = 2, iscale = 5");
			form = Ui.Start();
			Assert.Equal("Mass", form.cbTopics.Text);
			Assert.Equal(5, Ui.Get<Spinbtn>(form, "spnbtn").GetValue());
			Assert.Equal(6, Ui.ShownRows(form));
			Assert.Equal(new[] { "st", "ct" }, MenuTexts());
			form.Dispose();
		}
	}
}
