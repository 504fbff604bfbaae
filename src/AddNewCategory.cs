/*
 * Edits the measures_details and measures_topics tables of measures.sdf in one of three modes
 * chosen by the constructor: editing the measures of a category, adding a new category with its
 * measures, or deleting categories and measure rows. The grid shows one topic's rows, and three
 * text boxes mirror its current row. Their TextChanged handlers copy typing into the grid, and
 * updateDB writes the edits of the previously selected row back when the grid cell changes, on a
 * topic change or when the form closes. A new measure is started by butNewParam_Click, which sets
 * insDelFlag and clears the boxes, and is stored by butUpdate_Click. The prev* fields, ID and
 * prevRowIndex are a snapshot of the row last loaded into the boxes, which updateDB compares
 * against and uses as the key of its UPDATE.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using System.IO;
using System.Data.SqlServerCe;
using Calc;
using ZENNODOR_ImageButton;

namespace CalcMeasures 
{
	public class AddNewCategory : System.Windows.Forms.Form
	{
		/// <summary>
		/// Helper pointing at the same database file; here it only fills cbCategory with the
		/// topics.
		/// </summary>
		DBCal DBCE;
		/// <summary>
		/// Adapter from the last gridPopulate call; butUpdate_Click, butDel_Click and updateDB
		/// attach their insert, delete and update commands to it and execute them directly.
		/// </summary>
		SqlCeDataAdapter da;
		/// <summary>
		/// Replaced by gridPopulate on every call; the grid is bound to its table named by Table.
		/// </summary>
		DataSet ds;
		/// <summary>
		/// Table of the topic on screen, read through its DefaultView at the grid's
		/// CurrentRowIndex; its row count decides whether the text-box handlers and updateDB act at
		/// all.
		/// </summary>
		DataTable dt;
		/// <summary>
		/// Default texts. ChangeLanguage, which both constructors call, replaces every one of them
		/// from the language files except mBox3.
		/// </summary>
		string butDelete  ="Delete Row";
		string mBoxWarning = "Warning";
		string mBoxMessage = "Message";
		string butAdd_NewCat = "New Category";
		string mBoxQuestion = "Question";
		string mBoxText1 = "Insert new category before inserting new measures.";
		string mBoxText2 = "Insert the base value for category ";
		string mBoxText3 = "Insert the base value for category ";
		string mBoxText3_1 = "";
		string mBoxText4 = "Insert a valid name for a new parameter.";
		string mBoxText5 = "Insert a valid deciaml value for a coefficient.";
		string mBoxText6 = "Insert a valid name for a parameter's abbreviation.";                         
		string mBoxText7 = "You can not delete built-in values.";
		string mBoxText8_1 = "Are you sure you want to delete '";
		string mBoxText8_2 = "' measure?";
		string mBoxText9 = "You can not delete the base value.";
		string mBoxText10 = "The input name for a new parameter is already existing.";
		string mBoxText11 = "The input abbreviation for the new measure is already existing.";
		string mBoxText12 = "Input a name for eea new category.";
		string mBoxText13 = "The name for the new category must be unique.";
		string mBoxText14 = "You can not delete basic categories.";
		string mBoxText15 = "Are you sure you want to delete category: '";
		string mBoxText15_1 = "";
		string mBoxText16 = "The maximal lenght for new category's name can not exceed 20 symbols";
		string mBoxText17 = "The maximal lenght for new parameter's name can not exceed 20 symbols";
		string mBoxText18 = "The maximal lenght for new abbreviation's name can not exceed 15 symbols";
		string mBox3    = "You cannot edit Category 'Temperature'.";
		/// <summary>
		/// Set when updateDB rejects an edit as a duplicate; the next updateDB call then restores
		/// the grid cell and reloads the boxes instead of saving.
		/// </summary>
		bool rowChanged;
		/// <summary>
		/// True in add mode until butAdd_Click has stored the new category; while it is set,
		/// butUpdate_Click returns at once.
		/// </summary>
		bool newCatToBeInserted=false;
		/// <summary>
		/// Mode flags. Each constructor sets exactly one of them, and ChangeLanguage,
		/// tbAndGridInit, gridPopulate and butNewParam_Click branch on them.
		/// </summary>
		bool addCategory = false;
		bool delCategory = false;
		bool editCategory = false;
		/// <summary>
		/// Topic whose measures are shown. In add mode it becomes the id of the new category, and
		/// gridPopulate queries by it.
		/// </summary>
		int whichTopic;
		string nextID = String.Empty;
		Color Error = Color.Red;  // ERROR
        Color BackColorNormal = Color.White;
		/// <summary>
		/// Combo index that AddNewCategory_Load selects once the form is loaded.
		/// </summary>
		int selectedInd;
		/// <summary>
		/// Stays false until the Load event, so filling the combo in the constructor does not run
		/// the topic-change logic.
		/// </summary>
		bool loadedFlag = false;
		/// <summary>
		/// Set by butNewParam_Click while a new measure is typed in and by butDel_Click during a
		/// delete. While it is set, the TextChanged handlers leave the grid alone, and
		/// butUpdate_Click inserts only when it is set.
		/// </summary>
		bool insDelFlag = false;
		/// <summary>
		/// Key of the row last loaded into the boxes: [0] is its itopic and [1] its inr. Both start
		/// empty, and updateDB saves nothing until [0] has been filled.
		/// </summary>
		string [] ID = new string[2];
		/// <summary>
		/// Grid row that the snapshot belongs to; updateDB writes the boxes back to this row after
		/// the cursor has already moved on.
		/// </summary>
		int prevRowIndex;
		/// <summary>
		/// Values of that row as last loaded, compared by isTextChanged to detect edits; the factor
		/// has its commas turned into dots.
		/// </summary>
		string prevFfactor;
		string prevCode;
		string prevName;
		/// <summary>
		/// Equals dataGridTableStyle1.MappingName, so the column styles apply to the bound table.
		/// </summary>
		string Table = "data";

		string [] abbreviations;

		System.Windows.Forms.Label labCategory;
		private System.Windows.Forms.ComboBox cbCategory;
		private System.Windows.Forms.Label labAbbreviation;
		private System.Windows.Forms.TextBox tbAbbreviation;
		private System.Windows.Forms.Label labKoef;
		private System.Windows.Forms.TextBox tbExistingParam;
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.TextBox tbCategory;
		private System.Data.SqlServerCe.SqlCeConnection dbceconn;
		private System.Windows.Forms.TextBox tbCoef;
		private System.Windows.Forms.Button butDel;
		private System.Windows.Forms.Label labInsert;
		private System.Windows.Forms.Button butDelCat;
		private System.Windows.Forms.Panel panNavBar;
		private ZENNODOR_ImageButton.ImageButton butCut;
		private ZENNODOR_ImageButton.ImageButton butNewParam;
		private ZENNODOR_ImageButton.ImageButton butUpdate;
		private System.Windows.Forms.Button butAdd;
		private System.Windows.Forms.Panel panTB;
		private System.Windows.Forms.DataGridTableStyle dataGridTableStyle1;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn1;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn2;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn3;
		private System.Windows.Forms.Label labExistingParm;
		private System.Windows.Forms.MainMenu mainMenu1;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;

		/// <summary>
		/// Edit mode. The combo is filled with all topics, but the grid is loaded only in
		/// AddNewCategory_Load, so the index passed in is just stored here.
		/// </summary>
		public AddNewCategory(int whichTopic, int selectedInd)
		{
			// Set before ChangeLanguage so that the edit title and label are chosen.
			this.editCategory = true;

			InitializeComponent();	
			
			ChangeLanguage();

			// The database file sits in the directory of the executing assembly; the helper and
			// the form's own connection both open it.
			String dbpath =  Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			DBCE = new DBCal("Data Source = " + dbpath + "\\measures.sdf");

			dbceconn = new SqlCeConnection("Data Source = " + dbpath + "\\measures.sdf");

			DBCE.FillTopicsComboBox(this.cbCategory);
			ds = new DataSet();
			this.tbCategory.Visible = false;
			
			this.ID[0] = String.Empty;
			this.ID[1] = String.Empty;

			this.whichTopic = whichTopic;
			this.selectedInd = selectedInd;
			this.dt = new DataTable(Table);

			// The three widths add up to 195 pixels inside the 232-pixel grid.
			this.dataGridTextBoxColumn1.Width = 90;
			this.dataGridTextBoxColumn2.Width =45;
			this.dataGridTextBoxColumn3.Width =60;
		}


		/*		Constructor for Adding New Category or Deleting Category	*/
		public AddNewCategory(bool delete, int whichTopic, int selectedInd)
		{
			InitializeComponent();			
			
			String dbpath =  Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			DBCE = new DBCal("Data Source = " + dbpath + "\\measures.sdf");

            dbceconn = new SqlCeConnection("Data Source = " + dbpath + "\\measures.sdf");
			ds = new DataSet();
			this.dt = new DataTable(Table);
			// The name box takes the combo's position (0,16), so in add mode it appears where the
			// combo would be.
			this.tbCategory.Location = cbCategory.Location;

			this.whichTopic = whichTopic;
			this.selectedInd = selectedInd;

			// Add mode: the category name is typed into tbCategory and stored with butAdd; the
			// combo is hidden and is not filled here.
			if(!delete)
			{
                // Keeps butUpdate_Click inactive until the category row itself exists.
                this.newCatToBeInserted = true;
				this.addCategory = true; 
				// Called after addCategory is set so that the insert title and label are picked.
				ChangeLanguage();
				this.tbCategory.Visible = true;
				this.butAdd.Visible = true;
				// Example: tbCategory sits at x 0 and is 88 pixels wide, so butAdd ends up at x
				// 98, 10 pixels to the right of it.
				this.butAdd.Location = this.tbCategory.Location;
				this.butAdd.Left += this.tbCategory.Width + 10;
				this.cbCategory.Visible = false;
			}
				
			else
			{
				// Delete mode: the edit boxes are hidden and the toolbar moves down 20 pixels,
				// from y 40 to 60. Only the widened row-delete button remains visible on it.
				this.delCategory = true;
				// Called after delCategory is set so that the delete title and label are picked;
				// it also loads the butDelete text used below.
				ChangeLanguage();

				this.ID[0] = String.Empty;
				this.ID[1] = String.Empty;

                this.tbCategory.Visible = false;
                DBCE.FillTopicsComboBox(this.cbCategory);
				this.butDelCat.Visible = true;
				this.panTB.Visible = false;
				this.panNavBar.Top += 20;
				this.butNewParam.Visible = false;
				this.butUpdate.Visible = false;
				this.butDel.Visible = true;
				this.butCut.Visible = false;
                this.butDel.Left = 2;
                this.butDel.Width = 90;
                this.butDel.Text = butDelete;
			}
			this.dataGridTextBoxColumn1.Width = 90;
			this.dataGridTextBoxColumn2.Width =45;
			this.dataGridTextBoxColumn3.Width =60;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout. Besides placing controls it wires the events, including butCut to the
		/// same butDel_Click handler as butDel.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AddNewCategory));
			this.tbCoef = new System.Windows.Forms.TextBox();
			this.labCategory = new System.Windows.Forms.Label();
			this.tbCategory = new System.Windows.Forms.TextBox();
			this.cbCategory = new System.Windows.Forms.ComboBox();
			this.labAbbreviation = new System.Windows.Forms.Label();
			this.tbAbbreviation = new System.Windows.Forms.TextBox();
			this.labKoef = new System.Windows.Forms.Label();
			this.tbExistingParam = new System.Windows.Forms.TextBox();
			this.labExistingParm = new System.Windows.Forms.Label();
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.dataGridTableStyle1 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTextBoxColumn1 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxColumn2 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxColumn3 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.butDel = new System.Windows.Forms.Button();
			this.labInsert = new System.Windows.Forms.Label();
			this.butDelCat = new System.Windows.Forms.Button();
			this.panNavBar = new System.Windows.Forms.Panel();
			this.butNewParam = new ZENNODOR_ImageButton.ImageButton();
			this.butCut = new ZENNODOR_ImageButton.ImageButton();
			this.butUpdate = new ZENNODOR_ImageButton.ImageButton();
			this.butAdd = new System.Windows.Forms.Button();
			this.panTB = new System.Windows.Forms.Panel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			// 
			// tbCoef
			// 
			this.tbCoef.Location = new System.Drawing.Point(160, 24);
			this.tbCoef.MaxLength = 100;
			this.tbCoef.Size = new System.Drawing.Size(72, 22);
			this.tbCoef.Text = "";
			this.tbCoef.TextChanged += new System.EventHandler(this.tbCoef_TextChanged);
			// 
			// labCategory
			// 
			this.labCategory.Size = new System.Drawing.Size(104, 16);
			// 
			// tbCategory
			// 
			this.tbCategory.Location = new System.Drawing.Point(144, 16);
			this.tbCategory.MaxLength = 50;
			this.tbCategory.Size = new System.Drawing.Size(88, 22);
			this.tbCategory.Text = "";
			// 
			// cbCategory
			// 
			this.cbCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbCategory.Location = new System.Drawing.Point(0, 16);
			this.cbCategory.Size = new System.Drawing.Size(120, 22);
			this.cbCategory.SelectedIndexChanged += new System.EventHandler(this.cbCategory_SelectedIndexChanged);
			// 
			// labAbbreviation
			// 
			this.labAbbreviation.Location = new System.Drawing.Point(80, 8);
			this.labAbbreviation.Size = new System.Drawing.Size(80, 16);
			this.labAbbreviation.Text = "Abbreviation:";
			// 
			// tbAbbreviation
			// 
			this.tbAbbreviation.Location = new System.Drawing.Point(80, 24);
			this.tbAbbreviation.Size = new System.Drawing.Size(72, 22);
			this.tbAbbreviation.Text = "";
			this.tbAbbreviation.TextChanged += new System.EventHandler(this.tbAbbreviation_TextChanged);
			// 
			// labKoef
			// 
			this.labKoef.Location = new System.Drawing.Point(160, 8);
			this.labKoef.Size = new System.Drawing.Size(72, 16);
			this.labKoef.Text = "Coefficient:";
			// 
			// tbExistingParam
			// 
			this.tbExistingParam.Location = new System.Drawing.Point(0, 24);
			this.tbExistingParam.Size = new System.Drawing.Size(72, 22);
			this.tbExistingParam.Text = "";
			this.tbExistingParam.TextChanged += new System.EventHandler(this.tbExistingParam_TextChanged);
			// 
			// labExistingParm
			// 
			this.labExistingParm.Location = new System.Drawing.Point(0, 8);
			this.labExistingParm.Size = new System.Drawing.Size(72, 16);
			this.labExistingParm.Text = "Measure:";
			// 
			// dataGrid1
			// 
			this.dataGrid1.Location = new System.Drawing.Point(0, 128);
			this.dataGrid1.Size = new System.Drawing.Size(232, 130);
			this.dataGrid1.TableStyles.Add(this.dataGridTableStyle1);
			this.dataGrid1.Text = "dataGrid1";
			this.dataGrid1.GotFocus += new System.EventHandler(this.dataGrid1_GotFocus);
			this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
			// 
			// dataGridTableStyle1
			// 
			this.dataGridTableStyle1.GridColumnStyles.Add(this.dataGridTextBoxColumn1);
			this.dataGridTableStyle1.GridColumnStyles.Add(this.dataGridTextBoxColumn2);
			this.dataGridTableStyle1.GridColumnStyles.Add(this.dataGridTextBoxColumn3);
			this.dataGridTableStyle1.MappingName = "data";
			// 
			// dataGridTextBoxColumn1
			// 
			this.dataGridTextBoxColumn1.HeaderText = "Name";
			this.dataGridTextBoxColumn1.MappingName = "cmeasure_name";
			this.dataGridTextBoxColumn1.NullText = "";
			// 
			// dataGridTextBoxColumn2
			// 
			this.dataGridTextBoxColumn2.HeaderText = "Measure";
			this.dataGridTextBoxColumn2.MappingName = "cmeasure_code";
			this.dataGridTextBoxColumn2.NullText = "(null)";
			// 
			// dataGridTextBoxColumn3
			// 
			this.dataGridTextBoxColumn3.HeaderText = "Factor";
			this.dataGridTextBoxColumn3.MappingName = "ffactor";
			this.dataGridTextBoxColumn3.NullText = "(null)";
			// 
			// butDel
			// 
			this.butDel.Location = new System.Drawing.Point(24, 0);
			this.butDel.Size = new System.Drawing.Size(16, 20);
			this.butDel.Text = "D";
			this.butDel.Visible = false;

			this.butDel.Click += new System.EventHandler(this.butDel_Click);
			// 
			// labInsert
			// 
			this.labInsert.Location = new System.Drawing.Point(0, 24);
			this.labInsert.Size = new System.Drawing.Size(136, 20);
			this.labInsert.Text = "Insert new measure:";
			this.labInsert.Visible = false;
			// 
			// butDelCat
			// 
			this.butDelCat.Location = new System.Drawing.Point(144, 16);
			this.butDelCat.Size = new System.Drawing.Size(64, 20);
			this.butDelCat.Text = "Delete";
			this.butDelCat.Visible = false;

			this.butDelCat.Click += new System.EventHandler(this.butDelCat_Click);
			// 
			// panNavBar
			// 
			this.panNavBar.Controls.Add(this.butDel);
			this.panNavBar.Controls.Add(this.labInsert);
			this.panNavBar.Controls.Add(this.butNewParam);
			this.panNavBar.Controls.Add(this.butCut);
			this.panNavBar.Controls.Add(this.butUpdate);
			this.panNavBar.Location = new System.Drawing.Point(0, 40);
			this.panNavBar.Size = new System.Drawing.Size(232, 40);
			// 
			// butNewParam
			// 
			this.butNewParam.Action = -1;
			this.butNewParam.AssemblyName = "ConvRes.dll";

			this.butNewParam.Image = ((System.Drawing.Image)(resources.GetObject("butNewParam.Image")));
			this.butNewParam.ImagePath = "FILEN.gif";
			this.butNewParam.Location = new System.Drawing.Point(8, 8);
			this.butNewParam.NamespaceName = "ConvRes";
			this.butNewParam.Size = new System.Drawing.Size(16, 16);
			this.butNewParam.Type = -1;
			this.butNewParam.CustomClick += new ZENNODOR_ImageButton.ImageButtonEventHandler(this.butNewParam_Click);
			// 
			// butCut
			// 
			this.butCut.Action = -1;
			this.butCut.AssemblyName = "ConvRes.dll";
			
			this.butCut.Image = ((System.Drawing.Image)(resources.GetObject("butCut.Image")));
			this.butCut.ImagePath = "CUTN.gif";
			this.butCut.Location = new System.Drawing.Point(32, 8);
			this.butCut.NamespaceName = "ConvRes";
			this.butCut.Size = new System.Drawing.Size(16, 16);
			this.butCut.Type = -1;
			this.butCut.CustomClick += new ZENNODOR_ImageButton.ImageButtonEventHandler(this.butDel_Click);
			// 
			// butUpdate
			// 
			this.butUpdate.Action = -1;
			this.butUpdate.AssemblyName = "ConvRes.dll";
			
			this.butUpdate.Image = ((System.Drawing.Image)(resources.GetObject("butUpdate.Image")));
			this.butUpdate.ImagePath = "FLOPPYN.gif";
			this.butUpdate.Location = new System.Drawing.Point(56, 8);
			this.butUpdate.NamespaceName = "ConvRes";
			this.butUpdate.Size = new System.Drawing.Size(16, 16);
			this.butUpdate.Type = -1;
			this.butUpdate.CustomClick += new ZENNODOR_ImageButton.ImageButtonEventHandler(this.butUpdate_Click);
			// 
			// butAdd
			// 
			this.butAdd.Location = new System.Drawing.Point(128, 16);
			this.butAdd.Size = new System.Drawing.Size(104, 22);
			this.butAdd.Text = "Add Category";
			this.butAdd.Visible = false;

			this.butAdd.Click += new System.EventHandler(this.butAdd_Click);
			// 
			// panTB
			// 
			this.panTB.Controls.Add(this.labAbbreviation);
			this.panTB.Controls.Add(this.tbAbbreviation);
			this.panTB.Controls.Add(this.labKoef);
			this.panTB.Controls.Add(this.tbExistingParam);
			this.panTB.Controls.Add(this.labExistingParm);
			this.panTB.Controls.Add(this.tbCoef);
			this.panTB.Location = new System.Drawing.Point(0, 80);
			this.panTB.Size = new System.Drawing.Size(232, 48);
			// 
			// inputPanel1
			// 
			this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
			// 
			// AddNewCategory
			// 
			this.ClientSize = new System.Drawing.Size(250, 295);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
			this.Controls.Add(this.panTB);
			this.Controls.Add(this.panNavBar);
			this.Controls.Add(this.butDelCat);
			this.Controls.Add(this.cbCategory);
			this.Controls.Add(this.dataGrid1);
			this.Controls.Add(this.tbCategory);
			this.Controls.Add(this.labCategory);
			this.Controls.Add(this.butAdd);
			this.Menu = this.mainMenu1;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.AddNewCategory_Closing);
			this.Load += new System.EventHandler(this.AddNewCategory_Load);
		}
		#endregion
	
		/*			Changing Topic			*/
		private void cbCategory_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Ignored until Load has run, so filling the combo in the constructor does not reload
			// the grid.
			if(loadedFlag)
			{
				// Leaving a topic clears the red error marks and cancels a pending new-measure
				// entry.
				this.tbAbbreviation.BackColor = BackColorNormal;
				this.tbExistingParam.BackColor = BackColorNormal;
				this.tbCoef.BackColor = BackColorNormal;

				insDelFlag = false;

				// Topic id 9 is refused with mBox3. Setting SelectedValue back to the previous
				// topic selects it again, which re-enters this handler and reloads that topic.
				if((int)((DataRowView)this.cbCategory.Items[this.cbCategory.SelectedIndex])["itopic_id"] == 9)
				{
					MessageBox.Show(mBox3, mBoxMessage, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);					
					this.cbCategory.SelectedValue = whichTopic; 
				}
				else
				{
					this.whichTopic = (int)((DataRowView)this.cbCategory.Items[this.cbCategory.SelectedIndex])["itopic_id"];
					this.tbAndGridInit();
				}
			}
		}
		
		/*------------------------------------
			Textboxes and gridview Init
		-------------------------------------*/
		private void tbAndGridInit()
		{
			// Pending edits of the topic being left are saved first, while dt still holds its
			// rows; an empty abbreviation box means no row is loaded.
			if(this.tbAbbreviation.Text != "")
				updateDB();

			// In add mode tID stays 0, which gridPopulate ignores because it queries by whichTopic
			// in that mode.
			int tID = 0;
			if(delCategory || editCategory)
				tID = (int)((System.Data.DataRowView)this.cbCategory.Items[this.cbCategory.SelectedIndex])["itopic_id"];

			// Replaces ds, dt and the grid's data source with the rows of the chosen topic.
			dt = gridPopulate(this.dataGrid1, tID);
			abbreviations = getAbbreviations();
				
			if(this.dt.Rows.Count > 0)
			{
				DataView dataView = dt.DefaultView;

				// Row 0 becomes current and is copied into the boxes and the prev snapshot; the
				// TextChanged handlers write the same values back into row 0.
				dataGrid1.CurrentRowIndex = 0;		
				this.tbExistingParam.Text = dataView[dataGrid1.CurrentRowIndex]["cmeasure_name"].ToString();        
				this.tbCoef.Text = dataView[dataGrid1.CurrentRowIndex]["ffactor"].ToString().Replace(",",".");            
				this.tbAbbreviation.Text = dataView[dataGrid1.CurrentRowIndex]["cmeasure_code"].ToString();

				prevName = dataView[dataGrid1.CurrentRowIndex]["cmeasure_name"].ToString();
				prevFfactor = dataView[dataGrid1.CurrentRowIndex]["ffactor"].ToString().Replace(",",".") ;
				prevCode = dataView[dataGrid1.CurrentRowIndex]["cmeasure_code"].ToString();

				// Base values and system records get read-only boxes.
				tbDisableForBaseVal();
			}
			else
			{
				// An empty topic has nothing to edit, so the boxes are cleared and disabled until
				// butNewParam_Click enables them.
				this.tbExistingParam.Text = "";
				this.tbCoef.Text = "";
				this.tbAbbreviation.Text = "";
				this.tbExistingParam.Enabled = false;
				this.tbCoef.Enabled = false;
				this.tbAbbreviation.Enabled = false;

				prevName = "";
				prevFfactor = "";
				prevCode = "";
			}

			// Hides the new-measure hint left over from an entry that was abandoned.
			this.labInsert.Visible = false;
		}
		
		/*				Grid's population				*/
		public DataTable gridPopulate(DataGrid myDataGrid, int itopic_id)
		{
			
			// A new DataSet and adapter are created on every call, so the table previously bound
			// to the grid is replaced.
			ds = new DataSet();
			String sql = String.Empty;

			// Add mode reads the topic from whichTopic, the id that butAdd_Click gave the new
			// category; the other modes use the itopic_id argument. The id is an int, so it goes
			// into the SQL text without quotes.
			if(addCategory)
				sql = "SELECT cmeasure_name, cmeasure_code, ffactor, itopic, inr, isBaseVal, cmeasure_to, isSysRecord FROM measures_details " + 
					 " WHERE (itopic = " + whichTopic.ToString() + ")";
					
			else 
				sql = "SELECT cmeasure_name, cmeasure_code, ffactor, itopic, inr, isBaseVal, cmeasure_to, isSysRecord FROM measures_details " + 
					" WHERE (itopic = " + itopic_id.ToString() + ")";

			// Fill opens and closes the connection itself if it is closed. The table is named by
			// Table so that dataGridTableStyle1 maps onto it.
			da = new SqlCeDataAdapter(sql, dbceconn);
			da.Fill(ds, Table);
			myDataGrid.DataSource = ds.Tables[Table];
			return ds.Tables[Table];
		}
		
		private void AddNewCategory_Load(object sender, System.EventArgs e)
		{
			try
			{
				// Set first so that the SelectedIndex assignment below is handled by
				// cbCategory_SelectedIndexChanged.
				loadedFlag = true;
				if(delCategory || editCategory)
				{
					// Loads the topic the combo currently shows, then selects the requested index.
					// If that changes the selection, the handler reloads the grid for the topic at
					// selectedInd.
					tbAndGridInit();
					this.cbCategory.SelectedIndex = selectedInd;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void butClose_Click(object sender, System.EventArgs e)
		{
            this.Close();
		}

        private void dataGrid1_GotFocus(object sender, EventArgs e)
        {
            // Focusing the grid clears the red marks left by validation.
            this.tbAbbreviation.BackColor = this.BackColorNormal;
            this.tbCoef.BackColor = this.BackColorNormal;
            this.tbExistingParam.BackColor = this.BackColorNormal;
        }

		/// <summary>
		/// Returns the next free inr as the highest existing inr plus one; for example, 41 gives
		/// 42. Any error shows a message and returns 0. The connection is opened only if it is
		/// closed, and it is closed again in finally.
		/// </summary>
		private int currentInr()
		{
			try
			{
				SqlCeCommand cmd = new SqlCeCommand("select max(inr)+1 from measures_details", dbceconn);

                if (dbceconn.State == ConnectionState.Closed)
                    dbceconn.Open();

				return int.Parse(cmd.ExecuteScalar().ToString());
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return 0;
			}
			finally
			{
                if (dbceconn.State == ConnectionState.Open)
                    dbceconn.Close();
			}
		}

		
		/// <summary>
		/// Stores the measure entered after butNewParam_Click. It acts only if insDelFlag is set,
		/// the boxes pass textBoxValidate and neither the name nor the abbreviation exists in any
		/// topic. These conditions are tested left to right, so a failed validation skips the
		/// database check.
		/// </summary>
		private void butUpdate_Click(object sender, System.EventArgs e)
		{
			// In add mode, no measure can be stored before the category row exists.
			if(newCatToBeInserted)
				return;

            DataView dataView = dt.DefaultView;
			if(this.insDelFlag && textBoxValidate() && !isParameterExisting(this.tbAbbreviation.Text, this.tbExistingParam.Text))
			{
				// Called before dbceconn.Open below, because currentInr closes the connection in
				// its finally.
				int intr = currentInr() ;
				String cmd1 = String.Empty;
				
				// When rows exist, the topic is taken from the current grid row.
				if(dt.Rows.Count > 0)
					whichTopic = int.Parse(dataView[dataGrid1.CurrentRowIndex]["itopic"].ToString());

				// The first measure of a topic becomes its base value: isBaseVal is 1, cmeasure_to
				// is its own abbreviation, and the factor, forced to 1 by butNewParam_Click, is
				// written unquoted.
				if(dt.Rows.Count == 0)
				{
					cmd1 = "INSERT measures_details (ffactor, cmeasure_code, cmeasure_name, itopic, cmeasure_to, isBaseVal, iview, isSysRecord, inr) VALUES( " + SqlText(this.tbCoef.Text.Replace(",","."))+ 
						", '" + SqlText(this.tbAbbreviation.Text.Replace(",",".")) + "', '" + SqlText(this.tbExistingParam.Text.Replace(",",".")) + "', " + whichTopic.ToString() +
						", '" + SqlText(this.tbAbbreviation.Text.Replace(",",".")) + "', 1 , 1, 0, " + intr.ToString() + ")"; 
				}
				else
				{
					// Later measures copy itopic and cmeasure_to from the current grid row, so
					// they share that row's cmeasure_to value; isBaseVal is 0. In both branches
					// iview is 1 and isSysRecord is 0.
					cmd1 = "INSERT measures_details (ffactor, cmeasure_code, cmeasure_name, itopic, cmeasure_to, isBaseVal, iview, isSysRecord, inr) VALUES( '" + SqlText(this.tbCoef.Text.Replace(",","."))+
					"', '" + SqlText(this.tbAbbreviation.Text.Replace(",",".")) + "', '" + SqlText(this.tbExistingParam.Text.Replace(",",".")) + "', " + dataView[dataGrid1.CurrentRowIndex]["itopic"] + 
					", '" + SqlText(dataView[dataGrid1.CurrentRowIndex]["cmeasure_to"].ToString().Replace(",",".")) + "', 0 , 1, 0, " + intr.ToString()  +")"; 
				}

				try
				{
					dbceconn.Open();
					da.InsertCommand = new SqlCeCommand(cmd1, dbceconn);
					da.InsertCommand.ExecuteNonQuery();

					// Reloads the topic so the new row appears. tbEqualize then puts the current
					// grid row into the boxes and the snapshot.
					this.dt = gridPopulate(this.dataGrid1, whichTopic);
					da.Fill(ds);
					dataGrid1.DataSource = ds.Tables[Table];
					abbreviations = getAbbreviations();

					this.labInsert.Visible = false;
					tbEqualize();
					tbDisableForBaseVal();
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
				finally
				{
					if (dbceconn.State == ConnectionState.Open)
					{
						dbceconn.Close();
					}
					// Cleared whether the insert succeeded or failed, which ends the entry.
					this.insDelFlag = false;
				}				

			}
		}
			
		/// <summary>
		/// Starts a new measure: the boxes are cleared and enabled, labInsert is shown, and
		/// insDelFlag keeps the TextChanged handlers from overwriting the current grid row while
		/// the user types. The row is written only by butUpdate_Click.
		/// </summary>
		private void butNewParam_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Spaces are removed only for this blank test, so a name made of spaces counts as
				// missing.
				String str = this.tbCategory.Text.Replace(" ","");

				if(addCategory && (str == ""))
				{
					MessageBox.Show(mBoxText1, mBoxMessage, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
					return;
				}

				// A second click during an entry is ignored.
				if(insDelFlag)
					return;

				if(addCategory)
				{
					// An empty topic gets its base value first, so the coefficient is fixed at 1
					// and locked.
					if(this.dt.Rows.Count == 0)
					{
						// Set before any box text changes so that the TextChanged handlers leave
						// the grid untouched.
						insDelFlag = true;
						MessageBox.Show(mBoxText2 + this.tbCategory.Text + mBoxText3_1, mBoxMessage, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
						this.tbCoef.Text = "1";
						this.tbCoef.Enabled = false;
					}
					else
					{
						insDelFlag = true;
						this.tbCoef.Text = "";
						this.tbCoef.Enabled = true;
					}
			
					this.labInsert.Visible = true;
					this.tbAbbreviation.Text = "";
					this.tbExistingParam.Text = "";
					this.tbAbbreviation.Enabled = true;
					this.tbExistingParam.Enabled = true;
				}
				else
				{
					// Saves pending edits of the current row before the boxes are cleared.
					this.updateDB();
					if(this.dt.Rows.Count == 0)
					{
						insDelFlag = true;
						// The topic name for the message comes from the combo's selected row.
						String title = ((DataRowView)this.cbCategory.Items[this.cbCategory.SelectedIndex])["ctopic_name"].ToString().Replace(",",".");
						MessageBox.Show(mBoxText3 + title + mBoxText3_1, mBoxMessage, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);					
						this.tbCoef.Text = "1";
						this.tbCoef.Enabled = false;
					}
					else
					{
						insDelFlag = true;
						this.tbCoef.Text = "";
						this.tbCoef.Enabled = true;
					}
			
					this.labInsert.Visible = true;
					this.tbAbbreviation.Text = "";
					this.tbExistingParam.Text = "";
					this.tbAbbreviation.Enabled = true;
					this.tbExistingParam.Enabled = true;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}
		
		/// <summary>
		/// Checks the boxes in a fixed order and stops at the first failure, which is shown in a
		/// message and painted red. The order is: name not empty, name at most 20 characters,
		/// coefficient accepted by IsNumber, abbreviation not empty, abbreviation at most 15
		/// characters. A 21-character name fails the second check. Fields that pass get the normal
		/// colour back.
		/// </summary>
		private bool textBoxValidate()
		{
			// Commas become dots before parsing; this assignment also fires tbCoef_TextChanged.
			this.tbCoef.Text = this.tbCoef.Text.Replace(",",".");

			if(this.tbExistingParam.Text == "")
			{
				MessageBox.Show(mBoxText4, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
				this.tbExistingParam.BackColor = Error;
				return false;
			}
			else
			{
				this.tbExistingParam.BackColor = BackColorNormal;
				if(this.tbExistingParam.Text.Length > 20)
				{
					this.tbExistingParam.BackColor = Error;
					MessageBox.Show(mBoxText17, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
					return false;
				}
				else
				{
					this.tbExistingParam.BackColor = BackColorNormal;
					if(!IsNumber(this.tbCoef.Text))
					{
						MessageBox.Show(mBoxText5, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
						this.tbCoef.BackColor = Error;
						return false;
					}
					else
					{
                        this.tbCoef.BackColor = BackColorNormal;

						if(this.tbAbbreviation.Text == "")
						{
							MessageBox.Show(mBoxText6, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
							this.tbAbbreviation.BackColor = Error;
							return false;
						}
						else
						{
                            this.tbAbbreviation.BackColor = BackColorNormal;
							if(this.tbAbbreviation.Text.Length > 15)
							{
								this.tbAbbreviation.BackColor = Error;
								MessageBox.Show(mBoxText18, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
								return false;
							}
							else
							{
                                this.tbAbbreviation.BackColor = BackColorNormal;
								return true;
							}
						}
					}
				}
			}
		}

		
		/*-----------------------
			IsNumber function
		-----------------------*/
		private bool IsNumber(String str)
		{
			// Parses with Globals.NFI. Any exception, including one from an empty or null string,
			// gives false.
			try
			{
				Double.Parse(str, Globals.NFI);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/*-----------------------
			Escapes a value for a quoted SQL literal
		-----------------------*/
		private static String SqlText(object value)
		{
			// Example: it's becomes it''s, so the value stays a single literal inside the quotes
			// it is placed in. Null gives an empty string.
			if(value == null)
				return "";
			return value.ToString().Replace("'", "''");
		}
		
		/*			DELETE	button! EVENT			*/
		private void butDel_Click(object sender, System.EventArgs e)
		{
			// Shared by butDel and butCut; does nothing on an empty topic.
			if(dt.Rows.Count == 0)
				return;

            DataView dataView = dt.DefaultView;

			// System records cannot be deleted.
			if(dataView[dataGrid1.CurrentRowIndex]["isSysRecord"].ToString() == "1")
				MessageBox.Show(mBoxText7, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);

			else
			{
				// Set before anything else so that the box updates further down leave the grid
				// alone.
				insDelFlag = true;
				// The base value cannot be deleted. Other rows need confirmation, which shows the
				// name and code from grid columns 0 and 1 and has Cancel as the default.
				if(dt.Rows.Count > 0 && dataView[dataGrid1.CurrentRowIndex]["isBaseVal"].ToString() != "1")
				{
					if(MessageBox.Show(mBoxText8_1 + dataGrid1[dataGrid1.CurrentRowIndex,0] + " - " + dataGrid1[dataGrid1.CurrentRowIndex,1] + mBoxText8_2, mBoxQuestion, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)==DialogResult.OK)
					{
						// The row is matched by the inr, topic and name of the current grid row.
						String cmd = "DELETE FROM measures_details WHERE inr = " + dataView[dataGrid1.CurrentRowIndex]["inr"] + 
							" AND itopic =" + dataView[dataGrid1.CurrentRowIndex]["itopic"] + " AND cmeasure_name = '" + SqlText(dataGrid1[dataGrid1.CurrentRowIndex,0]) + "'";
						try
						{
							dbceconn.Open();
							da.DeleteCommand = new SqlCeCommand(cmd, dbceconn);
							da.DeleteCommand.ExecuteNonQuery();
						}
						catch(Exception ex)
						{
							MessageBox.Show(ex.Message);
							// On failure the local table is left untouched and the flag is
							// cleared.
							insDelFlag = false;
							return;
						}
						finally
						{
							if (dbceconn.State == ConnectionState.Open)
							{
								dbceconn.Close();
							}
						}
						

						// The deleted row is also removed from the local table and the change is
						// accepted, so it is not kept as pending. The grid is then rebound and
						// moved to row 0.
						int rIndex = dataGrid1.CurrentRowIndex;
						ds.Tables[Table].Rows[rIndex].Delete();
						ds.AcceptChanges();
						insDelFlag = false;
						da.Fill(ds);
						dataGrid1.DataSource = ds.Tables[Table];
						this.labInsert.Visible = false;						
						dt = ds.Tables[Table];
						abbreviations = getAbbreviations();
						dataGrid1.CurrentRowIndex = 0;
                        tbEqualize();
                        tbDisableForBaseVal();

					}
			
				}
				else
					MessageBox.Show(mBoxText9, mBoxMessage, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
			}
		}

		/*-------------------------
			Testing of a parameter existing
		-------------------------*/
		private bool isParameterExisting(String str1, String str2)
		{
			// Returns true if the name, and then the abbreviation, already exists anywhere in
			// measures_details, and marks that box red. The name test returns early. An exception
			// also returns true, so butUpdate_Click refuses the insert when the check cannot run.
			try
			{
				dbceconn.Open();
				SqlCeCommand cmd = new SqlCeCommand("Select count(cmeasure_name) from measures_details where cmeasure_name = '"+ SqlText(str2) +"'", dbceconn);
				int res = int.Parse(cmd.ExecuteScalar().ToString());
				if(res > 0)
				{
					MessageBox.Show(mBoxText10, mBoxMessage, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					this.tbExistingParam.BackColor = Error;
					return true;
				}

                this.tbExistingParam.BackColor = BackColorNormal;

				cmd = new SqlCeCommand("Select count(cmeasure_code) from measures_details where cmeasure_code = '"+ SqlText(str1) +"'", dbceconn);
				res = int.Parse(cmd.ExecuteScalar().ToString());
				if(res > 0)
				{
					MessageBox.Show(mBoxText11, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
					this.tbAbbreviation.BackColor = Error;
					return true;
				}
                this.tbAbbreviation.BackColor = BackColorNormal;
                return false;
				
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return true;
			}
			finally
			{
				if (dbceconn.State == ConnectionState.Open)
				{
					dbceconn.Close();
				}
			}
		}


		/*-------------------------
			Testing of a parameter existing UPDATE
		-------------------------*/
		private bool isParameterExistingByUpdate(String name, String code, String inr)
		{
			// Like isParameterExisting, but it skips the row with the given inr, so a row that
			// keeps its own name or code is not counted as a duplicate. Returns true on a
			// duplicate or on any error, and updateDB then treats the edit as rejected.
			try
			{
				dbceconn.Open();
				SqlCeCommand cmd = new SqlCeCommand("Select count(cmeasure_name) from measures_details where (cmeasure_name = '"+ SqlText(name) +"') and (inr <> " + inr + ")", dbceconn);
				int res = int.Parse(cmd.ExecuteScalar().ToString());
				
				if(res > 0)
				{
					MessageBox.Show(mBoxText10, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
					dbceconn.Close();
					return true;
				}

				cmd = new SqlCeCommand("Select count(cmeasure_code) from measures_details where (cmeasure_code = '"+ SqlText(code) +"') and (inr <> " + inr + ")", dbceconn);
				res = int.Parse(cmd.ExecuteScalar().ToString());

                if (res > 0)
				{
					MessageBox.Show(mBoxText11, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
					dbceconn.Close();
					return true;
				}

                return false;

			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return true;
			}
			finally
			{
				if (dbceconn.State == ConnectionState.Open)
				{
					dbceconn.Close();
				}
			}
		}
        
        /*                                                         
                           Posun napric gridem
        */
        private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
        {

            // Moving to another cell saves the edits of the row that was left and loads the new
            // row into the boxes.
            updateDB();
        }
        
        /*
           UPDATE record... pak if rowChanged --> vyprazdnit textBoxy
        */
        private void updateDB()
        {
            // When this runs, the boxes still hold the values of the row at prevRowIndex. They are
            // validated, compared with the snapshot and written to that row, keyed by its itopic
            // and inr. Afterwards the snapshot, ID and boxes move to the current grid row. Nothing
            // happens on an empty topic.
            if(dt.Rows.Count > 0)

            {
                DataView dataView = dt.DefaultView;
               
                // An unsaved new-measure entry is abandoned, and the boxes show the current row
                // again.
                if(insDelFlag)
                {
                    insDelFlag = false;
                    this.labInsert.Visible = false;
                    tbEqualize();
                }

                tbDisableForBaseVal();

                // After a rejected duplicate, the previous row's code cell is restored and nothing
                // is saved on this call.
                if (rowChanged)
                {
                    this.dataGrid1[prevRowIndex, 1] = prevCode;
                    this.tbEqualize();
                    rowChanged = false;
                }
            

                else if (ID[0] != String.Empty && this.textBoxValidate() && isTextChanged() && dataView[prevRowIndex]["isSysRecord"].ToString() != "1" && dataView[prevRowIndex]["isBaseVal"].ToString() != "1")
                {
                    // Reached only if a row was loaded before, the boxes validate and differ from
                    // the snapshot, and that row is neither a system record nor a base value. A
                    // duplicate name or code restores the previous row's name cell, sets
                    // rowChanged and returns before the snapshot moves on.
                    if (isParameterExistingByUpdate(tbExistingParam.Text, tbAbbreviation.Text, ID[1]) == true)
                    {
                        rowChanged = true;
                        this.dataGrid1[prevRowIndex, 0] = prevName;
                        return;
                    }

                    // The key is read at the previous row index, not the current one, because that
                    // is the row being saved.
                    ID[0] = dataView[prevRowIndex]["itopic"].ToString();
                    ID[1] = dataView[prevRowIndex]["inr"].ToString();

                    // ffactor, itopic and inr are all written as quoted literals here.
                    String cmd = "UPDATE measures_details SET ffactor = '" + SqlText(this.tbCoef.Text.Replace(",", ".")) + "', cmeasure_code = '" + SqlText(this.tbAbbreviation.Text) +
                        "', cmeasure_name = '" + SqlText(this.tbExistingParam.Text) + "' WHERE itopic = '" + ID[0] + "' and inr = '" + ID[1] + "'";

                    try
                    {
                        dbceconn.Open();
                        da.UpdateCommand = new SqlCeCommand(cmd, dbceconn);
                        da.UpdateCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    finally
                    {
                        if (dbceconn.State == ConnectionState.Open)
                        {
                            dbceconn.Close();
                        }
                    }
                }

                // From here on the snapshot describes the newly current row; prevRowIndex records
                // that row for the next call.
                prevName = dataView[dataGrid1.CurrentRowIndex]["cmeasure_name"].ToString();
                prevFfactor = dataView[dataGrid1.CurrentRowIndex]["ffactor"].ToString().Replace(",", ".");
                prevCode = dataView[dataGrid1.CurrentRowIndex]["cmeasure_code"].ToString();

                ID[0] = dataView[dataGrid1.CurrentRowIndex]["itopic"].ToString();
                ID[1] = dataView[dataGrid1.CurrentRowIndex]["inr"].ToString();
                this.prevRowIndex = this.dataGrid1.CurrentRowIndex;

                this.tbAbbreviation.Text = prevCode;
                this.tbExistingParam.Text = prevName;
            
                // The factor is parsed and formatted again with Globals.NFI, so the box shows the
                // number in that format.
                double value = double.Parse(prevFfactor, Globals.NFI);
                this.tbCoef.Text = value.ToString(Globals.NFI);
            }	
        }

		private bool isTextChanged()
		{
			// True when any of the three boxes differs from the snapshot. textBoxValidate has
			// already turned commas in the coefficient into dots, which matches how prevFfactor is
			// stored.
			if(this.tbAbbreviation.Text != this.prevCode || this.tbCoef.Text != this.prevFfactor || this.tbExistingParam.Text != this.prevName  
				)
				return true;
			else	
				return false;
		}

        /// <summary>
        /// The three TextChanged handlers copy typing into columns 0, 1 and 2 of the current grid
        /// row, so the grid shows edits as they are typed. They do nothing while insDelFlag is set
        /// or the topic is empty.
        /// </summary>
        private void tbExistingParam_TextChanged(object sender, System.EventArgs e)
        {
            if (!insDelFlag && dt.Rows.Count > 0)
            {
                this.dataGrid1[dataGrid1.CurrentRowIndex, 0] = this.tbExistingParam.Text;
            }
        }
		
		private void tbAbbreviation_TextChanged(object sender, System.EventArgs e)
		{
			if(!insDelFlag && dt.Rows.Count > 0)
			{
				this.dataGrid1[dataGrid1.CurrentRowIndex,1] = this.tbAbbreviation.Text;
			}
		}
		
		private void tbCoef_TextChanged(object sender, System.EventArgs e)
		{
			// Only coefficients that parse are copied; for example 2.5 is copied but 2.5x is not.
			if(!insDelFlag && dt.Rows.Count > 0 && IsNumber(this.tbCoef.Text))
			{
				double value = double.Parse(this.tbCoef.Text, Globals.NFI);
				this.dataGrid1[dataGrid1.CurrentRowIndex,2] = value.ToString();
			}
		}
		
		private String [] getAbbreviations()
		{
			// Returns a new one-element array whose only element is null.
			String [] str_array = new String[1];
			return str_array;
		}
		
		/*------------------------
			Disabling for built-in values: Var(Text||Enabled)
		--------------------------*/
		private void tbDisableForBaseVal()
		{
			// Needs a row at CurrentRowIndex. A row flagged as base value or system record locks
			// all three boxes; any other row unlocks them.
			DataView dataView = dt.DefaultView;
			if( dataView[dataGrid1.CurrentRowIndex]["isBaseVal"].ToString() == "1" || dataView[dataGrid1.CurrentRowIndex]["isSysRecord"].ToString() == "1")
			{
				this.tbAbbreviation.Enabled = false;
				this.tbCoef.Enabled = false;
				this.tbExistingParam.Enabled = false;
			}
			else 
			{
				this.tbAbbreviation.Enabled = true;
				this.tbCoef.Enabled = true;
				this.tbExistingParam.Enabled = true;
			}
		}
		
		private void tbEqualize()
		{
			// Reloads the boxes and the snapshot from the current row, or clears both when the
			// topic is empty. prevRowIndex and ID are left unchanged.
			if(dt.Rows.Count > 0)
			{
				DataView dataView = dt.DefaultView;
				this.tbExistingParam.Text = dataView[dataGrid1.CurrentRowIndex]["cmeasure_name"].ToString();        
				this.tbCoef.Text = dataView[dataGrid1.CurrentRowIndex]["ffactor"].ToString().Replace(",",".");            
				this.tbAbbreviation.Text = dataView[dataGrid1.CurrentRowIndex]["cmeasure_code"].ToString();

				prevName = dataView[dataGrid1.CurrentRowIndex]["cmeasure_name"].ToString();
				prevFfactor = dataView[dataGrid1.CurrentRowIndex]["ffactor"].ToString().Replace(",",".") ;
				prevCode = dataView[dataGrid1.CurrentRowIndex]["cmeasure_code"].ToString();
			}
			else
			{
				this.tbExistingParam.Text = "";
				this.tbCoef.Text = "";
				this.tbAbbreviation.Text = "";

				prevName = "";
				prevFfactor = "";
				prevCode = "";
			}
		}

		private void AddNewCategory_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing saves pending edits of the current row by the same path as moving within the
			// grid.
			this.updateDB();
		}

		private bool isTopicExisting(String str)
		{
			try
			{
				// Counts the topics with exactly this name. A failure returns true, so
				// butAdd_Click refuses the name.
				SqlCeCommand cmd = new SqlCeCommand("Select count(isSysTopic) from measures_topics where ctopic_name = '"+ SqlText(str) +"'", dbceconn);
				dbceconn.Open();
				if(int.Parse(cmd.ExecuteScalar().ToString()) > 0)				
					return true;

				return false;				
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return true;
			}
			finally
			{
				if (dbceconn.State == ConnectionState.Open)
				{
					dbceconn.Close();
				}
			}
		}
		
		private void butAdd_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Checks in order: a length over 20, a name that is blank once spaces are removed,
				// and a name already taken. Each failure paints the box red and stops.
				if(this.tbCategory.Text.Length > 20)
				{
					this.tbCategory.BackColor = Error;
					MessageBox.Show(mBoxText16, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
					return;
				}

				String str = this.tbCategory.Text.Replace(" ","");
				if(str == "")
				{
					MessageBox.Show(mBoxText12, mBoxMessage, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					this.tbCategory.BackColor = Error;
					return;
				}
				this.tbCategory.BackColor = BackColorNormal;
				if(this.isTopicExisting(this.tbCategory.Text))
				{
					MessageBox.Show(mBoxText13, mBoxMessage, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					this.tbCategory.BackColor = Error;
					return;
				}
				this.tbCategory.BackColor = BackColorNormal;

				SqlCeCommand cmd = new SqlCeCommand("select max(itopic_id) from measures_topics", dbceconn);
				dbceconn.Open();
				// The new id is the highest topic id plus one; for example, 14 gives 15. It is
				// kept in whichTopic so that gridPopulate and butUpdate_Click work on the new
				// category.
				whichTopic = int.Parse(cmd.ExecuteScalar().ToString()) + 1;

				// isSysTopic 0 marks a user category, which butDelCat_Click allows to be deleted.
				String cmd1 = "insert into measures_topics(itopic_id, ctopic_name, isSysTopic) values(" + whichTopic.ToString() +
					", '" + SqlText(this.tbCategory.Text) + "', 0)";
				cmd = new SqlCeCommand(cmd1, dbceconn);
				cmd.ExecuteNonQuery();
				dbceconn.Close();
				// Loads the measures of the new topic; in add mode gridPopulate reads whichTopic.
				this.tbAndGridInit();
				this.butAdd.Text = butAdd_NewCat;

				// The boxes stay disabled until butNewParam_Click, and clearing newCatToBeInserted
				// lets butUpdate_Click store measures.
				tbClearAndDisable();
				this.newCatToBeInserted = false;

			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				if (dbceconn.State == ConnectionState.Open)
					dbceconn.Close();
			}
		}

		private void tbClearAndDisable()
		{
			this.tbCoef.Text = "";
			this.tbExistingParam.Text = "";
			this.tbAbbreviation.Text = "";
			this.tbCoef.Enabled = false;
			this.tbExistingParam.Enabled = false;
			this.tbAbbreviation.Enabled = false;
		}

		private bool isSysTopic(String id)
		{
			try
			{
				// Returns whether the topic is built in. If no topic matches, ExecuteScalar
				// returns null and the ToString call throws. That case and any other error show a
				// message and return true, which refuses the delete.
				SqlCeCommand cmd = new SqlCeCommand("Select isSysTopic from measures_topics where itopic_id = " + id, dbceconn);
				dbceconn.Open();
				if(cmd.ExecuteScalar().ToString() == "1")
					return true;

				return false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return true;
			}
			finally
			{
				if (dbceconn.State == ConnectionState.Open)
				{
					dbceconn.Close();
				}
			}
		}
			
		private void butDelCat_Click(object sender, System.EventArgs e)
		{
            DataView dataView = dt.DefaultView;
			// Built-in topics are refused; other topics need confirmation, with Cancel as the
			// default.
			if(isSysTopic(this.cbCategory.SelectedValue.ToString()))
				MessageBox.Show(mBoxText14, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
			else
			{
				String title = ((DataRowView)this.cbCategory.Items[this.cbCategory.SelectedIndex])["ctopic_name"].ToString();

				if(MessageBox.Show(mBoxText15 + title + mBoxText15_1 + "?", mBoxQuestion, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)==DialogResult.OK)
				{
					try
					{
						// The topic row is removed first, then all measures of that topic, on the
						// same open connection. The combo is then refilled from the database.
						String str = "delete from measures_topics where itopic_id = '" + this.cbCategory.SelectedValue.ToString() + "'";
						SqlCeCommand cmd = new SqlCeCommand(str, dbceconn);
						dbceconn.Open();
						cmd.ExecuteNonQuery();

						str = "delete from measures_details where itopic = '" + this.cbCategory.SelectedValue.ToString() + "'";
						cmd = new SqlCeCommand(str, dbceconn);
						cmd.ExecuteNonQuery();
						dbceconn.Close();

						DBCE.FillTopicsComboBox(this.cbCategory);
					}
					catch(Exception ex)
					{
						MessageBox.Show(ex.Message);
					}
					finally
					{
						if (dbceconn.State == ConnectionState.Open)
						{
							dbceconn.Close();
						}
					}				
				}
			}			
		}
		
		private void inputPanel1_EnabledChanged(object sender, System.EventArgs e)
		{
			try
			{
				// Sets the grid to 57 pixels high while the input panel is enabled and back to 130
				// when it is disabled. An ObjectDisposedException raised here is ignored.
				if(this.inputPanel1.Enabled)
					this.dataGrid1.Height = 57; 
				else
					this.dataGrid1.Height = 130; 
			}
			catch (System.ObjectDisposedException)
			{}
		}

		/// <summary>
		/// Lokalizacny mechanizmus 
		/// </summary>
		private void ChangeLanguage()
		{
			// The language files sit in a Languages folder one level above the executable's
			// directory; for \A\B\app.exe the path is \A\Languages\.
			string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

			path = System.IO.Path.GetDirectoryName(path);
			string LANGUAGEPATH = path + "\\Languages\\";
			// Every key is this prefix plus the control or message name, for example M-2-butAdd.
			string FirstKey = "M-2-";
			Languages lngs = new Languages(LANGUAGEPATH);

			// The title and category label depend on the mode flag, so the constructors set the
			// flag before calling this method. It also runs after InitializeComponent, because it
			// writes to the controls.
			if(this.addCategory)
			{
				this.Text = lngs.GetFromStringTable(FirstKey + "TextInsert");
				this.labCategory.Text = lngs.GetFromStringTable(FirstKey + "labCatInsert");
			}
			else if(this.delCategory)
			{
				this.Text = lngs.GetFromStringTable(FirstKey + "TextDelete");
				this.labCategory.Text = lngs.GetFromStringTable(FirstKey + "labCatDelete");
			}
			else if(this.editCategory)
			{
				this.Text = lngs.GetFromStringTable(FirstKey + "TextEdit");
				this.labCategory.Text = lngs.GetFromStringTable(FirstKey + "labCatEdit");
			}

			this.butDelete = lngs.GetFromStringTable(FirstKey + "butDelete");
			
			this.labAbbreviation.Text = lngs.GetFromStringTable(FirstKey + "labAbbreviation");
			this.labKoef.Text = lngs.GetFromStringTable(FirstKey + "labKoef");
			this.labExistingParm.Text = lngs.GetFromStringTable(FirstKey + "labExistingParm");
			this.dataGridTextBoxColumn1.HeaderText = lngs.GetFromStringTable(FirstKey + "dataGridTextBoxColumn1");
			this.dataGridTextBoxColumn2.HeaderText = lngs.GetFromStringTable(FirstKey + "dataGridTextBoxColumn2");
			this.dataGridTextBoxColumn3.HeaderText = lngs.GetFromStringTable(FirstKey + "dataGridTextBoxColumn3");
			this.labInsert.Text = lngs.GetFromStringTable(FirstKey + "labInsert");
			this.butDelCat.Text = lngs.GetFromStringTable(FirstKey + "butDelCat");
			this.butAdd.Text = lngs.GetFromStringTable(FirstKey + "butAdd");

			this.butAdd_NewCat = lngs.GetFromStringTable(FirstKey + "butAdd_NewCat");

			this.mBoxWarning = lngs.GetFromStringTable(FirstKey + "mBoxWarning");
			this.mBoxQuestion = lngs.GetFromStringTable(FirstKey + "mBoxQuestion");
			this.mBoxMessage = lngs.GetFromStringTable(FirstKey + "mBoxMessage");
			this.mBoxText1 = lngs.GetFromStringTable(FirstKey + "mBoxText1");
			this.mBoxText2 = lngs.GetFromStringTable(FirstKey + "mBoxText2");
			this.mBoxText3 = lngs.GetFromStringTable(FirstKey + "mBoxText3");
			this.mBoxText3_1 = lngs.GetFromStringTable(FirstKey + "mBoxText3_1");
			this.mBoxText4 = lngs.GetFromStringTable(FirstKey + "mBoxText4");
			this.mBoxText5 = lngs.GetFromStringTable(FirstKey + "mBoxText5");
			this.mBoxText6 = lngs.GetFromStringTable(FirstKey + "mBoxText6");
			this.mBoxText7 = lngs.GetFromStringTable(FirstKey + "mBoxText7");
			this.mBoxText8_1 = lngs.GetFromStringTable(FirstKey + "mBoxText8_1");
			this.mBoxText8_2 = lngs.GetFromStringTable(FirstKey + "mBoxText8_2");
			this.mBoxText9 = lngs.GetFromStringTable(FirstKey + "mBoxText9");
			this.mBoxText10 = lngs.GetFromStringTable(FirstKey + "mBoxText10");
			this.mBoxText11 = lngs.GetFromStringTable(FirstKey + "mBoxText11");
			this.mBoxText12 = lngs.GetFromStringTable(FirstKey + "mBoxText12");
			this.mBoxText13 = lngs.GetFromStringTable(FirstKey + "mBoxText13");
			this.mBoxText14 = lngs.GetFromStringTable(FirstKey + "mBoxText14");
			this.mBoxText15 = lngs.GetFromStringTable(FirstKey + "mBoxText15");
			this.mBoxText15_1 = lngs.GetFromStringTable(FirstKey + "mBoxText15_1");
			this.mBoxText16 = lngs.GetFromStringTable(FirstKey + "mBoxText16");
			this.mBoxText17 = lngs.GetFromStringTable(FirstKey + "mBoxText17");
			this.mBoxText18 = lngs.GetFromStringTable(FirstKey + "mBoxText18");
		}
	}
}
