/*
 * Exercises the main converter window end to end: choose a category, fill one row, press the
 * convert image button and read every row's text. Each test resets the database, starts a fresh
 * window and sets the accuracy spinner to 2 decimals. Results therefore read like 1'000.00, with
 * an apostrophe grouping thousands and a point for decimals. Message boxes are collected through
 * Ui.Modal and compared as 'caption: text'.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CalcMeasures;
using Xunit;

namespace CalcMeasuresTests
{
	/// <summary>
	/// Jobs of the main window: convert, temperature, keypad, accuracy and "Comma Allign", categories.
	/// </summary>
	public class MainWindowTests : IDisposable
	{
		CalcMeasures.CalcMeasures form;

		public MainWindowTests()
		{
			Ui.ResetDatabase();
			form = Ui.Start();
			Ui.Get<Spinbtn>(form, "spnbtn").SetValue(2);
		}

		public void Dispose()
		{
			form.Dispose();
		}

		Detail[] Rows
		{
			get { return Ui.Get<Detail[]>(form, "arrDetails"); }
		}

		/// <summary>
		/// Finds a row by its measure code. An unknown code throws, so a test fails at the lookup
		/// rather than on a null.
		/// </summary>
		Detail Row(string code)
		{
			foreach (Detail d in Rows)
				if (d.sCode == code)
					return d;
			throw new ArgumentException(code);
		}

		void Choose(string category)
		{
			form.cbTopics.SelectedIndex = form.cbTopics.FindStringExact(category);
		}

		List<string> Convert()
		{
			return Ui.Modal(delegate { Ui.Click(Ui.Get<Control>(form, "imageButton1")); });
		}

		[Fact]
		public void ConvertFillsEveryRowOfTheCategory()
		{
			Choose("Length");
			Row("km").sTxtValue = "1";
			Assert.Empty(Convert());
			// 1 km gives 1000 m, 100000 cm and 1000 / 1609.344 = 0.62 mi.
			Assert.Equal("1'000.00", Row("m").txtBox.Text);
			Assert.Equal("100'000.00", Row("cm").txtBox.Text);
			Assert.Equal("0.62", Row("mi").txtBox.Text);
			Assert.False(Ui.Get<Calc.DBCal>(form, "DBCE").bError);
		}

		[Fact]
		public void NegativeValuesKeepTheirSignBeforeTheGrouping()
		{
			Choose("Length");
			// The comma typed here is read as the decimal point: -2.5 mi × 1609.344 = -4023.36 m,
			// with the minus kept before the grouped digits.
			Ui.Type(Row("mi").txtBox, "-2,5");
			Assert.Empty(Convert());
			Assert.Equal("-4'023.36", Row("m").txtBox.Text);
		}

		[Fact]
		public void TemperatureConvertsByItsFormulas()
		{
			Choose("Temperature");
			Row("°F").sTxtValue = "212";
			Assert.Empty(Convert());
			// 212 °F is (212 - 32) × 5/9 = 100 °C, and 100 + 273.15 = 373.15 K. -40 is the point
			// where °F and °C meet.
			Assert.Equal("100.00", Row("°C").txtBox.Text);
			Assert.Equal("373.15", Row("K").txtBox.Text);

			Row("°C").sTxtValue = "";
			Row("K").sTxtValue = "";
			Row("°F").sTxtValue = "-40";
			Convert();
			Assert.Equal("-40.00", Row("°C").txtBox.Text);
		}

		[Fact]
		public void TwoFilledRowsGiveTheMessageAndNoneGivesNothing()
		{
			Assert.Empty(Convert());
			Choose("Mass");
			Row("kg").sTxtValue = "1";
			Row("g").sTxtValue = "5";
			// With two rows filled nothing converts: the filled rows keep their text and the empty
			// ones stay empty.
			Assert.Equal(new[] { "Warning: Choose only one measure from which to convert." }, Convert());
			Assert.Equal("5", Row("g").txtBox.Text);
			Assert.Equal("", Row("t").txtBox.Text);
		}

		[Fact]
		public void KeypadTypesIntoTheFocusedRowAndEmptiesTheOthers()
		{
			Choose("Length");
			Row("m").sTxtValue = "7";
			Ui.Call(Row("km").txtBox, "OnGotFocus", EventArgs.Empty);
			KBD kbd = Ui.Get<KBD>(form, "kbd");
			// The keys '-', '2', '.', '5', '0' build -2.50, and '<' takes the last 0 off, giving
			// -2.5. Every second key goes through Ui.Press with its flag set; the keypad handles
			// Click and DoubleClick alike.
			string[] keys = { "-", "2", ".", "5", "0", "<" };
			for (int i = 0; i < keys.Length; i++)
				foreach (Control k in kbd.Controls)
					if (k.Text == keys[i])
						Ui.Press(k, i % 2 == 1);
			Assert.Equal("-2.5", Row("km").txtBox.Text);
			Assert.Equal("", Row("m").txtBox.Text);
			foreach (Control k in kbd.Controls)
				if (k.Text == "C")
					Ui.Click(k);
			Assert.Equal("", Row("km").txtBox.Text);
		}

		[Fact]
		public void AccuracyAndCommaAllignShapeTheNextConversion()
		{
			Spinbtn spin = Ui.Get<Spinbtn>(form, "spnbtn");
			// Four presses of the up button take the accuracy from 2 to 6.
			for (int i = 0; i < 4; i++)
				Ui.Press(Ui.Get<Control>(spin, "btnUp"), i % 2 == 1);
			Assert.Equal(6, spin.GetValue());
			Choose("Length");
			Row("km").sTxtValue = "1";
			Convert();
			Assert.Equal("1'000.000000", Row("m").txtBox.Text);

			CheckBox commaAllign = Ui.Get<CheckBox>(form, "cbAddNulls");
			// Ticking Comma Allign redraws the rows without the padded decimals and raises no
			// dialog.
			Assert.Empty(Ui.Modal(delegate { Ui.Click(commaAllign); }));
			Assert.Equal("1'000", Row("m").txtBox.Text);
			Assert.Equal("1", Row("km").txtBox.Text);

			spin.SetValue(0);
			// Pressing down at 0 keeps the value at 0.
			Ui.Click(Ui.Get<Control>(spin, "btnDown"));
			Assert.Equal(0, spin.GetValue());
		}

		[Fact]
		public void TypingAndEscapeInTheCategoryListsKeepACategoryChosen()
		{
			Choose("Length");
			// \x1b is Escape, typed twice after the letters. The list still ends with a category
			// chosen and its rows loaded.
			Ui.Type(form.cbTopics, "Mass\x1b\x1b");
			Assert.Equal("Speed", form.cbTopics.Text);
			Assert.Equal("m/s", Rows[0].sCode);
			Assert.StartsWith("Settings", Ui.Modal(delegate { Ui.Get<MenuItem>(form, "menuItem4").PerformClick(); })[0]);

			int chosen = -1;
			List<string> dialogs = Ui.Modal(delegate { Ui.Get<MenuItem>(form, "miEditTopic").PerformClick(); }, delegate(Form f)
			{
				if (f is AddNewCategory)
				{
					ComboBox categories = Ui.Get<ComboBox>(f, "cbCategory");
					Ui.Type(categories, "L\x1b");
					chosen = categories.SelectedIndex;
				}
			});
			Assert.Equal(new[] { "Edit Category: " }, dialogs);
			// Typing 'L' and then Escape in the dialog's list leaves index 1 chosen rather than
			// none.
			Assert.Equal(1, chosen);
		}

		[Fact]
		public void ChoosingACategoryShowsOnlyItsRows()
		{
			Choose("Mass");
			Assert.Equal(new[] { "kg", "g", "mg", "t", "lb", "oz" }, Array.ConvertAll(Rows, delegate(Detail d) { return d.sCode; }));
			Assert.Equal(6, Ui.ShownRows(form));
		}

		[Fact]
		public void OverNineShownRowsWarnAndOpenSettings()
		{
			// Makes every measure of category 2 shown. Choosing Length then warns and opens
			// Settings, where the handler leaves only the first nine ticked, so the window ends
			// with nine rows.
			Ui.Database().ExecuteSQLCEQuery("UPDATE measures_details SET iview = 1 WHERE itopic = 2");
			List<string> dialogs = Ui.Modal(delegate { Choose("Length"); }, delegate(Form f)
			{
				if (f is Settings)
					foreach (ListViewItem item in Ui.Get<ListView>(f, "custLV").Items)
						item.Checked = item.Index < 9;
			});
			Assert.Equal("Warning: The number of the parameters is more than 9. Set the number of the active parameters from Settings.", dialogs[0]);
			Assert.StartsWith("Settings", dialogs[1]);
			Assert.Equal(9, Rows.Length);
		}
	}
}
