/*
 * Builds one log row: a 24-pixel icon in an auto-sized first column and a docked label that fills
 * the remaining percent column. The constructor picks the icon and text colour once from the
 * message level; UpdateSize later lets long text wrap.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GALLAREN.Properties;
using GALLAREN.Utils;

namespace GALLAREN.Forms.Controls
{
	public class MessageControl : UserControl
	{
		public MessageControl(MessageLog.Level level, string message)
		{
			InitializeComponent();
			Message.Text = message;
			// A level outside these four cases keeps the designer's info icon and black text.
			switch (level)
			{
				case MessageLog.Level.SUCCESS:
					Icon.Image = Resources.SuccessIcon;
					Message.ForeColor = TorteFen.SuccessGreen;
					break;
				case MessageLog.Level.INFO:
					Icon.Image = Resources.InfoIcon;
					Message.ForeColor = TorteFen.InfoBlue;
					break;
				case MessageLog.Level.WARNING:
					Icon.Image = Resources.WarningIcon;
					Message.ForeColor = TorteFen.WarningYellow;
					break;
				case MessageLog.Level.ERROR:
					Icon.Image = Resources.ErrorIcon;
					Message.ForeColor = TorteFen.ErrorRed;
					break;
			}
		}

		public void UpdateSize() 
		{
			// Fixes the label's width at its current client width; a zero height means no height
			// limit, so AutoSize wraps long text onto more lines instead of widening the row.
			Message.MaximumSize = new Size(Message.ClientSize.Width, 0);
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
			MessageTable = new TableLayoutPanel();
			Message = new Label();
			Icon = new PictureBox();
			MessageTable.SuspendLayout();
			((ISupportInitialize)Icon).BeginInit();
			SuspendLayout();
			// 
			// MessageTable
			// 
			MessageTable.AutoSize = true;
			MessageTable.BackColor = Color.White;
			MessageTable.ColumnCount = 2;
			MessageTable.ColumnStyles.Add(new ColumnStyle());
			MessageTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			MessageTable.Controls.Add(Message, 1, 0);
			MessageTable.Controls.Add(Icon, 0, 0);
			MessageTable.Dock = DockStyle.Fill;
			MessageTable.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
			MessageTable.ForeColor = Color.Black;
			MessageTable.Location = new Point(0, 0);
			MessageTable.Margin = new Padding(0);
			MessageTable.Name = "MessageTable";
			MessageTable.RowCount = 1;
			MessageTable.RowStyles.Add(new RowStyle());
			MessageTable.Size = new Size(523, 41);
			MessageTable.TabIndex = 0;
			// 
			// Message
			// 
			Message.AutoSize = true;
			Message.BackColor = Color.Transparent;
			Message.Dock = DockStyle.Fill;
			Message.Font = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
			Message.ForeColor = Color.Black;
			Message.Location = new Point(24, 0);
			Message.Margin = new Padding(0);
			Message.MaximumSize = new Size(577, 0);
			Message.Name = "Message";
			Message.Size = new Size(499, 41);
			Message.TabIndex = 0;
			Message.Text = "Message here ...";
			Message.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// Icon
			// 
			Icon.BackColor = Color.Transparent;
			Icon.Image = Resources.InfoIcon;
			Icon.Location = new Point(0, 8);
			Icon.Margin = new Padding(0, 8, 0, 8);
			Icon.Name = "Icon";
			Icon.Size = new Size(24, 24);
			Icon.SizeMode = PictureBoxSizeMode.StretchImage;
			Icon.TabIndex = 1;
			Icon.TabStop = false;
			// 
			// MessageControl
			// 
			AutoScaleDimensions = new SizeF(11F, 28F);
			AutoScaleMode = AutoScaleMode.Font;
			AutoSize = true;
			BackColor = Color.Transparent;
			Controls.Add(MessageTable);
			Font = new Font("Segoe UI", 20F, FontStyle.Regular, GraphicsUnit.Pixel);
			ForeColor = Color.Black;
			Margin = new Padding(0, 0, 0, 5);
			Name = "MessageControl";
			Size = new Size(523, 41);
			MessageTable.ResumeLayout(false);
			MessageTable.PerformLayout();
			((ISupportInitialize)Icon).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		public TableLayoutPanel MessageTable;
		public Label Message;
		PictureBox Icon;
		private IContainer components = null;
	}
}
