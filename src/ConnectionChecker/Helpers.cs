/*
 * Static helpers: a validation warning that selects the control, shows a message box and then
 * throws, and a natural-order string comparison.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ConnectionChecker
{
	public class Helpers
	{
		public static void ValidationWarning(string text, Control control)
		{
			control.Select();
			if (control is TextBox)
			{
				((TextBox)control).SelectAll();
			}

			MessageBox.Show(text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			throw new Exception();
		}

		/// <summary>
		/// Each digit run is left-padded with zeros to 50 characters, so "v9" versus "v10" compares
		/// "…09" with "…10" and 9 sorts first.
		/// </summary>
		public static int StringCompareNatural(string a, string b)
		{
			return String.Compare(
				Regex.Replace(a, @"\d+", m => m.Value.PadLeft(50, '0')),
				Regex.Replace(b, @"\d+", m => m.Value.PadLeft(50, '0')));
		}
	}
}
