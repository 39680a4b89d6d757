/*
 * Turns channel samples into logged AX.25 frames and saved images. process makes one soft value
 * per sample and feeds it to a BitSlicer. Each recovered bit goes to hdlc, which packs bytes into
 * m_frame between flags. At a closing flag, frame checks the FCS, parses the addresses and logs
 * the frame, then passes the info field to image. image gathers info fields from a JPEG start
 * marker up to an end marker. All state persists between process calls, so blocks must arrive in
 * order and without gaps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SeeDeR
{
    // AX.25 frames from the tuned channel, 2FSK (the frequency's side of the carrier) or BPSK (the phase, after
    // a Costas loop): bit clock, NRZI, HDLC flags 0x7E, bit stuffing and the FCS (CRC-16/X.25). Each good frame
    // is logged as SRC>DST,DIGI: info; a JPEG carried in the info fields of consecutive frames is saved.
    class AX25Receiver
    {
        bool m_bpsk;
        BitSlicer m_slicer;
        Action<string> m_log, m_showImage;
        /// <summary>
        /// Previous sample for the 2FSK discriminator; it carries across blocks, so the first
        /// sample of a block is compared with the last one of the block before.
        /// </summary>
        float m_lastRe, m_lastIm;
        /// <summary>
        /// Costas loop state in radians: m_phase is the local oscillator phase, and m_frequency is
        /// its per-sample increment, which the loop adjusts.
        /// </summary>
        double m_phase, m_frequency;
        /// <summary>
        /// Level of the previous bit, for undoing NRZI: an unchanged level decodes as 1 and a
        /// change as 0.
        /// </summary>
        bool m_lastLevel;
        /// <summary>
        /// m_flag holds the last eight bits received and m_ones the current run of 1 bits. m_byte
        /// is filled from the top, so the first bit received ends up least significant, and
        /// m_bitCount counts the bits in it.
        /// </summary>
        int m_flag, m_ones, m_bitCount, m_byte;
        bool m_inFrame;
        List<byte> m_frame = new List<byte>();
        /// <summary>
        /// JPEG bytes collected so far; null while no image is in progress.
        /// </summary>
        List<byte> m_image;

        public AX25Receiver(double samplesPerBit, bool bpsk, int trainingBits, Action<string> log, Action<string> showImage)
        {
            m_bpsk = bpsk;
            m_slicer = new BitSlicer(samplesPerBit, trainingBits);
            m_log = log;
            m_showImage = showImage;
        }

        public void process(float[] re, float[] im)
        {
            bool level;
            for (int k = 0; k < re.Length; k++)
            {
                float soft;
                if (m_bpsk)
                {
                    double c = Math.Cos(m_phase), s = Math.Sin(m_phase);
                    // Rotates the sample by -m_phase: i carries the bit, and q is the leftover
                    // quadrature part that the loop drives toward zero.
                    double i = re[k] * c + im[k] * s, q = im[k] * c - re[k] * s;
                    // q takes the sign of i, so both symbols give the same error sign. Dividing by
                    // the magnitude makes the error independent of amplitude, and 1e-9 avoids a
                    // division by zero on a zero sample.
                    double error = (i > 0 ? q : -q) / (Math.Sqrt(i * i + q * q) + 1e-9);
                    // Second-order loop: the error is integrated into the frequency with gain
                    // 0.002 and added to the phase with gain 0.05.
                    m_frequency += 0.002 * error;
                    m_phase = (m_phase + m_frequency + 0.05 * error) % (2 * Math.PI);
                    soft = (float)i;
                }
                else
                {
                    // Imaginary part of the current sample times the conjugate of the last one:
                    // positive when the phase advances (a tone above the carrier), negative below
                    // it.
                    soft = im[k] * m_lastRe - re[k] * m_lastIm;
                    m_lastRe = re[k];
                    m_lastIm = im[k];
                }
                if (m_slicer.next(soft, out level))
                {
                    hdlc(level == m_lastLevel);
                    m_lastLevel = level;
                }
            }
        }

        void hdlc(bool bit)
        {
            // New bits enter at the bottom; 01111110 reads the same in both bit orders, so the
            // flag test does not depend on bit order.
            m_flag = ((m_flag << 1) | (bit ? 1 : 0)) & 0xFF;
            if (m_flag == 0x7E)
            {
                // By the time the flag completes, its first seven bits are already in m_byte, so
                // m_bitCount is 7 exactly when the data ended on a byte boundary. 17 bytes is the
                // least that holds two 7-byte addresses, a control byte and the two FCS bytes.
                if (m_inFrame && m_bitCount == 7 && m_frame.Count >= 17)
                    frame();
                // Every flag, whether opening, closing or shared between frames, starts a new
                // frame.
                m_frame.Clear();
                m_inFrame = true;
                m_bitCount = 0;
                m_ones = 0;
                return;
            }
            if (bit)
            {
                // Seven 1s in a row cannot occur in stuffed data, so the frame is not passed on at
                // the next flag.
                if (++m_ones > 6)
                    m_inFrame = false;
            }
            else
            {
                // A 0 after five 1s was inserted by the sender and is dropped.
                bool stuffed = m_ones == 5;
                m_ones = 0;
                if (stuffed)
                    return;
            }
            m_byte = (m_byte >> 1) | (bit ? 0x80 : 0);
            if (++m_bitCount == 8)
            {
                m_frame.Add((byte)m_byte);
                m_bitCount = 0;
            }
        }

        void frame()
        {
            // The last two bytes are the FCS, least significant byte first.
            int length = m_frame.Count - 2;
            // CRC-16/X.25 in bit-reversed form: start at all ones, use polynomial 0x8408, and
            // invert the result before comparing.
            int crc = 0xFFFF;
            for (int n = 0; n < length; n++)
            {
                crc ^= m_frame[n];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1;
            }
            if ((crc ^ 0xFFFF) != (m_frame[length] | m_frame[length + 1] << 8))
                return;
            List<string> calls = new List<string>();
            int position = 0;
            // Each address field is 7 bytes: six characters shifted left by one bit, then an SSID
            // byte whose lowest bit marks the last address. Parsing also stops when another field
            // would reach the FCS.
            do
            {
                StringBuilder call = new StringBuilder();
                for (int k = 0; k < 6; k++)
                    call.Append((char)(m_frame[position + k] >> 1));
                int ssid = (m_frame[position + 6] >> 1) & 15;
                // Padding spaces are trimmed and an SSID of 0 is not shown; for example, a
                // space-padded "CALL" with SSID 3 gives CALL-3.
                calls.Add(call.ToString().TrimEnd() + (ssid != 0 ? "-" + ssid : ""));
                position += 7;
            } while ((m_frame[position - 1] & 1) == 0 && position + 7 <= length);
            // Requires at least a destination and a source, plus a control byte before the FCS.
            if (calls.Count < 2 || position >= length)
                return;
            int control = m_frame[position++];
            if ((control & 1) == 0 || (control & 0xEF) == 3)
                position++;
            // After skipping the PID, position can be length + 1; Math.Min then yields an empty
            // info field.
            byte[] info = m_frame.GetRange(Math.Min(position, length), length - Math.Min(position, length)).ToArray();
            // The first address is the destination and the second the source, so the source is
            // printed first; any further addresses are digipeaters.
            StringBuilder text = new StringBuilder(calls[1] + ">" + calls[0]);
            for (int k = 2; k < calls.Count; k++)
                text.Append("," + calls[k]);
            text.Append(": ");
            foreach (byte b in info)
                text.Append(b >= 32 && b < 127 ? (char)b : '.');
            m_log(text.ToString());
            image(info);
        }

        void image(byte[] info)
        {
            int length = info.Length;
            // An info field starting with FF D8 starts a new image and discards any unfinished
            // one.
            if (length >= 2 && info[0] == 0xFF && info[1] == 0xD8)
                m_image = new List<byte>();
            // Info fields that arrive outside an image are ignored.
            if (m_image == null)
                return;
            m_image.AddRange(info);
            // An info field ending in FF D9 completes the image. It is saved in the current
            // directory, named by local time to the millisecond, and its full path goes to
            // m_showImage.
            if (length >= 2 && info[length - 2] == 0xFF && info[length - 1] == 0xD9)
            {
                string filename = Path.GetFullPath(string.Format("SeeDeR-{0:yyyyMMdd-HHmmss-fff}.jpg", DateTime.Now));
                File.WriteAllBytes(filename, m_image.ToArray());
                m_image = null;
                m_showImage(filename);
            }
        }
    }
}
