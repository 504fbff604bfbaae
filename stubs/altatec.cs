// Stand-in for altatec, the vendor's licence check: it has no keys, so it refuses every key,
// and no bundle of the vendor is installed.
using System.Windows.Forms;

public class altatec
{
	public static bool isBundleInst()
	{
		return false;
	}

	public static bool KeyValidation(string key, string progName)
	{
		MessageBox.Show("The key is not valid for " + progName + ".", "Registration", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
		return false;
	}
}
