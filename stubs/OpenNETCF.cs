// Stand-in for the parts of OpenNETCF's Smart Device Framework the program calls:
// the clipboard and Process.Start hand on to System.Windows.Forms and System.Diagnostics (xdg-open).
using System;

namespace OpenNETCF
{
	public class WinAPIException : Exception
	{
		public WinAPIException(string message) : base(message)
		{
		}
	}
}

namespace OpenNETCF.Windows.Forms
{
	public class Clipboard
	{
		public static string GetClipboardText()
		{
			string text = System.Windows.Forms.Clipboard.GetText();
			return text == null ? string.Empty : text;
		}

		public static void SetClipboardText(string text)
		{
			System.Windows.Forms.Clipboard.SetText(text);
		}
	}
}

namespace OpenNETCF.Diagnostics
{
	public class Process
	{
		// the device's shell opens a document; here the desktop's opener, xdg-open, does
		public static System.Diagnostics.Process Start(string fileName)
		{
			return System.Diagnostics.Process.Start("xdg-open", "\"" + fileName.Replace('\\', '/') + "\"");
		}
	}
}
