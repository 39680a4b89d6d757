/*
 * Drives the whole program through its window. Each test writes settings, builds a synthetic
 * capture with Capture and opens SeeDeRForm on it through a private field. It then pumps the
 * message loop until expected text shows in the message box or the title. Private controls and
 * fields are reached by reflection, so the tests depend on their names. Results are read from the
 * messages, the spectrum display, the saved history, SeeDeR.wav or the JPEG the viewer writes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SeeDeRControls;
using Xunit;

namespace SeeDeR.Tests
{
    // Each test starts the program's window on a capture, with its settings as a user left them.
    public class ReceiverTests
    {
        /// <summary>
        /// Reaches private and static members as well as public ones.
        /// </summary>
        const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static SeeDeRForm start(string capture, Action<SeeDeRSettings> configure)
        {
            // Removing the key first means a test sees only what its configure sets; false keeps a
            // missing key from throwing.
            Registry.CurrentUser.DeleteSubKeyTree("Software\\SeeDeR", false);
            SeeDeRSettings settings = new SeeDeRSettings();
            configure(settings);
            settings.Dispose();
            return show(capture);
        }

        static SeeDeRForm show(string capture)
        {
            SeeDeRForm form = new SeeDeRForm();
            // The file name is set before Show, since the form uses it once shown; null leads to
            // the device search instead.
            typeof(SeeDeRForm).GetField("m_iqFilename", ANY).SetValue(form, capture);
            form.Show();
            return form;
        }

        static T field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, ANY).GetValue(owner);
        }

        static void waitFor(Func<bool> condition, double seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // DoEvents keeps the form's message loop running while the test thread waits; running
            // out of time fails the assertion.
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        static string messages(SeeDeRForm form)
        {
            return field<RichTextBox>(form, "messageBox").Text;
        }

        static string runToEnd(string capture, Action<SeeDeRSettings> configure)
        {
            SeeDeRForm form = start(capture, configure);
            // The engine logs this line when the capture runs out, so every decoded message is
            // already in the box.
            waitFor(() => messages(form).Contains("End of the capture file"), 30);
            string text = messages(form);
            form.Close();
            return text;
        }

        [Fact]
        public void SpectrumTitleAndHistoryFollowTheCapture()
        {
            File.Delete("SeeDeR.wav");
            // 2.5 s at 2.048 MS/s is 10,240,000 bytes, more than the 4 MiB of history checked
            // below.
            string capture = new Capture(2048000, 2.5).fm(200000, t => 0).fm(-400000, t => 0).write("carriers-200k-and-400k.iq");
            SeeDeRForm form = start(capture, s => { s.m_centerFreq = 100000000; s.m_tuningFreq = 100200000; s.m_visualizationQuality = "Very High"; });
            waitFor(() => form.Text.Contains("MS/s"), 5);
            Assert.Contains("carriers-200k-and-400k.iq", form.Text);
            // The title ends with the rate followed by MS/s, so the second word from the end is
            // the number; pacing keeps it near 2.048.
            double rate = double.Parse(form.Text.Split(' ').Reverse().Skip(1).First());
            Assert.InRange(rate, 1.8, 2.3);
            SpectrumDisplay spectrum = field<SpectrumDisplay>(form, "spectrumDisplay");
            float[] power = field<float[]>(spectrum, "m_power");
            Assert.Equal(4096, power.Length);
            // With 4096 bins of 500 Hz, the +200 kHz carrier is 400 bins above centre index 2048
            // and the -400 kHz carrier is 800 bins below it.
            Assert.Equal(2048 + 400, Array.IndexOf(power, power.Skip(2048).Max()));
            Assert.Equal(2048 - 800, Array.IndexOf(power, power.Take(2048).Max()));
            Assert.Equal(100200000u, field<uint>(spectrum, "m_tuningFrequency"));

            waitFor(() => messages(form).Contains("End of the capture file"), 10);
            string history = Path.GetFullPath("history.iq");
            // SDREngine is declared outside any namespace, so it is found by its bare name.
            typeof(SeeDeRForm).Assembly.GetType("SDREngine").GetMethod("SaveHistory", ANY).Invoke(null, new object[] { history });
            form.Close();
            byte[] read = File.ReadAllBytes(capture), saved = File.ReadAllBytes(history);
            // The saved history must equal the last 4 MiB of the capture, oldest byte first.
            Assert.Equal(read.Skip(read.Length - (4 << 20)), saved);
            // SeeDeR.wav was deleted at the start, so its absence shows that this run wrote no
            // audio.
            Assert.False(File.Exists("SeeDeR.wav"));
        }

        static float[] audio(string capture, EnumDecodeMode mode, uint tuning, uint volume)
        {
            runToEnd(capture, s => { s.m_centerFreq = 100000000; s.m_tuningFreq = tuning; s.m_decodeMode = mode; s.m_volume = volume; });
            byte[] wav = File.ReadAllBytes("SeeDeR.wav");
            // Offset 24 of the WAV header holds the sample rate, 51,200 Hz.
            Assert.Equal(51200, BitConverter.ToInt32(wav, 24));
            // The 44-byte header is skipped, and so are the first 5120 samples (0.1 s), leaving
            // out the demodulator's settling.
            float[] samples = new float[(wav.Length - 44) / 2 - 5120];
            for (int k = 0; k < samples.Length; k++)
                samples[k] = BitConverter.ToInt16(wav, 44 + 2 * (k + 5120)) / 32767f;
            return samples;
        }

        static void assertTone(float[] samples, double frequency, double amplitude)
        {
            int crossings = 0;
            for (int k = 1; k < samples.Length; k++)
                crossings += samples[k - 1] < 0 && samples[k] >= 0 ? 1 : 0;
            Assert.InRange(crossings * 51200.0 / samples.Length, frequency * 0.97, frequency * 1.03);
            // For a sine, the RMS times √2 is the peak amplitude.
            Assert.InRange(Math.Sqrt(samples.Average(x => x * x) * 2), amplitude * 0.9, amplitude * 1.1);
        }

        [Fact]
        public void WfmAndNfmPlayTheTunedChannelScaledByVolume()
        {
            // A 1 kHz tone at 37.5 kHz deviation lies 300 kHz above the centre and a 600 Hz tone
            // at 2.5 kHz deviation 200 kHz below; each run tunes to one of them.
            string capture = new Capture(2048000, 1.2).fm(300000, t => 37500 * Math.Sin(2 * Math.PI * 1000 * t))
                .fm(-200000, t => 2500 * Math.Sin(2 * Math.PI * 600 * t)).write("tones.iq");
            // The expected amplitudes, 0.05 and 0.25, rise fivefold with the fivefold volume.
            assertTone(audio(capture, EnumDecodeMode.DECODE_WFM, 100300000, 10), 1000, 0.05);
            assertTone(audio(capture, EnumDecodeMode.DECODE_NFM, 99800000, 50), 600, 0.25);
        }

        [Fact]
        public void PagingDecodesPocsagAtEachRateAndPolarity()
        {
            bool[] alpha = Capture.pocsag(1234567, 3, "HELLO WORLD"), numeric = Capture.pocsag(42, 0, "0123");
            // a message codeword heard before any address, as when sync comes mid-message, belongs to no page
            Array.Copy(Capture.pocsag(0, 0, "99999"), 576 + 64, numeric, 576 + 32 + 3 * 32, 32);
            // The alpha page goes at 1200 baud from 0.2 s. The numeric page goes at 512 baud from
            // 1.8 s with the opposite sign of deviation, which exercises inverted polarity.
            string capture = new Capture(1024000, 5.3).fm(100000, t => 4500 * (Capture.level(alpha, (t - 0.2) * 1200)
                - Capture.level(numeric, (t - 1.8) * 512))).write("pages.iq");
            string text = runToEnd(capture, s => { s.m_sampleRate = 1024000; s.m_centerFreq = 100000000; s.m_tuningFreq = 100100000; s.m_decodeMode = EnumDecodeMode.DECODE_POCSAG; });
            Assert.Contains("POCSAG1200: Address: 1234567 Function: 3 Alpha: HELLO WORLD\n", text);
            Assert.Contains("POCSAG512: Address: 42 Function: 0 Numeric: 0123\n", text);
            // Each log line names its decoder's baud rate; nothing was sent at 2400, so no line
            // may carry it.
            Assert.DoesNotContain("POCSAG2400", text);
        }

        static byte[] text(string s)
        {
            return s.Select(c => (byte)c).ToArray();
        }

        [Fact]
        public void AX25DecodesGoodFramesAtTheChosenRateAndModulation()
        {
            byte[] broken = Capture.ax25Frame("N0CALL-1", "APRS", null, text("broken"));
            // Flipping one bit of the last FCS byte makes this frame fail its check; "End" right
            // after "second" shows it was not reported.
            broken[broken.Length - 1] ^= 1;
            bool[] early = Capture.hdlc(Capture.ax25Frame("N0CALL-1", "APRS", null, text("early"))), frames = Capture.hdlc(
                Capture.ax25Frame("N0CALL-1", "APRS", "WIDE1-1", text("hello")), Capture.ax25Frame("N0CALL-1", "APRS", null, text("second")), broken);
            // The FSK signal deviates ±600 Hz with the NRZI levels at 1200 baud: one frame at 0.1
            // s, then three from 1.5 s.
            string fsk = new Capture(2048000, 2.5).fm(50000, t => 600 * (Capture.level(early, (t - 0.1) * 1200) + Capture.level(frames, (t - 1.5) * 1200))).write("ax25-fsk.iq");
            SeeDeRForm form = start(fsk, s => { s.m_centerFreq = 100000000; s.m_tuningFreq = 100050000; s.m_decodeMode = EnumDecodeMode.DECODE_AX25; s.m_ax25BaudRate = 9600; s.m_ax25Modulation = "2FSK"; });
            waitFor(() => form.Text.Contains("MS/s"), 5);
            // The test expects the early frame to go undecoded at the 9600 setting, and the frames
            // at 1.5 s to decode after this switch to 1200.
            field<ComboBox>(form, "comboBoxAX25BaudRate").SelectedItem = "1200";
            waitFor(() => messages(form).Contains("End of the capture file"), 10);
            string decoded = messages(form);
            form.Close();
            Assert.Contains("N0CALL-1>APRS,WIDE1-1: hello\nN0CALL-1>APRS: second\nEnd", decoded);
            Assert.DoesNotContain("early", decoded);

            // The same frames as BPSK at 9600 baud, starting at 0.05 s.
            string bpsk = new Capture(2048000, 0.3).bpsk(50000, 9600, frames, 0.05).write("ax25-bpsk.iq");
            decoded = runToEnd(bpsk, s => { s.m_tuningFreq = 50000; s.m_decodeMode = EnumDecodeMode.DECODE_AX25; s.m_ax25BaudRate = 9600; });
            Assert.Contains("N0CALL-1>APRS,WIDE1-1: hello\nN0CALL-1>APRS: second\nEnd", decoded);
        }

        [Fact]
        public void AX25FramesCarryAnImageToTheViewer()
        {
            MemoryStream jpeg = new MemoryStream();
            using (Bitmap bitmap = new Bitmap(64, 48))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.FillEllipse(Brushes.Orange, 4, 4, 56, 40);
                bitmap.Save(jpeg, ImageFormat.Jpeg);
            }
            byte[] image = jpeg.ToArray();
            // The JPEG is cut into 200-byte information fields, giving (length + 199) / 200 frames
            // with a shorter last frame.
            byte[][] frames = Enumerable.Range(0, (image.Length + 199) / 200).Select(n =>
                Capture.ax25Frame("N0CALL", "IMAGE", null, image.Skip(200 * n).Take(200).ToArray())).ToArray();
            bool[] levels = Capture.hdlc(frames);
            // FSK at 57,600 baud with ±28,800 Hz deviation.
            string capture = new Capture(2048000, 0.5).fm(50000, t => 28800 * Capture.level(levels, (t - 0.05) * 57600)).write("ax25-image.iq");
            // Old images are removed so Single below finds only the one this run writes.
            foreach (string old in Directory.GetFiles(".", "SeeDeR-*.jpg"))
                File.Delete(old);
            SeeDeRForm form = start(capture, s => { s.m_tuningFreq = 50000; s.m_decodeMode = EnumDecodeMode.DECODE_AX25; s.m_ax25Modulation = "2FSK"; });
            Form viewer = field<Form>(form, "m_imageViewerForm");
            waitFor(() => viewer.Visible, 10);
            // The written file must hold exactly the JPEG's bytes.
            Assert.Equal(image, File.ReadAllBytes(Directory.GetFiles(".", "SeeDeR-*.jpg").Single()));
            form.Close();
        }

        [Fact]
        public void SettingsBookmarksAndPanelsComeBackAtTheNextStart()
        {
            // none.iq does not exist, so opening it fails and the error, which includes the name,
            // goes to the message box.
            SeeDeRForm form = start("none.iq", s => { });
            Assert.Contains("none.iq", messages(form));
            field<TrackBar>(form, "trackBarVolume").Value = 30;
            field<ComboBox>(form, "comboBoxSampleRate").SelectedItem = "1.024 MS/s";
            field<CheckBox>(form, "checkBoxUseAGC").Checked = false;
            field<RadioButton>(form, "radioButtonNFM").Checked = true;
            field<TrackBar>(form, "trackBarAX25TrainingBits").Value = 128;
            // The first bookmark is saved while NFM is selected and the second after switching to
            // WFM.
            addBookmark(form, 145000000, 145800000, "9600", "2FSK", "ISS, downlink");
            field<RadioButton>(form, "radioButtonWFM").Checked = true;
            addBookmark(form, 100000000, 100300000, "1200", "BPSK", "Broadcast");
            ComboBox bookmarks = field<ComboBox>(form, "comboBoxBookmarks");
            bookmarks.SelectedIndex = 0;
            Assert.Equal(145800000m, field<NumericUpDown>(form, "numericUpDownFreq").Value);
            Assert.Equal("2FSK", field<ComboBox>(form, "comboBoxAX25Modulation").SelectedItem);
            Assert.True(field<RadioButton>(form, "radioButtonNFM").Checked);
            // With nothing selected, Remove must leave both bookmarks in place.
            bookmarks.SelectedIndex = -1;
            field<Button>(form, "buttonRemoveBookmark").PerformClick();
            Assert.Equal(2, bookmarks.Items.Count);
            bookmarks.SelectedIndex = 1;
            field<Button>(form, "buttonRemoveBookmark").PerformClick();
            Assert.Equal("ISS, downlink", bookmarks.Items.Cast<object>().Single().ToString());

            DropDownPanel panel = field<DropDownPanel>(form, "dropDownPanel1");
            Control below = field<Control>(form, "dropDownPanelAudioOut");
            int height = panel.Height, belowTop = below.Top;
            MethodInfo mouseUp = typeof(DropDownPanel).GetMethod("OnMouseUp", ANY);
            // A left-button release at y = 5 lies inside the 20-pixel header and toggles the
            // panel. The test then waits for the animation to reach the header height and for the
            // panel below to move up.
            mouseUp.Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 50, 5, 0) });
            waitFor(() => panel.Height == 20 && below.Top < belowTop, 5);
            mouseUp.Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 50, 5, 0) });
            waitFor(() => panel.Height == height && below.Top == belowTop, 5);
            form.Close();

            // The second start has no capture, so the device search runs, and every value changed
            // above must come back from the saved settings.
            form = show(null);
            Assert.Contains("No RTL-SDR device was found", messages(form));
            Assert.Equal(30, field<TrackBar>(form, "trackBarVolume").Value);
            Assert.Equal("1.024 MS/s", field<ComboBox>(form, "comboBoxSampleRate").SelectedItem);
            Assert.False(field<CheckBox>(form, "checkBoxUseAGC").Checked);
            Assert.True(field<RadioButton>(form, "radioButtonWFM").Checked);
            Assert.Equal("Training length:\r\n128 bits", field<Label>(form, "labelAX25TrainingBits").Text);
            field<ComboBox>(form, "comboBoxBookmarks").SelectedIndex = 0;
            Assert.Equal(145000000m, field<NumericUpDown>(form, "numericUpDownCenterFreq").Value);
            Assert.Equal("9600", field<ComboBox>(form, "comboBoxAX25BaudRate").SelectedItem);
            form.Close();
        }

        static void addBookmark(SeeDeRForm form, uint center, uint tuning, string baudRate, string modulation, string name)
        {
            field<NumericUpDown>(form, "numericUpDownCenterFreq").Value = center;
            field<NumericUpDown>(form, "numericUpDownFreq").Value = tuning;
            field<ComboBox>(form, "comboBoxAX25BaudRate").SelectedItem = baudRate;
            field<ComboBox>(form, "comboBoxAX25Modulation").SelectedItem = modulation;
            field<Button>(form, "buttonAddBookmark").PerformClick();
            // The Add button opens a single BookmarkForm; its one text box takes the name and OK
            // saves it.
            BookmarkForm bookmarkForm = Application.OpenForms.OfType<BookmarkForm>().Single();
            bookmarkForm.Controls.OfType<TextBox>().Single().Text = name;
            bookmarkForm.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
        }
    }
}
