/*
 * Lets the user pick an interface language from the lng*.dll resource assemblies in a language
 * folder, and records the choice in language.xml in that folder. The constructor fills the list
 * from the folder and translates its own menus through Languages. Picking a list entry copies its
 * name into the read-only text box. Load, from the button or the menu, writes that name back with
 * the lng prefix, so Languages objects created later load the matching assembly. The Help items
 * open HTML pages from a Help_<language> folder beside the executable and fall back to the English
 * pages.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using OpenNETCF.Diagnostics;
using System.Data;

namespace CalcMeasures
{
	public class Lang : System.Windows.Forms.Form
	{
		/// <summary>
		/// Folder holding the language assemblies and language.xml; paths are built by plain
		/// concatenation, so it must end with a directory separator.
		/// </summary>
		private string LocationLangDLL;
		private System.Windows.Forms.ListBox lbLang;
		private System.Windows.Forms.TextBox txtSelectedLng;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuLoad;
		private System.Windows.Forms.MenuItem menuHowTo;
		private System.Windows.Forms.Button butLoad;


		public Lang(string LocationLangDLL)
		{
			// Stored first, because both FillListBox and SetLanguage read the folder from this
			// field.
			this.LocationLangDLL = LocationLangDLL;
			InitializeComponent();
			FillListBox();
			if (!SetLanguage())
				Application.Exit();
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.txtSelectedLng = new System.Windows.Forms.TextBox();
			this.butLoad = new System.Windows.Forms.Button();
			this.lbLang = new System.Windows.Forms.ListBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuLoad = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuHowTo = new System.Windows.Forms.MenuItem();
			// 
			// txtSelectedLng
			// 
			this.txtSelectedLng.Enabled = false;
			this.txtSelectedLng.Location = new System.Drawing.Point(12, 24);
			this.txtSelectedLng.Size = new System.Drawing.Size(160, 22);
			this.txtSelectedLng.Text = "";
			// 
			// butLoad
			// 
			this.butLoad.Location = new System.Drawing.Point(179, 24);
			this.butLoad.Size = new System.Drawing.Size(48, 22);
			this.butLoad.Text = "Load";
			this.butLoad.Click += new System.EventHandler(this.butLoad_Click);
			// 
			// lbLang
			// 
			this.lbLang.Location = new System.Drawing.Point(12, 72);
			this.lbLang.Size = new System.Drawing.Size(212, 142);
			this.lbLang.SelectedIndexChanged += new System.EventHandler(this.lbLang_SelectedIndexChanged);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuFile);
			this.mainMenu1.MenuItems.Add(this.menuHelp);
			// 
			// menuFile
			// 
			this.menuFile.MenuItems.Add(this.menuExit);
			this.menuFile.MenuItems.Add(this.menuLoad);
			this.menuFile.Text = "File";
			// 
			// menuExit
			// 
			this.menuExit.Text = "Exit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuLoad
			// 
			this.menuLoad.Text = "Load";
			this.menuLoad.Click += new System.EventHandler(this.menuLoad_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.MenuItems.Add(this.menuAbout);
			this.menuHelp.MenuItems.Add(this.menuItem5);
			this.menuHelp.MenuItems.Add(this.menuHowTo);
			this.menuHelp.Text = "Help";
			// 
			// menuAbout
			// 
			this.menuAbout.Text = "About";
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "-";
			// 
			// menuHowTo
			// 
			this.menuHowTo.Text = "How To ?";
			this.menuHowTo.Click += new System.EventHandler(this.menuHowTo_Click);
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			// 
			// Lang
			// 
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(234, 272);
			this.Controls.Add(this.lbLang);
			this.Controls.Add(this.butLoad);
			this.Controls.Add(this.txtSelectedLng);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Text = "Language settings";
		}

		private void FillListBox()
		{

			// Lists only files matching lng*.dll; if the folder does not exist, Directory.GetFiles
			// throws out of the constructor.
			string[] list = Directory.GetFiles(this.LocationLangDLL, "lng*.dll");

			lbLang.Items.Clear();

			for (int i = 0; i < list.Length; ++i)
			{
				string temp = Path.GetFileName(list[i]);
				// Strips the three-letter "lng" prefix and then the four-character ".dll"
				// extension, so "lngEnglish.dll" becomes "English"; LoadLang later turns it back
				// into "lngEnglish".
				temp = temp.Substring(3);
				temp = temp.Substring(0, temp.Length - 4);
				lbLang.Items.Add(temp);
			}
		}

		private bool SetLanguage()
		{
			//Change the menu language here
			string prefix = "C-4-";
			Languages lang = new Languages(LocationLangDLL);
			// Bind the menu items
			this.Text = lang.GetFromStringTable(prefix + "frmName");
			menuFile.Text = lang.GetFromStringTable(prefix + "menuFile");
			menuExit.Text = lang.GetFromStringTable(prefix + "menuExit");
			menuHelp.Text = lang.GetFromStringTable(prefix + "menuHelp");
			menuAbout.Text = lang.GetFromStringTable(prefix + "menuAbout");
			menuHowTo.Text= lang.GetFromStringTable(prefix + "HowTo");
			menuLoad.Text = lang.GetFromStringTable(prefix + "menuLoad");
			butLoad.Text = lang.GetFromStringTable(prefix + "butLoad");
			return true;
		}

		private void LoadLang()
		{
			// Builds a one-table, one-column DataSet in the shape Languages.GetLanguageName reads,
			// where the first value of the first row of table Language is the assembly name.
			DataSet myDS = new DataSet();
			string tableName = "Language";
			myDS.Tables.Add(tableName);
			myDS.Tables[tableName].Columns.Add("Lang", typeof(String));
			DataRow myRow = myDS.Tables[tableName].NewRow();
			object [] myItemArray = new object[1];

			// With nothing selected, the method returns without writing anything and the form
			// stays open.
			if (txtSelectedLng.Text == "")
				return;

			try
			{
				myItemArray[0] = "lng" + txtSelectedLng.Text;
				myRow.ItemArray = myItemArray;
				myDS.Tables[tableName].Rows.Add(myRow);
				// Overwrites language.xml; each Languages object reads the file when it is built,
				// so the new choice affects only objects created after this.
				myDS.WriteXml(LocationLangDLL + "language.xml");
				this.Close();
			}
			catch
			{
				// On any failure, the choice falls back to lngEnglish and the file is written
				// again.
				myItemArray[0] = "lngEnglish";

				myRow.ItemArray = myItemArray;
				// If the first Rows.Add succeeded before WriteXml failed, the row is already in
				// the table and adding it again would throw, so it is added only while still
				// detached.
				if (myRow.RowState == DataRowState.Detached)
					myDS.Tables[tableName].Rows.Add(myRow);
				myDS.WriteXml(LocationLangDLL + "language.xml");
				this.Close();
			}
		}

		private void lbLang_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The item is the stripped name, for example "English", without the lng prefix.
			txtSelectedLng.Text = lbLang.SelectedItem.ToString();
		}

		private void butLoad_Click(object sender, System.EventArgs e)
		{
			LoadLang();
		}

		private void menuLoad_Click(object sender, System.EventArgs e)
		{
			LoadLang();
		}

		private void menuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuAbout_Click(object sender, System.EventArgs e)
		{
			// Help pages sit under the executable's folder, while languages sit in its parent's
			// Languages subfolder; for an executable in \App\bin, help is under \App\bin and
			// languages under \App\Languages\.
			string pathCode = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string tempPath = Path.GetDirectoryName(pathCode);
			Languages lang = new Languages(tempPath + "\\Languages\\");
			string lngName;
			// GetLanguageName rereads language.xml and, when it cannot, shows an error box and
			// returns lngEnglish; with the constructor's own call, a broken file can raise that
			// box up to three times here.
			if (lang.GetLanguageName() != string.Empty)
			{
				lngName = lang.GetLanguageName();
				// Drops the lng prefix, so "lngGerman" leads to the Help_German folder and a file
				// name starting with CVGerman.
				lngName = lngName.Substring(3);
			}
			else
				lngName = "English";
			string fileLocation = pathCode + @"\Help_" + lngName + @"\CV" + lngName + "_About_GalsaLio.htm";
			FileInfo info = new FileInfo(fileLocation);
			if(info.Exists)
				Process.Start(fileLocation);
			else
			{
				// A missing localized page is reported, and then the English page is opened if
				// present; if neither exists, only the warning appears.
				MessageBox.Show(@"There is no " + lngName + @" help installed.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				FileInfo info2 = new FileInfo(pathCode + @"\Help_English\CVEnglish_About_GalsaLio.htm");
				if(info2.Exists)
					Process.Start(pathCode + @"\Help_English\CVEnglish_About_GalsaLio.htm");
			}
		}

		private void menuHowTo_Click(object sender, System.EventArgs e)
		{
			string pathCode = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string tempPath = Path.GetDirectoryName(pathCode);
			Languages lang = new Languages(tempPath + "\\Languages\\");
			string lngName;
			if (lang.GetLanguageName() != string.Empty)
			{
				lngName = lang.GetLanguageName();
				lngName = lngName.Substring(3);
			}
			else
				lngName = "English";
			// Same lookup and English fallback as menuAbout_Click, but for the How_to page.
			string fileLocation = pathCode + @"\Help_" + lngName + @"\CV" + lngName + "_How_to.htm";
			FileInfo info = new FileInfo(fileLocation);
			if(info.Exists)
				Process.Start(fileLocation);
			else
			{
				MessageBox.Show(@"There is no " + lngName + @" help installed.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				FileInfo info2 = new FileInfo(pathCode + @"\Help_English\CVEnglish_How_to.htm");
				if(info2.Exists)
					Process.Start(pathCode + @"\Help_English\CVEnglish_How_to.htm");
			}

		}
	}
}
