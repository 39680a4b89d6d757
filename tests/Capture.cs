using System;
using System.Collections.Generic;
using System.IO;

namespace SeeDeR.Tests
{
    // Builds a capture as rtl_sdr writes it (unsigned 8-bit I,Q) from carriers, FM and BPSK signals.
    class Capture
    {
        public readonly int m_rate;
        double[] m_re, m_im;

        public Capture(int rate, double seconds)
        {
            m_rate = rate;
            // Length is rate × seconds: 2,048,000 S/s for 2.5 s gives 5,120,000 samples.
            m_re = new double[(int)(rate * seconds)];
            m_im = new double[m_re.Length];
        }

        // deviation: Hz at time t (seconds).
        public Capture fm(double offset, Func<double, double> deviation)
        {
            double phase = 0;
            for (int n = 0; n < m_re.Length; n++)
            {
                // The phase is the running sum of the instantaneous frequency divided by the
                // sample rate. An amplitude of 0.3 lets two such signals add without leaving the
                // 8-bit range.
                phase += 2 * Math.PI * (offset + deviation((double)n / m_rate)) / m_rate;
                m_re[n] += 0.3 * Math.Cos(phase);
                m_im[n] += 0.3 * Math.Sin(phase);
            }
            return this;
        }

        public Capture bpsk(double offset, double baud, bool[] levels, double start)
        {
            for (int n = 0; n < m_re.Length; n++)
            {
                double t = (double)n / m_rate, phase = 2 * Math.PI * offset * t;
                // Outside the bit stream the level is 0, which counts as +1, so the carrier is
                // unmodulated before and after the bits.
                double sign = level(levels, (t - start) * baud) < 0 ? -1 : 1;
                m_re[n] += 0.3 * sign * Math.Cos(phase);
                m_im[n] += 0.3 * sign * Math.Sin(phase);
            }
            return this;
        }

        // The level of bit number bit, 0 outside them.
        public static int level(bool[] levels, double bit)
        {
            return bit < 0 || bit >= levels.Length ? 0 : levels[(int)bit] ? 1 : -1;
        }

        public string write(string name)
        {
            // A fixed seed makes the ±0.5 dither, and so every written file, the same on each run.
            Random random = new Random(1);
            byte[] bytes = new byte[2 * m_re.Length];
            for (int n = 0; n < m_re.Length; n++)
            {
                bytes[2 * n] = (byte)Math.Round(127.5 + 127 * m_re[n] + random.NextDouble() - 0.5);
                bytes[2 * n + 1] = (byte)Math.Round(127.5 + 127 * m_im[n] + random.NextDouble() - 0.5);
            }
            string path = Path.GetFullPath(name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        // POCSAG: preamble, sync, the address codeword in frame address % 8, the message, idle codewords.
        public static bool[] pocsag(uint address, uint function, string message)
        {
            List<uint> words = new List<uint>();
            // Two idle codewords per frame put the address codeword in frame address % 8: 42 gives
            // four idles and frame 2.
            for (int k = 0; k < 2 * (address & 7); k++)
                words.Add(0x7A89C197);
            // Bit 31 clear marks an address codeword; the upper 18 address bits go to bits 30..13
            // and the function to bits 12..11.
            words.Add((address >> 3) << 13 | function << 11);
            List<bool> data = new List<bool>();
            foreach (char c in message)
            {
                int value = function == 0 ? "0123456789*U -)(".IndexOf(c) : c, width = function == 0 ? 4 : 7;
                for (int k = 0; k < width; k++)
                    data.Add((value >> k & 1) != 0);
            }
            while (data.Count % 20 != 0)
                data.Add(function == 0 && data.Count % 4 >= 2);
            for (int start = 0; start < data.Count; start += 20)
            {
                uint word = 0x80000000;
                for (int k = 0; k < 20; k++)
                    word |= data[start + k] ? 1u << (30 - k) : 0;
                words.Add(word);
            }
            // At least one idle codeword ends the page, and the list is filled up to whole batches
            // of 16.
            do
                words.Add(0x7A89C197);
            while (words.Count % 16 != 0);
            List<bool> bits = new List<bool>();
            // 576 alternating bits of preamble, then a sync word before each batch.
            for (int k = 0; k < 576; k++)
                bits.Add(k % 2 == 0);
            for (int n = 0; n < words.Count; n++)
            {
                if (n % 16 == 0)
                    addBits(bits, 0x7CD215D8, 32);
                addBits(bits, words[n], 32);
            }
            return bits.ToArray();
        }

        static void addBits(List<bool> bits, uint value, int count)
        {
            // Most significant bit first.
            for (int k = count - 1; k >= 0; k--)
                bits.Add((value >> k & 1) != 0);
        }

        public static byte[] ax25Frame(string source, string destination, string digipeater, byte[] info)
        {
            List<byte> frame = new List<byte>();
            string[] calls = digipeater == null ? new[] { destination, source } : new[] { destination, source, digipeater };
            for (int n = 0; n < calls.Length; n++)
            {
                string[] parts = calls[n].Split('-');
                string call = parts[0].PadRight(6);
                for (int k = 0; k < 6; k++)
                    frame.Add((byte)(call[k] << 1));
                int ssid = parts.Length > 1 ? int.Parse(parts[1]) : 0;
                // SSID byte: 0x60, the SSID shifted left one bit, and bit 0 set only on the last
                // address.
                frame.Add((byte)(0x60 | ssid << 1 | (n == calls.Length - 1 ? 1 : 0)));
            }
            // Control 0x03 and PID 0xF0: a UI frame with no layer 3.
            frame.Add(0x03);
            frame.Add(0xF0);
            frame.AddRange(info);
            int crc = 0xFFFF;
            foreach (byte b in frame)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1;
            }
            frame.Add((byte)~crc);
            frame.Add((byte)(~crc >> 8));
            return frame.ToArray();
        }

        // NRZI levels of the frames between runs of flags, with bit stuffing.
        public static bool[] hdlc(params byte[][] frames)
        {
            List<bool> bits = new List<bool>();
            // 32 flags before the first frame give the receiver time to lock.
            for (int k = 0; k < 32; k++)
                addBits(bits, 0x7E, 8);
            foreach (byte[] frame in frames)
            {
                int ones = 0;
                foreach (byte b in frame)
                {
                    for (int k = 0; k < 8; k++)
                    {
                        // Bytes go out least significant bit first, and a 0 is stuffed after five
                        // 1 bits. The count restarts for each frame, and flags are added without
                        // stuffing.
                        bool bit = (b >> k & 1) != 0;
                        bits.Add(bit);
                        ones = bit ? ones + 1 : 0;
                        if (ones == 5)
                        {
                            bits.Add(false);
                            ones = 0;
                        }
                    }
                }
                for (int k = 0; k < 8; k++)
                    addBits(bits, 0x7E, 8);
            }
            bool[] levels = new bool[bits.Count];
            bool level = false;
            for (int k = 0; k < bits.Count; k++)
                levels[k] = level = bits[k] ? level : !level;
            return levels;
        }
    }
}
