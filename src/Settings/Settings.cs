/*
 * Form that lists the measures of one topic, each with a checkbox, plus a checkbox for saving
 * state on exit, backed by measures.sdf in the executable's folder. The constructor translates the
 * texts first, because InitListView uses the translated column headers. It then fills the list
 * from a query on measures_details filtered by the topic and opens DBCal on the same database. On
 * load, the save box is ticked when measures_sys has exactly one row with isave = 1. On closing,
 * the list and the box go to DBCal.UpdateViewStatus, and the form stays open when that call
 * returns more than 9.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calc;
using CustomListView;
using CalcMeasures;
using System.IO;
using System.Reflection;

namespace CalcMeasures
{
	public class Settings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox chbSave;
		private CustomListView.CustomListView custLV;
		private Calc.DBCal DBCE;
		private string ColName;
		private string ColAbbrev;
		private string ColView;
		private string message1;
		private string caption1;
		/// <summary>
		/// Topic number, inserted with ToString into the itopic filter of the list query.
		/// </summary>
		private int m_iTopic = 0;

		//----------------------------------------------------
		public Settings(int iTopic)
		{
			m_iTopic = iTopic;
			InitializeComponent();
			ChangeLanguage();
			InitListView();
			string tempPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// Created last; Settings_Load and Settings_Closing use it, and both run only after the
			// constructor has returned.
			DBCE = new DBCal("Data Source = " + tempPath + @"\measures.sdf");
		}

		//----------------------------------------------------
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		//----------------------------------------------------
		private void InitializeComponent()
		{
			chbSave = new System.Windows.Forms.CheckBox();
			chbSave.Location = new System.Drawing.Point(4, 248);
			chbSave.Size = new System.Drawing.Size(194, 20);
			chbSave.Text = "Save state on exit?";
			// 
			// Settings
			// 
			this.ClientSize = new System.Drawing.Size(234, 295);
			this.Controls.Add(chbSave);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Settings";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Settings_Closing);
			this.Load += new System.EventHandler(this.Settings_Load);

		}

		//---------------------------------------------------------------
		private void InitListView()
		{
			custLV = new CustomListView.CustomListView();
			this.Controls.Add(custLV);
			custLV.Location = new System.Drawing.Point(0, 0);
			custLV.Size = new System.Drawing.Size(240, 200);
			custLV.CheckBoxes = true;
			// Header texts and widths are paired by position (name 160, abbreviation 78, view 0),
			// matching the three columns the query selects.
			ArrayList details = new System.Collections.ArrayList();
			details.Add(ColName);
			details.Add(ColAbbrev);
			details.Add(ColView);
			ArrayList size = new System.Collections.ArrayList();
			size.Add(160);
			size.Add(78);
			size.Add(0);
			string tempPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string DBLoc = "Data Source = " + tempPath + @"\measures.sdf";
			// Returns cmeasure_name, cmeasure_code and iview for rows whose itopic equals the
			// topic; for topic 3 the filter reads "itopic = 3".
			custLV.Fill(DBLoc, "select cmeasure_name, cmeasure_code, iview from measures_details where  itopic = " + m_iTopic.ToString(), details, size);
		}

		//-----------------------------------------------------
		private void Settings_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A return above 9 shows the translated error and sets e.Cancel, so the form stays
			// open and the user can change the list and close again.
			if(DBCE.UpdateViewStatus(custLV, chbSave.Checked) > 9)
			{
				MessageBox.Show(message1, caption1, 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error, 
					MessageBoxDefaultButton.Button1);
				e.Cancel = true;
				
			}
		}

		//----------------------------------------------------
		private void Settings_Load(object sender, System.EventArgs e)
		{
			// Any count other than exactly 1, such as 0 or 2, leaves the box unchecked.
			if(DBCE.GetCountFromTable("measures_sys", "isave = 1") == 1)
				chbSave.Checked = true;
		}

		//----------------------------------------------------
		private void ChangeLanguage()
		{
			// Strings come from the parent folder's Languages subfolder, while the database is
			// read from the executable's own folder; the keys use the M- prefixes rather than a
			// prefix of this form.
			string tempPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			tempPath = Path.GetDirectoryName(tempPath);
			string path = tempPath + "\\Languages\\";

			this.chbSave.Text = Languages.GetFromStringTable(path, "M-3-chbSave");
			this.Text = Languages.GetFromStringTable(path, "M-1-menuItem4");
			ColName = Languages.GetFromStringTable(path, "M-2-dataGridTextBoxColumn1");
			ColAbbrev = Languages.GetFromStringTable(path, "M-2-labAbbreviation");
			ColView = Languages.GetFromStringTable(path, "M-3-View");
			message1 = Languages.GetFromStringTable(path, "M-1-mBoxText1");
			caption1 = Languages.GetFromStringTable(path, "M-1-mBoxWarning");
		}

	}
}
