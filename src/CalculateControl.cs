using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using Calc;
using CustomListView;
using scrollNew;
using System.Reflection;
using System.IO;
using Microsoft.WindowsCE.Forms;
using ZENNODOR_ImageButton;
using OpenNETCF.Windows.Forms;

namespace CalcMeasures
{
	/// <summary>
	/// Dies ist UserControl fuer die Umrechung von Messwerte
	/// Hier soll gezeigt werden, wie der nullte Wert eines Maßes
	/// einen Einfluss auf andere mit ihm verbundene Maße nimmt
	/// </summary>
	/// <remarks>
	/// Im Detail werden Name, Wert, Code von Maßen angezeigt,
	/// die man umrechnen will.
	/// Der gewünschte Entwicklungsfaktor wird mittels Up/Down Button verändert
	/// Grundangaben stammen aus der InMetDB Datenbank (getrennt auf drei Tabellen):measures_details, measures_sys, measures_topics
	/// </remarks>
	public class Detail : System.Windows.Forms.Control
	{
		#region private fields
			public System.Windows.Forms.TextBox txtBox;
			private scrollNew.ScrollLabel		lab1;
			private System.Drawing.Bitmap		MyImage;
			private PictureBox PicTB = new PictureBox();
		#endregion

		#region public fields
			static string detailPushed = string.Empty;
			public static string DetailPushed	{get{return detailPushed;}}
		#endregion
			
		#region private Backingfields
			private int m_iNr = 0;
			private string m_sCode= string.Empty;
			private string m_sName = string.Empty;
			private int m_topicNr = 0;
		#endregion

		#region public prop.

		/// <summary>
			/// Datenfeld m_sCode
			/// </summary>
			/// <remarks>
			/// aktiviert die Funkton ScrollLable, 
			/// Funkton setzt den Text in ein Demnsionsfeld 
			/// </remarks>

		public string sCode
		{
			get{return m_sCode.Replace(",", ".");}
			set
			{
				// ScrollLabel... den Namen der jeweiligen Maße einsetzen
				m_sCode = value.Replace(",", ".");
				lab1.FullText = m_sCode;
			}
		}

		// getter / setter fuer Datenfeld m_iNr
		public int iNr
		{
			get{return m_iNr;}
			set{m_iNr = value;}
		}

		// getter / setter  fuer Datenfeld m_sName
		public string sName
		{
			get{return m_sName;}
			set{m_sName = value;}
		}

		/// <summary>
		/// Datenfeld txtBox
		/// </summary>
		/// <remarks>
		/// sorgt dafür, dass der Text im Textfeld in der Klasse
		/// erscheint
		/// </remarks>
		public string sTxtValue
		{
			// Reading normalizes the entry, so "1'234,5" comes back as "1234.5". The setter only
			// swaps commas, so apostrophes stay visible in the box.
			get{return txtBox.Text.Replace(",", ".").Replace("'","");}
			set{txtBox.Text = value.Replace(",", ".");}
		}

		/// <summary>
		/// Datenfeld m_topicNr
		/// </summary>
		/// <remarks>
		/// Datenfeld beinhaltet Nummer des Themas, auf dem man Details angezeigt werden sollen
		/// </remarks>
		public int topicNr
		{
			get{return m_topicNr;}
			set{m_topicNr = value;}
		}
		#endregion


		#region constructor
			/// <summary>
			/// spezieller Konstruktor
			/// </summary>
			/// <param name="sInitCode">initialisiert sCode im Konstruktor</param>
			/// <remarks>
			/// weitere Elemente werden bei erzeugung initialisiert und
			/// gesetzt, wie Image laden, BackColor setzen,Bitmap laden,
			/// die Füllung des sCode aktivieren.
			/// </remarks>
			public Detail(string sInitCode)
			{
				// Init has to run first, because the sCode setter below writes into lab1, which
				// Init creates.
				Init();

				// in diese Klasse wird eine Bitmapdatei geladen
				// diese wird dann später nach unten gesetzt,dass eine Box ensteht
				SetImage("ConvRes.dll", "ConvRes", "PicTB.gif");
				PicTB = new PictureBox();
				// The picture (110 x 23 at 0,0) is added after the text box (102 x 18 at 4,2). It
				// lies behind the box and leaves a 4 pixel margin left and right, 2 above and 3
				// below.
				PicTB.Location = new Point(0, 0);
				PicTB.Width = 110;
				PicTB.Height = 23;
				Controls.Add(PicTB);
				// MyImage stays null when SetImage skipped or failed, and the picture box then
				// shows no image.
				PicTB.Image = MyImage;

				// m_sCode kommt aus DB
				sCode = sInitCode;

				// fuegt EventHandler hinzu, um auf Veränderung im textBox zu reagieren
				txtBox.TextChanged += new EventHandler(txtBox_TextChanged);            
			}


		#endregion

		#region constructor utility
		/// <summary>
			/// inititalisiert alle Elemente, die den Datenfelder zu spezifizieren von himself instantiieren
			/// </summary>
			/// <remarks>
			/// Methode instanziert die Elemente (TextBox und ScrollLabel),
			/// positioniert sie und setzt den Hintergrund.
			/// Die Methode instanziert die ausgelagerte Methoden zum Einbetten der Events
			/// </remarks>
			protected void Init()
			{
				// initialisierung TextBox, die gefüllt werden muss
				txtBox = new System.Windows.Forms.TextBox();
							
				// inis. ScrollLabel, ruebergabe an den Konstr. " " + 110, alignment
				lab1 = new scrollNew.ScrollLabel("", 112, 6);

				// Elemente der Klasse Detail werden in ihr instanziert
				this.Controls.Add(this.txtBox);
				this.Controls.Add(this.lab1);


				// TextBox positionieren
				this.txtBox.Location = new System.Drawing.Point(4, 2);
				this.txtBox.Size = new System.Drawing.Size(102, 18);
				
				// Hintergrundfarbe von Detail
				this.BackColor = Color.Gray;
				
				//TextBox wird multiline setzen, Textausrichtung rechts
				this.txtBox.Multiline = true;
				this.txtBox.TextAlign = HorizontalAlignment.Right;

				this.txtBox.BackColor = Color.Black;
				this.txtBox.ForeColor = Color.White;

				// Initialisierung Events, innerhalb Klasse Detail
				this.InitializeEvents();
            
			}

			/// <summary>
			/// initializiert Events
			/// </summary>
			/// <remarks>
			/// Methode instanziert Eventhandler für ScrollLabel,
			/// extrahiert in eigene Methode: ScrollLabel_MouseDown,
			/// ScrollLabel_MouseUp
			/// </remarks>
			private void InitializeEvents()
			{
				this.lab1.MouseDown += new MouseEventHandler(ScrollLabel_MouseDown);
				this.lab1.MouseUp += new MouseEventHandler(ScrollLabel_MouseUp);
			}

			


		
		#endregion

		#region methods
			#region public methods
				/// <summary>
				/// setzt Hintergrundfarbe des Textfeldes
				/// </summary>
				/// <param name="clr">Hintergrundfarbe</param>
				/// <remarks>
				/// wird benutzt um Änderung der Farbe im Textfeld, wie zB. funktioniert es mit "Costum"
				/// </remarks>
				public void SetTxtFieldBackColor(Color clr)
				{
					txtBox.BackColor = clr;
				}
			#endregion
			#region priivat methods
				private void txtBox_TextChanged(object sender, System.EventArgs e)
				{
                  int caret = txtBox.SelectionStart;
                  // Rewriting the text moves the caret, so its position is saved and restored. A
                  // comma becomes a single dot, so the length stays the same and the saved
                  // position still fits.
                  sTxtValue = txtBox.Text;
                  txtBox.SelectionStart = caret;
				}

			
				/// <summary>
				/// setzt den Hintergrundbild
				/// </summary>
				/// <param name="asm">assembly</param>
				/// <param name="namespc">namespace</param>
				/// <param name="path">Pfad für den Hintergrundbild</param>
				/// <remarks>
				/// Verbindung mit einer Datei suchen,
				/// die als ein Ressource anliegt, dafür muss
				/// die Datei assembly heissen (DLL) 
				/// </remarks>
				private void SetImage(string asm, string namespc, string path)
				{
					// If any argument is empty, nothing is loaded and MyImage keeps its previous
					// value.
					if ((path != "") && (asm != "") && (namespc != ""))
					{
						try
						{
							Assembly thisExe;
							thisExe = System.Reflection.Assembly.LoadFrom(asm);
              		
							// The resource name is namespace dot file name, here
							// "ConvRes.PicTB.gif". A missing resource also fails inside this try
							// and shows the same missing-file message.
							Stream file = thisExe.GetManifestResourceStream( namespc + "." + path);
							MyImage = new Bitmap(file);
						}
						catch (System.Exception )
						{
							MessageBox.Show("The application file " + asm + " is missing. " +
							"Please reinstall the skin", "System Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
						}
					}
				}
        
				#region EventHandler
					/// <summary>
					/// Hilfsmethode in Klasse `Detail`
					/// handled Scrolllabel Eigenschaften
					/// wenn der User drueckt, dann wird die Laenge zum Lesen ausreichend
					/// </summary>
					/// <remarks>
					/// Diese Methode wird auf eine der Maßnamen ausgelöst.
					/// Es wird die ganze Name vom Maß angezeigt, um ihn dann auszulesen
					/// </remarks>
					private void ScrollLabel_MouseDown(object sender, MouseEventArgs e)
					{
						// es wird richtiger Bereich vom ScrollLabel gedrueckt
						if(this.lab1.CheckRegion(e))
						{
							//Name des Maßes soll leserlich sein
							Width = 112 + (lab1.FullText.Length * 7);
							BringToFront();
							// This static field is shared by every Detail, holds the code of the
							// last one pressed, and is not cleared on release.
							detailPushed = sCode;
						}
                  
					}
					/// <summary>
					/// Hilfsmethode in Klasse `Detail`
					/// handled Scrolllabel Eigenschaften
					/// wenn der User aufdrueckt
					/// </summary>
					/// <remarks>
					/// Name, der angewachsen ist aufgrund von einer anderen längeren
					/// Maßbenennung soll verkleinert werden
					/// </remarks>
					private void ScrollLabel_MouseUp(object sender, MouseEventArgs e)
					{
						
						// Name wird nach dem Drücken kleiner gemacht
						Width = 112 + 42;
						CalcMeasures.contextMenu1.Show(this.txtBox, new Point(0, 0));
                  
					}
				#endregion
			#endregion
		#endregion

	}
}
