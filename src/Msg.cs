/*
 * Shows a warning message box titled WkNetBench with one OK button.
 */
using System.Windows.Forms;

namespace WkNetBench
{
	public class Msg
	{
		public static void ShowAlert(string message)
		{
			MessageBox.Show(message, "WkNetBench", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}
}
