/*
 * SpectrumControl keeps the axis settings and the latest spectrum, and paints the frequency grid
 * and tuning marker. SpectrumDisplay draws the spectrum as a line over them. WaterfallDisplay adds
 * each spectrum as the top row of a bitmap that scrolls down, drawn beneath them. Spectra arrive
 * on another thread through setSpectrum and are marshalled to the UI thread with BeginInvoke, so
 * addSpectrum and painting run on the same thread.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace SeeDeRControls
{
    // What the spectrum and the waterfall share: the frequency axis (center +/- width/2, in MHz), the marker at
    // the tuning frequency, and the spectra (power in dB per bin, 0 Hz in the middle) that the engine hands over.
    public abstract class SpectrumControl : Control
    {
        /// <summary>
        /// dB range mapped to the full height, -100 at the bottom and 0 at the top; values outside
        /// it are clamped.
        /// </summary>
        protected const float MIN_DB = -100, MAX_DB = 0;
        protected const int AXIS_HEIGHT = 16;
        protected uint m_spectrumWidth = 2048000;
        protected uint m_centerFrequency;
        protected uint m_tuningFrequency;
        protected float[] m_power;

        protected SpectrumControl()
        {
            DoubleBuffered = true;
            BackColor = Color.Black;
        }

        public void setSpectrumWidth(uint hz) { m_spectrumWidth = hz; Invalidate(); }
        public void setCenterFrequency(uint hz) { m_centerFrequency = hz; Invalidate(); }
        public void setTuningFrequency(uint hz) { m_tuningFrequency = hz; Invalidate(); }

        // Called by the engine's worker thread.
        public void setSpectrum(float[] power)
        {
            // BeginInvoke needs a window handle, so spectra that arrive before the control has one
            // are dropped.
            if (IsHandleCreated)
                BeginInvoke(new Action<float[]>(addSpectrum), power);
        }

        protected virtual void addSpectrum(float[] power)
        {
            m_power = power;
            Invalidate();
        }

        protected float xOf(double frequency)
        {
            // The centre maps to the middle of the control and centre ± width/2 to its edges; for
            // example, 1 024 000 Hz above centre with a width of 2 048 000 Hz is x = Width.
            return (float)((frequency - m_centerFrequency) / m_spectrumWidth + 0.5) * Width;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int top = Height - AXIS_HEIGHT;
            // Nine lines in eighths of the width, labelled in MHz to three decimals; each label is
            // shifted to stay inside the control.
            for (int k = 0; k <= 8; k++)
            {
                double frequency = m_centerFrequency + m_spectrumWidth * (k - 4) / 8.0;
                float x = xOf(frequency);
                g.DrawLine(Pens.DimGray, x, 0, x, top);
                string label = (frequency / 1e6).ToString("0.000");
                float labelWidth = g.MeasureString(label, Font).Width;
                g.DrawString(label, Font, Brushes.White, Math.Max(0, Math.Min(Width - labelWidth, x - labelWidth / 2)), top + 1);
            }
            float marker = xOf(m_tuningFrequency);
            g.DrawLine(Pens.Red, marker, 0, marker, top);
        }
    }

    public class SpectrumDisplay : SpectrumControl
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // A local copy, so the array checked for null is the one drawn.
            float[] power = m_power;
            if (power == null)
                return;
            int height = Height - AXIS_HEIGHT;
            PointF[] trace = new PointF[power.Length];
            for (int k = 0; k < power.Length; k++)
            {
                float level = Math.Max(0, Math.Min(1, (power[k] - MIN_DB) / (MAX_DB - MIN_DB)));
                // Bins are spread evenly across the width; -100 dB lies on the axis line and 0 dB
                // at the top.
                trace[k] = new PointF((float)k * Width / power.Length, height * (1 - level));
            }
            e.Graphics.DrawLines(Pens.Lime, trace);
        }
    }

    public class WaterfallDisplay : SpectrumControl
    {
        Bitmap m_waterfall;

        // One coloured line per spectrum, newest on top.
        protected override void addSpectrum(float[] power)
        {
            // Each spectrum builds a bitmap at the current size with the old one drawn one pixel
            // lower. After a resize, old rows are cropped, or the new area stays black.
            int width = Math.Max(1, Width), height = Math.Max(1, Height - AXIS_HEIGHT);
            Bitmap waterfall = new Bitmap(width, height, PixelFormat.Format32bppRgb);
            using (Graphics g = Graphics.FromImage(waterfall))
            {
                if (m_waterfall != null)
                    g.DrawImageUnscaled(m_waterfall, 0, 1);
            }
            for (int x = 0; x < width; x++)
            {
                // Each column takes the bin at its proportional position, without averaging.
                float level = Math.Max(0, Math.Min(1, (power[x * power.Length / width] - MIN_DB) / (MAX_DB - MIN_DB)));
                // Colours run from blue at -100 dB, through pink at -50 dB, to yellow at 0 dB.
                waterfall.SetPixel(x, 0, Color.FromArgb((int)(255 * Math.Min(1, 2 * level)),
                    (int)(255 * Math.Max(0, 2 * level - 1)), (int)(255 * (1 - level))));
            }
            // The old bitmap is disposed only after the new one is complete.
            if (m_waterfall != null)
                m_waterfall.Dispose();
            m_waterfall = waterfall;
            base.addSpectrum(power);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The waterfall is drawn first, so the grid and marker appear over it.
            if (m_waterfall != null)
                e.Graphics.DrawImageUnscaled(m_waterfall, 0, 0);
            base.OnPaint(e);
        }
    }
}
