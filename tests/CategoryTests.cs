/*
 * Drives the category dialog AddNewCategory in its add, edit and delete modes the way a user
 * would: it presses the dialog's controls and collects the message boxes each action raises. The
 * constructor resets the database before every test, so each test starts from the same seven
 * categories. Dispose closes the dialog a test left open. Assertions compare the dialogs'
 * 'caption: text' strings and then count rows in measures_details or measures_topics to prove what
 * reached the database. Two tests go on to the main window, to see a new category convert or a
 * built-in one stay locked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CalcMeasures;
using Xunit;

namespace CalcMeasuresTests
{
	/// <summary>
	/// AddNewCategory in its three modes: add, edit and delete categories and their measures.
	/// </summary>
	public class CategoryTests : IDisposable
	{
		Calc.DBCal db;
		AddNewCategory dialog;

		public CategoryTests()
		{
			Ui.ResetDatabase();
			db = Ui.Database();
		}

		public void Dispose()
		{
			if (dialog != null)
				dialog.Dispose();
		}

		/// <summary>
		/// Seeds a user category with id 10 that holds joule (J) as its base and kilojoule (kJ), so
		/// the edit and delete tests have measures that are neither built in nor protected.
		/// </summary>
		void AddEnergy()
		{
			db.ExecuteSQLCEQuery("INSERT INTO measures_topics VALUES (10, 'Energy', NULL, 0)");
			db.ExecuteSQLCEQuery("INSERT INTO measures_details VALUES (60, 10, 'J', 'joule', 1, 'J', 1, 1, 0, NULL, NULL)");
			db.ExecuteSQLCEQuery("INSERT INTO measures_details VALUES (61, 10, 'kJ', 'kilojoule', 1000, 'J', 1, 0, 0, NULL, NULL)");
		}

		/// <summary>Opens the dialog as the main window's menu does, for the category id at index in the list.</summary>
		void Open(string mode, int id, int index)
		{
			// The dialog is created and shown inside Ui.Modal, so any message box it raises while
			// loading is caught instead of blocking the test. Edit mode takes the (id, index)
			// constructor; add and delete take the one whose first argument is true only for
			// delete.
			Ui.Modal(delegate
			{
				dialog = mode == "edit" ? new AddNewCategory(id, index) : new AddNewCategory(mode == "delete", id, index);
				dialog.Show();
			});
		}

		T Part<T>(string name)
		{
			return Ui.Get<T>(dialog, name);
		}

		List<string> Press(string button)
		{
			// Buttons go through PerformClick and any other control, such as an image button,
			// through Ui.Click. The message boxes the press raised come back as 'caption: text'
			// strings.
			return Ui.Modal(delegate
			{
				object b = Part<object>(button);
				if (b is Button)
					((Button)b).PerformClick();
				else
					Ui.Click((Control)b);
			});
		}

		List<string> Measure(string name, string code, string coef)
		{
			Press("butNewParam");
			Part<TextBox>("tbExistingParam").Text = name;
			Part<TextBox>("tbAbbreviation").Text = code;
			// A null coef leaves the coefficient box as butNewParam set it, which for the first
			// measure of a new category is 1.
			if (coef != null)
				Part<TextBox>("tbCoef").Text = coef;
			return Press("butUpdate");
		}

		int Count(string where)
		{
			return db.GetCountFromTable("measures_details", where);
		}

		[Fact]
		public void AddCategoryWithBaseAndMeasureConvertsByTheCoefficients()
		{
			Open("add", 1, 0);
			Part<TextBox>("tbCategory").Text = "Energy";
			Assert.Empty(Press("butAdd"));
			// With no measure in the category yet, butNewParam asks for the base value and presets
			// its coefficient to 1.
			Assert.Equal(new[] { "Message: Insert the base value for category Energy" }, Press("butNewParam"));
			Assert.Equal("1", Part<TextBox>("tbCoef").Text);
			Part<TextBox>("tbExistingParam").Text = "joule";
			Part<TextBox>("tbAbbreviation").Text = "J";
			Assert.Empty(Press("butUpdate"));
			Assert.Empty(Measure("kilojoule", "kJ", "1000"));
			dialog.Close();
			// The base row points to itself: its cmeasure_to is its own code J.
			Assert.Equal(1, Count("cmeasure_code = 'J' AND isBaseVal = 1 AND cmeasure_to = 'J'"));

			CalcMeasures.CalcMeasures form = Ui.Start();
			form.cbTopics.SelectedIndex = form.cbTopics.FindStringExact("Energy");
			Detail[] rows = Ui.Get<Detail[]>(form, "arrDetails");
			// Entering 1 in the joule row converts to 1 / 1000 = 0.001 in the kilojoule row.
			rows[0].sTxtValue = "1";
			Ui.Modal(delegate { Ui.Click(Ui.Get<Control>(form, "imageButton1")); });
			Assert.Equal("0.001", rows[1].txtBox.Text);
			form.Dispose();
		}

		[Fact]
		public void AddCategoryRefusesBadNames()
		{
			Open("add", 1, 0);
			TextBox name = Part<TextBox>("tbCategory");
			Assert.Equal(new[] { "Message: Insert new category before inserting new measures." }, Press("butNewParam"));
			name.Text = " ";
			Assert.Equal(new[] { "Message: Input a name for eea new category." }, Press("butAdd"));
			// This text is twenty characters, the most the dialog accepts; the added '!' makes 21
			// and draws the length warning.
			name.Text = "A name of twenty-one";
			name.Text += "!";
			Assert.Equal(new[] { "Warning: The maximal lenght for new category's name can not exceed 20 symbols" }, Press("butAdd"));
			name.Text = "Length";
			// 'Length' is a built-in category, so the name is refused as not unique, and the topic
			// count stays at the seven of the reset database.
			Assert.Equal(new[] { "Message: The name for the new category must be unique." }, Press("butAdd"));
			Assert.Equal(7, db.GetCountFromTable("measures_topics", ""));
		}

		[Fact]
		public void NewMeasuresAreCheckedBeforeTheInsert()
		{
			Open("add", 1, 0);
			Part<TextBox>("tbCategory").Text = "Energy";
			Press("butAdd");
			// The checks run in this order, and each failure stops the insert: empty name, name
			// over 20, coefficient not a number, empty abbreviation, abbreviation over 15, name
			// already used ('metre'), abbreviation already used ('m'). Both long inputs are one
			// over their limit, at 21 and 16 characters.
			Assert.Equal(new[] { "Warning: Insert a valid name for a new parameter." }, Measure("", "J", null));
			Assert.Equal(new[] { "Warning: The maximal lenght for new parameter's name can not exceed 20 symbols" }, Measure("joule of twenty-one c", "J", null));
			Assert.Empty(Measure("joule", "J", null));
			Assert.Equal(new[] { "Warning: Insert a valid deciaml value for a coefficient." }, Measure("kilojoule", "kJ", "abc"));
			Assert.Equal(new[] { "Warning: Insert a valid name for a parameter's abbreviation." }, Measure("kilojoule", "", "1000"));
			Assert.Equal(new[] { "Warning: The maximal lenght for new abbreviation's name can not exceed 15 symbols" }, Measure("kilojoule", "kilojoule-sixtee", "1000"));
			Assert.Equal(new[] { "Message: The input name for a new parameter is already existing." }, Measure("metre", "kJ", "1000"));
			Assert.Equal(new[] { "Warning: The input abbreviation for the new measure is already existing." }, Measure("kilojoule", "m", "1000"));
			// Only joule passed every check, so topic 10 holds a single measure.
			Assert.Equal(1, Count("itopic = 10"));
		}

		[Fact]
		public void EditCategoryChangesAddsAndDeletesTheUsersMeasures()
		{
			AddEnergy();
			Open("edit", 10, 1);
			DataGrid grid = Part<DataGrid>("dataGrid1");
			Assert.Equal("joule", Part<TextBox>("tbExistingParam").Text);
			// The first row is the base joule, so its name box is locked and Cut refuses it.
			Assert.False(Part<TextBox>("tbExistingParam").Enabled);
			Assert.Equal(new[] { "Message: You can not delete the base value." }, Press("butCut"));

			// Edits in the text boxes show in the grid at once. They reach the database only when
			// the current row moves away, which the count checks after moving back to row 0.
			grid.CurrentRowIndex = 1;
			Part<TextBox>("tbExistingParam").Text = "kilojoules";
			Part<TextBox>("tbCoef").Text = "1000.5";
			Assert.Equal("kilojoules", grid[1, 0]);
			Assert.Equal(1000.5, grid[1, 2]);
			grid.CurrentRowIndex = 0;
			Assert.Equal(1, Count("cmeasure_name = 'kilojoules' AND ffactor = 1000.5"));

			// New measures take the category's base code J as cmeasure_to and are not base values.
			Assert.Empty(Measure("megajoule", "MJ", "1000000"));
			Assert.Equal(1, Count("cmeasure_code = 'MJ' AND cmeasure_to = 'J' AND isBaseVal = 0"));
			grid.CurrentRowIndex = 2;
			Assert.Equal(new[] { "Question: Are you sure you want to delete 'megajoule - MJ' measure?" }, Press("butCut"));
			Assert.Equal(0, Count("cmeasure_code = 'MJ'"));
			Assert.Equal(2, grid.BindingContext[grid.DataSource].Count);

			Measure("megajoule", "MJ", "1000000");
			Measure("gigajoule", "GJ", "1000000000");
			// Renaming kilojoules to the existing 'metre' draws a warning when the row is left,
			// and the rename is dropped: kJ is still in the database after the other rows' edits
			// are saved.
			grid.CurrentRowIndex = 1;
			Part<TextBox>("tbExistingParam").Text = "metre";
			Assert.Equal(new[] { "Warning: The input name for a new parameter is already existing." }, Ui.Modal(delegate { grid.CurrentRowIndex = 2; }));
			grid.CurrentRowIndex = 3;
			Part<TextBox>("tbExistingParam").Text = "gigajoules";
			Part<TextBox>("tbAbbreviation").Text = "GJs";
			// Leaving row 3 saves both its new name and its new abbreviation.
			grid.CurrentRowIndex = 2;
			Assert.Equal(1, Count("cmeasure_code = 'kJ'"));
			Assert.Equal(1, Count("cmeasure_code = 'GJs'"));
		}

		[Fact]
		public void EditCategoryProtectsBuiltInMeasuresAndTemperature()
		{
			// Category 1 at index 0 is built in ('Area', as the combo box shows below). Its
			// coefficients are locked and none of its nine measures can be cut.
			Open("edit", 1, 0);
			Assert.False(Part<TextBox>("tbCoef").Enabled);
			Part<DataGrid>("dataGrid1").CurrentRowIndex = 1;
			Assert.Equal(new[] { "Warning: You can not delete built-in values." }, Press("butCut"));
			Assert.Equal(9, Count("itopic = 1"));

			ComboBox categories = Part<ComboBox>("cbCategory");
			// The dialog refuses Temperature and falls back to the category it had chosen.
			Assert.Equal(new[] { "Message: You cannot edit Category 'Temperature'." },
				Ui.Modal(delegate { categories.SelectedIndex = categories.FindStringExact("Temperature"); }));
			Assert.Equal("Area", categories.Text);

			// The main window's Edit Category item refuses Temperature too, but with a warning
			// instead of a message.
			CalcMeasures.CalcMeasures form = Ui.Start();
			form.cbTopics.SelectedIndex = form.cbTopics.FindStringExact("Temperature");
			Assert.Equal(new[] { "Warning: You cannot edit Category 'Temperature'." },
				Ui.Modal(delegate { Ui.Get<MenuItem>(form, "miEditTopic").PerformClick(); }));
			form.Dispose();
		}

		[Fact]
		public void DeleteCategoryDeletesTheUsersCategoryOrItsRowsAndRefusesBuiltIn()
		{
			AddEnergy();
			// Delete mode refuses built-in category 1. The user category Energy can lose a single
			// measure and then be deleted as a whole.
			Open("delete", 1, 0);
			Assert.Equal(new[] { "Warning: You can not delete basic categories." }, Press("butDelCat"));

			ComboBox categories = Part<ComboBox>("cbCategory");
			categories.SelectedIndex = categories.FindStringExact("Energy");
			Part<DataGrid>("dataGrid1").CurrentRowIndex = 1;
			Assert.Equal(new[] { "Question: Are you sure you want to delete 'kilojoule - kJ' measure?" }, Press("butDel"));
			Assert.Equal(1, Count("itopic = 10"));

			Assert.Equal(new[] { "Question: Are you sure you want to delete category: 'Energy?" }, Press("butDelCat"));
			// Removing the category deletes its remaining rows and leaves both the topics table
			// and the combo box at seven.
			Assert.Equal(0, Count("itopic = 10"));
			Assert.Equal(7, db.GetCountFromTable("measures_topics", ""));
			Assert.Equal(7, categories.Items.Count);
		}
	}
}
