/*
 * Shows four device details (model, activation, serial number, firmware version) and offers
 * buttons to copy them as one line of text or to launch a firmware loader. The constructor
 * subscribes to the ValueChanged and EmptyChanged events of the four tracked values in the app
 * settings. Both handlers pass through ControlHelper.InvokeIfRequired and pick one Update*Display
 * method by comparing the sender. That method writes the value, or the placeholder, into the
 * matching Info label. Both buttons start disabled and follow the settings' InitialisedChanged
 * flag.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using GALLAREN.Communication;
using static GALLAREN.Communication.Protocol;
using GALLAREN.Settings;
using GALLAREN.Utils;

namespace GALLAREN.Forms;

public class InfoPage : UserControl
{
    private System.Windows.Forms.Panel Border;

    private System.Windows.Forms.Panel Card;

    private System.Windows.Forms.Panel Header;

    public System.Windows.Forms.Label HeaderLabel;

    private TableLayoutPanel Grid;

    private System.Windows.Forms.Label Label1;

    private System.Windows.Forms.Label Info1;

    private System.Windows.Forms.Label Label2;

    private System.Windows.Forms.Label Info2;

    private System.Windows.Forms.Label Label3;

    private System.Windows.Forms.Label Info3;

    private System.Windows.Forms.Button FWUpdateBtn;

    private System.Windows.Forms.Label Label4;

    private System.Windows.Forms.Label Info4;

    private System.Windows.Forms.Button CopyBtn;

    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Placeholder shown when a value is missing or has an unexpected type; it matches the initial
    /// text the designer gives the Info labels.
    /// </summary>
    private const string NOT_AVAILABLE = "- - -";

    private readonly App _app;

    public InfoPage(App app)
    {
        _app = app;

        // Must run before the lines below, because they use FWUpdateBtn, CopyBtn and the Info
        // labels, which are created here.
        InitializeComponent();

        _app.Settings.Info.DeviceType.ValueChanged += OnInfo_ValueChanged;
        _app.Settings.Info.Activation.ValueChanged += OnInfo_ValueChanged;
        _app.Settings.Info.UID.ValueChanged += OnInfo_ValueChanged;
        _app.Settings.Info.Version.ValueChanged += OnInfo_ValueChanged;

        _app.Settings.Info.DeviceType.EmptyChanged += OnInfo_EmptyChanged;
        _app.Settings.Info.Activation.EmptyChanged += OnInfo_EmptyChanged;
        _app.Settings.Info.UID.EmptyChanged += OnInfo_EmptyChanged;
        _app.Settings.Info.Version.EmptyChanged += OnInfo_EmptyChanged;

        // Both buttons stay disabled until InitialisedChanged reports true.
        FWUpdateBtn.Enabled = false;
        FWUpdateBtn.Click += OnFWUpdateBtn_Clicked;

        CopyBtn.Enabled = false;
        CopyBtn.Click += OnCopyBtn_Clicked;

        _app.Settings.InitialisedChanged += OnSettings_InitialisedChanged;
    }

    private void OnSettings_InitialisedChanged(bool initialised)
    {
        ControlHelper.InvokeIfRequired(
            this,
            () =>
            {
                FWUpdateBtn.Enabled = initialised;
                CopyBtn.Enabled = initialised;
            }
        );
    }

    private void OnInfo_EmptyChanged(object? sender, bool isEmpty)
    {
        // Only the change to empty is handled here; a value that becomes non-empty is shown
        // through ValueChanged, which carries the new value.
        if (!isEmpty)
            return;

        ControlHelper.InvokeIfRequired(
            this,
            () =>
            {
                // Dispatch compares the sender by reference against each tracked value; a sender
                // that matches none of the four changes nothing.
                if (sender == _app.Settings.Info.DeviceType)
                    UpdateDeviceTypeDisplay(null);
                else if (sender == _app.Settings.Info.Activation)
                    UpdateActivationDisplay(null);
                else if (sender == _app.Settings.Info.UID)
                    UpdateUIDDisplay(null);
                else if (sender == _app.Settings.Info.Version)
                    UpdateVersionDisplay(null);
            }
        );
    }

    private void OnInfo_ValueChanged(object? sender, object? value)
    {
        // Changes on a value that is still empty are ignored, so its label keeps the placeholder
        // set by OnInfo_EmptyChanged; a sender that is not a TrackedValue is not filtered.
        if (sender is TrackedValue { Empty: true })
            return;

        ControlHelper.InvokeIfRequired(
            this,
            () =>
            {
                if (sender == _app.Settings.Info.DeviceType)
                    UpdateDeviceTypeDisplay(value);
                else if (sender == _app.Settings.Info.Activation)
                    UpdateActivationDisplay(value);
                else if (sender == _app.Settings.Info.UID)
                    UpdateUIDDisplay(value);
                else if (sender == _app.Settings.Info.Version)
                    UpdateVersionDisplay(value);
            }
        );
    }

    private void OnFWUpdateBtn_Clicked(object? sender, EventArgs e)
    {
        // Checks run in order: USB device, then baud rate code 1, then user confirmation; each
        // refusal shows a message and returns without launching.
        if (_app.Settings.IsUSBDevice())
        {
            MessageBox.Show(Dialog.USBCannotRunBootloader, "INFO");

            return;
        }

        if (_app.Settings.Common.BaudRateCode.Value != 1)
        {
            MessageBox.Show(Dialog.BaudCannotRunBootloader, "INFO");

            return;
        }

        DialogResult result = MessageBox.Show(Dialog.ConfirmRunBootloader, "CONFIRM", MessageBoxButtons.OKCancel);
        if (result == DialogResult.OK)
            try
            {
                string path = AppContext.BaseDirectory + "CEE-LINE Bootloader.exe";
                // The current port name is passed as the loader's only argument.
                string arg = _app.Comm.ActualPortName;

                Process.Start(path, arg);

                MessageLog.Write(MessageLog.Level.SUCCESS, "Run firmware loader application.");

                // Disconnect is reached only if Process.Start did not throw; a failed launch skips
                // it and is logged in the catch.
                _app.Comm.Disconnect();
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Launching FW update utility failed: {ex}");

                MessageLog.Write(MessageLog.Level.ERROR, "Failed to run firmware loader application.");
            }
    }

    private void OnCopyBtn_Clicked(object? sender, EventArgs e)
    {
        // Reads the tracked values directly rather than the labels. For example, UID "A1", type
        // "X", activation text "Y", version "1.2" and app version "3.0" give "[A1] X Y v1.2
        // (CLCv3.0)".
        var type = _app.Settings.Info.DeviceType.Value;
        var act = DataHelper.Activation_To_Text(_app.Settings.Info.Activation.Value);
        var uid = _app.Settings.Info.UID.Value;
        var ver = _app.Settings.Info.Version.Value;
        var clc = _app.Version;

        var text = $"[{uid}] {type} {act} v{ver} (CLCv{clc})";

        Clipboard.SetText(text);
    }

    /// <summary>
    /// Both parameters are ignored; the width is fixed at 500, and the height follows AutoSize with
    /// GrowAndShrink.
    /// </summary>
    public void SetLayout(int width, int height)
    {
        Width = 500;
    }

    private void UpdateDeviceTypeDisplay(object? value)
    {
        // Any non-string value, including null, shows the placeholder.
        if (value is string text)
            Info1.Text = text;
        else
            Info1.Text = NOT_AVAILABLE;
    }

    private void UpdateActivationDisplay(object? value)
    {
        // Only an ActivationCode is converted to text; any other value shows the placeholder.
        if (value is ActivationCode act)
            Info2.Text = DataHelper.Activation_To_Text(act);
        else
            Info2.Text = NOT_AVAILABLE;
    }

    private void UpdateUIDDisplay(object? value)
    {
        if (value is string text)
            Info3.Text = text;
        else
            Info3.Text = NOT_AVAILABLE;
    }

    private void UpdateVersionDisplay(object? value)
    {
        if (value is string text)
            Info4.Text = text;
        else
            Info4.Text = NOT_AVAILABLE;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();

        base.Dispose(disposing);
    }

    /// <summary>
    /// Border, with 2 px padding, holds Header docked at the top and Card filling the rest. The
    /// Grid in Card has a 393 px column and a column taking the remainder, four 50 px rows of
    /// label/value pairs, and a final auto-sized row whose update button spans both columns.
    /// </summary>
    private void InitializeComponent()
    {
        Border = new System.Windows.Forms.Panel();
        Card = new System.Windows.Forms.Panel();
        Grid = new System.Windows.Forms.TableLayoutPanel();
        Label1 = new System.Windows.Forms.Label();
        Info1 = new System.Windows.Forms.Label();
        Label2 = new System.Windows.Forms.Label();
        Info2 = new System.Windows.Forms.Label();
        Label3 = new System.Windows.Forms.Label();
        Info3 = new System.Windows.Forms.Label();
        Label4 = new System.Windows.Forms.Label();
        Info4 = new System.Windows.Forms.Label();
        FWUpdateBtn = new System.Windows.Forms.Button();
        Header = new System.Windows.Forms.Panel();
        CopyBtn = new System.Windows.Forms.Button();
        HeaderLabel = new System.Windows.Forms.Label();
        Border.SuspendLayout();
        Card.SuspendLayout();
        Grid.SuspendLayout();
        Header.SuspendLayout();
        SuspendLayout();
        Border.AutoSize = true;
        Border.BackColor = System.Drawing.SystemColors.ControlLight;
        Border.Controls.Add(Card);
        Border.Controls.Add(Header);
        Border.Dock = System.Windows.Forms.DockStyle.Fill;
        Border.Location = new System.Drawing.Point(0, 0);
        Border.Margin = new System.Windows.Forms.Padding(0);
        Border.Name = "Border";
        Border.Padding = new System.Windows.Forms.Padding(2);
        Border.Size = new System.Drawing.Size(500, 336);
        Border.TabIndex = 0;
        Card.AutoSize = true;
        Card.BackColor = System.Drawing.Color.White;
        Card.Controls.Add(Grid);
        Card.Dock = System.Windows.Forms.DockStyle.Fill;
        Card.Location = new System.Drawing.Point(2, 52);
        Card.Margin = new System.Windows.Forms.Padding(0);
        Card.Name = "Card";
        Card.Size = new System.Drawing.Size(496, 282);
        Card.TabIndex = 0;
        Grid.AutoSize = true;
        Grid.BackColor = System.Drawing.Color.Transparent;
        Grid.ColumnCount = 2;
        Grid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 393F));
        Grid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        Grid.Controls.Add(Label1, 0, 0);
        Grid.Controls.Add(Info1, 1, 0);
        Grid.Controls.Add(Label2, 0, 1);
        Grid.Controls.Add(Info2, 1, 1);
        Grid.Controls.Add(Label3, 0, 2);
        Grid.Controls.Add(Info3, 1, 2);
        Grid.Controls.Add(Label4, 0, 3);
        Grid.Controls.Add(Info4, 1, 3);
        Grid.Controls.Add(FWUpdateBtn, 0, 4);
        Grid.Dock = System.Windows.Forms.DockStyle.Fill;
        Grid.Location = new System.Drawing.Point(0, 0);
        Grid.Margin = new System.Windows.Forms.Padding(0);
        Grid.Name = "Grid";
        Grid.Padding = new System.Windows.Forms.Padding(8);
        Grid.RowCount = 5;
        Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        Grid.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
        Grid.RowStyles.Add(new System.Windows.Forms.RowStyle());
        Grid.Size = new System.Drawing.Size(496, 282);
        Grid.TabIndex = 1;
        Label1.AutoSize = true;
        Label1.Dock = System.Windows.Forms.DockStyle.Fill;
        Label1.Location = new System.Drawing.Point(8, 8);
        Label1.Margin = new System.Windows.Forms.Padding(0);
        Label1.Name = "Label1";
        Label1.Size = new System.Drawing.Size(393, 50);
        Label1.TabIndex = 0;
        Label1.Text = "Model:";
        Label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        Info1.AutoSize = true;
        Info1.Dock = System.Windows.Forms.DockStyle.Fill;
        Info1.Location = new System.Drawing.Point(401, 8);
        Info1.Margin = new System.Windows.Forms.Padding(0);
        Info1.Name = "Info1";
        Info1.Size = new System.Drawing.Size(87, 50);
        Info1.TabIndex = 1;
        Info1.Text = "- - -";
        Info1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        Label2.AutoSize = true;
        Label2.Dock = System.Windows.Forms.DockStyle.Fill;
        Label2.Location = new System.Drawing.Point(8, 58);
        Label2.Margin = new System.Windows.Forms.Padding(0);
        Label2.Name = "Label2";
        Label2.Size = new System.Drawing.Size(393, 50);
        Label2.TabIndex = 2;
        Label2.Text = "Activation:";
        Label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        Info2.AutoSize = true;
        Info2.Dock = System.Windows.Forms.DockStyle.Fill;
        Info2.Location = new System.Drawing.Point(401, 58);
        Info2.Margin = new System.Windows.Forms.Padding(0);
        Info2.Name = "Info2";
        Info2.Size = new System.Drawing.Size(87, 50);
        Info2.TabIndex = 3;
        Info2.Text = "- - -";
        Info2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        Label3.AutoSize = true;
        Label3.Dock = System.Windows.Forms.DockStyle.Fill;
        Label3.Location = new System.Drawing.Point(8, 108);
        Label3.Margin = new System.Windows.Forms.Padding(0);
        Label3.Name = "Label3";
        Label3.Size = new System.Drawing.Size(393, 50);
        Label3.TabIndex = 4;
        Label3.Text = "Serial Number:";
        Label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        Info3.AutoSize = true;
        Info3.Dock = System.Windows.Forms.DockStyle.Fill;
        Info3.Location = new System.Drawing.Point(401, 108);
        Info3.Margin = new System.Windows.Forms.Padding(0);
        Info3.Name = "Info3";
        Info3.Size = new System.Drawing.Size(87, 50);
        Info3.TabIndex = 5;
        Info3.Text = "- - -";
        Info3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        Label4.AutoSize = true;
        Label4.Dock = System.Windows.Forms.DockStyle.Fill;
        Label4.Location = new System.Drawing.Point(8, 158);
        Label4.Margin = new System.Windows.Forms.Padding(0);
        Label4.Name = "Label4";
        Label4.Size = new System.Drawing.Size(393, 50);
        Label4.TabIndex = 19;
        Label4.Text = "Firmware Version:";
        Label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        Info4.AutoSize = true;
        Info4.Dock = System.Windows.Forms.DockStyle.Fill;
        Info4.Location = new System.Drawing.Point(401, 158);
        Info4.Margin = new System.Windows.Forms.Padding(0);
        Info4.Name = "Info4";
        Info4.Size = new System.Drawing.Size(87, 50);
        Info4.TabIndex = 20;
        Info4.Text = "- - -";
        Info4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        FWUpdateBtn.AutoSize = true;
        Grid.SetColumnSpan(FWUpdateBtn, 2);
        FWUpdateBtn.Dock = System.Windows.Forms.DockStyle.Bottom;
        FWUpdateBtn.Location = new System.Drawing.Point(8, 208);
        FWUpdateBtn.Margin = new System.Windows.Forms.Padding(0);
        FWUpdateBtn.Name = "FWUpdateBtn";
        FWUpdateBtn.Size = new System.Drawing.Size(480, 66);
        FWUpdateBtn.TabIndex = 18;
        FWUpdateBtn.Text = "Firmware Update";
        FWUpdateBtn.UseVisualStyleBackColor = true;
        Header.BackColor = System.Drawing.Color.FromArgb(41, 87, 159);
        Header.Controls.Add(CopyBtn);
        Header.Controls.Add(HeaderLabel);
        Header.Dock = System.Windows.Forms.DockStyle.Top;
        Header.Location = new System.Drawing.Point(2, 2);
        Header.Margin = new System.Windows.Forms.Padding(0);
        Header.Name = "Header";
        Header.Padding = new System.Windows.Forms.Padding(16, 0, 16, 0);
        Header.Size = new System.Drawing.Size(496, 50);
        Header.TabIndex = 2;
        CopyBtn.BackColor = System.Drawing.Color.Transparent;
        CopyBtn.Dock = System.Windows.Forms.DockStyle.Right;
        CopyBtn.Location = new System.Drawing.Point(405, 0);
        CopyBtn.Margin = new System.Windows.Forms.Padding(0);
        CopyBtn.Name = "CopyBtn";
        CopyBtn.Size = new System.Drawing.Size(75, 50);
        CopyBtn.TabIndex = 1;
        CopyBtn.Text = "copy";
        CopyBtn.UseVisualStyleBackColor = false;
        HeaderLabel.BackColor = System.Drawing.Color.Transparent;
        HeaderLabel.Dock = System.Windows.Forms.DockStyle.Left;
        HeaderLabel.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
        HeaderLabel.ForeColor = System.Drawing.Color.White;
        HeaderLabel.Location = new System.Drawing.Point(16, 0);
        HeaderLabel.Margin = new System.Windows.Forms.Padding(0);
        HeaderLabel.Name = "HeaderLabel";
        HeaderLabel.Size = new System.Drawing.Size(480, 50);
        HeaderLabel.TabIndex = 0;
        HeaderLabel.Text = "Device Info";
        HeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        base.AutoScaleDimensions = new System.Drawing.SizeF(11F, 28F);
        base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        AutoSize = true;
        base.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        BackColor = System.Drawing.Color.Transparent;
        base.Controls.Add(Border);
        Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
        base.Margin = new System.Windows.Forms.Padding(0);
        MaximumSize = new System.Drawing.Size(786, 0);
        MinimumSize = new System.Drawing.Size(471, 0);
        base.Name = "InfoPage";
        base.Size = new System.Drawing.Size(500, 336);
        Border.ResumeLayout(false);
        Border.PerformLayout();
        Card.ResumeLayout(false);
        Card.PerformLayout();
        Grid.ResumeLayout(false);
        Grid.PerformLayout();
        Header.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }
}
