using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Data.SqlServerCe;
using ZENNODOR_ImageButton;
using System.IO;
using System.Reflection;
using OpenNETCF;
using reg_test;

namespace CalcMeasures
{
    public class CalcMeasures : Form
    {
        #region Class members
        /// <summary>
        /// Variable for the register validator
        /// </summary>
        private zennodor_reg register;

        /// <summary>
        /// Variable for the location of the Language database
        /// </summary>
        private string LocationLangDLL;
        /// <summary>
        /// Variable for the MainMenu of the program
        /// </summary>
        private System.Windows.Forms.MainMenu mainMenu1;

        /// <summary>
        /// Variable for the database and the connectiion to it
        /// </summary>
        private Calc.DBCal DBCE;

        /// <summary>
        /// Varaible for the array of Details to be displayed
        /// </summary>
        private Detail[] arrDetails;

        /// <summary>
        /// Variable that holds the warning title
        /// </summary>
        private string mBoxWarning = "Warning";

        /// <summary>
        /// Variable that holds the text string
        /// </summary>
        private string mBoxText1 = "The number of the parameters is more than 9. Set the number of the active parameters from Settings.";

        /// <summary>
        /// Variable that holds the text string
        /// </summary>
        private string mBoxText2 = "Choose only one measure from which to convert.";

        /// <summary>
        /// Variable that holds the text string
        /// </summary>
        private string mBoxText3 = "Choose only one measure from which to convert.";

        /// <summary>
        /// The state of the addition of the ,00 behind the conversion number
        /// </summary>
        private bool addNulls = true;

        /// <summary>
        /// Variable that holds the id of the topic whose details are shown
        /// </summary>
        private int nCurrentTopicNr = 0;

        private System.Windows.Forms.Button btnConvert;
        /// <summary>
        /// This holds the index in arrDetails of the field to convert from, or -1 when no field has
        /// text.
        /// </summary>
        private int m_iIndexOfNotEmptyField;

        public System.Windows.Forms.ComboBox cbTopics;

        
        private double dcInputValue = 0.0;

        private string m_sFieldCode = string.Empty;
        
        /// <summary>
        /// cbTopics_SelectedIndexChanged ignores selection changes until this flag is set.
        /// </summary>
        private bool loadedFlag = false;

        private KBD kbd;
        private System.Windows.Forms.Panel pnlspin;

        private System.Windows.Forms.Panel pnlkbd;

        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem miFile;
        private System.Windows.Forms.MenuItem miHelpM;
        private System.Windows.Forms.MenuItem miAbout;
        private System.Windows.Forms.MenuItem miHelp;
        private System.Windows.Forms.CheckBox cbAddNulls;
        private System.Windows.Forms.MenuItem miEdit;
        private System.Windows.Forms.Label labRound;
        private System.Windows.Forms.MenuItem miCut;
        private System.Windows.Forms.MenuItem miCopy;
        private System.Windows.Forms.MenuItem miPaste;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem miModify;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem miAdd;
        private System.Windows.Forms.MenuItem miEditTopic;
        private System.Windows.Forms.MenuItem miDel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem miLanguages;

        /// <summary>
        /// Variable for the enter button
        /// </summary>
        ZENNODOR_ImageButton.ImageButton imageButton1;
        private System.Windows.Forms.MenuItem menuItem3;
        
        public static ContextMenu contextMenu1;

        Spinbtn spnbtn;

        /// <summary>
        /// The Active colour also marks the conversion source field that
        /// cbAddNulls_CheckStateChanged looks for.
        /// </summary>
        private System.Drawing.Color BackColorActive = System.Drawing.Color.Gold;
        private System.Drawing.Color BackColorInactive = System.Drawing.Color.Black;
        private System.Drawing.Color BackColorFocused = System.Drawing.Color.DimGray;
        #endregion

        /// <summary>
        /// Create a new instance of the main view form and initialize its components
        /// </summary>
        public CalcMeasures()
        {
            // InitializeComponent must run before Init, which copies the positions of pnlkbd and
            // pnlspin and then removes those placeholder panels.
            InitializeComponent();
            // contextMenu1 is static, so all instances of the form share one menu.
            contextMenu1 = new ContextMenu();
            string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Every occurrence of "\CalcMeasures" is removed from the path. For example,
            // "\Apps\Conv\CalcMeasures" becomes "\Apps\Conv".
            appPath = appPath.Replace("\\CalcMeasures", "");
            LocationLangDLL = appPath + "\\Languages\\";
            Init();
            // The register object is used only once, in CalcMeasures_Load.
            register = new zennodor_reg("GalsaLio", "BN1", "CN4");
        }

        /// <summary>
        /// Manually dispose of components on form closing
        /// </summary>
        /// <param name="disposing">Function of component complex disposition</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initialize all controls (visual designer generated code)
        /// </summary>
        private void InitializeComponent()
        {
           System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CalcMeasures)); 
            
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.miFile = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.miLanguages = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.miEdit = new System.Windows.Forms.MenuItem();
            this.miCut = new System.Windows.Forms.MenuItem();
            this.miCopy = new System.Windows.Forms.MenuItem();
            this.miPaste = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.miModify = new System.Windows.Forms.MenuItem();
            this.miAdd = new System.Windows.Forms.MenuItem();
            this.miEditTopic = new System.Windows.Forms.MenuItem();
            this.miDel = new System.Windows.Forms.MenuItem();
            this.miHelpM = new System.Windows.Forms.MenuItem();
            this.miAbout = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.miHelp = new System.Windows.Forms.MenuItem();
            this.btnConvert = new System.Windows.Forms.Button();
            this.cbTopics = new System.Windows.Forms.ComboBox();
            this.pnlspin = new System.Windows.Forms.Panel();
            this.pnlkbd = new System.Windows.Forms.Panel();
            this.cbAddNulls = new System.Windows.Forms.CheckBox();
            this.labRound = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.imageButton1 = new ZENNODOR_ImageButton.ImageButton();
            
            //
            // mainMenu1
            //
            this.mainMenu1.MenuItems.Add(this.miFile);
            this.mainMenu1.MenuItems.Add(this.miEdit);
            this.mainMenu1.MenuItems.Add(this.miModify);
            this.mainMenu1.MenuItems.Add(this.miHelpM);
            //
            // miFile
            //
            this.miFile.MenuItems.Add(this.menuItem1);
            this.miFile.MenuItems.Add(this.menuItem2);
            this.miFile.MenuItems.Add(this.menuItem4);
            this.miFile.MenuItems.Add(this.miLanguages);
            this.miFile.MenuItems.Add(this.menuItem3);
            this.miFile.Text = "File";
            //
            // menuItem1
            //
            this.menuItem1.Text = "Exit";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            //
            // menuItem2
            //
            this.menuItem2.Text = "-";
            //
            // menuItem4
            //
            this.menuItem4.Text = "Settings";
            this.menuItem4.Click += new System.EventHandler(this.btnSettings_Click);
            //
            // miLanguages
            //
            this.miLanguages.Text = "Languages";
            this.miLanguages.Click += new System.EventHandler(this.miLanguages_Click);
            //
            // menuItem3
            //
            this.menuItem3.Text = " Backup Database";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            //
            // miEdit
            //
            this.miEdit.MenuItems.Add(this.miCut);
            this.miEdit.MenuItems.Add(this.miCopy);
            this.miEdit.MenuItems.Add(this.miPaste);
            this.miEdit.MenuItems.Add(this.menuItem6);
            this.miEdit.Text = "Edit";
            this.miEdit.Popup += new System.EventHandler(this.miEdit_Popup);
            //
            // miCut
            //
            this.miCut.Text = "Cut";
            this.miCut.Click += new System.EventHandler(this.miCut_Click);
            //
            // miCopy
            //
            this.miCopy.Text = "Copy";
            this.miCopy.Click += new System.EventHandler(this.miCopy_Click);
            //
            // miPaste
            //
            this.miPaste.Text = "Paste";
            this.miPaste.Click += new System.EventHandler(this.miPaste_Click);
            //
            // menuItem6
            //
            this.menuItem6.Text = "-";
            //
            // miModify
            //
            this.miModify.MenuItems.Add(this.miAdd);
            this.miModify.MenuItems.Add(this.miEditTopic);
            this.miModify.MenuItems.Add(this.miDel);
            this.miModify.Text = "Options";
            //
            // miAdd
            //
            this.miAdd.Text = "Add Category";
            this.miAdd.Click += new System.EventHandler(this.miAdd_Click);
            //
            // miEditTopic
            //
            this.miEditTopic.Text = "Edit Category";
            this.miEditTopic.Click += new System.EventHandler(this.miEditTopic_Click);
            //
            // miDel
            //
            this.miDel.Text = "Delete Category";
            this.miDel.Click += new System.EventHandler(this.miDel_Click);
            //
            // miHelpM
            //
            this.miHelpM.MenuItems.Add(this.miAbout);
            this.miHelpM.MenuItems.Add(this.menuItem5);
            this.miHelpM.MenuItems.Add(this.miHelp);
            this.miHelpM.Text = "Help";
            //
            // miAbout
            //
            this.miAbout.Text = "About";
            this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
            //
            // menuItem5
            //
            this.menuItem5.Text = "-";
            //
            // miHelp
            //
            this.miHelp.Text = "Help";
            this.miHelp.Click += new System.EventHandler(this.miHelp_Click);
            //
            // btnConvert
            //
            this.btnConvert.Location = new System.Drawing.Point(162, 96);
            this.btnConvert.Size = new System.Drawing.Size(68, 20);
            this.btnConvert.Text = "Convert";
            this.btnConvert.Visible = false;
            this.btnConvert.Click += new System.EventHandler(this.btnConvert_Click);
            //
            // cbTopics
            //
            this.cbTopics.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTopics.Location = new System.Drawing.Point(4, 4);
            this.cbTopics.Size = new System.Drawing.Size(154, 22);
            this.cbTopics.SelectedIndexChanged += new System.EventHandler(this.cbTopics_SelectedIndexChanged);
            //
            // pnlspin
            //
            this.pnlspin.Location = new System.Drawing.Point(162, 158);
            this.pnlspin.Size = new System.Drawing.Size(68, 20);
            //
            // pnlkbd
            //
            this.pnlkbd.Location = new System.Drawing.Point(159, 0);
            this.pnlkbd.Size = new System.Drawing.Size(80, 80);
            //
            // cbAddNulls
            //
            this.cbAddNulls.Checked = true;
            this.cbAddNulls.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbAddNulls.Location = new System.Drawing.Point(162, 188);
            this.cbAddNulls.Size = new System.Drawing.Size(14, 16);
            this.cbAddNulls.CheckStateChanged += new System.EventHandler(this.cbAddNulls_CheckStateChanged);
            //
            // labRound
            //
            this.labRound.Location = new System.Drawing.Point(166, 122);
            this.labRound.Size = new System.Drawing.Size(62, 32);
            this.labRound.Text = "Accuracy:";
            //
            // label1
            //
            this.label1.Location = new System.Drawing.Point(182, 182);
            this.label1.Size = new System.Drawing.Size(50, 34);
            this.label1.Text = "Comma Allign";
            //
            // imageButton1
            //
            this.imageButton1.Action = -1;
            this.imageButton1.AssemblyName = "ConvRes.dll";
            this.imageButton1.Image = ((System.Drawing.Image)(resources.GetObject("imageButton1.Image")));
            this.imageButton1.ImagePath = "ans.gif";
            this.imageButton1.Location = new System.Drawing.Point(158, 78);
            this.imageButton1.NamespaceName = "ConvRes";
            this.imageButton1.Size = new System.Drawing.Size(82, 16);
            this.imageButton1.Type = -1;
            this.imageButton1.CustomClick += new ZENNODOR_ImageButton.ImageButtonEventHandler(this.imageButton1_CustomClick);
            
            //
            // CalcMeasures
            //
            this.BackColor = System.Drawing.Color.Gray;
            this.ClientSize = new System.Drawing.Size(234, 295);
            this.Controls.Add(this.imageButton1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labRound);
            this.Controls.Add(this.cbAddNulls);
            this.Controls.Add(this.pnlkbd);
            this.Controls.Add(this.pnlspin);
            this.Controls.Add(this.cbTopics);
            this.Controls.Add(this.btnConvert);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Text = "zennoDor Convert";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.CalcMeasures_Closing);
            this.Load += new System.EventHandler(this.CalcMeasures_Load);
        }

        /// <summary>
        /// Main method to run the entire application
        /// </summary>
        static void Main()
        {
            Application.Run(new CalcMeasures());
        }

        /// <summary>
        /// Method fired on form Load event
        /// </summary>
        /// <param name="sender">Form to be loaded</param>
        /// <param name="e">Standart event args</param>
        private void CalcMeasures_Load(object sender, EventArgs e)
        {
            try
            {
                // The topics must be in the combobox before any index is selected; loadedFlag
                // keeps the handler idle while filling.
                DBCE.FillTopicsComboBox(cbTopics);

                if (cbTopics.Items.Count >= 1)
                {
                    // Resetting to -1 before setting 0 makes the 0 assignment raise
                    // SelectedIndexChanged even when index 0 was already selected. The -1 step
                    // runs while loadedFlag is still false, so the handler never reads Items[-1].
                    cbTopics.SelectedIndex = -1;
                    loadedFlag = true;
                    cbTopics.SelectedIndex = 0;
                }
                // AutoRun runs after the first selection, so a saved topic index overrides the
                // default selection of index 0.
                AutoRun();

                // Language strings are applied after the details are loaded, and they replace
                // every text set in InitializeComponent.
                ChangeLanguage();

                register.progResgister();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #region Class methods
        /// <summary>
        /// Initialize the connection to the database
        /// </summary>
        private void Init()
        {
            string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); 

            // The SQL Server CE database file measures.sdf is expected in the same folder as the
            // executable.
            DBCE = new Calc.DBCal("Data Source = " 
                + appPath
                + "\\measures.sdf");

            kbd = new KBD();
            // The keyboard takes both the location and the size of its placeholder panel; the spin
            // button below takes only the location.
            kbd.Location = pnlkbd.Location;
            kbd.Size = pnlkbd.Size;
            this.Controls.Add(kbd);
            this.Controls.Remove(pnlkbd);

            spnbtn = new Spinbtn();
            spnbtn.Location = pnlspin.Location;
            // This starting value of 2 is always overwritten by AutoRun during Load.
            spnbtn.SetValue(2);
            this.Controls.Add(spnbtn);
            this.Controls.Remove(pnlspin);
        }
        /// <summary>
        /// Load all different measurments if a different topic is choosed from the combobox
        /// </summary>
        /// <param name="iNum">The topic id</param>
        private void Topics_Selected(int iNum)
        {
            // A topic is loaded only when its id differs from nCurrentTopicNr, which starts at 0.
            // Choosing the topic already shown does not rebuild its fields.
            if (nCurrentTopicNr != iNum)
            {
                if (arrDetails != null)
                {
                    foreach (Detail x in arrDetails)
                        this.Controls.Remove(x);

                    arrDetails = null;
                }

                LoadDetails(iNum);

                nCurrentTopicNr = iNum;
            }
        }

        /// <summary>
        /// Load all details of a topic
        /// </summary>
        /// <param name="iTopic_id">Topic id</param>
        private void LoadDetails(int iTopic_id)
        {
            Settings set;
            if (DBCE.isMoreThanN(iTopic_id))
            {
                MessageBox.Show(mBoxText1, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                set = new Settings(iTopic_id);
                set.ShowDialog();
                set.Dispose();
                InitContextMenu();
            }
            // Only details with iview = 1 are counted, and the array is sized to that count. A
            // count of 0 gives an empty array, so no fields are shown.
            int DetailCount = DBCE.GetCountFromTable("measures_details", "itopic = " + iTopic_id.ToString() + " AND iview = 1");
            if (DetailCount >= 0)
            {

                arrDetails = new Detail[DetailCount];
                DBCE.InitDetails(arrDetails, iTopic_id);
                for (int i = 0; i < arrDetails.Length; i++)
                {
                    // Every detail textbox shares the same two focus handlers. The shared focus
                    // handler relies on all loaded textboxes being present in arrDetails.
                    arrDetails[i].txtBox.GotFocus += new EventHandler(arrDetails_GotFocus);
                    arrDetails[i].txtBox.LostFocus += new EventHandler(arrDetails_LostFocus);
                    this.Controls.Add(arrDetails[i]);
                }

            }
        }

        /// <summary>
        /// Do the actual convert of all values
        /// </summary>
        /// <param name="sender">The convert button</param>
        /// <param name="e">Standart event args</param>
        private void btnConvert_Click(object sender, EventArgs e)
        {           
         
            try
            {
                int iNotEmptyCount = CheckFieldsValues();
                // A count of 0 means every field is empty or no details are loaded, and nothing
                // happens.
                if (iNotEmptyCount > 1 || iNotEmptyCount == -1)
                    MessageBox.Show(mBoxText2, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                else if (iNotEmptyCount == 1)
                {
                    // Commas become dots so that both "1,5" and "1.5" parse as 1.5 under
                    // Globals.NFI. The normalised text is written back into the field. Text that
                    // is still not a number after the swap, such as "1,000.5" becoming "1.000.5",
                    // throws and is reported by the catch below.
                    arrDetails[m_iIndexOfNotEmptyField].sTxtValue = arrDetails[m_iIndexOfNotEmptyField].sTxtValue.Replace(",", ".");
                    dcInputValue = double.Parse(arrDetails[m_iIndexOfNotEmptyField].sTxtValue, Globals.NFI);
                    // The conversion reads the spin button value and the addNulls flag as they are
                    // at the moment of the click.
                    DBCE.ConvertValue(arrDetails, m_sFieldCode, arrDetails[m_iIndexOfNotEmptyField].topicNr, dcInputValue, spnbtn.GetValue(), addNulls);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Parse the input value from the control textbox into double value to be used to the converion routines
        /// </summary>
        /// <returns>The input value for the conversion</returns>
        private double fromTextBox()
        {
            // Controls are searched by exact type, so classes derived from Detail are skipped. The
            // first non-empty field in control order wins and its raw text is parsed without the
            // comma swap. The method returns 0.0 when every field is empty.
            for (int i = 0; i < this.Controls.Count; i++)
            {
                if (typeof(Detail) == this.Controls[i].GetType())
                    if (((Detail)this.Controls[i]).txtBox.Text != string.Empty)
                        return double.Parse(((Detail)this.Controls[i]).txtBox.Text, Globals.NFI);
            }
            return 0.0;
        }

        /// <summary>
        /// Same as btnConvert_Click - used to convert again without a button click
        /// </summary>
        private void btnCon()
        {
            // This body must stay identical to btnConvert_Click and imageButton1_CustomClick.
            try
            {
                int iNotEmptyCount = CheckFieldsValues();
                if (iNotEmptyCount > 1 || iNotEmptyCount == -1)
                    MessageBox.Show(mBoxText2, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                else if (iNotEmptyCount == 1)
                {
                    arrDetails[m_iIndexOfNotEmptyField].sTxtValue = arrDetails[m_iIndexOfNotEmptyField].sTxtValue.Replace(",", ".");
                    dcInputValue = double.Parse(arrDetails[m_iIndexOfNotEmptyField].sTxtValue, Globals.NFI);
                    DBCE.ConvertValue(arrDetails, m_sFieldCode, arrDetails[m_iIndexOfNotEmptyField].topicNr, dcInputValue, spnbtn.GetValue(), addNulls);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

       
       
        /// <summary>
        /// Check which is the non empty textboxes
        /// </summary>
        /// <returns></returns>
        private int CheckFieldsValues()
        {
            int iNotEmptyCount = 0;
            if (arrDetails != null)
            {
                // These are reset only when details exist. With arrDetails null the method returns
                // 0 and leaves the previous index and code as they were.
                m_iIndexOfNotEmptyField = -1;
                m_sFieldCode = string.Empty;

                for (int i = 0; i < arrDetails.Length; i++)
                {
                    // When several fields hold text, the last one wins m_iIndexOfNotEmptyField and
                    // m_sFieldCode, but the count still exposes the conflict. The Active and
                    // Inactive colours set here are what cbAddNulls_CheckStateChanged later
                    // searches for.
                    if (arrDetails[i].sTxtValue != string.Empty)
                    {
                        arrDetails[i].SetTxtFieldBackColor(BackColorActive);
                        m_iIndexOfNotEmptyField = i;
                        m_sFieldCode = arrDetails[i].sCode;
                        iNotEmptyCount++;
                    }
                    else
                        arrDetails[i].SetTxtFieldBackColor(BackColorInactive);
                }
            }

            return iNotEmptyCount;
        }

        /// <summary>
        /// Clear the values off all textboxes
        /// </summary>
        /// <param name="sender">The clear button</param>
        /// <param name="e">Standart event args</param>
        private void btnClear_Click(object sender, EventArgs e)
        {
            if (arrDetails != null)
            {
                for (int i = 0; i < arrDetails.Length; i++)
                {
                    arrDetails[i].sTxtValue = string.Empty;
                    arrDetails[i].SetTxtFieldBackColor(BackColorInactive);
                }
            }
        }

        /// <summary>
        /// Event fired when topic combobox index is changed
        /// </summary>
        /// <param name="sender">The topic combobox</param>
        /// <param name="e">Standart event args</param>
        private void cbTopics_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (loadedFlag)
            {
                // Items are DataRowView rows from FillTopicsComboBox, and the topic id is read
                // from their itopic_id column. This throws if no item is selected.
                int iTopicId = (int)((DataRowView)cbTopics.Items[cbTopics.SelectedIndex])["itopic_id"];
                // Settings gets a chance to reduce the active parameter count before the details
                // are built. LoadDetails makes the same check again afterwards.
                if (DBCE.isMoreThanN(iTopicId))
                {
                    MessageBox.Show(mBoxText1, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    Settings set = new Settings(iTopicId);
                    set.ShowDialog();
                    set.Dispose();
                    InitContextMenu();
                }
                Topics_Selected((int)((DataRowView)cbTopics.Items[cbTopics.SelectedIndex])["itopic_id"]);
                // The context menu is rebuilt for the newly selected topic after its details are
                // loaded.
                InitContextMenu();
            }

        }

        /// <summary>
        /// Event fired when one of the textboxes gets focus - two global handlers - popup the onscreen keyboard
        /// and check all textboxes with input, to find the one with entered values.
        /// </summary>
        /// <param name="sender">The textbox in a Detail user control</param>
        /// <param name="e">Standart event args</param>
        private void arrDetails_GotFocus(object sender, EventArgs e)
        {
            // The on-screen keyboard writes into whichever detail textbox was focused last.
            kbd.txtBoxRef = (TextBox)sender;
            // Every other textbox is emptied when a field gains focus, so typing leaves only one
            // non-empty field. This keeps CheckFieldsValues returning at most 1 in normal use.
            for (int i = 0; i < arrDetails.Length; i++)
            {
                if ((TextBox)sender != arrDetails[i].txtBox)
                {
                    arrDetails[i].txtBox.Text = "";
                    arrDetails[i].txtBox.BackColor = BackColorInactive;
                }
            }
            ((TextBox)sender).BackColor = BackColorFocused;

        }

        /// <summary>
        /// Event fired when one of the textboxes loses focus - global handler
        /// </summary>
        /// <param name="sender">The textbox in a Detail user control</param>
        /// <param name="e">Standart event args</param>
        private void arrDetails_LostFocus(object sender, EventArgs e)
        {
            ((TextBox)sender).BackColor = BackColorInactive;
        }

        /// <summary>
        /// Event fired when Settings menu item is clicked
        /// </summary>
        /// <param name="sender">The Settings menu item</param>
        /// <param name="e">Standart event args</param>
        private void btnSettings_Click(object sender, EventArgs e)
        {
            // Settings opens for the topic currently shown. The context menu and fields are
            // rebuilt afterwards to reflect any changes.
            Settings set = new Settings(nCurrentTopicNr);
            set.ShowDialog();
            set.Dispose();
            InitContextMenu();
            RefreshFields();
        }

        /// <summary>
        /// Reload measurment details
        /// </summary>
        private void RefreshFields()
        {
            // Unlike Topics_Selected, this always rebuilds the fields, even for the same topic,
            // and leaves nCurrentTopicNr unchanged.
            if (this.arrDetails != null)
            {
                for (int i = 0; i < this.arrDetails.Length; i++)
                    this.Controls.Remove(arrDetails[i]);
                this.arrDetails = null;
            }

            this.LoadDetails(nCurrentTopicNr);
        }
        /// <summary>
        /// Reload measurments details based on the current selected topic (when a combobox selection takes place)
        /// </summary>
        /// <param name="curTopic"></param>
        private void RefreshFields(int curTopic)
        {
            // nCurrentTopicNr is not updated here, so it keeps the id from the last
            // Topics_Selected call.
            if (this.arrDetails != null)
            {
                for (int i = 0; i < this.arrDetails.Length; i++)
                    this.Controls.Remove(arrDetails[i]);
                this.arrDetails = null;
            }
            this.LoadDetails(curTopic);
        }

        /// <summary>
        /// AutoRun - find the indexes of the auto-run topic (from the topics combobox), and all 
        /// the details, which should be autorunning and load the details and set the spinbutton to
        /// the needed value
        /// </summary>
        public void AutoRun()
        {
            try
            {
                int iTopicIndex = 1, iSpinValue = 3;
                // Saved state is used only when exactly one measures_sys row has isave = 1.
                // Otherwise only the spin value is reset to 3, and iTopicIndex is not used.
                if (DBCE.GetCountFromTable("measures_sys", "isave = 1") == 1)
                {
                    DBCE.GetAutoRunParameters(out iTopicIndex, out iSpinValue);
                    // Setting the index raises cbTopics_SelectedIndexChanged, because loadedFlag
                    // is already true whenever the combobox has items. An index that no longer
                    // exists throws and is shown by the catch below.
                    this.cbTopics.SelectedIndex = iTopicIndex;
                    spnbtn.SetValue(iSpinValue);
                }
                else
                {
                    spnbtn.SetValue(iSpinValue);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Function to be fired on Closing event - try to set the current form state, so when loading the app again tot
        /// give back the same nice state.
        /// </summary>
        /// <param name="sender">Does not matter</param>
        /// <param name="e">Standart event args</param>
        private void CalcMeasures_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The topic is saved as a combobox index, not a topic id, and AutoRun restores it the
            // same way. Any change to the order of the topics shifts which topic is restored.
            DBCE.SaveCalcMeasuresStateOnExit(this.cbTopics.SelectedIndex, spnbtn.GetValue());
        }

        /// <summary>
        /// Event fired when addNulls checkbox is checked or unchecked - add or remove the ,00 state
        /// </summary>
        /// <param name="sender">The addNulls checkbox</param>
        /// <param name="e">Standart event args</param>
        private void cbAddNulls_CheckStateChanged(object sender, EventArgs e)
        {
            if (cbAddNulls.Checked)
                addNulls = true;
            else
                addNulls = false;

            // The field coloured BackColorActive is the one CheckFieldsValues last marked as the
            // conversion source. Focusing it raises arrDetails_GotFocus, which empties every other
            // textbox. btnCon then sees only this one field and converts again with the new
            // addNulls setting.
            for (int i = 0; i < arrDetails.Length; i++)
            {
                if (arrDetails[i].txtBox.BackColor == BackColorActive)
                {
                    arrDetails[i].txtBox.Focus();
                    btnCon();
                    break;
                }
            }
        }

        /// <summary>
        /// Find the focused control among the details.
        /// </summary>
        /// <returns>Find the textbox which is focused</returns>
        private Control GetFocusedControl()
        {
            // Only detail textboxes are considered. The method returns null when none has focus,
            // and the clipboard methods turn that null into a NullReferenceException.
            for (int i = 0; i < this.Controls.Count; i++)
            {
                if (typeof(Detail) == this.Controls[i].GetType())
                    if (((Detail)this.Controls[i]).txtBox.Focused)
                        return ((Detail)this.Controls[i]).txtBox;
            }
            return null;
        }

        /// <summary>
        /// Event fired when the Edit menu item handling the edit functions is popping up - two conditions to
        /// set enable to tru or false - cannot copy or past an empty string and 
        /// cannot copy if no selection is choosen
        /// </summary>
        private void miEdit_Popup(object sender, EventArgs e)
        {
            string selectedText = string.Empty;
            try
            {
                // With no detail textbox focused, the cast gives null and the
                // NullReferenceException branch disables all three items. An InvalidCastException
                // leaves the items as they were.
                selectedText = ((TextBox)this.GetFocusedControl()).SelectedText;
                if (selectedText != string.Empty)
                {
                    miCopy.Enabled = true;
                    miCut.Enabled = true;
                }
                else
                {
                    miCopy.Enabled = false;
                    miCut.Enabled = false;
                }

                miPaste.Enabled = OpenNETCF.Windows.Forms.Clipboard.GetClipboardText() != string.Empty;
            }
            catch (InvalidCastException)
            {

            }
            catch (WinAPIException)
            {
                // A clipboard failure disables only Paste; Copy and Cut have already been set
                // above.
                miPaste.Enabled = false;
            }
            catch (NullReferenceException)
            {
                miCopy.Enabled = false;
                miCut.Enabled = false;
                miPaste.Enabled = false;
            }
        }

        /// <summary>
        /// Copy text from TextBox to Clipboard
        /// </summary>
        private void ClipboardCopy()
        {
            string selectedText = string.Empty;

            try
            {
                selectedText = ((TextBox)this.GetFocusedControl()).SelectedText;

                if (selectedText != string.Empty)
                    OpenNETCF.Windows.Forms.Clipboard.SetClipboardText(selectedText);
            }
            catch (InvalidCastException)
            {

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Cut text from TextBox to Clipboard
        /// </summary>
        private void ClipboardCut()
        {
            string selectedText = string.Empty;

            try
            {
                selectedText = ((TextBox)this.GetFocusedControl()).SelectedText;
                if (selectedText != string.Empty)
                {
                    OpenNETCF.Windows.Forms.Clipboard.SetClipboardText(selectedText);
                    ((TextBox)this.GetFocusedControl()).Text = ((TextBox)this.GetFocusedControl()).Text.Remove(((TextBox)this.GetFocusedControl()).SelectionStart, selectedText.Length);
                }
            }
            catch (InvalidCastException)
            {

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Cut event fired by the Cut menu item
        /// </summary>
        /// <param name="sender">Cut menu item</param>
        /// <param name="e">Standart event args</param>
        private void miCut_Click(object sender, EventArgs e)
        {
            this.ClipboardCut();
        }

        /// <summary>
        /// Paste event fired by the Paste menu item
        /// </summary>
        /// <param name="sender">Paste menu item</param>
        /// <param name="e">Standart event args</param>
        private void miPaste_Click(object sender, EventArgs e)
        {
            ClipboardPaste();
        }

        /// <summary>
        /// Paste text from Clipboard to TextBox
        /// </summary>
        private void ClipboardPaste()
        {
            int selectionStart = 0;
            int selectionLenght = 0;
            try
            {
                TextBox focusedControl = (TextBox)this.GetFocusedControl();

                selectionStart = focusedControl.SelectionStart;
                selectionLenght = focusedControl.SelectionLength;

                // With no selection, the clipboard text is inserted at the caret; otherwise it
                // replaces the selected range.
                if (selectionLenght == 0)
                    focusedControl.Text = focusedControl.Text.Insert(selectionStart, OpenNETCF.Windows.Forms.Clipboard.GetClipboardText());
                else
                {
                    focusedControl.Text = focusedControl.Text.Remove(selectionStart, selectionLenght);
                    focusedControl.Text = focusedControl.Text.Insert(selectionStart, OpenNETCF.Windows.Forms.Clipboard.GetClipboardText());
                }
            }
            catch (InvalidCastException)
            {

            }
            catch (WinAPIException)
            {

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Copy event fired by the Copy menu item.
        /// </summary>
        /// <param name="sender">The Copy menu item</param>
        /// <param name="e">Standart event args</param>
        private void miCopy_Click(object sender, EventArgs e)
        {
            ClipboardCopy();
        }

        /// <summary>
        /// Open the form for add a new category
        /// </summary>
        /// <param name="sender">Add menu item</param>
        /// <param name="e">Standart event args</param>
        private void miAdd_Click(object sender, EventArgs e)
        {
            try
            {
                bool delMod = false;
                int curTopicSelectedIndex = this.cbTopics.SelectedIndex;
                // AddNewCategory opens with delMod false; miDel_Click uses the same constructor
                // with delMod true.
                Form frm = new AddNewCategory(delMod, (int)((DataRowView)this.cbTopics.Items[this.cbTopics.SelectedIndex])["itopic_id"], curTopicSelectedIndex);
                frm.ShowDialog();
                frm.Dispose();
                DBCE.FillTopicsComboBox(this.cbTopics);
                // Setting the old index again can raise SelectedIndexChanged against the refilled
                // list.
                this.cbTopics.SelectedIndex = curTopicSelectedIndex;
                this.loadedFlag = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Open the form for modification of a category
        /// </summary>
        /// <param name="sender">Edit menu item</param>
        /// <param name="e">Standart event args</param>
        private void miEditTopic_Click(object sender, EventArgs e)
        {
            try
            {
                int curTopicSelectedIndex = this.cbTopics.SelectedIndex;
                int topicId = (int)((DataRowView)this.cbTopics.Items[this.cbTopics.SelectedIndex])["itopic_id"];

                // Topic id 9 is never opened for editing; mBoxText3 is shown instead.
                if (topicId != 9)
                {
                    Form frm = new AddNewCategory(topicId, curTopicSelectedIndex);
                    frm.ShowDialog();
                    frm.Dispose();

                    // The old index is restored only when at least one topic remains.
                    if (this.cbTopics.Items.Count >= 1)
                        this.cbTopics.SelectedIndex = curTopicSelectedIndex;

                    if (DBCE.isMoreThanN(topicId))
                    {
                        MessageBox.Show(mBoxText1, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        Settings set = new Settings(topicId);
                        set.ShowDialog();
                        set.Dispose();
                        InitContextMenu();
                        RefreshFields(topicId);
                    }
                    else
                        RefreshFields(topicId);
                        

                    this.loadedFlag = true;
                }
                else
                    MessageBox.Show(mBoxText3, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Open the form for deletion of a category
        /// </summary>
        /// <param name="sender">Delete menu item</param>
        /// <param name="e">Standart event args</param>
        private void miDel_Click(object sender, EventArgs e)
        {
            try
            {
                bool delMod = true;
                int curTopicSelectedIndex = this.cbTopics.SelectedIndex;
                Form frm = new AddNewCategory(delMod, (int)((DataRowView)this.cbTopics.Items[this.cbTopics.SelectedIndex])["itopic_id"], curTopicSelectedIndex);
                frm.ShowDialog();
                frm.Dispose();
                DBCE.FillTopicsComboBox(this.cbTopics);
                // This reloads the topic whose id is still in nCurrentTopicNr, which is the topic
                // shown before the dialog.
                RefreshFields();
                this.loadedFlag = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Event fired when the Language menu item is combobox is clicked - load the configured languages
        /// </summary>
        /// <param name="sender">The language menu item</param>
        /// <param name="e">Standart event args</param>
        private void miLanguages_Click(object sender, EventArgs e)
        {
            try
            {
                Form lang = new Lang(LocationLangDLL);
                lang.ShowDialog();
                lang.Dispose();
                ChangeLanguage();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "System Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// The main language method - if a new one is loaded - change all the strings in the main form control to its corresponding 
        /// translation from the language database
        /// </summary>
        private void ChangeLanguage()
        {
            // This overwrites the LocationLangDLL set in the constructor with the exe folder's
            // parent plus "\Languages\". For example, "\Apps\Conv\CalcMeasures" gives
            // "\Apps\Conv\Languages\".
            string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            appPath = Path.GetDirectoryName(appPath);

            LocationLangDLL = appPath + "\\Languages\\";

            // Each key is "M-1-" plus the control name, so renaming a control needs the matching
            // key in the language database.
            string MenucodeBase = "M-1-";
            Languages measuresLang = new Languages(LocationLangDLL);
            miFile.Text = measuresLang.GetFromStringTable(MenucodeBase + "miFile");
            menuItem1.Text = measuresLang.GetFromStringTable(MenucodeBase + "menuItem1");
            menuItem4.Text = measuresLang.GetFromStringTable(MenucodeBase + "menuItem4");
            miEdit.Text = measuresLang.GetFromStringTable(MenucodeBase + "miEdit");
            miCut.Text = measuresLang.GetFromStringTable(MenucodeBase + "miCut");
            miCopy.Text = measuresLang.GetFromStringTable(MenucodeBase + "miCopy");
            miPaste.Text = measuresLang.GetFromStringTable(MenucodeBase + "miPaste");
            miModify.Text = measuresLang.GetFromStringTable(MenucodeBase + "miModify");
            miAdd.Text = measuresLang.GetFromStringTable(MenucodeBase + "miAdd");
            miEditTopic.Text = measuresLang.GetFromStringTable(MenucodeBase + "miEditTopic");
            miDel.Text = measuresLang.GetFromStringTable(MenucodeBase + "miDel");
            miHelpM.Text = measuresLang.GetFromStringTable(MenucodeBase + "miHelpM");
            miAbout.Text = measuresLang.GetFromStringTable(MenucodeBase + "miAbout");
            miHelp.Text = measuresLang.GetFromStringTable(MenucodeBase + "miHelp");
            btnConvert.Text = measuresLang.GetFromStringTable(MenucodeBase + "btnConvert");
            labRound.Text = measuresLang.GetFromStringTable(MenucodeBase + "labRound");
            label1.Text = measuresLang.GetFromStringTable(MenucodeBase + "label1");
            miLanguages.Text = measuresLang.GetFromStringTable(MenucodeBase + "miLanguages");
            // The message-box strings are replaced as well. The English defaults in the field
            // initialisers apply only until this first runs during Load.
            mBoxWarning = measuresLang.GetFromStringTable(MenucodeBase + "mBoxWarning");
            mBoxText1 = measuresLang.GetFromStringTable(MenucodeBase + "mBoxText1");
            mBoxText2 = measuresLang.GetFromStringTable(MenucodeBase + "mBoxText2");
            mBoxText3 = measuresLang.GetFromStringTable(MenucodeBase + "mBoxText3");



        }

        /// <summary>
        /// Event fired when Exit menu item is clicked
        /// </summary>
        /// <param name="sender">Exit menu item</param>
        /// <param name="e">Standart event args</param>
        private void menuItem1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion
        /// <summary>
        /// Event fired when the calculator button is clicked - check all the textboxes
        /// if all are empty  - show message box - choose only one measure, if more than one 
        /// have data inside - show message box - choose only one measure, if only one have data -
        /// do the calculation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imageButton1_CustomClick(object sender, EventArgs e)
        {
            try
            {
                // btnConvert is created hidden, so this image button is the visible trigger for
                // the shared conversion logic.
                int iNotEmptyCount = CheckFieldsValues();
                if (iNotEmptyCount > 1 || iNotEmptyCount == -1)
                    MessageBox.Show(mBoxText2, mBoxWarning, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                else if (iNotEmptyCount == 1)
                {
                    arrDetails[m_iIndexOfNotEmptyField].sTxtValue = arrDetails[m_iIndexOfNotEmptyField].sTxtValue.Replace(",", ".");
                    dcInputValue = double.Parse(arrDetails[m_iIndexOfNotEmptyField].sTxtValue, Globals.NFI);
                    DBCE.ConvertValue(arrDetails, m_sFieldCode, arrDetails[m_iIndexOfNotEmptyField].topicNr, dcInputValue, spnbtn.GetValue(), addNulls);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Event fired when Help menu item is clicked - the principle here is the same as with About menu item
        /// </summary>
        /// <param name="sender">Help menu item</param>
        /// <param name="e">Standart event args</param>
        private void miHelp_Click(object sender, EventArgs e)
        {
            string strLangHelpFolder;
            string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string parentPath = Path.GetDirectoryName(appPath);

            Languages measuresLang = new Languages(parentPath + "\\Languages\\");

            if (measuresLang.GetLanguageName() != string.Empty)
            {
                strLangHelpFolder = measuresLang.GetLanguageName();
                // The first three characters of the language name are dropped to form the help
                // folder suffix. A name shorter than three characters throws
                // ArgumentOutOfRangeException, and a name of exactly three gives an empty suffix.
                strLangHelpFolder = strLangHelpFolder.Substring(3);
            }
            else
                strLangHelpFolder = "English";

            // For example, with strLangHelpFolder "English" the path is
            // appPath\Help_English\CVEnglish_How_to.htm.
            string strCurPathToHelp = appPath + "\\Help_" + strLangHelpFolder + "\\CV" + strLangHelpFolder + "_How_to.htm";


            FileInfo helpFile = new FileInfo(strCurPathToHelp);

            // The .htm path is started through the shell, so it opens in the viewer associated
            // with that file type.
            if (helpFile.Exists)
                OpenNETCF.Diagnostics.Process.Start(strCurPathToHelp);
            else
            {
                MessageBox.Show("There is no " + strLangHelpFolder + " help installed.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                FileInfo englishHelpFile = new FileInfo(appPath + "\\Help_English\\CVEnglish_How_to.htm");

                if (englishHelpFile.Exists)
                    OpenNETCF.Diagnostics.Process.Start(appPath + "\\Help_English\\CVEnglish_How_to.htm");
            }
        }

        /// <summary>
        /// Event fired when the About menu item is clicked - check to finad the localized help - if so, open it,
        /// if not - show a message box warning for the missing language and open the English help
        /// </summary>
        /// <param name="sender">About menu item</param>
        /// <param name="e">Event args</param>
        private void miAbout_Click(object sender, EventArgs e)
        {
            string strLangHelpFolder;
            string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string parentPath = Path.GetDirectoryName(appPath);

            Languages measuresLang = new Languages(parentPath + "\\Languages\\");

            if (measuresLang.GetLanguageName() != string.Empty)
            {
                strLangHelpFolder = measuresLang.GetLanguageName();
                strLangHelpFolder = strLangHelpFolder.Substring(3);
            }
            else
                strLangHelpFolder = "English";

            string strCurPathToHelp = appPath + "\\Help_" + strLangHelpFolder + "\\CV" + strLangHelpFolder +"_About_GalsaLio.htm";
        

            FileInfo helpFile = new FileInfo(strCurPathToHelp);

            if (helpFile.Exists)
                OpenNETCF.Diagnostics.Process.Start(strCurPathToHelp);
            else
            {
                MessageBox.Show("There is no " + strLangHelpFolder + " help installed.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                FileInfo englishHelpFile = new FileInfo(appPath + "\\Help_English\\CVEnglish_About_GalsaLio.htm");

                if (englishHelpFile.Exists)
                    OpenNETCF.Diagnostics.Process.Start(appPath + "\\Help_English\\CVEnglish_About_GalsaLio.htm");
            }                
        }

        /// <summary>
        /// Open the database backup procedure to do a backup of the database
        /// </summary>
        /// <param name="sender">Backup Database mmenu item</param>
        /// <param name="e">Standart event args</param>
        private void menuItem3_Click(object sender, EventArgs e)
        {
            BackUpFrm frm = new BackUpFrm("GalsaLio", "measures.sdf", "itopic_id", "measures_topics");
            frm.ShowDialog();
            frm.Dispose();
            // Topics and fields are reloaded from the database after the dialog closes.
            DBCE.FillTopicsComboBox(this.cbTopics);
            this.RefreshFields();
        }

        /// <summary>
        /// Create the context menu for the topic selection - make every item clickable
        /// </summary>
        private void InitContextMenu()
        {
            // The current topic must be selected, because index -1 throws here.
            int itopicId = (int)((DataRowView)this.cbTopics.Items[this.cbTopics.SelectedIndex])["itopic_id"];
            DBCE.FillContextMenu(contextMenu1, itopicId);

            foreach (MenuItem cmi in contextMenu1.MenuItems)
            {
                // A Click handler is attached to every item each time the menu is filled.
                cmi.Click += new EventHandler(menuItemClick);
            }
        }
        /// <summary>
        /// Event fired when the user select a value from the context menu and change thereby column visibility
        /// </summary>
        /// <param name="sender">Context menu item</param>
        /// <param name="e">Standart event args</param>
        private void menuItemClick(object sender, EventArgs e)
        {
            try
            {
                // When 9 or more details are shown, Detail.DetailPushed is passed with the item
                // text. With fewer, only the item text is passed. This matches the limit of 9
                // named in mBoxText1.
                if (this.arrDetails.Length >= 9)
                    DBCE.ChangeVisibility(((MenuItem)sender).Text, Detail.DetailPushed);
                else
                    DBCE.ChangeVisibility(((MenuItem)sender).Text);

                int itopicId = (int)((DataRowView)this.cbTopics.Items[this.cbTopics.SelectedIndex])["itopic_id"];
                // The fields are rebuilt so the visibility change shows, and then the menu is
                // rebuilt to match.
                RefreshFields(itopicId);
                InitContextMenu();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "menuItemClick");
            }
        }        
    }
}
