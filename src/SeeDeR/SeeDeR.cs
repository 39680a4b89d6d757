/*
 * Main window of a software radio: it builds the control panels, spectrum and waterfall views and
 * log box, then passes the user's settings to the engine reached through SDREngine.g_sdr. Most
 * setters take a source argument. When the source is this form, the value is saved in m_settings
 * and pushed to the engine and displays. Any other source only updates the matching control, and
 * that control's change event calls the setter again with this. Load restores every setting
 * through the same path and starts a one-second timer for subtitle text, and Dispose writes the
 * bookmark list back into m_settings before disposing it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using SeeDeRControls;
using System.Threading;

namespace SeeDeR
{
    /// <summary>
    /// Setters the form offers to other objects such as the bookmark manager. The source argument
    /// tells a change made by the form itself apart from a request to move its controls.
    /// </summary>
    public interface TuningInterface
    {
        void setCenterFrequency(object source, uint freq);
        void setTuningFrequency(object source, uint freq);
        void setAX25BitRate(object source, uint ax25BitRate);
        void setAX25Modulation(object source, string ax25Modulation);
        void setDecodeMode(object source, EnumDecodeMode decodeMode);
    };

    public partial class SeeDeRForm : Form, TuningInterface
    {
        private SplitContainer splitContainerMain;
        private RichTextBox messageBox;
        private SpectrumDisplay spectrumDisplay;
        private SplitContainer splitContainerUpper;
        private SplitContainer splitContainerVisualizers;
        private WaterfallDisplay waterfallDisplay;
        private FlowLayoutPanel flowLayoutPanel1;
        private DropDownPanel dropDownPanel1;
        private DropDownPanel dropDownPanelAudioOut;
        private DropDownPanel dropDownPanelDevice;
        private Label label2;
        private NumericUpDown numericUpDownCenterFreq;
        private NumericUpDown numericUpDownFreq;
        private Label label1;
        private TrackBar trackBarVolume;
        private Label labelVolumeText;
        /// <summary>
        /// Saved values that every handler below updates as the user changes controls; created in
        /// Load, not in the constructor.
        /// </summary>
        SeeDeRSettings m_settings;
        private ComboBox comboBoxSampleRate;
        private Label label3;
        private DropDownPanel dropDownPanelDemodulation;
        private RadioButton radioButtonWFM;
        private RadioButton radioButtonNFM;
        private Label label4;
        /// <summary>
        /// Thread-pool timer created at the end of Load and disposed in FormClosing.
        /// </summary>
        private System.Threading.Timer m_stateTimer;
        private DropDownPanel dropDownPanelBookmarks;
        private ComboBox comboBoxBookmarks;
        private Button buttonRemoveBookmark;
        private Button buttonAddBookmark;
        private RadioButton radioButtonNone;
        /// <summary>
        /// Fills comboBoxBookmarks from the saved bookmark string and gives its serialized list
        /// back in Dispose.
        /// </summary>
        private BookmarkManager m_bookmarkManager;
        private DropDownPanel dropDownPanelDebug;
        private Button buttonSaveHistory;
        private TrackBar trackBarHistoryBufferSize;
        private Label labelHistoryBufferSize;
        private CheckBox checkBoxUseAGC;
        private TrackBar trackBarGain;
        private System.ComponentModel.Container components;

        public SeeDeRForm()
        {
            bool success = false;

            try
            {
                // Element 0 is the program path, so the first real argument is index 1; it is kept
                // as an IQ file name and passed to StartSDR in Load.
                string[] command_line_args = Environment.GetCommandLineArgs();
                if (command_line_args.Length > 1)
                {
                    m_iqFilename = command_line_args[1];
                }

                InitializeComponent();
                success = true;
            }
            finally
            {
                // This calls the base Dispose directly, so the override below, which reads the
                // bookmark manager and settings that Load has not yet created, does not run.
                if (false == success)
                {
                    base.Dispose(true);
                }
            }
        }

        public delegate void SetTextDelegate(string str);

        /// <summary>
        /// Checks messageBox.InvokeRequired; the log box lives on the same thread as the form, so
        /// this tells whether the caller is on the UI thread.
        /// </summary>
        public void SetTitleText(string str)
        {
            if (messageBox.InvokeRequired)
            {
                SetTextDelegate de = new SetTextDelegate(SetTitleText);

                // BeginInvoke queues the call to the UI thread and returns at once, so worker
                // threads never wait on the window.
                this.BeginInvoke(de, new object[] {str});
            }
            else
            {
                Text = "SeeDeR by Jordan Reed " + str;
            }
        }
        public delegate void SetColorTextDelegate(Color color, string str);

        /// <summary>
        /// Can be called from any thread; off the UI thread it requeues itself through BeginInvoke
        /// with the same arguments.
        /// </summary>
        public void Log(Color color, string str)
        {
            if (messageBox.InvokeRequired)
            {
                SetColorTextDelegate de = new SetColorTextDelegate(Log);

                this.BeginInvoke(de, new object[] {color, str});
            }
            else
            {
                // Records where the new text starts, appends it, selects exactly the appended
                // span, colours it and then collapses the selection. Without that last step, later
                // appends would take the colour of the old selection.
                int idx1 = messageBox.TextLength;
                messageBox.AppendText(str);
                int idx2 = messageBox.TextLength;
                messageBox.Select(idx1, idx2 - idx1);
                messageBox.SelectionColor = color;
                messageBox.SelectionLength = 0;
                // Moves the caret near the end so that ScrollToCaret keeps the newest line
                // visible.
                messageBox.SelectionStart = messageBox.Text.Length - 1;
                messageBox.ScrollToCaret();
            }
        }

        /// <summary>
        /// Designer layout: a horizontal split with the panels and views above the log box, and a
        /// vertical split with a fixed-width panel column beside the spectrum-over-waterfall views.
        /// Every event handler used below is wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SeeDeRForm));
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.splitContainerUpper = new System.Windows.Forms.SplitContainer();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.dropDownPanel1 = new SeeDeRControls.DropDownPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.numericUpDownCenterFreq = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownFreq = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.dropDownPanelAudioOut = new SeeDeRControls.DropDownPanel();
            this.trackBarVolume = new System.Windows.Forms.TrackBar();
            this.labelVolumeText = new System.Windows.Forms.Label();
            this.dropDownPanelDevice = new SeeDeRControls.DropDownPanel();
            this.comboBoxSampleRate = new System.Windows.Forms.ComboBox();
            this.trackBarGain = new System.Windows.Forms.TrackBar();
            this.checkBoxUseAGC = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.dropDownPanelDemodulation = new SeeDeRControls.DropDownPanel();
            this.radioButtonPaging = new System.Windows.Forms.RadioButton();
            this.radioButtonAX25 = new System.Windows.Forms.RadioButton();
            this.radioButtonNone = new System.Windows.Forms.RadioButton();
            this.radioButtonNFM = new System.Windows.Forms.RadioButton();
            this.radioButtonWFM = new System.Windows.Forms.RadioButton();
            this.dropDownPanelBookmarks = new SeeDeRControls.DropDownPanel();
            this.comboBoxBookmarks = new System.Windows.Forms.ComboBox();
            this.buttonRemoveBookmark = new System.Windows.Forms.Button();
            this.buttonAddBookmark = new System.Windows.Forms.Button();
            this.dropDownPanelVisualization = new SeeDeRControls.DropDownPanel();
            this.comboBoxVisualizationQuality = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.dropDownPanelDebug = new SeeDeRControls.DropDownPanel();
            this.buttonSaveHistory = new System.Windows.Forms.Button();
            this.trackBarHistoryBufferSize = new System.Windows.Forms.TrackBar();
            this.labelHistoryBufferSize = new System.Windows.Forms.Label();
            this.dropDownPanelAX25 = new SeeDeRControls.DropDownPanel();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxAX25Modulation = new System.Windows.Forms.ComboBox();
            this.comboBoxAX25BaudRate = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.splitContainerVisualizers = new System.Windows.Forms.SplitContainer();
            this.spectrumDisplay = new SeeDeRControls.SpectrumDisplay();
            this.waterfallDisplay = new SeeDeRControls.WaterfallDisplay();
            this.messageBox = new System.Windows.Forms.RichTextBox();
            this.trackBarAX25TrainingBits = new System.Windows.Forms.TrackBar();
            this.labelAX25TrainingBits = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerUpper)).BeginInit();
            this.splitContainerUpper.Panel1.SuspendLayout();
            this.splitContainerUpper.Panel2.SuspendLayout();
            this.splitContainerUpper.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.dropDownPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCenterFreq)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFreq)).BeginInit();
            this.dropDownPanelAudioOut.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarVolume)).BeginInit();
            this.dropDownPanelDevice.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarGain)).BeginInit();
            this.dropDownPanelDemodulation.SuspendLayout();
            this.dropDownPanelBookmarks.SuspendLayout();
            this.dropDownPanelVisualization.SuspendLayout();
            this.dropDownPanelDebug.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHistoryBufferSize)).BeginInit();
            this.dropDownPanelAX25.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVisualizers)).BeginInit();
            this.splitContainerVisualizers.Panel1.SuspendLayout();
            this.splitContainerVisualizers.Panel2.SuspendLayout();
            this.splitContainerVisualizers.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAX25TrainingBits)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Name = "splitContainerMain";
            this.splitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.splitContainerUpper);
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.messageBox);
            this.splitContainerMain.Size = new System.Drawing.Size(1119, 812);
            this.splitContainerMain.SplitterDistance = 629;
            this.splitContainerMain.TabIndex = 0;
            // 
            // splitContainerUpper
            // 
            this.splitContainerUpper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerUpper.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerUpper.IsSplitterFixed = true;
            this.splitContainerUpper.Location = new System.Drawing.Point(0, 0);
            this.splitContainerUpper.Name = "splitContainerUpper";
            // 
            // splitContainerUpper.Panel1
            // 
            this.splitContainerUpper.Panel1.Controls.Add(this.flowLayoutPanel1);
            // 
            // splitContainerUpper.Panel2
            // 
            this.splitContainerUpper.Panel2.Controls.Add(this.splitContainerVisualizers);
            this.splitContainerUpper.Size = new System.Drawing.Size(1119, 629);
            this.splitContainerUpper.SplitterDistance = 301;
            this.splitContainerUpper.TabIndex = 1;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.Controls.Add(this.dropDownPanel1);
            this.flowLayoutPanel1.Controls.Add(this.dropDownPanelAudioOut);
            this.flowLayoutPanel1.Controls.Add(this.dropDownPanelDevice);
            this.flowLayoutPanel1.Controls.Add(this.dropDownPanelDemodulation);
            this.flowLayoutPanel1.Controls.Add(this.dropDownPanelBookmarks);
            this.flowLayoutPanel1.Controls.Add(this.dropDownPanelVisualization);
            this.flowLayoutPanel1.Controls.Add(this.dropDownPanelDebug);
            this.flowLayoutPanel1.Controls.Add(this.dropDownPanelAX25);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(301, 629);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // dropDownPanel1
            // 
            this.dropDownPanel1.AutoCollapseDelay = -1;
            this.dropDownPanel1.Controls.Add(this.label2);
            this.dropDownPanel1.Controls.Add(this.numericUpDownCenterFreq);
            this.dropDownPanel1.Controls.Add(this.numericUpDownFreq);
            this.dropDownPanel1.Controls.Add(this.label1);
            this.dropDownPanel1.EnableHeaderMenu = false;
            this.dropDownPanel1.ExpandAnimationSpeed = SeeDeRControls.AnimationSpeed.Medium;
            this.dropDownPanel1.Expanded = true;
            this.dropDownPanel1.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dropDownPanel1.HeaderHeight = 20;
            this.dropDownPanel1.HeaderIconNormal = null;
            this.dropDownPanel1.HeaderIconOver = null;
            this.dropDownPanel1.HeaderText = "Frequency";
            this.dropDownPanel1.HomeLocation = new System.Drawing.Point(3, -257);
            this.dropDownPanel1.HotTrackStyle = SeeDeRControls.HotTrackStyle.Shadow;
            this.dropDownPanel1.Location = new System.Drawing.Point(3, 3);
            this.dropDownPanel1.ManageControls = false;
            this.dropDownPanel1.Moveable = false;
            this.dropDownPanel1.Name = "dropDownPanel1";
            this.dropDownPanel1.Padding = new System.Windows.Forms.Padding(0, 20, 0, 0);
            this.dropDownPanel1.RoundedCorners = true;
            this.dropDownPanel1.Size = new System.Drawing.Size(273, 106);
            this.dropDownPanel1.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(75, 73);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Center:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numericUpDownCenterFreq
            // 
            this.numericUpDownCenterFreq.Font = new System.Drawing.Font("Calibri", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericUpDownCenterFreq.Increment = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownCenterFreq.Location = new System.Drawing.Point(122, 62);
            this.numericUpDownCenterFreq.Maximum = new decimal(new int[] {
            -294967296,
            0,
            0,
            0});
            this.numericUpDownCenterFreq.Name = "numericUpDownCenterFreq";
            this.numericUpDownCenterFreq.Size = new System.Drawing.Size(148, 33);
            this.numericUpDownCenterFreq.TabIndex = 3;
            this.numericUpDownCenterFreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownCenterFreq.ThousandsSeparator = true;
            this.numericUpDownCenterFreq.ValueChanged += new System.EventHandler(this.numericUpDownCenterFreq_ValueChanged);
            // 
            // numericUpDownFreq
            // 
            this.numericUpDownFreq.Font = new System.Drawing.Font("Calibri", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericUpDownFreq.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownFreq.Location = new System.Drawing.Point(122, 23);
            this.numericUpDownFreq.Maximum = new decimal(new int[] {
            -294967296,
            0,
            0,
            0});
            this.numericUpDownFreq.Name = "numericUpDownFreq";
            this.numericUpDownFreq.Size = new System.Drawing.Size(148, 33);
            this.numericUpDownFreq.TabIndex = 2;
            this.numericUpDownFreq.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownFreq.ThousandsSeparator = true;
            this.numericUpDownFreq.ValueChanged += new System.EventHandler(this.numericUpDownFreq_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(56, 34);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Frequency:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dropDownPanelAudioOut
            // 
            this.dropDownPanelAudioOut.AutoCollapseDelay = -1;
            this.dropDownPanelAudioOut.Controls.Add(this.trackBarVolume);
            this.dropDownPanelAudioOut.Controls.Add(this.labelVolumeText);
            this.dropDownPanelAudioOut.EnableHeaderMenu = false;
            this.dropDownPanelAudioOut.ExpandAnimationSpeed = SeeDeRControls.AnimationSpeed.Medium;
            this.dropDownPanelAudioOut.Expanded = true;
            this.dropDownPanelAudioOut.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dropDownPanelAudioOut.HeaderHeight = 20;
            this.dropDownPanelAudioOut.HeaderIconNormal = null;
            this.dropDownPanelAudioOut.HeaderIconOver = null;
            this.dropDownPanelAudioOut.HeaderText = "Audio Out";
            this.dropDownPanelAudioOut.HomeLocation = new System.Drawing.Point(3, -145);
            this.dropDownPanelAudioOut.HotTrackStyle = SeeDeRControls.HotTrackStyle.Shadow;
            this.dropDownPanelAudioOut.Location = new System.Drawing.Point(3, 115);
            this.dropDownPanelAudioOut.ManageControls = false;
            this.dropDownPanelAudioOut.Moveable = false;
            this.dropDownPanelAudioOut.Name = "dropDownPanelAudioOut";
            this.dropDownPanelAudioOut.RoundedCorners = true;
            this.dropDownPanelAudioOut.Size = new System.Drawing.Size(273, 75);
            this.dropDownPanelAudioOut.TabIndex = 1;
            // 
            // trackBarVolume
            // 
            this.trackBarVolume.Location = new System.Drawing.Point(95, 24);
            this.trackBarVolume.Maximum = 100;
            this.trackBarVolume.Name = "trackBarVolume";
            this.trackBarVolume.Size = new System.Drawing.Size(175, 45);
            this.trackBarVolume.TabIndex = 1;
            this.trackBarVolume.TickFrequency = 10;
            this.trackBarVolume.Value = 10;
            this.trackBarVolume.ValueChanged += new System.EventHandler(this.trackBarVolume_Scroll);
            // 
            // labelVolumeText
            // 
            this.labelVolumeText.AutoSize = true;
            this.labelVolumeText.Location = new System.Drawing.Point(9, 33);
            this.labelVolumeText.Name = "labelVolumeText";
            this.labelVolumeText.Size = new System.Drawing.Size(74, 13);
            this.labelVolumeText.TabIndex = 2;
            this.labelVolumeText.Text = "Volume (10%):";
            this.labelVolumeText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dropDownPanelDevice
            // 
            this.dropDownPanelDevice.AutoCollapseDelay = -1;
            this.dropDownPanelDevice.Controls.Add(this.comboBoxSampleRate);
            this.dropDownPanelDevice.Controls.Add(this.trackBarGain);
            this.dropDownPanelDevice.Controls.Add(this.checkBoxUseAGC);
            this.dropDownPanelDevice.Controls.Add(this.label3);
            this.dropDownPanelDevice.EnableHeaderMenu = false;
            this.dropDownPanelDevice.ExpandAnimationSpeed = SeeDeRControls.AnimationSpeed.Medium;
            this.dropDownPanelDevice.Expanded = true;
            this.dropDownPanelDevice.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dropDownPanelDevice.HeaderHeight = 20;
            this.dropDownPanelDevice.HeaderIconNormal = null;
            this.dropDownPanelDevice.HeaderIconOver = null;
            this.dropDownPanelDevice.HeaderText = "Device Settings";
            this.dropDownPanelDevice.HomeLocation = new System.Drawing.Point(3, -64);
            this.dropDownPanelDevice.HotTrackStyle = SeeDeRControls.HotTrackStyle.Shadow;
            this.dropDownPanelDevice.Location = new System.Drawing.Point(3, 196);
            this.dropDownPanelDevice.ManageControls = false;
            this.dropDownPanelDevice.Moveable = false;
            this.dropDownPanelDevice.Name = "dropDownPanelDevice";
            this.dropDownPanelDevice.RoundedCorners = true;
            this.dropDownPanelDevice.Size = new System.Drawing.Size(273, 126);
            this.dropDownPanelDevice.TabIndex = 2;
            // 
            // comboBoxSampleRate
            // 
            this.comboBoxSampleRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSampleRate.FormattingEnabled = true;
            this.comboBoxSampleRate.Items.AddRange(new object[] {
            "3.2 MS/s",
            "3.0 MS/s",
            "2.8 MS/s",
            "2.6 MS/s",
            "2.4 MS/s",
            "2.048 MS/s",
            "1.92 MS/s",
            "1.8 MS/s",
            "1.024 MS/s",
            "1.0 MS/s",
            "250 kS/s"});
            this.comboBoxSampleRate.Location = new System.Drawing.Point(107, 24);
            this.comboBoxSampleRate.Name = "comboBoxSampleRate";
            this.comboBoxSampleRate.Size = new System.Drawing.Size(121, 21);
            this.comboBoxSampleRate.TabIndex = 1;
            this.comboBoxSampleRate.SelectedIndexChanged += new System.EventHandler(this.comboBoxSampleRate_SelectedIndexChanged);
            // 
            // trackBarGain
            // 
            this.trackBarGain.Location = new System.Drawing.Point(76, 58);
            this.trackBarGain.Maximum = 42;
            this.trackBarGain.Minimum = -1;
            this.trackBarGain.Name = "trackBarGain";
            this.trackBarGain.Size = new System.Drawing.Size(194, 45);
            this.trackBarGain.TabIndex = 5;
            this.trackBarGain.TickFrequency = 2;
            this.trackBarGain.Value = 4;
            this.trackBarGain.Scroll += new System.EventHandler(this.trackBarGain_Scroll);
            // 
            // checkBoxUseAGC
            // 
            this.checkBoxUseAGC.AutoSize = true;
            this.checkBoxUseAGC.Checked = true;
            this.checkBoxUseAGC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxUseAGC.Location = new System.Drawing.Point(9, 58);
            this.checkBoxUseAGC.Name = "checkBoxUseAGC";
            this.checkBoxUseAGC.Size = new System.Drawing.Size(48, 17);
            this.checkBoxUseAGC.TabIndex = 4;
            this.checkBoxUseAGC.Text = "AGC";
            this.checkBoxUseAGC.UseVisualStyleBackColor = true;
            this.checkBoxUseAGC.CheckedChanged += new System.EventHandler(this.checkBoxUseAGC_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(30, 27);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(71, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Sample Rate:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dropDownPanelDemodulation
            // 
            this.dropDownPanelDemodulation.AutoCollapseDelay = -1;
            this.dropDownPanelDemodulation.Controls.Add(this.radioButtonPaging);
            this.dropDownPanelDemodulation.Controls.Add(this.radioButtonAX25);
            this.dropDownPanelDemodulation.Controls.Add(this.radioButtonNone);
            this.dropDownPanelDemodulation.Controls.Add(this.radioButtonNFM);
            this.dropDownPanelDemodulation.Controls.Add(this.radioButtonWFM);
            this.dropDownPanelDemodulation.EnableHeaderMenu = true;
            this.dropDownPanelDemodulation.ExpandAnimationSpeed = SeeDeRControls.AnimationSpeed.Medium;
            this.dropDownPanelDemodulation.Expanded = true;
            this.dropDownPanelDemodulation.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dropDownPanelDemodulation.HeaderHeight = 20;
            this.dropDownPanelDemodulation.HeaderIconNormal = null;
            this.dropDownPanelDemodulation.HeaderIconOver = null;
            this.dropDownPanelDemodulation.HeaderText = "Demodulation";
            this.dropDownPanelDemodulation.HomeLocation = new System.Drawing.Point(3, 68);
            this.dropDownPanelDemodulation.HotTrackStyle = SeeDeRControls.HotTrackStyle.None;
            this.dropDownPanelDemodulation.Location = new System.Drawing.Point(3, 328);
            this.dropDownPanelDemodulation.ManageControls = false;
            this.dropDownPanelDemodulation.Moveable = false;
            this.dropDownPanelDemodulation.Name = "dropDownPanelDemodulation";
            this.dropDownPanelDemodulation.RoundedCorners = true;
            this.dropDownPanelDemodulation.Size = new System.Drawing.Size(273, 100);
            this.dropDownPanelDemodulation.TabIndex = 3;
            // 
            // radioButtonPaging
            // 
            this.radioButtonPaging.AutoSize = true;
            this.radioButtonPaging.Location = new System.Drawing.Point(177, 24);
            this.radioButtonPaging.Name = "radioButtonPaging";
            this.radioButtonPaging.Size = new System.Drawing.Size(58, 17);
            this.radioButtonPaging.TabIndex = 6;
            this.radioButtonPaging.TabStop = true;
            this.radioButtonPaging.Text = "Paging";
            this.radioButtonPaging.UseVisualStyleBackColor = true;
            this.radioButtonPaging.CheckedChanged += new System.EventHandler(this.radioButtonDemodulation_CheckedChanged);
            // 
            // radioButtonAX25
            // 
            this.radioButtonAX25.AutoSize = true;
            this.radioButtonAX25.Location = new System.Drawing.Point(9, 47);
            this.radioButtonAX25.Name = "radioButtonAX25";
            this.radioButtonAX25.Size = new System.Drawing.Size(54, 17);
            this.radioButtonAX25.TabIndex = 5;
            this.radioButtonAX25.TabStop = true;
            this.radioButtonAX25.Text = "AX.25";
            this.radioButtonAX25.UseVisualStyleBackColor = true;
            this.radioButtonAX25.CheckedChanged += new System.EventHandler(this.radioButtonDemodulation_CheckedChanged);
            // 
            // radioButtonNone
            // 
            this.radioButtonNone.AutoSize = true;
            this.radioButtonNone.Location = new System.Drawing.Point(9, 24);
            this.radioButtonNone.Name = "radioButtonNone";
            this.radioButtonNone.Size = new System.Drawing.Size(51, 17);
            this.radioButtonNone.TabIndex = 3;
            this.radioButtonNone.TabStop = true;
            this.radioButtonNone.Text = "None";
            this.radioButtonNone.UseVisualStyleBackColor = true;
            this.radioButtonNone.CheckedChanged += new System.EventHandler(this.radioButtonDemodulation_CheckedChanged);
            // 
            // radioButtonNFM
            // 
            this.radioButtonNFM.AutoSize = true;
            this.radioButtonNFM.Location = new System.Drawing.Point(123, 24);
            this.radioButtonNFM.Name = "radioButtonNFM";
            this.radioButtonNFM.Size = new System.Drawing.Size(48, 17);
            this.radioButtonNFM.TabIndex = 2;
            this.radioButtonNFM.TabStop = true;
            this.radioButtonNFM.Text = "NFM";
            this.radioButtonNFM.UseVisualStyleBackColor = true;
            this.radioButtonNFM.CheckedChanged += new System.EventHandler(this.radioButtonDemodulation_CheckedChanged);
            // 
            // radioButtonWFM
            // 
            this.radioButtonWFM.AutoSize = true;
            this.radioButtonWFM.Location = new System.Drawing.Point(66, 24);
            this.radioButtonWFM.Name = "radioButtonWFM";
            this.radioButtonWFM.Size = new System.Drawing.Size(51, 17);
            this.radioButtonWFM.TabIndex = 1;
            this.radioButtonWFM.TabStop = true;
            this.radioButtonWFM.Text = "WFM";
            this.radioButtonWFM.UseVisualStyleBackColor = true;
            this.radioButtonWFM.CheckedChanged += new System.EventHandler(this.radioButtonDemodulation_CheckedChanged);
            // 
            // dropDownPanelBookmarks
            // 
            this.dropDownPanelBookmarks.AutoCollapseDelay = -1;
            this.dropDownPanelBookmarks.Controls.Add(this.comboBoxBookmarks);
            this.dropDownPanelBookmarks.Controls.Add(this.buttonRemoveBookmark);
            this.dropDownPanelBookmarks.Controls.Add(this.buttonAddBookmark);
            this.dropDownPanelBookmarks.EnableHeaderMenu = true;
            this.dropDownPanelBookmarks.ExpandAnimationSpeed = SeeDeRControls.AnimationSpeed.Medium;
            this.dropDownPanelBookmarks.Expanded = true;
            this.dropDownPanelBookmarks.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dropDownPanelBookmarks.HeaderHeight = 20;
            this.dropDownPanelBookmarks.HeaderIconNormal = null;
            this.dropDownPanelBookmarks.HeaderIconOver = null;
            this.dropDownPanelBookmarks.HeaderText = "Bookmarks";
            this.dropDownPanelBookmarks.HomeLocation = new System.Drawing.Point(3, 174);
            this.dropDownPanelBookmarks.HotTrackStyle = SeeDeRControls.HotTrackStyle.None;
            this.dropDownPanelBookmarks.Location = new System.Drawing.Point(3, 434);
            this.dropDownPanelBookmarks.ManageControls = false;
            this.dropDownPanelBookmarks.Moveable = false;
            this.dropDownPanelBookmarks.Name = "dropDownPanelBookmarks";
            this.dropDownPanelBookmarks.RoundedCorners = true;
            this.dropDownPanelBookmarks.Size = new System.Drawing.Size(273, 100);
            this.dropDownPanelBookmarks.TabIndex = 4;
            // 
            // comboBoxBookmarks
            // 
            this.comboBoxBookmarks.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBookmarks.FormattingEnabled = true;
            this.comboBoxBookmarks.Location = new System.Drawing.Point(3, 25);
            this.comboBoxBookmarks.MaxDropDownItems = 100;
            this.comboBoxBookmarks.Name = "comboBoxBookmarks";
            this.comboBoxBookmarks.Size = new System.Drawing.Size(267, 21);
            this.comboBoxBookmarks.TabIndex = 1;
            // 
            // buttonRemoveBookmark
            // 
            this.buttonRemoveBookmark.Location = new System.Drawing.Point(122, 52);
            this.buttonRemoveBookmark.Name = "buttonRemoveBookmark";
            this.buttonRemoveBookmark.Size = new System.Drawing.Size(148, 23);
            this.buttonRemoveBookmark.TabIndex = 2;
            this.buttonRemoveBookmark.Text = "Remove current selection";
            this.buttonRemoveBookmark.UseVisualStyleBackColor = true;
            this.buttonRemoveBookmark.Click += new System.EventHandler(this.buttonRemoveBookmark_Click);
            // 
            // buttonAddBookmark
            // 
            this.buttonAddBookmark.Location = new System.Drawing.Point(3, 52);
            this.buttonAddBookmark.Name = "buttonAddBookmark";
            this.buttonAddBookmark.Size = new System.Drawing.Size(113, 23);
            this.buttonAddBookmark.TabIndex = 3;
            this.buttonAddBookmark.Text = "Add current setting";
            this.buttonAddBookmark.UseVisualStyleBackColor = true;
            this.buttonAddBookmark.Click += new System.EventHandler(this.buttonAddBookmark_Click);
            // 
            // dropDownPanelVisualization
            // 
            this.dropDownPanelVisualization.AutoCollapseDelay = -1;
            this.dropDownPanelVisualization.Controls.Add(this.comboBoxVisualizationQuality);
            this.dropDownPanelVisualization.Controls.Add(this.label5);
            this.dropDownPanelVisualization.EnableHeaderMenu = true;
            this.dropDownPanelVisualization.ExpandAnimationSpeed = SeeDeRControls.AnimationSpeed.Medium;
            this.dropDownPanelVisualization.Expanded = true;
            this.dropDownPanelVisualization.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dropDownPanelVisualization.HeaderHeight = 20;
            this.dropDownPanelVisualization.HeaderIconNormal = null;
            this.dropDownPanelVisualization.HeaderIconOver = null;
            this.dropDownPanelVisualization.HeaderText = "Visualization";
            this.dropDownPanelVisualization.HomeLocation = new System.Drawing.Point(3, 280);
            this.dropDownPanelVisualization.HotTrackStyle = SeeDeRControls.HotTrackStyle.None;
            this.dropDownPanelVisualization.Location = new System.Drawing.Point(3, 540);
            this.dropDownPanelVisualization.ManageControls = false;
            this.dropDownPanelVisualization.Moveable = false;
            this.dropDownPanelVisualization.Name = "dropDownPanelVisualization";
            this.dropDownPanelVisualization.RoundedCorners = true;
            this.dropDownPanelVisualization.Size = new System.Drawing.Size(273, 100);
            this.dropDownPanelVisualization.TabIndex = 7;
            // 
            // comboBoxVisualizationQuality
            // 
            this.comboBoxVisualizationQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxVisualizationQuality.FormattingEnabled = true;
            this.comboBoxVisualizationQuality.Items.AddRange(new object[] {
            "Low",
            "Medium",
            "High",
            "Very High"});
            this.comboBoxVisualizationQuality.Location = new System.Drawing.Point(136, 26);
            this.comboBoxVisualizationQuality.Name = "comboBoxVisualizationQuality";
            this.comboBoxVisualizationQuality.Size = new System.Drawing.Size(121, 21);
            this.comboBoxVisualizationQuality.TabIndex = 1;
            this.comboBoxVisualizationQuality.SelectedIndexChanged += new System.EventHandler(this.comboBoxVisualizationQuality_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(27, 29);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(103, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Visualization Quality:";
            // 
            // dropDownPanelDebug
            // 
            this.dropDownPanelDebug.AutoCollapseDelay = -1;
            this.dropDownPanelDebug.Controls.Add(this.buttonSaveHistory);
            this.dropDownPanelDebug.Controls.Add(this.trackBarHistoryBufferSize);
            this.dropDownPanelDebug.Controls.Add(this.labelHistoryBufferSize);
            this.dropDownPanelDebug.EnableHeaderMenu = true;
            this.dropDownPanelDebug.ExpandAnimationSpeed = SeeDeRControls.AnimationSpeed.Medium;
            this.dropDownPanelDebug.Expanded = true;
            this.dropDownPanelDebug.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dropDownPanelDebug.HeaderHeight = 20;
            this.dropDownPanelDebug.HeaderIconNormal = null;
            this.dropDownPanelDebug.HeaderIconOver = null;
            this.dropDownPanelDebug.HeaderText = "Debug";
            this.dropDownPanelDebug.HomeLocation = new System.Drawing.Point(3, 386);
            this.dropDownPanelDebug.HotTrackStyle = SeeDeRControls.HotTrackStyle.None;
            this.dropDownPanelDebug.Location = new System.Drawing.Point(3, 646);
            this.dropDownPanelDebug.ManageControls = false;
            this.dropDownPanelDebug.Moveable = false;
            this.dropDownPanelDebug.Name = "dropDownPanelDebug";
            this.dropDownPanelDebug.RoundedCorners = true;
            this.dropDownPanelDebug.Size = new System.Drawing.Size(273, 100);
            this.dropDownPanelDebug.TabIndex = 6;
            // 
            // buttonSaveHistory
            // 
            this.buttonSaveHistory.Location = new System.Drawing.Point(3, 24);
            this.buttonSaveHistory.Name = "buttonSaveHistory";
            this.buttonSaveHistory.Size = new System.Drawing.Size(98, 23);
            this.buttonSaveHistory.TabIndex = 1;
            this.buttonSaveHistory.Text = "Save History...";
            this.buttonSaveHistory.UseVisualStyleBackColor = true;
            this.buttonSaveHistory.Click += new System.EventHandler(this.buttonSaveHistory_Click);
            // 
            // trackBarHistoryBufferSize
            // 
            this.trackBarHistoryBufferSize.LargeChange = 20;
            this.trackBarHistoryBufferSize.Location = new System.Drawing.Point(107, 24);
            this.trackBarHistoryBufferSize.Maximum = 100;
            this.trackBarHistoryBufferSize.Minimum = 4;
            this.trackBarHistoryBufferSize.Name = "trackBarHistoryBufferSize";
            this.trackBarHistoryBufferSize.Size = new System.Drawing.Size(163, 45);
            this.trackBarHistoryBufferSize.SmallChange = 4;
            this.trackBarHistoryBufferSize.TabIndex = 2;
            this.trackBarHistoryBufferSize.TickFrequency = 4;
            this.trackBarHistoryBufferSize.Value = 4;
            this.trackBarHistoryBufferSize.ValueChanged += new System.EventHandler(this.trackBarHistoryBufferSize_Scroll);
            // 
            // labelHistoryBufferSize
            // 
            this.labelHistoryBufferSize.AutoSize = true;
            this.labelHistoryBufferSize.Location = new System.Drawing.Point(30, 50);
            this.labelHistoryBufferSize.Name = "labelHistoryBufferSize";
            this.labelHistoryBufferSize.Size = new System.Drawing.Size(32, 13);
            this.labelHistoryBufferSize.TabIndex = 3;
            this.labelHistoryBufferSize.Text = "0 MB";
            // 
            // dropDownPanelAX25
            // 
            this.dropDownPanelAX25.AutoCollapseDelay = -1;
            this.dropDownPanelAX25.Controls.Add(this.labelAX25TrainingBits);
            this.dropDownPanelAX25.Controls.Add(this.trackBarAX25TrainingBits);
            this.dropDownPanelAX25.Controls.Add(this.label6);
            this.dropDownPanelAX25.Controls.Add(this.comboBoxAX25Modulation);
            this.dropDownPanelAX25.Controls.Add(this.comboBoxAX25BaudRate);
            this.dropDownPanelAX25.Controls.Add(this.label4);
            this.dropDownPanelAX25.EnableHeaderMenu = true;
            this.dropDownPanelAX25.ExpandAnimationSpeed = SeeDeRControls.AnimationSpeed.Medium;
            this.dropDownPanelAX25.Expanded = true;
            this.dropDownPanelAX25.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dropDownPanelAX25.HeaderHeight = 20;
            this.dropDownPanelAX25.HeaderIconNormal = null;
            this.dropDownPanelAX25.HeaderIconOver = null;
            this.dropDownPanelAX25.HeaderText = "AX.25 Settings";
            this.dropDownPanelAX25.HomeLocation = new System.Drawing.Point(3, 492);
            this.dropDownPanelAX25.HotTrackStyle = SeeDeRControls.HotTrackStyle.None;
            this.dropDownPanelAX25.Location = new System.Drawing.Point(3, 752);
            this.dropDownPanelAX25.ManageControls = false;
            this.dropDownPanelAX25.Moveable = false;
            this.dropDownPanelAX25.Name = "dropDownPanelAX25";
            this.dropDownPanelAX25.RoundedCorners = true;
            this.dropDownPanelAX25.Size = new System.Drawing.Size(273, 134);
            this.dropDownPanelAX25.TabIndex = 5;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(27, 56);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(62, 13);
            this.label6.TabIndex = 4;
            this.label6.Text = "Modulation:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBoxAX25Modulation
            // 
            this.comboBoxAX25Modulation.DisplayMember = "BPSK";
            this.comboBoxAX25Modulation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAX25Modulation.FormattingEnabled = true;
            this.comboBoxAX25Modulation.Items.AddRange(new object[] {
            "2FSK",
            "BPSK"});
            this.comboBoxAX25Modulation.Location = new System.Drawing.Point(95, 53);
            this.comboBoxAX25Modulation.Name = "comboBoxAX25Modulation";
            this.comboBoxAX25Modulation.Size = new System.Drawing.Size(121, 21);
            this.comboBoxAX25Modulation.TabIndex = 3;
            this.comboBoxAX25Modulation.SelectedIndexChanged += new System.EventHandler(this.comboBoxAX25Modulation_SelectedIndexChanged);
            // 
            // comboBoxAX25BaudRate
            // 
            this.comboBoxAX25BaudRate.DisplayMember = "57600";
            this.comboBoxAX25BaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAX25BaudRate.FormattingEnabled = true;
            this.comboBoxAX25BaudRate.Items.AddRange(new object[] {
            "1200",
            "2400",
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.comboBoxAX25BaudRate.Location = new System.Drawing.Point(95, 26);
            this.comboBoxAX25BaudRate.Name = "comboBoxAX25BaudRate";
            this.comboBoxAX25BaudRate.Size = new System.Drawing.Size(121, 21);
            this.comboBoxAX25BaudRate.TabIndex = 1;
            this.comboBoxAX25BaudRate.SelectedIndexChanged += new System.EventHandler(this.comboBoxAX25BaudRate_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(28, 29);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Baud Rate:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // splitContainerVisualizers
            // 
            this.splitContainerVisualizers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerVisualizers.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerVisualizers.IsSplitterFixed = true;
            this.splitContainerVisualizers.Location = new System.Drawing.Point(0, 0);
            this.splitContainerVisualizers.Name = "splitContainerVisualizers";
            this.splitContainerVisualizers.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerVisualizers.Panel1
            // 
            this.splitContainerVisualizers.Panel1.Controls.Add(this.spectrumDisplay);
            // 
            // splitContainerVisualizers.Panel2
            // 
            this.splitContainerVisualizers.Panel2.Controls.Add(this.waterfallDisplay);
            this.splitContainerVisualizers.Size = new System.Drawing.Size(814, 629);
            this.splitContainerVisualizers.SplitterDistance = 213;
            this.splitContainerVisualizers.TabIndex = 0;
            // 
            // spectrumDisplay
            // 
            this.spectrumDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spectrumDisplay.Location = new System.Drawing.Point(0, 0);
            this.spectrumDisplay.Name = "spectrumDisplay";
            this.spectrumDisplay.Size = new System.Drawing.Size(814, 213);
            this.spectrumDisplay.TabIndex = 0;
            this.spectrumDisplay.Text = "spectrumDisplay1";
            // 
            // waterfallDisplay
            // 
            this.waterfallDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.waterfallDisplay.Location = new System.Drawing.Point(0, 0);
            this.waterfallDisplay.Name = "waterfallDisplay";
            this.waterfallDisplay.Size = new System.Drawing.Size(814, 412);
            this.waterfallDisplay.TabIndex = 0;
            this.waterfallDisplay.Text = "waterfallDisplay";
            // 
            // messageBox
            // 
            this.messageBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messageBox.Font = new System.Drawing.Font("Consolas", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.messageBox.Location = new System.Drawing.Point(0, 0);
            this.messageBox.Name = "messageBox";
            this.messageBox.ReadOnly = true;
            this.messageBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.messageBox.Size = new System.Drawing.Size(1119, 179);
            this.messageBox.TabIndex = 0;
            this.messageBox.Text = "";
            // 
            // trackBarAX25TrainingBits
            // 
            this.trackBarAX25TrainingBits.LargeChange = 64;
            this.trackBarAX25TrainingBits.Location = new System.Drawing.Point(95, 81);
            this.trackBarAX25TrainingBits.Maximum = 1024;
            this.trackBarAX25TrainingBits.Minimum = 8;
            this.trackBarAX25TrainingBits.Name = "trackBarAX25TrainingBits";
            this.trackBarAX25TrainingBits.Size = new System.Drawing.Size(162, 45);
            this.trackBarAX25TrainingBits.SmallChange = 8;
            this.trackBarAX25TrainingBits.TabIndex = 5;
            this.trackBarAX25TrainingBits.TickFrequency = 64;
            this.trackBarAX25TrainingBits.Value = 8;
            this.trackBarAX25TrainingBits.ValueChanged += new System.EventHandler(this.trackBarAX25TrainingBits_ValueChanged);
            // 
            // labelAX25TrainingBits
            // 
            this.labelAX25TrainingBits.AutoSize = true;
            this.labelAX25TrainingBits.Location = new System.Drawing.Point(9, 81);
            this.labelAX25TrainingBits.Name = "labelAX25TrainingBits";
            this.labelAX25TrainingBits.Size = new System.Drawing.Size(80, 26);
            this.labelAX25TrainingBits.TabIndex = 6;
            this.labelAX25TrainingBits.Text = "Training length:\r\n64 bits";
            this.labelAX25TrainingBits.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // SeeDeRForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1119, 812);
            this.Controls.Add(this.splitContainerMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SeeDeRForm";
            this.Text = "SeeDeR by Jordan Reed";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SeeDeRForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SeeDeRForm_FormClosed);
            this.Load += new System.EventHandler(this.SeeDeRForm_Load);
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.splitContainerUpper.Panel1.ResumeLayout(false);
            this.splitContainerUpper.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerUpper)).EndInit();
            this.splitContainerUpper.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.dropDownPanel1.ResumeLayout(false);
            this.dropDownPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownCenterFreq)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFreq)).EndInit();
            this.dropDownPanelAudioOut.ResumeLayout(false);
            this.dropDownPanelAudioOut.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarVolume)).EndInit();
            this.dropDownPanelDevice.ResumeLayout(false);
            this.dropDownPanelDevice.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarGain)).EndInit();
            this.dropDownPanelDemodulation.ResumeLayout(false);
            this.dropDownPanelDemodulation.PerformLayout();
            this.dropDownPanelBookmarks.ResumeLayout(false);
            this.dropDownPanelVisualization.ResumeLayout(false);
            this.dropDownPanelVisualization.PerformLayout();
            this.dropDownPanelDebug.ResumeLayout(false);
            this.dropDownPanelDebug.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarHistoryBufferSize)).EndInit();
            this.dropDownPanelAX25.ResumeLayout(false);
            this.dropDownPanelAX25.PerformLayout();
            this.splitContainerVisualizers.Panel1.ResumeLayout(false);
            this.splitContainerVisualizers.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerVisualizers)).EndInit();
            this.splitContainerVisualizers.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBarAX25TrainingBits)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Runs on a thread-pool thread every second, not on the UI thread.
        /// </summary>
        private void TimerCallback(Object state)
        {
            SDREngine.ComputeSubtitleText();
        }

        private unsafe void SeeDeRForm_Load(object sender, EventArgs e)
        {
            // The order matters: settings are loaded first because StartSDR and everything after
            // read them. The setters below write through SDREngine.g_sdr, so they must come after
            // StartSDR.
            m_settings = new SeeDeRSettings();
            SDREngine.StartSDR(this, spectrumDisplay, waterfallDisplay, m_iqFilename);
            m_bookmarkManager = new BookmarkManager(this, comboBoxBookmarks, m_settings.m_bookmarks);
            m_imageViewerForm = new ImageViewerForm();

            // Writes the designer default of 4 into g_sdr->historySize, because no ValueChanged
            // event fired for it.
            trackBarHistoryBufferSize_Scroll(this, EventArgs.Empty);
            // Each setting is applied twice. The call with this pushes it straight to the engine,
            // and the call with null moves the control. The first call is needed because a control
            // already holding the value raises no change event.
            setCenterFrequency(this, m_settings.m_centerFreq);
            setCenterFrequency(null, m_settings.m_centerFreq);
            setTuningFrequency(this, m_settings.m_tuningFreq);
            setTuningFrequency(null, m_settings.m_tuningFreq);
            setSampleRate(this, m_settings.m_sampleRate);
            setSampleRate(null, m_settings.m_sampleRate);
            setUseAGC(this, m_settings.m_useAGC);
            setUseAGC(null, m_settings.m_useAGC);
            // Setting Value in code does not raise Scroll, which only follows user input, so the
            // handler is called explicitly.
            trackBarGain.Value = m_settings.m_gain;
            trackBarGain_Scroll(this, EventArgs.Empty);
            trackBarVolume.Value = (int)m_settings.m_volume;
            // ValueChanged fires only on a real change; a saved volume of 10 equals the designer
            // default, so without this call it would never reach the engine.
            trackBarVolume_Scroll(this, EventArgs.Empty);
            comboBoxVisualizationQuality.SelectedItem = m_settings.m_visualizationQuality;
            // These select combo items by text, and their SelectedIndexChanged handlers then
            // update the decoder.
            setAX25BitRate(null, m_settings.m_ax25BaudRate);
            setAX25Modulation(null, m_settings.m_ax25Modulation);
            trackBarAX25TrainingBits.Value = (int)m_settings.m_ax25TrainingBits;
            trackBarAX25TrainingBits_ValueChanged(this, EventArgs.Empty);
            setDecodeMode(null, m_settings.m_decodeMode);

            // First tick after 1000 ms, then every 1000 ms.
            m_stateTimer = new System.Threading.Timer(TimerCallback, null, 1000, 1000);
        }

        private unsafe void setUseAGC(object source, bool useAGC)
        {
            // The user-driven path: saves the flag and sends it to the IO source. Any other source
            // only ticks the box, whose CheckedChanged handler comes back here with this.
            if (source == this)
            {
                m_settings.m_useAGC = useAGC;
                SDREngine.SetIOSourceUseAGC(&SDREngine.g_sdr->ioSource, m_settings.m_useAGC);
            }
            else
            {
                checkBoxUseAGC.Checked = useAGC;
            }
        }

        private unsafe void setSampleRate(object source, uint rate)
        {
            if (source == this)
            {
                m_settings.m_sampleRate = rate;
                SDREngine.SetIOSourceSampleRate(&SDREngine.g_sdr->ioSource, rate);
                spectrumDisplay.setSpectrumWidth(rate);
                waterfallDisplay.setSpectrumWidth(rate);
            }
            else
            {
                String rate_text;
                // Reverse of the table in comboBoxSampleRate_SelectedIndexChanged, and both must
                // match the combo's Items. A rate not listed, e.g. 1500000, selects "2.048 MS/s",
                // and the change handler then applies 2048000 Hz instead.
                switch (rate)
                {
                    case 3200000u:
                        rate_text = "3.2 MS/s";
                        break;
					case 3000000u:
						rate_text = "3.0 MS/s";
						break;
					case 2800000u:
						rate_text = "2.8 MS/s";
						break;
					case 2600000u:
						rate_text = "2.6 MS/s";
						break;
					case 2400000u:
						rate_text = "2.4 MS/s";
						break;
					case 2048000u:
                        rate_text = "2.048 MS/s";
                        break;
					case 1920000u:
						rate_text = "1.92 MS/s";
						break;
					case 1800000u:
						rate_text = "1.8 MS/s";
						break;
					case 1024000u:
                        rate_text = "1.024 MS/s";
                        break;
					case 1000000u:
						rate_text = "1.0 MS/s";
						break;
					case 250000u:
						rate_text = "250 kS/s";
						break;
					default:
						rate_text = "2.048 MS/s";
						break;
                }
                comboBoxSampleRate.SelectedItem = rate_text;
            }
        }

        private void numericUpDownFreq_ValueChanged(object sender, EventArgs e)
        {
            // NumericUpDown.Value is decimal; the designer sets no Minimum, so it stays at its
            // default of 0 and the conversion to uint never sees a negative value.
            setTuningFrequency(this, decimal.ToUInt32(numericUpDownFreq.Value));
        }

        private void numericUpDownCenterFreq_ValueChanged(object sender, EventArgs e)
        {
            setCenterFrequency(this, decimal.ToUInt32(numericUpDownCenterFreq.Value));
        }

        private void comboBoxSampleRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Turns the displayed label into Hz, e.g. "1.8 MS/s" gives 1800000; any text not
            // matched, including a null selection, falls back to 2048000.
            String str = comboBoxSampleRate.SelectedItem as String;
            uint sample_rate;
            if (str == "3.2 MS/s")
            {
                sample_rate = 3200000;
            }
			else if (str == "3.0 MS/s")
			{
				sample_rate = 3000000;
			}
			else if (str == "2.8 MS/s")
			{
				sample_rate = 2800000;
			}
			else if (str == "2.6 MS/s")
			{
				sample_rate = 2600000;
			}
			else if (str == "2.4 MS/s")
			{
				sample_rate = 2400000;
			}
			else if (str == "2.048 MS/s")
            {
                sample_rate = 2048000;
            }
			else if (str == "1.92 MS/s")
			{
				sample_rate = 1920000;
			}
			else if (str == "1.8 MS/s")
			{
				sample_rate = 1800000;
			}
			else if (str == "1.024 MS/s")
            {
                sample_rate = 1024000;
            }
			else if (str == "1.0 MS/s")
			{
				sample_rate = 1000000;
			}
			else if (str == "250 kS/s")
			{
				sample_rate = 250000;
			}
			else
            {
                sample_rate = 2048000;
            }

            setSampleRate(this, sample_rate);
        }

        public virtual unsafe void setCenterFrequency(object source, uint freq)
        {
            if (source == this)
            {
                m_settings.m_centerFreq = freq;
                // The center frequency drives the hardware source, while setTuningFrequency sets
                // the frequency chosen within the received band.
                SDREngine.SetIOSourceCenterFrequency(&SDREngine.g_sdr->ioSource, freq);
                spectrumDisplay.setCenterFrequency(freq);
                waterfallDisplay.setCenterFrequency(freq);
            }
            else
            {
                // Assigning Value raises ValueChanged only if it differs, which then re-enters
                // this method with this.
                numericUpDownCenterFreq.Value = freq;
            }
        }

		public virtual unsafe void setTuningFrequency(object source, uint freq)
		{
			if (source == this)
			{
				m_settings.m_tuningFreq = freq;
                SDREngine.SetSDRTuningFrequency(SDREngine.g_sdr, freq);
				spectrumDisplay.setTuningFrequency(freq);
				waterfallDisplay.setTuningFrequency(freq);
			}
			else
			{
				numericUpDownFreq.Value = freq;
			}
		}

        public EnumDecodeMode getDecodeMode()
        {
            // The first checked button wins, in the order NFM, WFM, AX.25, Paging; with none
            // checked the result is DECODE_NONE.
            if (radioButtonNFM.Checked)
            {
                return EnumDecodeMode.DECODE_NFM;
            }
			else if (radioButtonWFM.Checked)
			{
				return EnumDecodeMode.DECODE_WFM;
			}
			else if (radioButtonAX25.Checked)
			{
				return EnumDecodeMode.DECODE_AX25;
			}
			else if (radioButtonPaging.Checked)
			{
				return EnumDecodeMode.DECODE_POCSAG;
			}
			else
			{
				return EnumDecodeMode.DECODE_NONE;
			}
        }

        public virtual void setDecodeMode(object source, EnumDecodeMode decodeMode)
        {
            // Indexes by the enum's integer value, so the array order must match EnumDecodeMode
            // (None, WFM, NFM, AX25, POCSAG). A value outside 0 to 4 throws
            // IndexOutOfRangeException. The source is ignored: checking a button raises
            // radioButtonDemodulation_CheckedChanged, which updates settings and engine, but only
            // if the button was not already checked.
            RadioButton[] decodeModeButtons = { radioButtonNone, radioButtonWFM, radioButtonNFM, radioButtonAX25, radioButtonPaging };
            decodeModeButtons[(int)decodeMode].Checked = true;
        }

		private Label label6;
		private ComboBox comboBoxAX25Modulation;
        private ComboBox comboBoxAX25BaudRate;
        private RadioButton radioButtonAX25;
        /// <summary>
        /// Optional IQ file path taken from the command line; stays null when no argument is given.
        /// </summary>
        private String m_iqFilename;
		private DropDownPanel dropDownPanelAX25;

		public virtual void setAX25BitRate(object source, uint ax25BitRate)
		{
            // Items are stored as strings, so the number is converted with ToString to match, e.g.
            // 9600 selects "9600".
            comboBoxAX25BaudRate.SelectedItem = ax25BitRate.ToString();
		}

		public virtual void setAX25Modulation(object source, String ax25Modulation)
		{
			comboBoxAX25Modulation.SelectedItem = ax25Modulation;
		}

		private RadioButton radioButtonPaging;

        public unsafe void trackBarVolume_Scroll(object sender, EventArgs e)
        {
            m_settings.m_volume = (uint)trackBarVolume.Value;
            // Maps the 0 to 100 slider to a linear gain of 0.0 to 1.0, e.g. 10 gives 0.1f.
            SDREngine.g_sdr->volume = trackBarVolume.Value * 0.01f;

            labelVolumeText.Text = string.Format("Volume ({0}%):", trackBarVolume.Value);
        }

        public void SeeDeRForm_FormClosed(object sender, FormClosedEventArgs e)
        {

        }

        public unsafe void SeeDeRForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops further timer ticks before the engine is shut down.
            m_stateTimer.Dispose();
            SDREngine.ShutdownSDR(SDREngine.g_sdr);
        }

        public unsafe void radioButtonDemodulation_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radiobutton_sender = sender as RadioButton;
            // A group switch raises this event for both the button leaving and the button entering
            // the checked state; only the newly checked one acts.
            if (radiobutton_sender.Checked)
            {
				if (radiobutton_sender == radioButtonWFM)
				{
					m_settings.m_decodeMode = EnumDecodeMode.DECODE_WFM;
                    SDREngine.SetDecodeModeWFM(SDREngine.g_sdr);
				}
				else if (radiobutton_sender == radioButtonNFM)
				{
					m_settings.m_decodeMode = EnumDecodeMode.DECODE_NFM;
                    SDREngine.SetDecodeModeNFM(SDREngine.g_sdr);
				}
				else if (radiobutton_sender == radioButtonPaging)
				{
					m_settings.m_decodeMode = EnumDecodeMode.DECODE_POCSAG;
                    SDREngine.SetDecodeModePOCSAG(SDREngine.g_sdr);
				}
				else if (radiobutton_sender == radioButtonAX25)
				{
					m_settings.m_decodeMode = EnumDecodeMode.DECODE_AX25;
                    SDREngine.SetDecodeModeAX25(SDREngine.g_sdr);
				}
				else if (radiobutton_sender == radioButtonNone)
				{
					m_settings.m_decodeMode = EnumDecodeMode.DECODE_NONE;
                    SDREngine.SetDecodeModeNone(SDREngine.g_sdr);
				}
			}
        }

        public void buttonAddBookmark_Click(object sender, EventArgs e)
        {
            // Captures the frequencies, decode mode and AX.25 settings shown in the controls; the
            // non-modal BookmarkForm then works with the bookmark manager.
            Bookmark bookmark = new Bookmark();
            bookmark.tuningFrequency = decimal.ToUInt32(numericUpDownFreq.Value);
            bookmark.centerFrequency = decimal.ToUInt32(numericUpDownCenterFreq.Value);
            bookmark.decodeMode = getDecodeMode();
			bookmark.ax25BitRate = Convert.ToUInt32(comboBoxAX25BaudRate.SelectedItem);
			bookmark.ax25Modulation = comboBoxAX25Modulation.SelectedItem.ToString();
			BookmarkForm bookmarkForm = new BookmarkForm(m_bookmarkManager, bookmark);
            bookmarkForm.Show();
        }

        private void buttonRemoveBookmark_Click(object sender, EventArgs e)
        {
            m_bookmarkManager.RemoveCurrentBookmark();
        }

        unsafe private void comboBoxAX25BaudRate_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each AX.25 handler stores the wanted value in a *desired field and sets newsettings
            // to 1, marking a pending change instead of reconfiguring the decoder directly.
            m_settings.m_ax25BaudRate = Convert.ToUInt32(comboBoxAX25BaudRate.SelectedItem);
            AX25Decoder* ax25_decoder = &SDREngine.g_sdr->ax25Decoder;
            ax25_decoder->bauddesired = (int)m_settings.m_ax25BaudRate;
            ax25_decoder->newsettings = 1;
        }

        unsafe private void comboBoxAX25Modulation_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_settings.m_ax25Modulation = comboBoxAX25Modulation.SelectedItem.ToString();
            AX25Decoder* ax25_decoder = &SDREngine.g_sdr->ax25Decoder;
            // Only the exact text "BPSK" gives 1; "2FSK" and any other text give 0.
            ax25_decoder->modulationdesired = (m_settings.m_ax25Modulation == "BPSK") ? 1 : 0;
            ax25_decoder->newsettings = 1;
        }

        unsafe private void trackBarAX25TrainingBits_ValueChanged(object sender, EventArgs e)
        {
            m_settings.m_ax25TrainingBits = (uint)trackBarAX25TrainingBits.Value;
            // The slider runs from 8 to 1024 bits in steps of 8; the label shows the current count
            // on a second line.
            labelAX25TrainingBits.Text = string.Format("Training length:\r\n{0} bits", trackBarAX25TrainingBits.Value);
            AX25Decoder* ax25_decoder = &SDREngine.g_sdr->ax25Decoder;
            ax25_decoder->trainingbitsdesired = (int)m_settings.m_ax25TrainingBits;
            ax25_decoder->newsettings = 1;
        }

        unsafe private void trackBarHistoryBufferSize_Scroll(object sender, EventArgs e)
        {
            labelHistoryBufferSize.Text = string.Format("{0} MB", trackBarHistoryBufferSize.Value);
            // The slider value (4 to 100) goes to the engine unchanged; the label shows the same
            // number in MB.
            SDREngine.g_sdr->historySize = trackBarHistoryBufferSize.Value;
        }

        private void buttonSaveHistory_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "IQ capture (*.iq)|*.iq|All files (*.*)|*.*";
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // Runs only when the user confirms a file name; cancelling writes nothing.
                SDREngine.SaveHistory(dialog.FileName);
            }
        }

        private void checkBoxUseAGC_CheckedChanged(object sender, EventArgs e)
        {
            setUseAGC(this, checkBoxUseAGC.Checked);
        }

		unsafe private void trackBarGain_Scroll(object sender, EventArgs e)
        {
            m_settings.m_gain = trackBarGain.Value;
            // The slider value, from -1 to 42, is passed to the IO source unchanged.
            SDREngine.SetIOSourceGain(&SDREngine.g_sdr->ioSource, trackBarGain.Value);
		}

        private DropDownPanel dropDownPanelVisualization;
        private ComboBox comboBoxVisualizationQuality;
        private Label label5;

        unsafe private void comboBoxVisualizationQuality_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_settings.m_visualizationQuality = comboBoxVisualizationQuality.SelectedItem as string;

            // Maps the four labels to visualizationType 0 to 3; any other text, such as a null
            // selection, leaves the engine value as it was.
            if (m_settings.m_visualizationQuality == "Low")
            {
                SDREngine.g_sdr->visualizationType = 0;
            }
            else if (m_settings.m_visualizationQuality == "Medium")
            {
                SDREngine.g_sdr->visualizationType = 1;
            }
            else if (m_settings.m_visualizationQuality == "High")
            {
                SDREngine.g_sdr->visualizationType = 2;
            }
            else if (m_settings.m_visualizationQuality == "Very High")
            {
                SDREngine.g_sdr->visualizationType = 3;
            }
        }

        private ImageViewerForm m_imageViewerForm;
        public delegate void SetImageFileDelegate(String filename);

        public void DoSetImageFile(String filename)
        {
            // Must run on the UI thread, since it touches another form; SetImageFile ensures that.
            m_imageViewerForm.SetImageFile(filename);
        }

		public void SetImageFile(String filename)
		{
			// Always goes through BeginInvoke, even when called on the UI thread, so the call is
			// queued and runs later.
			SetImageFileDelegate de = new SetImageFileDelegate(DoSetImageFile);

            // okay to call begininvoke since nothing will depend on the return value
			this.BeginInvoke(de, new object[] {filename});
		}

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                        components.Dispose();

                    // The bookmark list is written into the settings before they are disposed, so
                    // it is stored with the rest of the saved values.
                    m_settings.m_bookmarks = m_bookmarkManager.getBookmarkString();

                    if (m_settings != null)
                        m_settings.Dispose();
                }
                finally
                {
                    // The finally block makes sure the base form is disposed even if disposing the
                    // components or settings throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private Label labelAX25TrainingBits;
        private TrackBar trackBarAX25TrainingBits;
    }
}
