using System;
using System.Globalization;

namespace CalcMeasures
{
	/// <summary>
	/// Values shared by the whole program
	/// </summary>
	public class Globals
	{
		/// <summary>
		/// The number format that parses and prints the values: '.' as decimal separator
		/// </summary>
		public static NumberFormatInfo NFI = CreateNFI();

		private static NumberFormatInfo CreateNFI()
		{
			NumberFormatInfo nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
			nfi.NumberDecimalSeparator = ".";
			nfi.NumberGroupSeparator = "'";
			return nfi;
		}
	}
}
