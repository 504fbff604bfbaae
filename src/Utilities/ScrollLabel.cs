/*
 * Gray control that hosts a single white 200 by 17 label at its top-left corner and is sized to
 * match it; the label's text is set through FullText. Presses on the label are raised as presses
 * of the control, and CheckRegion tells whether a mouse point falls inside the label's area.
 */
using System.Drawing;
using System.Windows.Forms;

namespace scrollNew
{
	public class ScrollLabel : Control
	{
		//-----------------------------------------------------------------
		public ScrollLabel(string FullText , int x , int y)
		{	
			Location = new Point(x,y);
			this.BackColor = Color.Gray;
			labRef = new System.Windows.Forms.Label();
			// Assigned only after labRef is created, because the FullText setter writes to the
			// label.
			this.FullText = FullText;
			labRef.Location = new System.Drawing.Point(0, 0);
			labRef.Width = 200;
			labRef.Height = 17;
			// Copies the label's 200 by 17 size, so the control is exactly as large as the label.
			Size = labRef.Size;
			labRef.ForeColor = Color.White;
			Controls.Add(labRef);
			labRef.BringToFront();
			labRef.MouseDown += new MouseEventHandler(labRef_MouseDown);
			labRef.MouseUp += new MouseEventHandler(labRef_MouseUp);
		}

		//-----------------------------------------------------------------
		// the label takes the presses itself: hand them on as presses of the ScrollLabel
		private void labRef_MouseDown(object sender, MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		private void labRef_MouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		public string FullText
		{
			get
			{
				return fullText;
			}
			set
			{
				fullText = value;
				labRef.Text=value;
			}
		}
		//-----------------------------------------------------------------
		public bool CheckRegion(MouseEventArgs e)
		{
			// The label's X and Y appear on both sides of each test and cancel out, leaving 0 <=
			// e.X <= Width and 0 <= e.Y <= Height; with the 200 by 17 label, (150, 10) gives true
			// and (201, 10) gives false.
			if(labRef.Location.X <= e.X+labRef.Location.X)			
				if(labRef.Location.X+labRef.Width >= e.X+labRef.Location.X)
					if(labRef.Location.Y <= e.Y+labRef.Location.Y)
						if(labRef.Location.Y+labRef.Height >= e.Y+labRef.Location.Y)
							return true;	

			return false;
		}

		//-----------------------------------------------------------------
		private string fullText;
		/// <summary>
		/// Public, so callers can reach the label directly.
		/// </summary>
		public System.Windows.Forms.Label labRef;

	}

}
