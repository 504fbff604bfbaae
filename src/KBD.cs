using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalcMeasures
{
	/// <summary>
	/// The on-screen keypad: its keys type into the textbox that the main form hands over in txtBoxRef
	/// </summary>
	public class KBD : System.Windows.Forms.Control
	{
		#region public fields
			/// <summary>
			/// The textbox the keys type into - no key acts while it is null
			/// </summary>
			public System.Windows.Forms.TextBox txtBoxRef = null;
		#endregion

		#region private fields
			private string[] arrKeys = { "7", "8", "9", "<", "4", "5", "6", "C", "1", "2", "3", "-", "0", "." };
		#endregion

		/// <summary>
		/// Create the keys, four in a row, each 20x20
		/// </summary>
		public KBD()
		{
			this.Size = new System.Drawing.Size(80, 80);
			this.BackColor = Color.Gray;
			for (int i = 0; i < arrKeys.Length; i++)
			{
				Label key = new Label();
				key.Text = arrKeys[i];
				key.Location = new Point((i % 4) * 20, (i / 4) * 20);
				key.Size = new Size(20, 20);
				key.TextAlign = ContentAlignment.MiddleCenter;
				key.BorderStyle = BorderStyle.FixedSingle;
				key.BackColor = Color.Black;
				key.ForeColor = Color.White;
				key.Click += new EventHandler(key_Click);
				key.DoubleClick += new EventHandler(key_Click);
				this.Controls.Add(key);
			}
		}

		/// <summary>
		/// Event fired when a key is pressed: digits, '.' and '-' are added, '<' deletes the last character, 'C' clears
		/// </summary>
		/// <param name="sender">The key</param>
		/// <param name="e">Standart event args</param>
		private void key_Click(object sender, EventArgs e)
		{
			if (txtBoxRef == null)
				return;

			string key = ((Label)sender).Text;
			if (key == "C")
				txtBoxRef.Text = string.Empty;
			else if (key == "<")
			{
				if (txtBoxRef.Text.Length > 0)
					txtBoxRef.Text = txtBoxRef.Text.Substring(0, txtBoxRef.Text.Length - 1);
			}
			else
				txtBoxRef.Text += key;

			txtBoxRef.SelectionStart = txtBoxRef.Text.Length;
		}
	}
}
