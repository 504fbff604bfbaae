/*
 * Fills a details-mode ListView from a DataTable or DataView. Setting DataSource to a non-null
 * value calls RefreshList, which rebuilds one column per data column and then one item per row.
 * Fill runs a SQL statement into its own DataSet and binds a filtered, sorted DataView of the
 * result. Clicking a header alternates between ascending and descending order on that column and
 * refreshes the list. With CheckBoxes on, a row is checked when its last column holds the integer
 * 1.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using System.Resources;

namespace CustomListView
{
	/// <summary>
	/// ListView that displays the data of a DataTable or DataView.
	/// </summary>
	public class CustomListView : System.Windows.Forms.ListView
	{
		#region variables
			/// <summary>
			/// Either a DataTable or a DataView. Any other type produces an empty list in
			/// RefreshList.
			/// </summary>
			private object m_DataSource = null;
			/// <summary>
			/// Caption and width lists are matched to the data columns by position.
			/// </summary>
			private ArrayList m_arrColumnCaptions = null;
			private ArrayList m_arrColumnWidth = null;
			private string m_strDataFilter = string.Empty;
			private const string c_strSortOrderAsc = " ASC ";
			private const string c_strSortOrderDesc = " DESC ";
			private string m_strSort = string.Empty;
			/// <summary>
			/// 0 means ascending and 1 means descending. There is one state for the whole list, not
			/// one per column.
			/// </summary>
			private int m_nCurrOrderState = 0;
			DataSet ds;
			System.Data.SqlServerCe.SqlCeDataAdapter da;
			System.Data.SqlServerCe.SqlCeConnection conn;
		#endregion

		public CustomListView()
		{
			this.View = View.Details;
			this.FullRowSelect = true;
			this.HeaderStyle = ColumnHeaderStyle.Clickable;
			this.ColumnClick += new ColumnClickEventHandler(ColumnClick_method);
			// The DataSet and adapter are reused by every call to Fill.
			ds = new DataSet();
			da = new System.Data.SqlServerCe.SqlCeDataAdapter();

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Properties
			/// <summary>
			/// Database bound source that feeds columns and data values.
			/// </summary>
			[DescriptionAttribute("DataSource for the grid."),
			 CategoryAttribute("Data"),
			 DefaultValue("")]
			public object DataSource
			{
				set
				{
					// Setting null only stores it. Any other value rebuilds the list right away.
					m_DataSource = value;
					if( m_DataSource != null ) AutoBind();
				}
				get
				{
					return m_DataSource;
				}
			}

			/// <summary>
			/// Captions for the columns.
			/// </summary>
			[DescriptionAttribute("Captions for the columns."),
			 CategoryAttribute("Appearance"),
			 DefaultValue("")]
			public ArrayList arrColumnCaptions
			{
				set { m_arrColumnCaptions = value; }
				get { return m_arrColumnCaptions; }
			}

			/// <summary>
			/// Denotes width for the columns.
			/// </summary>
			[DescriptionAttribute("Returns width for the columns."),
			 CategoryAttribute("Appearance"),
			 DefaultValue("")]
			public ArrayList arrColumnWidth
			{
				// Entries are cast to int, so they must hold boxed integers.
				set { m_arrColumnWidth = value; }
				get { return m_arrColumnWidth; }
			}

			/// <summary>
			/// DataFilter according to which data need to be filtered in grid.
			/// </summary>
			[DescriptionAttribute("Filter on the data."),
			 CategoryAttribute("Data"),
			 DefaultValue("")]
			public string strDataFilter
			{
				// Applied only when the source is a DataView, or when Fill builds one.
				set { m_strDataFilter = value; }
				get { return m_strDataFilter; }
			}

			/// <summary>
			/// Column Sorting order.
			/// </summary>
			[DescriptionAttribute("Sorting order."),
			 CategoryAttribute("Data"),
			 DefaultValue("")]
			public string strSort
			{
				set { m_strSort = value; }
				get { return m_strSort; }
			}

			/// <summary>
			/// Denotes Current sorting order.
			/// </summary>
			[DescriptionAttribute("Sorting order."),
			 CategoryAttribute("Data"),
			 DefaultValue("")]
			public int nCurrOrderState
			{
				set { m_nCurrOrderState = value; }
				get { return m_nCurrOrderState; }
			}
		#endregion


		#region Methods

			// if the value changes in the bound source, we should repopulate the grid.
			private void AutoBind()
			{
				RefreshList( m_DataSource );
			}

			// if the value changes in the bound source, we should repopulate the grid.
			private void DataChanged()
			{
				RefreshList( m_DataSource );
			}

			/// <summary>
			/// Refresh the data in the list after you have made changes to the DataFilter takes the DataTable or DataView as an atgument. 
			/// </summary>
			public void RefreshList( object bmb )
			{

				DataTable dt = new DataTable();
				DataView dv = new DataView();

				#region check whether bmb is pointing to datatable or dataview object
				// The check uses the exact type, so other types match neither branch and dt stays
				// an empty table with no columns or rows.
				if(bmb.GetType() == typeof(DataTable))
					dt = (DataTable) bmb;

				else if(bmb.GetType() == typeof(DataView))
				{
					dv = (DataView) bmb;
					// The filter and sort are written into the view that was passed in, so its
					// owner sees them too.
					dv.RowFilter = strDataFilter;
					dv.Sort = strSort;
					dt = dv.Table;
				}
				#endregion

				#region construct columns
				int count = 0;	
				Columns.Clear();
				foreach( DataColumn column in dt.Columns )
				{
					ColumnHeader newCol = new ColumnHeader();

					try
					{
						// An index past the end of a list throws ArgumentOutOfRangeException. That
						// skips the width line, leaving the default width for this column.
						if( m_arrColumnCaptions == null )
							newCol.Text = column.ColumnName;
						else
						    newCol.Text = m_arrColumnCaptions[count].ToString();

						if(arrColumnWidth == null)              
							newCol.Width = 100;
						else
							newCol.Width = (int) m_arrColumnWidth[count];
					}
					catch(ArgumentOutOfRangeException evt)
					{
						MessageBox.Show(evt.Message);
					}

					newCol.TextAlign = HorizontalAlignment.Left;

					// Only int and decimal columns are right-aligned. All others stay
					// left-aligned.
					if( (column.DataType == typeof(int)) || (column.DataType == typeof(decimal)) )
						newCol.TextAlign = HorizontalAlignment.Right;   

					this.Columns.Add(newCol);
					count += 1;
				}
              
				#endregion

				#region fill rows
				Items.Clear();
				
				if(bmb.GetType() == typeof(DataTable))
				{
					for( int i = 0; i < dt.Rows.Count; i++)
					{
						ListViewItem item = new ListViewItem();
						item.Text = dt.Rows[i][0].ToString();
						for( int j = 1 ; j < dt.Columns.Count; j++ )
						{
							item.SubItems.Add( dt.Rows[i][j].ToString());
						}
						
						Items.Add( item );

						// The last column is cast to int, so with CheckBoxes on it must hold an
						// integer.
						if(CheckBoxes && (int) dt.Rows[i][dt.Columns.Count-1] == 1)
							item.Checked = true;
					
					}
				}
				
				if(bmb.GetType() == typeof(DataView))
				{
					for(int i = 0; i < dv.Count; i++)
					{
						ListViewItem item = new ListViewItem();
						// Rows are read through the view, so the filter and sort apply to the
						// items.
						item.Text = dv[i][dt.Columns[0].ColumnName].ToString();
						for(int j = 1; j < dt.Columns.Count; j++)
						{
							item.SubItems.Add(dv[i][dt.Columns[j].ColumnName].ToString());
						}
                        
						Items.Add( item );
						if(CheckBoxes && (int) dv[i][dt.Columns.Count-1] == 1)
							item.Checked = true;
						
					}
				}

				#endregion

			}


			/// <summary>
			/// Fill the listview with the data returned by the SQL statement.
			/// </summary>
			/// <param name="strConnStr">connection string of the database</param>
			/// <param name="strStmt">SQL statement that delivers the data</param>
			/// <param name="arrColNames">ArrayList for column captions</param>
			/// <param name="arrColWidth">ArrayList for column widths</param>
			public void Fill( string strConnStr, string strStmt, ArrayList arrColNames, ArrayList arrColWidth )
			{
				
				#region fill data into list

				// Each Fill builds a new connection. The adapter opens and closes it itself.
				conn = new System.Data.SqlServerCe.SqlCeConnection(strConnStr);
				
				System.Data.SqlServerCe.SqlCeCommand cmd = new System.Data.SqlServerCe.SqlCeCommand( strStmt,conn);

				da.TableMappings.Clear();
				da.TableMappings.Add("tab1","tab1");
               
				da.SelectCommand = cmd;
				// Drops the previous result before loading the new one.
				ds.Tables.Clear();
				ds.Tables.Add("Table");

				try
				{
					da.Fill(ds.Tables["Table"]);
				}
				catch(System.Data.SqlServerCe.SqlCeException ex)
				{
					MessageBox.Show(ex.Message);
					// On error the method returns before binding, so the list keeps its earlier
					// content.
					return;
				}
				finally
				{
					if(conn.State == ConnectionState.Open)
						conn.Close();
				}

				#endregion
				
				#region assing widths and captions

				// Set before DataSource, because RefreshList reads them during binding.
				m_arrColumnCaptions = arrColNames;
				m_arrColumnWidth = arrColWidth;

				#endregion
			
				#region set duplicate rows display property
				
				DataView dv = new DataView(ds.Tables["Table"]);
				dv.RowFilter = strDataFilter;
				dv.Sort = strSort;

				#endregion
	 
				// Assigning the property calls RefreshList through AutoBind.
				DataSource = dv;

			}

			#region implementation sorting on columns
			
				public void ColumnClick_method(object sender, System.Windows.Forms.ColumnClickEventArgs e)
				{
					if( DataSource == null ) return;
					// A DataTable is wrapped in a new view and stored directly in the field. This
					// avoids AutoBind, and sorting needs a view.
					if( DataSource is DataTable ) m_DataSource = new DataView( (DataTable) DataSource );
					// e.Column picks the data column by position.
					SetSortValue( ((DataView) DataSource).Table.Columns[e.Column].ColumnName, GetNextOrderState() );              
					RefreshList(DataSource);
				}

				public void SetSortValue( string strSortColumns, int nOrder )
				{
					// Values other than 0 and 1 leave strSort unchanged.
					switch( nOrder )
					{
						case 0  :
							strSort = strSortColumns + c_strSortOrderAsc;
							break;

						case 1	:
							strSort = strSortColumns + c_strSortOrderDesc;
							break;
					}
				}


				/// <summary>
				/// The state flips before it is returned, so the first click after start sorts
				/// descending. Clicking a different column carries on the same alternation.
				/// </summary>
				private int GetNextOrderState()
				{
				
					switch( nCurrOrderState )
					{
						case 0	:
							nCurrOrderState = 1;
							break;

						case 1	:
							nCurrOrderState = 0;
							break;
					}

					return nCurrOrderState;

				}


			#endregion


		#endregion
	}
}
