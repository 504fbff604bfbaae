using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Data.SqlServerCe;

namespace CalcMeasures
{
	/// <summary>
	/// Backup and restore of the database into a folder of the program in the user's documents
	/// </summary>
	public class BackUpFrm : System.Windows.Forms.Form
	{
		#region private fields
			private System.Windows.Forms.Button butBackup;
			private System.Windows.Forms.Button butRestore;
			private string keyColumn;
			private string table;
			private string dbPath;
			private string backupPath;
		#endregion

		/// <summary>
		/// Create the backup form
		/// </summary>
		/// <param name="progName">Name of the program - the name of the backup folder</param>
		/// <param name="dbFile">The database file in the program folder</param>
		/// <param name="keyColumn">Column counted to check a backup</param>
		/// <param name="table">Table that a backup must hold</param>
		public BackUpFrm(string progName, string dbFile, string keyColumn, string table)
		{
			this.keyColumn = keyColumn;
			this.table = table;
			dbPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), dbFile);
			backupPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), progName), dbFile);

			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.butBackup = new System.Windows.Forms.Button();
			this.butRestore = new System.Windows.Forms.Button();
			//
			// butBackup
			//
			this.butBackup.Location = new System.Drawing.Point(30, 40);
			this.butBackup.Size = new System.Drawing.Size(80, 24);
			this.butBackup.Text = "Backup";
			this.butBackup.Click += new System.EventHandler(this.butBackup_Click);
			//
			// butRestore
			//
			this.butRestore.Location = new System.Drawing.Point(124, 40);
			this.butRestore.Size = new System.Drawing.Size(80, 24);
			this.butRestore.Text = "Restore";
			this.butRestore.Click += new System.EventHandler(this.butRestore_Click);
			//
			// BackUpFrm
			//
			this.ClientSize = new System.Drawing.Size(234, 120);
			this.Controls.Add(this.butBackup);
			this.Controls.Add(this.butRestore);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Text = "Backup Database";
		}

		/// <summary>
		/// Copy the database into the backup folder
		/// </summary>
		private void butBackup_Click(object sender, EventArgs e)
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(backupPath));
				File.Copy(dbPath, backupPath, true);
				MessageBox.Show("The database was saved to " + backupPath + ".", "Backup");
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Backup");
			}
		}

		/// <summary>
		/// Check the backup and copy it back over the database
		/// </summary>
		private void butRestore_Click(object sender, EventArgs e)
		{
			if (!File.Exists(backupPath))
			{
				MessageBox.Show("There is no backup of the database in " + backupPath + ".", "Restore");
				return;
			}

			SqlCeConnection conn = new SqlCeConnection("Data Source = " + backupPath);
			try
			{
				conn.Open();
				SqlCeCommand cmd = new SqlCeCommand("SELECT COUNT(" + keyColumn + ") FROM " + table, conn);
				string count = cmd.ExecuteScalar().ToString();
				File.Copy(backupPath, dbPath, true);
				MessageBox.Show("The database was restored. It holds " + count + " categories.", "Restore");
			}
			catch (Exception ex)
			{
				MessageBox.Show("The backup cannot be restored: " + ex.Message, "Restore");
			}
			finally
			{
				conn.Close();
			}
		}
	}
}
