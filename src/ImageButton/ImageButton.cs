using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace ZENNODOR_ImageButton
{
	/// <summary>
	/// Handler of the click on an ImageButton
	/// </summary>
	public delegate void ImageButtonEventHandler(object sender, EventArgs e);

	/// <summary>
	/// Button that shows a picture out of the resources of a skin assembly
	/// </summary>
	public class ImageButton : System.Windows.Forms.Control
	{
		public enum ButtonAction { UpArrow, DownArrow }
		public enum ButtonType { Transparent }

		#region private fields
			private short m_action = -1;
			private short m_type = -1;
			private string m_sAssemblyName = string.Empty;
			private string m_sNamespaceName = string.Empty;
			private string m_sImagePath = string.Empty;
			private Image m_image = null;
		#endregion

		/// <summary>
		/// Event fired when the button is clicked
		/// </summary>
		public event ImageButtonEventHandler CustomClick;

		#region public prop.
			public short Action
			{
				get{return m_action;}
				set{m_action = value;}
			}

			public short Type
			{
				get{return m_type;}
				set{m_type = value;}
			}

			public string AssemblyName
			{
				get{return m_sAssemblyName;}
				set{m_sAssemblyName = value; SetImage();}
			}

			public string NamespaceName
			{
				get{return m_sNamespaceName;}
				set{m_sNamespaceName = value; SetImage();}
			}

			public string ImagePath
			{
				get{return m_sImagePath;}
				set{m_sImagePath = value; SetImage();}
			}

			public Image Image
			{
				get{return m_image;}
				set{m_image = value; Invalidate();}
			}
		#endregion

		#region methods
			/// <summary>
			/// Load the picture of the button as a resource of the skin assembly, once assembly, namespace and path are set
			/// </summary>
			private void SetImage()
			{
				if ((m_sImagePath != "") && (m_sAssemblyName != "") && (m_sNamespaceName != ""))
				{
					try
					{
						Assembly asm = System.Reflection.Assembly.LoadFrom(m_sAssemblyName);
						Stream file = asm.GetManifestResourceStream(m_sNamespaceName + "." + m_sImagePath);
						Image = new Bitmap(file);
					}
					catch (System.Exception)
					{
						MessageBox.Show("The application file " + m_sAssemblyName + " is missing. " +
							"Please reinstall the skin", "System Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
					}
				}
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				if (m_image != null)
					e.Graphics.DrawImage(m_image, ClientRectangle);
				base.OnPaint(e);
			}

			protected override void OnClick(EventArgs e)
			{
				base.OnClick(e);
				if (CustomClick != null)
					CustomClick(this, e);
			}

			/// <summary>
			/// Every press is a click - the second of two quick presses comes as a double click
			/// </summary>
			protected override void OnDoubleClick(EventArgs e)
			{
				base.OnDoubleClick(e);
				OnClick(e);
			}
		#endregion
	}
}
