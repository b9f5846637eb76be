/*
 * Edit text pads the value with zeros to DecimalPlaces places, so 3.5 with two places shows 3.50.
 */
using System.Windows.Forms;

namespace GALLAREN.Forms.Controls
{
	public class FormattedNumericUpDown : NumericUpDown
	{
		protected override void UpdateEditText()
		{
			Text = Value.ToString($"0.{new string('0', DecimalPlaces)}");
		}
	}
}
