/*
 * Wraps one SQL Server Compact connection and one reusable command. Every public method opens the
 * connection, uses it and closes it again in a finally block, so each call stands alone. Topic and
 * measure rows from measures_topics and measures_details are loaded into arrays of controls
 * supplied by the caller. ConvertValue turns a value of one measure into values for all visible
 * measures of the same topic, using either factors or formula text that the database evaluates
 * through SELECT … FROM calc_table. Most methods report SqlCeExceptions through the public error
 * fields, while a few show a message box instead.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;
using CalcMeasures;
using CustomListView; 

   namespace Calc
   {
      /// <summary>
      /// Dies ist die Hauptklasse des Projekts "DBCalculate"
      /// </summary>
      /// <remarks>
      /// Hier werden alle Datenbankzugriffe durchgeführt,sowie die Berechnung von ausgrewählten Maßen
      /// </remarks>
      public class DBCal
      {
         #region private fields
            /// <summary>
            /// Created once by Init and shared by all methods. Each method overwrites CommandText
            /// and Connection, so the command only ever holds the last statement that was run.
            /// </summary>
            private System.Data.SqlServerCe.SqlCeConnection     dbceconn           = null;
            private System.Data.SqlServerCe.SqlCeCommand        dbcecommand        = null;
            /// <summary>
            /// Shared reader that most methods assign. Calculate declares a local reader with the
            /// same name and leaves this field untouched.
            /// </summary>
            private System.Data.SqlServerCe.SqlCeDataReader     dbcedatareader     = null;
         #endregion

         #region private Backingfields
            /// <summary>
            /// Kept only so that Init can build the connection from it.
            /// </summary>
            private string        m_sConnString  = string.Empty;
         #endregion
         #region public Backingfields

            /// <summary>
            /// Written only inside catch blocks, where bError becomes true and the SqlCeException
            /// message and NativeError are copied. A later call that succeeds leaves these values
            /// as they were, so a caller has to read them right after the call it cares about.
            /// </summary>
            public int     nExceptionNr  = 0;
            public string  sExceptionText  = string.Empty;
            public bool bError = false;

         #endregion

         #region constructor
            /// <summary>
            /// der Standartkonstruktor
            /// </summary>
            /// <remarks>
            /// Dieser Konstruktor legt weder Verbindung noch Kommando an
            /// </remarks>
            public DBCal()
            {

            }
            /// <summary>
            /// spezieller Konstruktor - überlagert
            /// </summary>
            /// <param name="sConnString">der name der Datenbank, die benutzt werden soll z.B Data Source=\%Programme%\calcFX_br\calcFX_br.sdf</param>
            public DBCal(string sConnString)
            {
               // Must be assigned before Init, because Init builds the connection from it. The
               // parameterless constructor skips Init and leaves the connection and command null.
               m_sConnString = sConnString;
               Init();

            }

         #endregion



         #region methods
            #region private methods
               /// <summary>
               /// erzeugt Verbindung und Kommando
               /// </summary>
               private void Init()
               {
                  // Only constructs the connection; it stays closed until a method opens it.
                  dbceconn = new SqlCeConnection(m_sConnString);
                  dbcecommand = new SqlCeCommand();

               }

               /// <summary>
               /// verdoppelt Hochkommas fuer SQL-Literale
               /// </summary>
               private static string EscapeSql(string sValue)
               {
                  // A null value becomes an empty string, so the surrounding quotes still form the
                  // empty literal ''.
                  if(sValue == null)
                     return string.Empty;
                  // Doubling every single quote keeps the value inside its SQL literal. For
                  // example, it's becomes it''s.
                  return sValue.Replace("'", "''");
               }
            #endregion

            #region public methods
               /// <summary>
               /// Hier wird ausgewähltes Maß umgerechnet
               /// </summary>
               /// <remarks>
               /// Rohwert = (ffactor * eingegebener Wert)
               /// </remarks>
               /// <param name="sExpression">Maßeinheit, mit der multipliziert,bzw "Berechnung" durchgeführt werden soll </param>
               public string Calculate(string sExpression)
               {
                  // The expression is placed unchanged into a SELECT over calc_table, so the
                  // database does the arithmetic. For example, 2.5*4 gives SELECT 2.5*4 FROM
                  // calc_table.
                  dbcecommand.CommandText = "SELECT " + sExpression + " FROM calc_table";  
                  dbcecommand.Connection = dbceconn;
                  SqlCeDataReader dbcedatareader = null;

                  try
                  {
                     dbceconn.Open();
                     dbcedatareader = dbcecommand.ExecuteReader();
                     // Only the first row is read. An empty calc_table, a NULL result and an error
                     // all return an empty string, so bError is the only way to tell an error
                     // apart.
                     if(dbcedatareader.Read())
                     {
                        // The value is turned to text and commas are swapped for dots, so a result
                        // such as 10,5 reaches the caller as 10.5.
                        if(!Convert.IsDBNull(dbcedatareader.GetValue(0)))
                           return dbcedatareader.GetValue(0).ToString().Replace(",",".");
                        else
                           return string.Empty;
                     }
                     else
                        return string.Empty;
                        
                  }
                  catch(SqlCeException exsql)
                  {
                     // Clears the fields first and then overwrites all three, so no value from an
                     // earlier error survives.
                     this.InitExceptionParams();
                     this.bError = true;
                     this.sExceptionText = exsql.Message;
                     this.nExceptionNr = exsql.NativeError;

                     return string.Empty;
                  }
                  finally
                  {
                     // Runs after each return inside try, so the connection is closed again on
                     // every path.
                     if(dbceconn.State == ConnectionState.Open)
                        dbceconn.Close();
                  }
               }

               /// <summary>
               /// Initialisetools
               /// </summary>
               private void InitExceptionParams()
               {
                  // Called by the catch blocks just before they set new error values.
                  this.bError = false;
                  this.sExceptionText = string.Empty;
                  this.nExceptionNr = 0;
               }

               /// <summary>
               /// zählt zeilen in tabelle
               /// </summary>
               /// <param name="table">wie heisst tabelle?</param>
               /// <param name="where">optinales filter</param>
               /// <returns>die Anzahl</returns>
               public int GetCountFromTable(string table,string where)
               {
                  dbcecommand.Connection = dbceconn;
                  // where is read before the try, so it must not be null. Pass an empty string
                  // when no filter is wanted.
                  if (where.Length != 0)
                     dbcecommand.CommandText = "SELECT COUNT(*) FROM " + table + " WHERE " + where;
                  else
                     dbcecommand.CommandText = "SELECT COUNT(*) FROM " + table;

                  try
                  {
                     this.dbceconn.Open();
                     this.dbcedatareader = dbcecommand.ExecuteReader();
                     // COUNT(*) comes back as a single integer row, which GetInt32 reads directly.
                     if(this.dbcedatareader.Read())
                        return this.dbcedatareader.GetInt32(0);
                     else
                        return 0;
                  }
                  catch(SqlCeException exsql)
                  {
                     this.InitExceptionParams();
                     this.bError = true;
                     this.sExceptionText = exsql.Message;
                     this.nExceptionNr = exsql.NativeError;

                     // A failed count returns 0, the same as an empty table, so check bError to
                     // tell them apart.
                     return 0;
                  }
                  finally
                  {
                     if(this.dbceconn.State == ConnectionState.Open)
                        this.dbceconn.Close();
                  }
               }


           

                  /// <summary>
                  /// laedt Daten fuer die Themen-Buttons 
                  /// </summary>
                  /// <param name="arrTopics">Array, in das die Themen-Buttons gelegt werden</param>
                  public void InitTopicButtons(TopicButton[] arrTopics)  
                  {

                     // i is both the array slot and the button position. The array must have a
                     // slot for every topic row, and slots past the last row stay null.
                     int i = 0;
                     dbcecommand.Connection = dbceconn;
                     // There is no ORDER BY, so the buttons follow whatever row order the database
                     // returns.
                     dbcecommand.CommandText = "SELECT itopic_id, ctopic_name, cimg_up FROM measures_topics";
                     try
                     { 
                        this.dbceconn.Open();
                        this.dbcedatareader = dbcecommand.ExecuteReader();
                     
                        while(this.dbcedatareader.Read())
                        {
                           arrTopics[i] = new TopicButton();


                           // Columns are read by ordinal: 2 is the image path, 1 is the caption
                           // and 0 is the topic id.
                           arrTopics[i].ImagePath = dbcedatareader.GetString(2);
                           arrTopics[i].Text = dbcedatareader.GetString(1);
                           arrTopics[i].iNum = dbcedatareader.GetInt32(0);

                           arrTopics[i].Size = new Size(30, 30);
                           // Buttons are 30 pixels wide and 40 apart, leaving a 10 pixel gap. For
                           // example, i = 2 places a button at x = 90.
                           arrTopics[i].Location = new Point(10 + i * 40, 10);
                           i++;
                        }
                     }
                     catch(SqlCeException exsql)
                     {
                        this.InitExceptionParams();
                        this.bError = true;
                        this.sExceptionText = exsql.Message;
                        this.nExceptionNr = exsql.NativeError;
                     }
                     finally
                     {
                        if(this.dbceconn.State == ConnectionState.Open)
                           this.dbceconn.Close();
                     }
               }


                  /// <summary>
                  /// laedt Data fuer Detailname 
                  /// </summary>
                  /// <param name="arrDetails">die Namen von Maessen w erden im Array von Detail Objekten gelegt</param>
                  /// <param name="itopic">Nummer des Themas</param>
                  public void InitDetails(Detail[] arrDetails, int itopic)   
                  {

                     int i = 0;
                     dbcecommand.Connection = dbceconn;
                     // Only visible rows (iview = 1) of the topic are read, ordered by inr.
                     // ConvertValue uses the same filter and order, so its result index lines up
                     // with the slots filled here.
                     dbcecommand.CommandText = " SELECT  inr, cmeasure_code, cmeasure_name, itopic "  +
                                               " FROM measures_details "                              + 
                                               " WHERE itopic = " + itopic.ToString()                 + 
                                               " AND iview = 1 ORDER BY inr";


                     try
                     {
                        this.dbceconn.Open();
                        this.dbcedatareader = dbcecommand.ExecuteReader();
                     
                        while(this.dbcedatareader.Read())
                        {
                           // The Detail constructor takes the measure code and shows it in its
                           // scrolling label.
                           arrDetails[i] = new Detail(dbcedatareader.GetString(1));

                           arrDetails[i].iNr = dbcedatareader.GetInt32(0);
                           arrDetails[i].sName = dbcedatareader.GetString(2);
                           arrDetails[i].topicNr = dbcedatareader.GetInt32(3);


                           arrDetails[i].Size = new Size(156, 24);
                           // Rows are 24 pixels high and 26 apart. For example, the third row (i =
                           // 2) sits at y = 82.
                           arrDetails[i].Location = new Point(4, 30+i*26);
                           i++;
                        }
                     }
                     catch(SqlCeException exsql)
                     {
                        this.InitExceptionParams();
                        this.bError = true;
                        this.sExceptionText = exsql.Message;
                        this.nExceptionNr = exsql.NativeError;
                     }
                     finally
                     {
                        if(this.dbceconn.State == ConnectionState.Open)
                           this.dbceconn.Close();
                     }

                  }


                  /// <summary>
                  /// konvertiert den Wert in allen sonstigen Maße
                  /// </summary>
                  /// <param name="arrDetails">Maßnamenarray</param>
                  /// <param name="sCode">der Maßname, von dem aus umgerechnet wird</param>
                  /// <param name="topicNr">die Nummer des Themas</param>
                  /// <param name="dcBaseValue">Basewert</param>
                  /// <param name="nDecimals">Anzahl von Stellen nach Komma</param>
                  /// <param name="addNulls">bestimmt ob die Nullen eingefügt werden</param>
                  public void ConvertValue(  Detail[] arrDetails, string sCode, 
                                              int topicNr, double  dcBaseValue,
                                              int nDecimals, bool addNulls) 
                  {
                     // Set when the source measure has isSysRecord 2. It switches both phases from
                     // factor arithmetic to formulas evaluated by the database.
                     bool presTemperature = false;
                     int iArrCount = 0;
                     double conv = 0.0;
                     #region calculate base

                     dbcecommand.Connection = dbceconn;
                     // Phase one reads the source measure's row. From it comes the base measure
                     // code (cmeasure_to) and either a factor or a formula that converts the input
                     // into that base.
                     dbcecommand.CommandText = "SELECT  ffactor, cmeasure_code, cmeasure_to, isSysRecord, tempFormula " +
                                                " FROM measures_details " +
														 " WHERE (cmeasure_code = '" + EscapeSql(sCode) + "') AND itopic = '" + topicNr.ToString() +
														 "' ";
                     
                     try
                     {
                        string precTempExpr = string.Empty;
                        this.dbceconn.Open();
                        this.dbcedatareader = dbcecommand.ExecuteReader();

                        // If no row matches, dcBaseValue and sCode stay as passed in. Phase two
                        // then looks for measures whose base is the original code.
                        if(this.dbcedatareader.Read())
                           if(dbcedatareader.GetInt32(3) != 2)
                           {
                              // Factor path: the base value is the input times ffactor. For
                              // example, input 3 with ffactor 1000 gives 3000, expressed in the
                              // measure named by cmeasure_to.
                              double dcFactor = dbcedatareader.GetDouble(0);
                              dcBaseValue = dcBaseValue * dcFactor;
                              sCode = dbcedatareader.GetString(2);
                           }
                           else if(dbcedatareader.GetInt32(3) == 2)
                           {
                              // Formula path: every #X in tempFormula is replaced by the input,
                              // formatted with Globals.NFI. For example, #X+1 with input 5 becomes
                              // 5+1.
                              precTempExpr = dbcedatareader.GetString(4);
                              precTempExpr = precTempExpr.Replace("#X", dcBaseValue.ToString(Globals.NFI));
                              sCode = dbcedatareader.GetString(2);
                              presTemperature = true;
                           }


                        // The database evaluates the prepared formula. Its first result is turned
                        // to text, commas become dots, and the text is parsed back into
                        // dcBaseValue.
                        if(presTemperature)
                        {
                           dbcecommand.CommandText = "select "+precTempExpr + " from calc_table";
                           dbcedatareader = dbcecommand.ExecuteReader();
                           if(dbcedatareader.Read())
                              dcBaseValue = double.Parse(dbcedatareader.GetValue(0).ToString().Replace(",","."), Globals.NFI); 
                        }
                           
                     }
                     catch(SqlCeException exsql)
                     {
                        // Errors in phase one only show a message box and do not set bError. Phase
                        // two still runs with whatever base value was reached.
                        System.Windows.Forms.MessageBox.Show(exsql.Message);
                     }
                     finally
                     {
                        if(this.dbceconn.State == ConnectionState.Open)
                           this.dbceconn.Close();
                     }
                     #endregion

                     #region calculate the rest of values


                     // Phase two reopens the connection and converts the base value into every
                     // visible measure whose cmeasure_to is the base code.
                     try
                     {
                        this.dbceconn.Open();
                        string sTxtValue = string.Empty;

                        // Uses the same iview = 1 filter and inr order as InitDetails, so
                        // iArrCount matches the arrDetails slot for each target measure of the
                        // topic.
                        dbcecommand.CommandText = "SELECT inr, cmeasure_code, cmeasure_to, ffactor, tempFormulaConv " +
                                                  " FROM measures_details " +
                                                  " WHERE (cmeasure_to = N'" + EscapeSql(sCode) + "') AND itopic = '"+topicNr.ToString() +"'" +
                                                  " AND iview = 1 ORDER BY inr";

                        this.dbcedatareader = dbcecommand.ExecuteReader();

                        // Holds one formula per arrDetails slot. It is used only on the formula
                        // path.
                        string[] arrFormulas = new string[arrDetails.Length];

                        while(this.dbcedatareader.Read())
                           if(!presTemperature)
                           {
                           // Each target's ffactor converts from the target into the base, so
                           // dividing by it converts back. For example, base 3000 with ffactor
                           // 1000 gives 3.
                           double    dcCnctFactor = this.dbcedatareader.GetDouble(3);

                              // Rounds to nDecimals before formatting. For example, 2.34567 with 2
                              // decimals becomes 2.35.
                              conv = System.Math.Round(dcBaseValue/dcCnctFactor, nDecimals);
                              sTxtValue = AddDigitalGroupingAndNulls(conv.ToString(Globals.NFI), nDecimals, addNulls);
                              // Each result goes into the next slot in query order. More matching
                              // rows than slots would overrun the array.
                              arrDetails[iArrCount].sTxtValue = sTxtValue.Replace(",", ".");
                              iArrCount++;
                           

                           }
                           else
                           {
                              // Every #R in tempFormulaConv is replaced by the base value. The
                              // formulas are only evaluated after all rows have been read, because
                              // the shared reader is reused for each evaluation.
                              arrFormulas[iArrCount] = dbcedatareader.GetString(4);
                              arrFormulas[iArrCount] = arrFormulas[iArrCount].Replace("#R", dcBaseValue.ToString(Globals.NFI));
                              iArrCount++;
                           }

                        // Evaluates one formula per arrDetails slot, each with its own SELECT over
                        // calc_table, and covers the whole length of the array.
                        if(presTemperature)
                        for(int i = 0 ; i < arrDetails.Length; i++)
                        {
                           
                              dbcecommand.CommandText = "select " + arrFormulas[i]+" from calc_table";
                              dbcedatareader = dbcecommand.ExecuteReader();
                              if(dbcedatareader.Read())
                              {
                                 // The result is parsed the same way as in phase one and then
                                 // rounded to nDecimals.
                                 double val = System.Math.Round(double.Parse(dbcedatareader.GetValue(0).ToString().Replace(",",".")  , Globals.NFI), nDecimals);
                              
                                 arrDetails[i].sTxtValue = AddDigitalGroupingAndNulls(val.ToString(Globals.NFI), nDecimals, addNulls);  
                              }
                        }

                     }
                     catch(SqlCeException exsql)
                     {
                        // Unlike phase one, errors here are recorded in the public error fields.
                        this.InitExceptionParams();
                        this.bError = true;
                        this.sExceptionText = exsql.Message;
                        this.nExceptionNr = exsql.NativeError;
                     }
                     finally
                     {
                        if(this.dbceconn.State == ConnectionState.Open)
                           this.dbceconn.Close();
                     }
                     #endregion


                  }

                  /// <summary>
                  /// setzt ein oder mehrere nulle an Wert
                  /// </summary>
                  /// <param name="val1"> Wert </param>
                  /// <param name="nDecimal">Anzahl Stellen nach Komma</param>
                  /// <param name="addNulls">das Flag bestimmt, ob ein oder mehrere nulle angehaengt werden sollten</param>
                  private string AddDigitalGroupingAndNulls(string val1, int nDecimal, bool addNulls)
                  {
                     // Worked example: input -1234567.5 with nDecimal 2 and addNulls true. The
                     // sign is split off, the integer part becomes 1'234'567, the fraction is
                     // padded to .50, and the result is -1'234'567.50.
                     try
                     {
                        string val = val1;
                        int pointIndex  = 0;
                        string str = "";
                        int kk = 0;
                        int pos1 = 1;
                        string sSign = "";
                        // Exponent notation such as 1E-05 is returned unchanged, with no grouping
                        // or padding.
                        if (val.IndexOf("E") != -1)
                           return val;
                        // An empty string throws here, and the catch below returns it unchanged.
                        if (val[0].ToString() == "-")
                        {
                           sSign = "-";
                           val = val.Substring(1);
                        }
                        // Only a dot counts as the decimal separator, so everything from the dot
                        // onwards is kept aside in str.
                        pointIndex = val.IndexOf(".");
                        // kk starts at the last digit of the integer part. That is the end of the
                        // string, or the digit just before the dot.
                        kk = val.Length - 1;
                        if (pointIndex != -1)
                        {
                           str = val.Substring(pointIndex);
                           val = val.Substring(0, pointIndex);
                           kk = pointIndex - 1;
                        }

                        // Walks the integer digits from right to left and puts an apostrophe
                        // before every third one. Inserting at kk does not move anything left of
                        // kk, so the index stays valid.
                        for( ; kk > 0; kk--)
                        {
                           if (pos1 != 3)
                              pos1++;
                           else
                           {
                              // For example, 1234567 becomes 1234'567 when kk = 4, and then
                              // 1'234'567 when kk = 1.
                              val = val.Substring(0, kk) + "\'" + val.Substring(kk);
                              pos1 = 1;
                           }
                        }

                        int indx;
                        // Padding only adds zeros and never cuts digits. A fraction that is
                        // already longer than nDecimal stays as it is.
                        if (addNulls)
                        {
                           indx = 1;
                           if (pointIndex == -1)
                           {
                              // An integer gets a dot plus nDecimal zeros. For example, 42 with 2
                              // becomes 42.00, and with 0 it becomes 42. with a bare dot.
                              str = ".";

                              for( ; indx <= nDecimal; indx++)
                                 str += "0";
                           }
                           else
                           {
                              while (indx <= nDecimal)
                              {
                                 // indx counts positions after the dot, since str[0] is the dot.
                                 // Existing digits are skipped and each missing position adds one
                                 // zero, so .5 with 3 becomes .500.
                                 if (indx < str.Length && char.IsNumber(str, indx))
                                    indx++;
                                 else
                                 {
                                    str += "0";
                                    indx++;
                                 }
                              }
                           }
                        }
                        return sSign + val + str;
                     }
                     catch
                     {
                        // Any exception gives back the input text unchanged.
                        return val1;
                     }
                  }

                  /// <summary>
                  /// fuellt die Combobox mit den Themen
                  /// </summary>
                  /// <param name="cb">referenz auf eine combobox</param>
                  public void FillTopicsComboBox(ComboBox cb)
                  {

                     // Fill opens and closes the connection itself, so this method does not open
                     // it.
                     try
                     {
                        DataSet ds = new DataSet();	
                        // The topics are sorted by name, so a combobox index does not equal
                        // itopic_id. SelectedValue returns the id.
                        SqlCeDataAdapter da = new SqlCeDataAdapter("SELECT itopic_id, ctopic_name FROM measures_topics ORDER BY ctopic_name",dbceconn);
                        da.Fill(ds,"Topics");
                        DataView dv = new DataView(ds.Tables["Topics"]);

                        // The display and value members refer to columns of the bound view.
                        cb.DataSource = dv;
                        cb.DisplayMember = "ctopic_name";
                        cb.ValueMember = "itopic_id";			

                     }
                     catch(Exception ex)
                     {
                        // Every exception is shown in a message box, and the error fields are not
                        // touched.
                        MessageBox.Show(ex.Message );
                     }

                  }

                  /// <summary>
                  /// aendert das Visibilityflag
                  /// </summary>
                  /// <param name="custLV">Listview, aus dem herausgelesen wird</param>
                  /// <param name="bChecked">Namen sind selbsterklaerend</param>
                  public int UpdateViewStatus(CustomListView.CustomListView custLV, bool bChecked)
                  {
                     // Writes each list item's check state back as the iview flag and returns how
                     // many items were checked.
                     dbcecommand.Connection = dbceconn;
                     int count = 0;

                     try
                     {

                        this.dbceconn.Open();

                        foreach(ListViewItem item in custLV.Items)
                        {
                           if(item.Checked)
                           {
                              // SubItems[1], the item's second column, is used as the measure
                              // code.
                              dbcecommand.CommandText = "UPDATE measures_details SET iview = 1 WHERE cmeasure_code = '" + EscapeSql(item.SubItems[1].Text) + "'";
                              count++;
                           }
                           else
                              dbcecommand.CommandText = "UPDATE measures_details SET iview = 0 WHERE cmeasure_code = '" + EscapeSql(item.SubItems[1].Text) + "'";

                           // Each item runs its own UPDATE. If a later statement fails, the
                           // earlier updates stay in place.
                           dbcecommand.ExecuteNonQuery();
                        }
                     
                        #region speichern / save nicht speichern
                        // There is no WHERE clause, so every row of measures_sys gets the save
                        // flag.
                        if(bChecked)
                           dbcecommand.CommandText = "UPDATE measures_sys SET isave = 1";
                        else
                           dbcecommand.CommandText = "UPDATE measures_sys SET isave = 0";
  
                        dbcecommand.ExecuteNonQuery();
                        #endregion

                        return count;


                     }
                     catch(SqlCeException exsql)
                     {
                        this.InitExceptionParams();
                        this.bError = true;
                        this.sExceptionText = exsql.Message;
                        this.nExceptionNr = exsql.NativeError;

                        // An error returns 0 even if some rows were already updated.
                        return 0;
                     }
                     finally
                     {
                        if(this.dbceconn.State == ConnectionState.Open)
                           this.dbceconn.Close();
                     }
                  }

                  /// <summary>
                  /// Parameter kommen aus der Datenbank
                  /// </summary>
                  /// <param name="iComboBoxIndex">der Index von Combobox in CalcMeasures (Thema)</param>
                  /// <param name="iScale">der wert von UpDown in CalcMeasures</param>
                  public void GetAutoRunParameters(out int iComboBoxIndex, out int iScale)
                  {

                     // Reads the saved topic and scale back from measures_sys, where
                     // SaveCalcMeasuresStateOnExit writes them.
                     dbcecommand.Connection = dbceconn;
                     dbcecommand.CommandText = " SELECT  itopic, iscale " +
                                               " FROM measures_sys ";  

                     // Defaults that the out parameters keep if the table is empty or the query
                     // fails.
                     iComboBoxIndex = 0;
                     iScale = 0;

                     try
                     {
                        this.dbceconn.Open();
                        this.dbcedatareader = dbcecommand.ExecuteReader();
                     
                        // With several rows, the values of the last row read are kept.
                        while(this.dbcedatareader.Read())
                        {
                           iComboBoxIndex = this.dbcedatareader.GetInt32(0);
                           iScale = this.dbcedatareader.GetInt32(1);
                        }
                     }
                     catch(SqlCeException exsql)
                     {
                        this.InitExceptionParams();
                        this.bError = true;
                        this.sExceptionText = exsql.Message;
                        this.nExceptionNr = exsql.NativeError;
                     }
                     finally
                     {
                        if(this.dbceconn.State == ConnectionState.Open)
                           this.dbceconn.Close();
                     }

                  }

                  /// <summary>
                  /// UPDATE statement an Datenbank uebersenden
                  /// </summary>
                  /// <param name="sQuery">Query string</param>
                  public void ExecuteSQLCEQuery(string sQuery)
                  {
                     // Runs any statement without a result set. A SqlCeException is recorded in
                     // the error fields rather than thrown.
                     dbcecommand.Connection = dbceconn;

                     try
                     {
                        this.dbceconn.Open();
                        this.dbcecommand.CommandText = sQuery;
                        this.dbcecommand.ExecuteNonQuery();
                     }
                     catch(SqlCeException exsql)
                     {
                        this.InitExceptionParams();
                        this.bError = true;
                        this.sExceptionText = exsql.Message;
                        this.nExceptionNr = exsql.NativeError;
                     }
                     finally
                     {
                        if(this.dbceconn.State == ConnectionState.Open)
                           this.dbceconn.Close();
                     }

                  }

                  /// <summary>
                  /// Speichert beim Wechseln auf anderem GUI oder beim Beenden die Data 
                  /// </summary>
                  /// <param name="iTopicNr">Nummer des Themas</param>
                  /// <param name="iSpnbtnScale">Skala, die im numUpDowmControl eingeschrieben ist</param>
                  public void SaveCalcMeasuresStateOnExit(int iTopicNr, int iSpnbtnScale)
                  {

                     // There is no WHERE clause, so every measures_sys row gets the same scale and
                     // topic.
                     string prepQuery = "UPDATE measures_sys SET iscale = " + iSpnbtnScale.ToString() +", itopic = " + iTopicNr.ToString();
                     ExecuteSQLCEQuery(prepQuery);

                  }

                  /// <summary>
                  /// informationsmaterial fuer DataGrid
                  /// </summary>
                  /// <param name="myDataGrid">DataGrid</param>
                  /// <param name="itopic_id">Nummer des Themas</param>
                  /// <returns>liefert datatable an sich  -  Hauptprogramm</returns>
                  public DataTable gridPopulate(DataGrid myDataGrid, int itopic_id)
                  {
                     
                     #region sql statement
                     // There is no try block, so every exception from Fill reaches the caller.
                     // Unlike InitDetails, this query includes hidden rows.
                     DataSet ds = new DataSet();
                     string prepStat = "SELECT cmeasure_name, cmeasure_code, ffactor, itopic "+
                                       "FROM measures_details " +
                                       " WHERE (itopic = " + itopic_id.ToString() + ")" ;
                     SqlCeDataAdapter da = new SqlCeDataAdapter(prepStat, dbceconn);
                     #endregion

                     da.Fill(ds, "Topics");
                     // The same table is bound to the grid and returned, so changes made through
                     // either one show in the other.
                     myDataGrid.DataSource = ds.Tables["Topics"];
                     return ds.Tables["Topics"];
                     
                  }

                  /// <summary>
                  /// bestimmt, ob iview's mehr als 9 sind
                  /// </summary>
                  /// <param name="whichTopic">welches Thema ?</param>
                  public bool isMoreThanN(int whichTopic)
                  {
                     try
                     {
                        // Counts the visible measures of a topic. The result is true from 10
                        // visible rows up.
                        SqlCeCommand command = new SqlCeCommand("SELECT COUNT(iview) FROM measures_details " +
                                                                   "WHERE iview = 1 and itopic = '"+whichTopic +"'", dbceconn);
                        this.dbceconn.Open();
                        // The scalar goes through text and is parsed back into an int for the
                        // comparison.
                        string count = command.ExecuteScalar().ToString();

                        if(int.Parse(count) > 9)
                           return true;
                        else
                           return false;
                     }
                     catch(Exception evt)
                     {
                        // Any exception shows a message and returns false.
                        MessageBox.Show(evt.Message);
                        return false;
                     }
                     finally
                     {
                        if(this.dbceconn.State == ConnectionState.Open)
                           this.dbceconn.Close();
                     }
                  }

                  /// <summary>
                  /// contextmenu mit den ausgeblendeten Maßen bilden
                  /// </summary>
                  /// <param name="c_menu">kontextmenu</param>
                  /// <param name="iTopicNR">Themennummer</param>
                  public void FillContextMenu(ContextMenu c_menu, int iTopicNR)
                  {

                     try
                     {
                        // The menu is cleared first, so repeated calls do not add the same entries
                        // twice.
                        c_menu.MenuItems.Clear();
                        // Selects the hidden measures of the topic. Because of SELECT *, the menu
                        // text depends on the table's column order.
                        SqlCeCommand command = new SqlCeCommand("Select * from measures_details where iview = 0 and itopic = " +
                                                                   iTopicNR.ToString() , dbceconn);
                        this.dbceconn.Open();
	
                        SqlCeDataReader datareader;
                        datareader = command.ExecuteReader();
                     while (datareader.Read())
                        {
                        MenuItem item = new MenuItem();
                        // Column 2 is taken by position from the SELECT * row.
                        item.Text = datareader.GetValue(2).ToString();
                        c_menu.MenuItems.Add(item);
                        }
                  }
                     catch(Exception evt)
                     {
                        MessageBox.Show(evt.Message, "FillContextMenu");
                     }
                     finally
                     {
                        if(this.dbceconn.State == ConnectionState.Open)
                           this.dbceconn.Close();
                     }
                  }

                  /// <summary>
                  /// wechselt visibility flag fuer Menupunkt
                  /// </summary>
                  /// <param name="changeToVisible">was muss sichtbar werden?</param>
                  /// <param name="changeToInVisible">was muss unsichtbar sein?</param>
                  public void ChangeVisibility(string changeToVisible, string changeToInVisible)
                  {
                     try
                     {

                     // Makes one measure visible and then hides another with two separate
                     // statements. ExecuteSQLCEQuery catches SqlCeException itself, so the catch
                     // here sees other exception types.
                     string prepStat = "UPDATE  measures_details SET iview = 1 " +
                                       " WHERE cmeasure_code = '" + EscapeSql(changeToVisible) + "'";
                  this.ExecuteSQLCEQuery(prepStat); 

                     prepStat = "UPDATE  measures_details SET iview = 0 " +
                                " WHERE cmeasure_code = '" + EscapeSql(changeToInVisible) + "'";
                  this.ExecuteSQLCEQuery(prepStat); 
                  }
                     catch(Exception evt)
                     {
                        MessageBox.Show(evt.Message, "ChangeVisibility");
                     }
                  }

                  /// <summary>
                  /// wechselt visibility flag fuer das aendaernde Menupunkt
                  /// </summary>
                  /// <param name="changeToVisible">was muss sichtbar sein?</param>
                  public void ChangeVisibility(string changeToVisible)
                  {
                     try
                     {

                        // Only shows the measure and does not hide any other.
                        string prepStat = "UPDATE  measures_details SET iview = 1 " +
                           " WHERE cmeasure_code = '" + EscapeSql(changeToVisible) + "'";
                        this.ExecuteSQLCEQuery(prepStat); 
                     
                     }
                     catch(Exception evt)
                     {
                        MessageBox.Show(evt.Message, "ChangeVisibility");
                     }
                  }
               #endregion
            #endregion
      }
   }
