/*
 * Registration dialog that collects a key typed into three boxes of up to 4, 4 and 5 characters
 * and passes the joined key to altatec.KeyValidation, together with the name of the chosen
 * product. A panel with two radio buttons, one for the program passed in and one for a fixed
 * bundle name, is shown only when altatec.isBundleInst() returns true. The constructor translates
 * labels and messages from the language resources. progResgister then shows the dialog modally and
 * blocks until it closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CalcMeasures;
using System.IO;
using System.Reflection;


namespace reg_test
{
	public class zennodor_reg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labKey;
		private System.Windows.Forms.TextBox txtKey;
		private System.Windows.Forms.Button btnReset;
		private System.Windows.Forms.Button butOK;
		private System.Windows.Forms.MainMenu mainMenu1;
		private string progName;
        private string progCode;
        private string bundleCode;
        private System.Windows.Forms.RadioButton rbSProg;
        private System.Windows.Forms.RadioButton rbBundle;
        private System.Windows.Forms.Label labInfo;
        private System.Windows.Forms.TextBox txtKey1;
        private System.Windows.Forms.TextBox txtKey2;
        private System.Windows.Forms.Label labLink;
        private System.Windows.Forms.Button butHelp;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// English defaults; ChangeLanguage replaces helpMess and rbMess with their translations.
        /// </summary>
        private string labInfoText = "What do you want to register:";
        private string labKeyText = "Enter KEY: ";
        private string labDevIDText = "Product Key: ";
        private string helpMess = "For any problems concerning this software please write to: ";
        private string rbMess = "Choose which Software you wish to register.";

		public zennodor_reg(string progName, string progCode, string bundleCode)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Runs before progName is stored; it sets only labels and message strings, so it does
            // not depend on the arguments.
            ChangeLanguage();
            // The panel starts hidden in InitializeComponent, so without a bundle installation the
            // user gets no choice of product.
            if (altatec.isBundleInst())
                panel1.Visible = true;
            this.bundleCode = bundleCode;
            // The program's own radio button carries its name.
            rbSProg.Text = progName;
			this.progName = progName;
            this.progCode = progCode;

		}

		/// <summary>
		/// Show the registration dialog
		/// </summary>
		public void progResgister()
		{
			this.ShowDialog();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.labKey = new System.Windows.Forms.Label();
			this.txtKey = new System.Windows.Forms.TextBox();
			this.btnReset = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.butOK = new System.Windows.Forms.Button();
            this.rbSProg = new System.Windows.Forms.RadioButton();
            this.rbBundle = new System.Windows.Forms.RadioButton();
            this.labInfo = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtKey1 = new System.Windows.Forms.TextBox();
            this.txtKey2 = new System.Windows.Forms.TextBox();
            this.labLink = new System.Windows.Forms.Label();
            this.butHelp = new System.Windows.Forms.Button();
            // 
            // labKey
            // 
            this.labKey.Location = new System.Drawing.Point(2, 128);
            this.labKey.Size = new System.Drawing.Size(68, 36);
            this.labKey.Text = "Enter KEY: ";
            // 
            // txtKey
            // 
            this.txtKey.Location = new System.Drawing.Point(68, 130);
            this.txtKey.MaxLength = 4;
            this.txtKey.Size = new System.Drawing.Size(46, 22);
            this.txtKey.Text = "";
            this.txtKey.TextChanged += new System.EventHandler(this.txtKey_TextChanged);
            // 
            // btnReset
            // 
            this.btnReset.Location = new System.Drawing.Point(150, 156);
            this.btnReset.Text = "Reset";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // butOK
            // 
            this.butOK.Location = new System.Drawing.Point(68, 156);
            this.butOK.Text = "OK";
            this.butOK.Click += new System.EventHandler(this.butOK_Click);
            // 
            // rbSProg
            // 
            this.rbSProg.Location = new System.Drawing.Point(8, 30);
            this.rbSProg.Size = new System.Drawing.Size(94, 20);
            this.rbSProg.Text = "radioButton1";
            this.rbSProg.CheckedChanged += new System.EventHandler(this.rbSProg_CheckedChanged);
            // 
            // rbBundle
            // 
            this.rbBundle.Location = new System.Drawing.Point(136, 30);
            this.rbBundle.Size = new System.Drawing.Size(78, 20);
            this.rbBundle.Text = "TalmeDex";
            this.rbBundle.CheckedChanged += new System.EventHandler(this.rbBundle_CheckedChanged);
            // 
            // labInfo
            // 
            this.labInfo.Location = new System.Drawing.Point(10, 4);
            this.labInfo.Size = new System.Drawing.Size(208, 20);
            this.labInfo.Text = "What do you want to register:";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.rbSProg);
            this.panel1.Controls.Add(this.labInfo);
            this.panel1.Controls.Add(this.rbBundle);
            this.panel1.Location = new System.Drawing.Point(8, 52);
            this.panel1.Size = new System.Drawing.Size(228, 62);
            this.panel1.Visible = false;
            // 
            // txtKey1
            // 
            this.txtKey1.Location = new System.Drawing.Point(118, 130);
            this.txtKey1.MaxLength = 4;
            this.txtKey1.Size = new System.Drawing.Size(46, 22);
            this.txtKey1.Text = "";
            this.txtKey1.TextChanged += new System.EventHandler(this.txtKey1_TextChanged);
            // 
            // txtKey2
            // 
            this.txtKey2.Location = new System.Drawing.Point(168, 130);
            this.txtKey2.MaxLength = 5;
            this.txtKey2.Size = new System.Drawing.Size(54, 22);
            this.txtKey2.Text = "";
            this.txtKey2.TextChanged += new System.EventHandler(this.txtKey2_TextChanged);
            // 
            // labLink
            // 
            this.labLink.Location = new System.Drawing.Point(10, 4);
            this.labLink.Size = new System.Drawing.Size(76, 20);
            this.labLink.Text = "Registration:";
            // 
            // butHelp
            // 
            this.butHelp.Location = new System.Drawing.Point(148, 196);
            this.butHelp.Text = "Help";
            this.butHelp.Click += new System.EventHandler(this.butHelp_Click);
            // 
            // register
            // 
            this.ClientSize = new System.Drawing.Size(244, 273);
            this.Controls.Add(this.butHelp);
            this.Controls.Add(this.labLink);
            this.Controls.Add(this.txtKey2);
            this.Controls.Add(this.txtKey1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.butOK);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.labKey);
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Text = "Registration Form";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.register_Closing);
            this.Load += new System.EventHandler(this.register_Load);
		}


        private void register_Load(object sender, System.EventArgs e)
        {
            // Puts the cursor in the first key box when the dialog opens.
            txtKey.Focus();
        }

		private void register_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void btnReset_Click(object sender, System.EventArgs e)
		{
            // Clears all three parts of the key.
            txtKey.Text = string.Empty;
            txtKey1.Text = string.Empty;
            txtKey2.Text = string.Empty;
		}

        /// <summary>
        /// The warning appears only when neither option is checked and both buttons report Visible;
        /// after that, only a checked bundle button selects the bundle name, and any other state,
        /// including the hidden panel, validates against progName.
        /// </summary>
        private void butOK_Click(object sender, EventArgs e)
        {
            // Check if any radioButton is selected
            if (!rbBundle.Checked && !rbSProg.Checked && rbBundle.Visible && rbSProg.Visible)
            {
                MessageBox.Show(rbMess);
                return;
            }

            // Joins the parts without separators, so "AB12" + "CD34" + "56789" gives
            // "AB12CD3456789"; short or empty parts are joined as typed, so the key can be shorter
            // than 13 characters.
            string key = txtKey.Text;
            key += txtKey1.Text;
            key += txtKey2.Text;

            // if radioBundle is checked do this
            if (rbBundle.Checked)
                altatec.KeyValidation(key, "TalmeDex");
            else
                altatec.KeyValidation(key, progName);
        }

        private void rbBundle_CheckedChanged(object sender, EventArgs e)
        {
            if (rbBundle.Checked)
            {
            }
        }

        private void rbSProg_CheckedChanged(object sender, EventArgs e)
        {
            if (rbSProg.Checked)
            {
 
            }
        }

        private void ChangeLanguage()
        {
            // The language folder is the parent of the executable's folder plus \Languages\; each
            // lookup below reloads language.xml and the resource assembly, and a missing key
            // leaves "!" as the text.
            string tempPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            tempPath = Path.GetDirectoryName(tempPath);
            string path = tempPath + "\\Languages\\";
            string prefix = "REG-2-";

            labInfo.Text = Languages.GetFromStringTable(path, prefix + "labInfoText");
            labKey.Text = Languages.GetFromStringTable(path, prefix + "labKeyText");
            helpMess = Languages.GetFromStringTable(path, prefix + "helpMess");
            rbMess = Languages.GetFromStringTable(path, prefix + "rbMess");
        }

        private void butHelp_Click(object sender, EventArgs e)
        {
            // The translated message is followed by a fixed contact address.
            MessageBox.Show(helpMess + " support@vendor.example");
        }

        private void txtKey_TextChanged(object sender, EventArgs e)
        {
        }

        private void txtKey1_TextChanged(object sender, EventArgs e)
        {
        }

        private void txtKey2_TextChanged(object sender, EventArgs e)
        {
        }
	}
}
