/*
 * Starts the main window as Main does, with Ui.Modal recording and closing each modal dialog, then
 * checks the registration dialog, the first category, its rows placed on the form, the keyboard
 * and the spin button.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using CalcMeasures;
using Xunit;

namespace CalcMeasuresTests
{
	public class StartTests
	{
		[Fact]
		public void StartShowsRegistrationThenFirstCategoryWithItsRows()
		{
			Ui.ResetDatabase();
			CalcMeasures.CalcMeasures form = null;
			List<string> dialogs = Ui.Modal(delegate { form = new CalcMeasures.CalcMeasures(); form.Show(); });

			Assert.Equal(new[] { "Registration Form: " }, dialogs);
			Assert.Equal("Area", form.cbTopics.Text);
			Detail[] rows = Ui.Get<Detail[]>(form, "arrDetails");
			Assert.Equal(8, rows.Length);
			Assert.Equal("m2", rows[0].sCode);
			Assert.True(form.Controls.Contains(rows[0]));
			Assert.NotNull(Ui.Get<KBD>(form, "kbd").Parent);
			Assert.Equal(3, Ui.Get<Spinbtn>(form, "spnbtn").GetValue());
			form.Dispose();

			// With only category 2 left, a new start shows that category's nine rows.
			Ui.Database().ExecuteSQLCEQuery("DELETE FROM measures_topics WHERE itopic_id <> 2");
			dialogs = Ui.Modal(delegate { form = new CalcMeasures.CalcMeasures(); form.Show(); });
			Assert.Equal(new[] { "Registration Form: " }, dialogs);
			Assert.Equal(9, Ui.Get<Detail[]>(form, "arrDetails").Length);
			form.Dispose();
		}
	}
}
