/*
 * Shows a bounded integer counter: a disabled text box holds the value as text, and two image
 * buttons raise or lower it between 0 and maxValue. A background picture box gets its bitmap from
 * an embedded resource in a separately loaded assembly. GetValue and SetValue are the only places
 * the text is read or written.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Reflection;
using ZENNODOR_ImageButton;

namespace CalcMeasures {
    /// <summary>
    /// Summary description for Spinbtn.
    /// </summary>
    public class Spinbtn : System.Windows.Forms.Control {
        private System.Windows.Forms.TextBox txtBox;

        private ImageButton btnUp;
        private ImageButton btnDown;

        private Bitmap MyImage;

        private PictureBox PicTB = new PictureBox();
       private int maxValue = 14;

        public Spinbtn() {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Runs before the picture box exists and fills MyImage; if loading fails, MyImage
            // stays null and the picture box shows no image.
            SetImage("ConvRes.dll", "ConvRes", "PicTBNL.gif");
            PicTB = new PictureBox();
            PicTB.Location = new Point(0, 0);
            PicTB.Width = 56;
            PicTB.Height = 23;
            this.Controls.Add(PicTB);
            PicTB.Image = MyImage;
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.txtBox = new System.Windows.Forms.TextBox();
            this.btnDown = new ImageButton();
            this.btnUp = new ImageButton();

            this.Controls.Add(this.txtBox);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnUp);

            this.Size = new System.Drawing.Size(68, 25);
            // 
            // txtBox
            // 
            this.txtBox.Font = new Font("Tahoma", 9, FontStyle.Bold);
            this.txtBox.Location = new System.Drawing.Point(5, 2);
            this.txtBox.Multiline = true;
            this.txtBox.Enabled = false;
            this.txtBox.Size = new System.Drawing.Size(38, 18);
            this.txtBox.Text = "1";
            this.txtBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            this.txtBox.ForeColor = Color.White;
            this.txtBox.BackColor = Color.Black;

            this.btnUp.Action = (short)ImageButton.ButtonAction.UpArrow;
            this.btnUp.AssemblyName = "ConvRes.dll";
            this.btnUp.ImagePath = "up.gif";
            this.btnUp.Location = new Point(44, 1);
            this.btnUp.NamespaceName = "ConvRes";
            this.btnUp.Size = new System.Drawing.Size(15, 10);
            this.btnUp.Type = (short)ImageButton.ButtonType.Transparent;
            this.btnUp.CustomClick += new ImageButtonEventHandler(this.btnup_Click);

            // 
            // btnDown
            // 
            this.btnDown.Action = (short)ImageButton.ButtonAction.DownArrow;
            this.btnDown.AssemblyName = "ConvRes.dll";
            this.btnDown.ImagePath = "down.gif";
            this.btnDown.Location = new Point(44, 11);
            this.btnDown.NamespaceName = "ConvRes";
            this.btnDown.Size = new System.Drawing.Size(15, 10);
            this.btnDown.Type = (short)ImageButton.ButtonType.Transparent;
            this.btnDown.CustomClick += new ImageButtonEventHandler(this.btndown_Click);

            this.Text = "Spinbtn";
            this.BackColor = System.Drawing.Color.Gray;
        }
        #endregion

        private void btnup_Click(object sender, System.EventArgs e) {
            int a = GetValue();
            // Values at or above the limit are left unchanged, so 14 stays 14.
            if (a >= maxValue) return;

            SetValue(a + 1);
        }
        private void btndown_Click(object sender, System.EventArgs e) {
            int a = GetValue();
            if (a > 0)
                SetValue(a - 1);

        }
        public int GetValue() {
            // Parse throws if the text is not an integer; users cannot type into the disabled box.
            return Int32.Parse(this.txtBox.Text);
        }

        /// <summary>
        /// There is no range check here, so SetValue(20) stores 20; Up then does nothing and Down
        /// gives 19.
        /// </summary>
        public void SetValue(int nValue) {
            this.txtBox.Text = nValue.ToString();
        }

        private void SetImage(string asm, string namespc, string path) {
            if (path != "" && asm != "" && namespc != "") {
                try {
                    Assembly Asm = Assembly.LoadFrom(asm);
                    // Builds the resource name from the namespace and file name, for example
                    // "ConvRes.PicTBNL.gif".
                    Stream stm = Asm.GetManifestResourceStream(namespc + "." + path);
                    MyImage = new Bitmap(stm);
                } catch (Exception) {
                    MessageBox.Show("The application file " + asm + " is missing. Please reinstall the skin", "System Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                }
            }
        }
    }
}
