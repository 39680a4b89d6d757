/*
 * Each block is mixed so the tuning offset lands at 0 Hz, then low-pass filtered and decimated.
 * For AX.25, the complex channel goes straight to AX25Receiver. Otherwise an FM discriminator
 * makes audio. NFM and POCSAG narrow the channel before the discriminator, while WFM filters the
 * audio after it. The audio then feeds the POCSAG decoders, or is scaled by the volume and played.
 * Filter buffers, mixer phase and the last sample carry between blocks, and the filters are fixed
 * by the mode and rate given to the constructor.
 */
using System;

namespace SeeDeR
{
    // The demodulator that the engine's worker runs on each block: the tuned channel is mixed to 0 Hz,
    // filtered and decimated, then made into WFM or NFM audio, POCSAG pages or AX.25 frames.
    class Demodulator
    {
        public EnumDecodeMode m_mode;
        public uint m_rate;
        double m_phase;
        /// <summary>
        /// m_channelRe/Im cut out the channel and decimate; m_narrowRe/Im narrow it further for NFM
        /// and POCSAG; m_audio filters WFM audio.
        /// </summary>
        Decimator m_channelRe, m_channelIm, m_narrowRe, m_narrowIm, m_audio;
        /// <summary>
        /// Previous channel sample for the FM discriminator, carried across blocks.
        /// </summary>
        float m_lastRe, m_lastIm;
        /// <summary>
        /// Turns the phase change per sample into audio, so a deviation of 75 kHz (WFM) or 5 kHz
        /// (NFM) gives 1.0.
        /// </summary>
        double m_fmScale;
        SoundCard m_soundCard;
        PocsagDecoder[] m_pocsagDecoders;
        AX25Receiver m_ax25Receiver;

        public Demodulator(EnumDecodeMode mode, uint rate, int ax25BaudRate, bool bpsk, int trainingBits,
            Action<string> log, Action<string> showImage)
        {
            m_mode = mode;
            m_rate = rate;
            if (mode == EnumDecodeMode.DECODE_NONE)
                return;
            if (mode == EnumDecodeMode.DECODE_AX25)
            {
                // Keeps at least 8 samples per bit. For example, 2 048 000 Hz at 1200 baud gives
                // 2048000 / 9600 = 213, so 9615 Hz, or about 8.01 samples per bit, with a cutoff
                // of one baud rate.
                int decimation = Math.Max(1, (int)(rate / (8 * ax25BaudRate)));
                m_channelRe = new Decimator(decimation, (double)ax25BaudRate / rate);
                m_channelIm = new Decimator(decimation, (double)ax25BaudRate / rate);
                m_ax25Receiver = new AX25Receiver((double)rate / decimation / ax25BaudRate, bpsk, trainingBits, log, showImage);
                return;
            }
            // For 2 048 000 Hz: wide = 8 and wideRate = 256 000 Hz; then narrow = Round(5.33) = 5,
            // so audioRate = 51 200 Hz.
            int wide = Math.Max(1, (int)Math.Round(rate / 256000.0));
            double wideRate = (double)rate / wide;
            int narrow = Math.Max(1, (int)Math.Round(wideRate / 48000));
            double audioRate = wideRate / narrow;
            m_channelRe = new Decimator(wide, 100000 / (double)rate);
            m_channelIm = new Decimator(wide, 100000 / (double)rate);
            if (mode == EnumDecodeMode.DECODE_WFM)
            {
                // WFM runs the discriminator on the wide channel and filters the audio to 15 kHz
                // afterwards.
                m_audio = new Decimator(narrow, 15000 / wideRate);
                m_fmScale = wideRate / (2 * Math.PI * 75000);
            }
            else
            {
                // NFM and POCSAG narrow the channel to 8 kHz before the discriminator.
                m_narrowRe = new Decimator(narrow, 8000 / wideRate);
                m_narrowIm = new Decimator(narrow, 8000 / wideRate);
                m_fmScale = audioRate / (2 * Math.PI * 5000);
            }
            if (mode == EnumDecodeMode.DECODE_POCSAG)
            {
                // One decoder per baud rate, each fed the same audio; POCSAG gets no sound card.
                m_pocsagDecoders = new PocsagDecoder[] { new PocsagDecoder(512, audioRate, log),
                    new PocsagDecoder(1200, audioRate, log), new PocsagDecoder(2400, audioRate, log) };
            }
            else
            {
                m_soundCard = new SoundCard((int)Math.Round(audioRate));
            }
        }

        // offset: the tuning frequency less the center frequency, in Hz.
        public void process(float[] re, float[] im, double offset, float volume)
        {
            if (m_mode == EnumDecodeMode.DECODE_NONE)
                return;
            int count = re.Length;
            // Radians per sample; the sign is negative so that a signal at +offset moves to 0 Hz.
            double step = -2 * Math.PI * offset / m_rate;
            // The oscillator advances by a fixed rotation per sample instead of calling Cos and
            // Sin each time. It restarts from m_phase every block, so rounding drift stays within
            // one block.
            double c = Math.Cos(m_phase), s = Math.Sin(m_phase), stepC = Math.Cos(step), stepS = Math.Sin(step);
            float[] mixedRe = new float[count], mixedIm = new float[count];
            for (int k = 0; k < count; k++)
            {
                mixedRe[k] = (float)(re[k] * c - im[k] * s);
                mixedIm[k] = (float)(re[k] * s + im[k] * c);
                double next = c * stepC - s * stepS;
                s = c * stepS + s * stepC;
                c = next;
            }
            // Phase for the next block; the % keeps it within ±2π.
            m_phase = (m_phase + step * count) % (2 * Math.PI);
            float[] channelRe = m_channelRe.process(mixedRe), channelIm = m_channelIm.process(mixedIm);
            if (m_ax25Receiver != null)
            {
                m_ax25Receiver.process(channelRe, channelIm);
                return;
            }
            if (m_narrowRe != null)
            {
                channelRe = m_narrowRe.process(channelRe);
                channelIm = m_narrowIm.process(channelIm);
            }
            float[] audio = new float[channelRe.Length];
            for (int k = 0; k < audio.Length; k++)
            {
                // Angle of the current sample times the conjugate of the last one: the phase
                // change per sample, within ±π, then scaled.
                audio[k] = (float)(m_fmScale * Math.Atan2(channelIm[k] * m_lastRe - channelRe[k] * m_lastIm,
                    channelRe[k] * m_lastRe + channelIm[k] * m_lastIm));
                m_lastRe = channelRe[k];
                m_lastIm = channelIm[k];
            }
            // WFM only: filters the audio and decimates it to audioRate.
            if (m_audio != null)
                audio = m_audio.process(audio);
            if (m_pocsagDecoders != null)
            {
                foreach (PocsagDecoder decoder in m_pocsagDecoders)
                    decoder.process(audio);
                return;
            }
            for (int k = 0; k < audio.Length; k++)
                audio[k] *= volume;
            m_soundCard.play(audio);
        }

        public void close()
        {
            // Only WFM and NFM create a sound card.
            if (m_soundCard != null)
                m_soundCard.close();
        }
    }

    // Low-pass FIR filter (windowed sinc, unity gain at 0 Hz) that keeps every decimation-th output.
    class Decimator
    {
        float[] m_taps;
        /// <summary>
        /// m_buffer holds input that later outputs still need; the first m_buffered samples are
        /// carried into the next call.
        /// </summary>
        float[] m_buffer = new float[0];
        int m_buffered;
        int m_decimation;

        // cutoff: in cycles per input sample.
        public Decimator(int decimation, double cutoff)
        {
            m_decimation = decimation;
            // An odd length gives a middle tap to centre on; for example, decimation 8 gives 129
            // taps.
            m_taps = new float[16 * decimation + 1];
            double sum = 0;
            for (int k = 0; k < m_taps.Length; k++)
            {
                // t is the offset from the middle tap; at t = 0 the sinc's limit, 2·cutoff, is
                // used.
                double t = k - (m_taps.Length - 1) / 2.0;
                double sinc = t == 0 ? 2 * cutoff : Math.Sin(2 * Math.PI * cutoff * t) / (Math.PI * t);
                // Hamming window across the taps.
                m_taps[k] = (float)(sinc * (0.54 - 0.46 * Math.Cos(2 * Math.PI * k / (m_taps.Length - 1))));
                sum += m_taps[k];
            }
            // Dividing by the sum gives a gain of exactly 1 at 0 Hz.
            for (int k = 0; k < m_taps.Length; k++)
                m_taps[k] /= (float)sum;
        }

        public float[] process(float[] input)
        {
            int total = m_buffered + input.Length;
            if (m_buffer.Length < total)
                Array.Resize(ref m_buffer, total);
            Array.Copy(input, 0, m_buffer, m_buffered, input.Length);
            // Counts outputs whose taps all have input. For example, with 129 taps, decimation 8
            // and 1000 samples: (1000 - 129) / 8 + 1 = 109 outputs. With fewer samples than taps
            // there are none.
            int count = total < m_taps.Length ? 0 : (total - m_taps.Length) / m_decimation + 1;
            float[] output = new float[count];
            for (int n = 0; n < count; n++)
            {
                int start = n * m_decimation;
                float sum = 0;
                for (int k = 0; k < m_taps.Length; k++)
                    sum += m_taps[k] * m_buffer[start + k];
                output[n] = sum;
            }
            // Keeps the input from where the next output starts; in the example, 1000 - 109·8 =
            // 128 samples.
            m_buffered = total - count * m_decimation;
            Array.Copy(m_buffer, count * m_decimation, m_buffer, 0, m_buffered);
            return output;
        }
    }

    // Recovers bits from a two-level signal: the signal is summed over each bit, and a level change pulls the
    // bit clock toward the bit's edge, so that the clock settles in about trainingBits bits.
    class BitSlicer
    {
        /// <summary>
        /// m_phase is the position within the current bit, from 0 to 1; m_step is its advance per
        /// sample; m_gain is the share of the timing error corrected at each level change.
        /// </summary>
        double m_phase, m_step, m_gain;
        float m_sum, m_last;

        public BitSlicer(double samplesPerBit, int trainingBits)
        {
            m_step = 1 / samplesPerBit;
            // For example, 8 training bits give 0.25; the gain is capped at 0.5.
            m_gain = Math.Min(0.5, 2.0 / trainingBits);
        }

        // True when a bit ends; bit is then its level.
        public bool next(float sample, out bool bit)
        {
            // A sign change marks a bit edge, and the phase is pulled toward the nearer bit
            // boundary. With gain 0.25, 0.2 becomes 0.15 and 0.9 becomes 0.925.
            if ((sample > 0) != (m_last > 0))
                m_phase -= m_gain * (m_phase < 0.5 ? m_phase : m_phase - 1);
            m_last = sample;
            m_sum += sample;
            m_phase += m_step;
            // The bit is the sign of the sum over the whole bit, so single noisy samples count for
            // less.
            bit = m_sum > 0;
            if (m_phase < 1)
                return false;
            m_phase -= 1;
            m_sum = 0;
            return true;
        }
    }
}
