// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the soft keyboard of the device: there is none
// here, so it stays disabled until the program enables it.
using System;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		private bool enabled = false;

		public event EventHandler EnabledChanged;

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				enabled = value;
				if (EnabledChanged != null)
					EnabledChanged(this, EventArgs.Empty);
			}
		}
	}
}
