namespace GALLAREN.Forms.Controls
{
    partial class ESCommonSettingsControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            MaxDepthLabel = new System.Windows.Forms.Label();
            PingRateLabel = new System.Windows.Forms.Label();
            SoundVelocityLabel = new System.Windows.Forms.Label();
            OutputFrmtLabel = new System.Windows.Forms.Label();
            BaudLabel = new System.Windows.Forms.Label();
            MaxDepthCtl = new NumberBox();
            PingRateCtl = new NumberBox();
            SoundVelocityCtl = new NumberBox();
            OutputFormatCtl = new System.Windows.Forms.ComboBox();
            BaudRateCtl = new System.Windows.Forms.ComboBox();
            Border = new System.Windows.Forms.Panel();
            Card = new System.Windows.Forms.Panel();
            Grid = new System.Windows.Forms.TableLayoutPanel();
            Sep1 = new System.Windows.Forms.Panel();
            SaveBtnBg = new System.Windows.Forms.Panel();
            SaveBtn = new System.Windows.Forms.Button();
            ResetBtnBg = new System.Windows.Forms.Panel();
            ResetBtn = new System.Windows.Forms.Button();
            AdvBtnBg = new System.Windows.Forms.Panel();
            AdvBtn = new System.Windows.Forms.Button();
            Header = new System.Windows.Forms.Panel();
            HeaderLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)MaxDepthCtl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)PingRateCtl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)SoundVelocityCtl).BeginInit();
            Border.SuspendLayout();
            Card.SuspendLayout();
            Grid.SuspendLayout();
            SaveBtnBg.SuspendLayout();
            ResetBtnBg.SuspendLayout();
            AdvBtnBg.SuspendLayout();
            Header.SuspendLayout();
            SuspendLayout();
            // 
            // MaxDepthLabel
            // 
            MaxDepthLabel.AutoEllipsis = true;
            MaxDepthLabel.AutoSize = true;
            MaxDepthLabel.BackColor = System.Drawing.Color.Transparent;
            MaxDepthLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            MaxDepthLabel.Location = new System.Drawing.Point(8, 8);
            MaxDepthLabel.Margin = new System.Windows.Forms.Padding(0);
            MaxDepthLabel.Name = "MaxDepthLabel";
            MaxDepthLabel.Size = new System.Drawing.Size(775, 50);
            MaxDepthLabel.TabIndex = 0;
            MaxDepthLabel.Text = "Max Depth:";
            MaxDepthLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // PingRateLabel
            // 
            PingRateLabel.AutoEllipsis = true;
            PingRateLabel.AutoSize = true;
            PingRateLabel.BackColor = System.Drawing.Color.Transparent;
            PingRateLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            PingRateLabel.Location = new System.Drawing.Point(8, 58);
            PingRateLabel.Margin = new System.Windows.Forms.Padding(0);
            PingRateLabel.Name = "PingRateLabel";
            PingRateLabel.Size = new System.Drawing.Size(775, 50);
            PingRateLabel.TabIndex = 1;
            PingRateLabel.Text = "Ping Rate:";
            PingRateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SoundVelocityLabel
            // 
            SoundVelocityLabel.AutoEllipsis = true;
            SoundVelocityLabel.AutoSize = true;
            SoundVelocityLabel.BackColor = System.Drawing.Color.Transparent;
            SoundVelocityLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            SoundVelocityLabel.Location = new System.Drawing.Point(8, 108);
            SoundVelocityLabel.Margin = new System.Windows.Forms.Padding(0);
            SoundVelocityLabel.Name = "SoundVelocityLabel";
            SoundVelocityLabel.Size = new System.Drawing.Size(775, 50);
            SoundVelocityLabel.TabIndex = 2;
            SoundVelocityLabel.Text = "Sound Vel:";
            SoundVelocityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // OutputFrmtLabel
            // 
            OutputFrmtLabel.AutoEllipsis = true;
            OutputFrmtLabel.AutoSize = true;
            OutputFrmtLabel.BackColor = System.Drawing.Color.Transparent;
            OutputFrmtLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            OutputFrmtLabel.Location = new System.Drawing.Point(8, 158);
            OutputFrmtLabel.Margin = new System.Windows.Forms.Padding(0);
            OutputFrmtLabel.Name = "OutputFrmtLabel";
            OutputFrmtLabel.Size = new System.Drawing.Size(775, 50);
            OutputFrmtLabel.TabIndex = 3;
            OutputFrmtLabel.Text = "Output Format:";
            OutputFrmtLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // BaudLabel
            // 
            BaudLabel.AutoEllipsis = true;
            BaudLabel.AutoSize = true;
            BaudLabel.BackColor = System.Drawing.Color.Transparent;
            BaudLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            BaudLabel.Location = new System.Drawing.Point(8, 208);
            BaudLabel.Margin = new System.Windows.Forms.Padding(0);
            BaudLabel.Name = "BaudLabel";
            BaudLabel.Size = new System.Drawing.Size(775, 50);
            BaudLabel.TabIndex = 4;
            BaudLabel.Text = "Baud Rate:";
            BaudLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MaxDepthCtl
            // 
            MaxDepthCtl.AutoSize = true;
            MaxDepthCtl.DecimalPlaces = 0;
            MaxDepthCtl.Dock = System.Windows.Forms.DockStyle.Bottom;
            MaxDepthCtl.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            MaxDepthCtl.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            MaxDepthCtl.Location = new System.Drawing.Point(783, 16);
            MaxDepthCtl.Margin = new System.Windows.Forms.Padding(0, 8, 0, 8);
            MaxDepthCtl.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            MaxDepthCtl.MaximumSize = new System.Drawing.Size(0, 66);
            MaxDepthCtl.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            MaxDepthCtl.Name = "MaxDepthCtl";
            MaxDepthCtl.Size = new System.Drawing.Size(776, 34);
            MaxDepthCtl.TabIndex = 5;
            MaxDepthCtl.Value = new decimal(new int[] { 0, 0, 0, 0 });
            // 
            // PingRateCtl
            // 
            PingRateCtl.AutoSize = true;
            PingRateCtl.DecimalPlaces = 0;
            PingRateCtl.Dock = System.Windows.Forms.DockStyle.Bottom;
            PingRateCtl.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            PingRateCtl.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            PingRateCtl.Location = new System.Drawing.Point(783, 66);
            PingRateCtl.Margin = new System.Windows.Forms.Padding(0, 8, 0, 8);
            PingRateCtl.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            PingRateCtl.MaximumSize = new System.Drawing.Size(0, 66);
            PingRateCtl.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            PingRateCtl.Name = "PingRateCtl";
            PingRateCtl.Size = new System.Drawing.Size(776, 34);
            PingRateCtl.TabIndex = 6;
            PingRateCtl.Value = new decimal(new int[] { 0, 0, 0, 0 });
            // 
            // SoundVelocityCtl
            // 
            SoundVelocityCtl.AutoSize = true;
            SoundVelocityCtl.DecimalPlaces = 0;
            SoundVelocityCtl.Dock = System.Windows.Forms.DockStyle.Bottom;
            SoundVelocityCtl.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            SoundVelocityCtl.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            SoundVelocityCtl.Location = new System.Drawing.Point(783, 116);
            SoundVelocityCtl.Margin = new System.Windows.Forms.Padding(0, 8, 0, 8);
            SoundVelocityCtl.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
            SoundVelocityCtl.MaximumSize = new System.Drawing.Size(0, 66);
            SoundVelocityCtl.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            SoundVelocityCtl.Name = "SoundVelocityCtl";
            SoundVelocityCtl.Size = new System.Drawing.Size(776, 34);
            SoundVelocityCtl.TabIndex = 7;
            SoundVelocityCtl.Value = new decimal(new int[] { 0, 0, 0, 0 });
            // 
            // OutputFormatCtl
            // 
            OutputFormatCtl.Dock = System.Windows.Forms.DockStyle.Bottom;
            OutputFormatCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            OutputFormatCtl.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            OutputFormatCtl.FormattingEnabled = true;
            OutputFormatCtl.Location = new System.Drawing.Point(783, 166);
            OutputFormatCtl.Margin = new System.Windows.Forms.Padding(0, 8, 0, 8);
            OutputFormatCtl.Name = "OutputFormatCtl";
            OutputFormatCtl.Size = new System.Drawing.Size(776, 36);
            OutputFormatCtl.TabIndex = 8;
            // 
            // BaudRateCtl
            // 
            BaudRateCtl.Dock = System.Windows.Forms.DockStyle.Bottom;
            BaudRateCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            BaudRateCtl.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            BaudRateCtl.FormattingEnabled = true;
            BaudRateCtl.Location = new System.Drawing.Point(783, 216);
            BaudRateCtl.Margin = new System.Windows.Forms.Padding(0, 8, 0, 8);
            BaudRateCtl.Name = "BaudRateCtl";
            BaudRateCtl.Size = new System.Drawing.Size(776, 36);
            BaudRateCtl.TabIndex = 9;
            // 
            // Border
            // 
            Border.AutoSize = true;
            Border.BackColor = System.Drawing.SystemColors.ControlLight;
            Border.Controls.Add(Card);
            Border.Controls.Add(Header);
            Border.Dock = System.Windows.Forms.DockStyle.Fill;
            Border.Location = new System.Drawing.Point(0, 0);
            Border.Margin = new System.Windows.Forms.Padding(0, 0, 0, 13);
            Border.Name = "Border";
            Border.Padding = new System.Windows.Forms.Padding(2);
            Border.Size = new System.Drawing.Size(1571, 493);
            Border.TabIndex = 4;
            // 
            // Card
            // 
            Card.AutoSize = true;
            Card.BackColor = System.Drawing.Color.White;
            Card.Controls.Add(Grid);
            Card.Dock = System.Windows.Forms.DockStyle.Fill;
            Card.Location = new System.Drawing.Point(2, 52);
            Card.Margin = new System.Windows.Forms.Padding(0);
            Card.Name = "Card";
            Card.Size = new System.Drawing.Size(1567, 439);
            Card.TabIndex = 0;
            // 
            // Grid
            // 
            Grid.AutoSize = true;
            Grid.BackColor = System.Drawing.Color.Transparent;
            Grid.ColumnCount = 2;
            Grid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            Grid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            Grid.Controls.Add(MaxDepthLabel, 0, 0);
            Grid.Controls.Add(PingRateLabel, 0, 1);
            Grid.Controls.Add(SoundVelocityLabel, 0, 2);
            Grid.Controls.Add(OutputFrmtLabel, 0, 3);
            Grid.Controls.Add(BaudLabel, 0, 4);
            Grid.Controls.Add(MaxDepthCtl, 1, 0);
            Grid.Controls.Add(PingRateCtl, 1, 1);
            Grid.Controls.Add(SoundVelocityCtl, 1, 2);
            Grid.Controls.Add(OutputFormatCtl, 1, 3);
            Grid.Controls.Add(BaudRateCtl, 1, 4);
            Grid.Controls.Add(Sep1, 0, 5);
            Grid.Controls.Add(SaveBtnBg, 0, 6);
            Grid.Controls.Add(ResetBtnBg, 0, 7);
            Grid.Controls.Add(AdvBtnBg, 1, 9);
            Grid.Dock = System.Windows.Forms.DockStyle.Fill;
            Grid.Location = new System.Drawing.Point(0, 0);
            Grid.Margin = new System.Windows.Forms.Padding(0);
            Grid.Name = "Grid";
            Grid.Padding = new System.Windows.Forms.Padding(8);
            Grid.RowCount = 10;
            Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 3F));
            Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            Grid.Size = new System.Drawing.Size(1567, 439);
            Grid.TabIndex = 0;
            // 
            // Sep1
            // 
            Sep1.AutoSize = true;
            Sep1.BackColor = System.Drawing.SystemColors.ControlLight;
            Grid.SetColumnSpan(Sep1, 2);
            Sep1.Dock = System.Windows.Forms.DockStyle.Fill;
            Sep1.Location = new System.Drawing.Point(8, 258);
            Sep1.Margin = new System.Windows.Forms.Padding(0);
            Sep1.Name = "Sep1";
            Sep1.Size = new System.Drawing.Size(1551, 3);
            Sep1.TabIndex = 17;
            // 
            // SaveBtnBg
            // 
            Grid.SetColumnSpan(SaveBtnBg, 2);
            SaveBtnBg.Controls.Add(SaveBtn);
            SaveBtnBg.Dock = System.Windows.Forms.DockStyle.Fill;
            SaveBtnBg.Location = new System.Drawing.Point(8, 261);
            SaveBtnBg.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            SaveBtnBg.Name = "SaveBtnBg";
            SaveBtnBg.Size = new System.Drawing.Size(1551, 42);
            SaveBtnBg.TabIndex = 20;
            // 
            // SaveBtn
            // 
            SaveBtn.BackColor = System.Drawing.Color.DarkOrange;
            SaveBtn.Dock = System.Windows.Forms.DockStyle.Fill;
            SaveBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            SaveBtn.ForeColor = System.Drawing.Color.Black;
            SaveBtn.Location = new System.Drawing.Point(0, 0);
            SaveBtn.Margin = new System.Windows.Forms.Padding(0);
            SaveBtn.Name = "SaveBtn";
            SaveBtn.Size = new System.Drawing.Size(1551, 42);
            SaveBtn.TabIndex = 18;
            SaveBtn.Text = "Save Settings";
            SaveBtn.UseVisualStyleBackColor = false;
            // 
            // ResetBtnBg
            // 
            Grid.SetColumnSpan(ResetBtnBg, 2);
            ResetBtnBg.Controls.Add(ResetBtn);
            ResetBtnBg.Dock = System.Windows.Forms.DockStyle.Fill;
            ResetBtnBg.Location = new System.Drawing.Point(8, 311);
            ResetBtnBg.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            ResetBtnBg.Name = "ResetBtnBg";
            ResetBtnBg.Size = new System.Drawing.Size(1551, 42);
            ResetBtnBg.TabIndex = 21;
            // 
            // ResetBtn
            // 
            ResetBtn.BackColor = System.Drawing.Color.DarkOrange;
            ResetBtn.Dock = System.Windows.Forms.DockStyle.Fill;
            ResetBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            ResetBtn.Location = new System.Drawing.Point(0, 0);
            ResetBtn.Margin = new System.Windows.Forms.Padding(0);
            ResetBtn.Name = "ResetBtn";
            ResetBtn.Size = new System.Drawing.Size(1551, 42);
            ResetBtn.TabIndex = 19;
            ResetBtn.Text = "Factory Reset";
            ResetBtn.UseVisualStyleBackColor = false;
            // 
            // AdvBtnBg
            // 
            AdvBtnBg.Controls.Add(AdvBtn);
            AdvBtnBg.Dock = System.Windows.Forms.DockStyle.Fill;
            AdvBtnBg.Location = new System.Drawing.Point(783, 381);
            AdvBtnBg.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            AdvBtnBg.Name = "AdvBtnBg";
            AdvBtnBg.Size = new System.Drawing.Size(776, 42);
            AdvBtnBg.TabIndex = 22;
            // 
            // AdvBtn
            // 
            AdvBtn.BackColor = System.Drawing.Color.DarkOrange;
            AdvBtn.Dock = System.Windows.Forms.DockStyle.Fill;
            AdvBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            AdvBtn.Location = new System.Drawing.Point(0, 0);
            AdvBtn.Margin = new System.Windows.Forms.Padding(0);
            AdvBtn.Name = "AdvBtn";
            AdvBtn.Size = new System.Drawing.Size(776, 42);
            AdvBtn.TabIndex = 0;
            AdvBtn.Text = "Advanced ...";
            AdvBtn.UseVisualStyleBackColor = false;
            // 
            // Header
            // 
            Header.BackColor = System.Drawing.Color.FromArgb(41, 87, 159);
            Header.Controls.Add(HeaderLabel);
            Header.Dock = System.Windows.Forms.DockStyle.Top;
            Header.Location = new System.Drawing.Point(2, 2);
            Header.Margin = new System.Windows.Forms.Padding(0);
            Header.Name = "Header";
            Header.Padding = new System.Windows.Forms.Padding(16, 0, 0, 0);
            Header.Size = new System.Drawing.Size(1567, 50);
            Header.TabIndex = 2;
            // 
            // HeaderLabel
            // 
            HeaderLabel.BackColor = System.Drawing.Color.Transparent;
            HeaderLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            HeaderLabel.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            HeaderLabel.ForeColor = System.Drawing.Color.White;
            HeaderLabel.Location = new System.Drawing.Point(16, 0);
            HeaderLabel.Margin = new System.Windows.Forms.Padding(0);
            HeaderLabel.Name = "HeaderLabel";
            HeaderLabel.Size = new System.Drawing.Size(1551, 50);
            HeaderLabel.TabIndex = 0;
            HeaderLabel.Text = "Common Settings";
            HeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ESCommonSettingsControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(11F, 28F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSize = true;
            BackColor = System.Drawing.Color.White;
            Controls.Add(Border);
            Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            Margin = new System.Windows.Forms.Padding(0);
            MaximumSize = new System.Drawing.Size(1571, 0);
            Name = "ESCommonSettingsControl";
            Size = new System.Drawing.Size(1571, 493);
            ((System.ComponentModel.ISupportInitialize)MaxDepthCtl).EndInit();
            ((System.ComponentModel.ISupportInitialize)PingRateCtl).EndInit();
            ((System.ComponentModel.ISupportInitialize)SoundVelocityCtl).EndInit();
            Border.ResumeLayout(false);
            Border.PerformLayout();
            Card.ResumeLayout(false);
            Card.PerformLayout();
            Grid.ResumeLayout(false);
            Grid.PerformLayout();
            SaveBtnBg.ResumeLayout(false);
            ResetBtnBg.ResumeLayout(false);
            AdvBtnBg.ResumeLayout(false);
            Header.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.Label MaxDepthLabel;
        private System.Windows.Forms.Label PingRateLabel;
        private System.Windows.Forms.Label SoundVelocityLabel;
        private System.Windows.Forms.Label OutputFrmtLabel;
        private System.Windows.Forms.Label BaudLabel;
        private NumberBox MaxDepthCtl;
        private NumberBox PingRateCtl;
        private NumberBox SoundVelocityCtl;
        private System.Windows.Forms.ComboBox OutputFormatCtl;
        private System.Windows.Forms.ComboBox BaudRateCtl;
        private System.Windows.Forms.Panel Border;
        private System.Windows.Forms.Panel Card;
        private System.Windows.Forms.TableLayoutPanel Grid;
        private System.Windows.Forms.Panel Header;
        public System.Windows.Forms.Label HeaderLabel;
        private System.Windows.Forms.Panel Sep1;
        private System.Windows.Forms.Button SaveBtn;
        private System.Windows.Forms.Button ResetBtn;
        private System.Windows.Forms.Panel SaveBtnBg;
        private System.Windows.Forms.Panel ResetBtnBg;
        private System.Windows.Forms.Panel AdvBtnBg;
        private System.Windows.Forms.Button AdvBtn;
    }
}
