/*
 * Numeric entry box with its own minus and plus buttons on either side of a borderless
 * FormattedNumericUpDown, drawn inside a panel whose two-pixel padding shows as a dark border.
 * Value, range, places and increment pass straight through to the inner control, and ValueChanged
 * handlers attach to it directly. The buttons first snap the value to a multiple of Increment,
 * then step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GALLAREN.Utils;

namespace GALLAREN.Forms.Controls
{
	public class NumberBox : UserControl, ISupportInitialize
	{
		/// <summary>
		/// Setting switches both buttons and the inner control together; the getter reads only the
		/// inner control.
		/// </summary>
		public new bool Enabled
		{
			get => NumericUpDown.Enabled;
			set
			{
				UpButton.Enabled = value;
				DownButton.Enabled = value;
				NumericUpDown.Enabled = value;
			}
		}

		public decimal Value 
		{
			get => NumericUpDown.Value;
			set => NumericUpDown.Value = value;
		}

		public decimal Minimum
		{
			get => NumericUpDown.Minimum;
			set => NumericUpDown.Minimum = value;
		}

		public decimal Maximum 
		{
			get => NumericUpDown.Maximum;
			set => NumericUpDown.Maximum = value;
		}

		public new int DecimalPlaces 
		{
			get => NumericUpDown.DecimalPlaces;
			set => NumericUpDown.DecimalPlaces = value;
		}

		public decimal Increment
		{
			get => NumericUpDown.Increment;
			set => NumericUpDown.Increment = value;
		}

		// Re-expose events that we care about
		public new event EventHandler ValueChanged
		{
			add => NumericUpDown.ValueChanged += value;
			remove => NumericUpDown.ValueChanged -= value;
		}

		public NumberBox()
		{
			InitializeComponent();
			NumericUpDown.Controls.RemoveAt(0); // remove the default up/down button offered by NumericUpdDown
			NumericUpDown.Padding = new Padding(50, 0, 0, 0); // reserve bigger space for the left up/down buttons
		}

		/// <summary>
		/// With Increment 5 and Value 12, the remainder 2 becomes the step, landing on 10; from 10
		/// the remainder is 0, so the full step gives 5. Increment is restored afterwards.
		/// </summary>
		private void DownButton_Click(object sender, EventArgs e)
		{
			// If the increment is such that(value - increment) % increment is always 0 then the following operations can be simplified and just done in call to NumericUpDown.DownButton();
			decimal stash = Increment;
			decimal remainder = Value % Increment;
			// A negative value leaves a negative remainder; from -12 the step is 3, to -15.
			if (remainder < 0) remainder += Increment;
			if (remainder > 0)
			{
				// Then, condition (value - increment) % increment == 0 will not get met so adjust the increment so that it will get us so.
				Increment = remainder;
			}
			NumericUpDown.DownButton();
			Increment = stash;
		}

		/// <summary>
		/// With Increment 5 and Value 12, the step shrinks to 3, landing on 15; from 15 the full
		/// step gives 20.
		/// </summary>
		private void UpButton_Click(object sender, EventArgs e)
		{
			decimal stash = Increment;
			decimal remainder = Value % Increment;
			if (remainder < 0) remainder += Increment; // from -12 the step is 2, to -10
			Increment -= remainder; // Hack to ensure that UpButton function will bring value to a state such that (value + increment) % increment == 0 regardless of the current value
			NumericUpDown.UpButton();
			Increment = stash;
		}
		/// <summary>
		/// Forwards designer initialisation to the inner control, so Minimum, Maximum and Value set
		/// in any order are checked only at EndInit.
		/// </summary>
		void ISupportInitialize.BeginInit()
		{
			NumericUpDown.BeginInit();
		}
		void ISupportInitialize.EndInit()
		{
			NumericUpDown.EndInit();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			NumericUpDown = new FormattedNumericUpDown();
			DownButton = new Button();
			UpButton = new Button();
			Panel = new Panel();
			BorderPanel = new Panel();
			((ISupportInitialize)NumericUpDown).BeginInit();
			Panel.SuspendLayout();
			BorderPanel.SuspendLayout();
			SuspendLayout();
			// 
			// NumericUpDown
			// 
			NumericUpDown.BackColor = SystemColors.ControlLightLight;
			NumericUpDown.BorderStyle = BorderStyle.None;
			NumericUpDown.Dock = DockStyle.Fill;
			NumericUpDown.Location = new Point(16, 0);
			NumericUpDown.Margin = new Padding(0, 21, 0, 21);
			NumericUpDown.Name = "NumericUpDown";
			NumericUpDown.Size = new Size(431, 30);
			NumericUpDown.TabIndex = 0;
			NumericUpDown.TextAlign = HorizontalAlignment.Center;
			// 
			// DownButton
			// 
			DownButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			DownButton.Font = new Font("Segoe UI", 15F, FontStyle.Regular, GraphicsUnit.Pixel);
			DownButton.Location = new Point(0, 0);
			DownButton.Margin = new Padding(0);
			DownButton.Name = "DownButton";
			DownButton.Size = new Size(30, 30);
			DownButton.TabIndex = 1;
			DownButton.Text = "-";
			DownButton.UseVisualStyleBackColor = true;
			DownButton.Click += DownButton_Click;
			// 
			// UpButton
			// 
			UpButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			UpButton.Font = new Font("Segoe UI", 15F, FontStyle.Regular, GraphicsUnit.Pixel);
			UpButton.Location = new Point(417, 0);
			UpButton.Margin = new Padding(0);
			UpButton.Name = "UpButton";
			UpButton.Size = new Size(30, 30);
			UpButton.TabIndex = 2;
			UpButton.Text = "+";
			UpButton.UseVisualStyleBackColor = true;
			UpButton.Click += UpButton_Click;
			// 
			// Panel
			// 
			Panel.AutoSize = true;
			Panel.BackColor = SystemColors.ControlLightLight;
			Panel.Controls.Add(UpButton);
			Panel.Controls.Add(DownButton);
			Panel.Controls.Add(NumericUpDown);
			Panel.Dock = DockStyle.Fill;
			Panel.Location = new Point(2, 2);
			Panel.Margin = new Padding(0);
			Panel.Name = "Panel";
			Panel.Padding = new Padding(16, 0, 0, 0);
			Panel.Size = new Size(447, 30);
			Panel.TabIndex = 3;
			// 
			// BorderPanel
			// 
			BorderPanel.AutoSize = true;
			BorderPanel.BackColor = SystemColors.ControlDark;
			BorderPanel.Controls.Add(Panel);
			BorderPanel.Dock = DockStyle.Fill;
			BorderPanel.Location = new Point(0, 0);
			BorderPanel.Margin = new Padding(0);
			BorderPanel.Name = "BorderPanel";
			BorderPanel.Padding = new Padding(2);
			BorderPanel.Size = new Size(451, 34);
			BorderPanel.TabIndex = 4;
			// 
			// NumberBox
			// 
			AutoScaleDimensions = new SizeF(11F, 28F);
			AutoScaleMode = AutoScaleMode.Font;
			AutoSize = true;
			Controls.Add(BorderPanel);
			Font = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
			Margin = new Padding(0);
			MaximumSize = new Size(0, 66);
			Name = "NumberBox";
			Size = new Size(451, 34);
			((ISupportInitialize)NumericUpDown).EndInit();
			Panel.ResumeLayout(false);
			BorderPanel.ResumeLayout(false);
			BorderPanel.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		public FormattedNumericUpDown NumericUpDown;
		Button DownButton;
		Button UpButton;
		Panel Panel;
		Panel BorderPanel;
		private IContainer components = null;
	}
}
