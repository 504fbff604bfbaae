/*
 * Exercises the program's public calls outside the main window, each against a fresh copy of the
 * shipped database: expression evaluation and the bError flag, category buttons and grid binding,
 * raw SQL statements, the CustomListView list fed by a table, a filtered view or an SQL query, and
 * the device ID and language strings. xUnit builds a new instance for every test, so the
 * constructor's reset runs before each one and a change such as the UPDATE below never reaches
 * another test.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using CalcMeasures;
using Xunit;

namespace CalcMeasuresTests
{
	/// <summary>
	/// The public calls beside the window: DBCal, CustomListView, DevID, Languages.
	/// </summary>
	public class PublicCallTests
	{
		Calc.DBCal db;

		public PublicCallTests()
		{
			Ui.ResetDatabase();
			db = Ui.Database();
		}

		[Fact]
		public void CalculateEvaluatesAnExpressionAndFlagsABadOne()
		{
			// A good expression clears bError and returns its result as a string; an incomplete
			// one returns an empty string and sets bError.
			Assert.Equal("7", db.Calculate("2 * 3.5"));
			Assert.False(db.bError);
			Assert.Equal("", db.Calculate("2 *"));
			Assert.True(db.bError);
		}

		[Fact]
		public void InitTopicButtonsAndGridPopulateReadTheCategories()
		{
			// Seven slots are handed in, but only slot 1 is checked: it gets the category numbered
			// 2, with its text and image file.
			TopicButton[] buttons = new TopicButton[7];
			db.InitTopicButtons(buttons);
			Assert.Equal("Length", buttons[1].Text);
			Assert.Equal(2, buttons[1].iNum);
			Assert.Equal("length.gif", buttons[1].ImagePath);

			DataGrid grid = new DataGrid();
			DataTable measures = db.gridPopulate(grid, 2);
			Assert.Same(measures, grid.DataSource);
			Assert.Equal(12, measures.Rows.Count);
			Assert.Equal("metre", measures.Rows[0]["cmeasure_name"]);
		}

		[Fact]
		public void ExecuteSQLCEQueryUpdatesAndSetsTheErrorOnABadStatement()
		{
			// The written scale is read back through GetAutoRunParameters; an unknown table sets
			// bError and puts the table name in sExceptionText.
			db.ExecuteSQLCEQuery("UPDATE measures_sys SET iscale = 7");
			int topic, scale;
			db.GetAutoRunParameters(out topic, out scale);
			Assert.Equal(7, scale);
			Assert.False(db.bError);

			db.ExecuteSQLCEQuery("UPDATE no_table SET x = 1");
			Assert.True(db.bError);
			Assert.Contains("no_table", db.sExceptionText);
		}

		[Fact]
		public void CustomListViewShowsATableAndAFilteredSortedView()
		{
			DataTable table = new DataTable();
			table.Columns.Add("name");
			table.Columns.Add("iview", typeof(int));
			table.Rows.Add("metre", 1);
			table.Rows.Add("foot", 0);
			table.Rows.Add("inch", 1);
			CustomListView.CustomListView list = new CustomListView.CustomListView();
			list.CheckBoxes = true;

			list.RefreshList(table);
			Assert.Equal(3, list.Items.Count);
			Assert.False(list.Items[1].Checked);
			Assert.Equal("name", list.Columns[0].Text);

			// Filter and sort are applied through the DataView overload: the foot row (iview 0)
			// drops out and the other two come in name order.
			list.strDataFilter = "iview = 1";
			list.strSort = "name ASC";
			list.RefreshList(new DataView(table));
			Assert.Equal(new[] { "inch", "metre" }, new[] { list.Items[0].Text, list.Items[1].Text });
			Assert.True(list.Items[0].Checked);

			list.DataSource = table;
			list.ColumnClick_method(list, new ColumnClickEventArgs(0));
			Assert.Equal(new[] { "metre", "inch" }, new[] { list.Items[0].Text, list.Items[1].Text });
		}

		[Fact]
		public void CustomListViewFillsFromSqlAndSortsByColumnClicks()
		{
			CustomListView.CustomListView list = new CustomListView.CustomListView();
			list.Fill("Data Source = " + Ui.Dir + "/measures.sdf", "select cmeasure_name, cmeasure_code, iview from measures_details where itopic = 3",
				new ArrayList(new[] { "Name", "Code", "View" }), new ArrayList(new[] { 100, 50, 0 }));
			Assert.Equal(8, list.Items.Count);
			Assert.Equal("Code", list.Columns[1].Text);

			// A second click on the same column changes which row comes first, from code t to code
			// ct.
			list.ColumnClick_method(list, new ColumnClickEventArgs(1));
			Assert.Equal("t", list.Items[0].SubItems[1].Text);
			list.ColumnClick_method(list, new ColumnClickEventArgs(1));
			Assert.Equal("ct", list.Items[0].SubItems[1].Text);
		}

		[Fact]
		public void DeviceIdHasTenDigitsAndLanguagesMarkAMissingKey()
		{
			Assert.Matches("^[0-9]{10}$", DevID.devid.GetDeviceID());
			Languages lang = new Languages(Path.GetDirectoryName(Ui.Dir) + "/Languages/");
			Assert.Equal("File", lang.GetFromStringTable("M-1-miFile"));
			Assert.Equal("!", lang.GetFromStringTable("no such key"));
		}
	}
}
