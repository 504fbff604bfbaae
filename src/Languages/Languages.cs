/*
 * Reads the stored language name from language.xml in a given folder and looks up translated
 * interface strings in the resources of the matching lng assembly. An instance reads the name and
 * loads the assembly once, in its constructor, and each GetFromStringTable call then builds a
 * ResourceManager on that assembly. The static overloads repeat the file read and the assembly
 * load on every call. Lookups return "!" for keys the resources lack, and an unreadable
 * language.xml yields lngEnglish after an error box.
 */
using System;
using System.Reflection;
using System.Data;
using System.Windows.Forms;
using System.Resources;

namespace CalcMeasures
{
	public class Languages
	{
		public int Status
		{
			get
			{
				return m_status;
			}
		}

		/// <summary>
		/// Loaded in the constructor from &lt;folder&gt;&lt;name&gt;.dll; after the error box shown
		/// on a failed load, it stays null.
		/// </summary>
		Assembly		m_asm = null;
		private string LocationLangDLL;
		String			m_namespc = null;
		String			m_tbl = null;
		int				m_status = -1;

		public Languages(string LocationLangDLL)
		{
			this.LocationLangDLL = LocationLangDLL;
			m_namespc = GetLanguageName();

			try
			{
				m_asm = System.Reflection.Assembly.LoadFrom(LocationLangDLL + m_namespc + ".dll");
			}
			catch (Exception)
			{
				MessageBox.Show("There was a problem at application startup. Please reinstall.", "System Error", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
				return;
			}

			// Reached only when the load succeeded.
			m_tbl = m_namespc;
		}

		public string GetLanguageName()
		{
			string tableName = "Language";
			DataSet myDS = new DataSet();

			try
			{
				myDS.ReadXml(LocationLangDLL + "language.xml");
				// Expects table Language with at least one row, whose first column holds the
				// assembly name as written by Lang.LoadLang, for example "lngFrench".
				return myDS.Tables[tableName].Rows[0].ItemArray[0].ToString();
			}
			catch (Exception)
			{
				MessageBox.Show("The application file language.xml is missing or is corrupt. Please reinstall the application", "System Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				return "lngEnglish";
			}
		}

		public string GetFromStringTable(string key)
		{
			// Assembly, namespace and resource table share one name, so the base name is, for
			// example, "lngEnglish.lngEnglish".
			ResourceManager rm = new ResourceManager(m_namespc + "." + m_tbl, m_asm);

			string translationTemp = rm.GetString(key);

			if (translationTemp != null)
				return translationTemp;
			else
				return ("!");
		}

		/// <summary>
		/// Reads language.xml and loads the assembly on every call, so translating many keys
		/// repeats that work for each key; a failed load throws to the caller instead of showing a
		/// message.
		/// </summary>
		public static string GetFromStringTable(string LocationLangDLL, string key)
		{
			string nameSpc = GetLanguageName(LocationLangDLL);
			string tbl = nameSpc;
			Assembly asm = System.Reflection.Assembly.LoadFrom(LocationLangDLL + nameSpc + ".dll");
			ResourceManager rm = new ResourceManager(nameSpc + "." + tbl, asm);
			string translationTemp = rm.GetString(key);

			if (translationTemp != null)
				return translationTemp;
			else
				return ("!");
		}

		public static string GetLanguageName(string LocationLangDLL)
		{
			string tableName = "Language";
			DataSet myDS = new DataSet();

			try
			{
				myDS.ReadXml(LocationLangDLL + "language.xml");
				return myDS.Tables[tableName].Rows[0].ItemArray[0].ToString();
			}
			catch (Exception)
			{
				MessageBox.Show("The application file language.xml is missing or is corrupt. Please reinstall the application", "System Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				return "lngEnglish";
			}
		}
	}
}
