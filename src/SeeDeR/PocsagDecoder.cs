/*
 * Recovers POCSAG pages at one baud rate from FM-demodulated samples. Each sample goes through the
 * bit slicer, and each bit it yields is shifted into a 32-bit register that is matched against the
 * sync codeword in either polarity. Once locked, every 32 bits form a codeword: an address
 * codeword starts a page and message codewords add 20 bits to it. flush turns the collected bits
 * into text and logs one line per page. receive and flush share the page fields, so a new address,
 * an idle codeword or a lost sync each end the current page.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SeeDeR
{
    // POCSAG pages at one baud rate from FM-demodulated samples, either polarity: after the sync codeword come
    // batches of 8 frames of two codewords. An address codeword gives the address (its 18 bits and the frame's
    // index) and the function; message codewords carry 20 bits each, read as 4-bit numerals (function 0) or
    // 7-bit characters, least significant bit first.
    class PocsagDecoder
    {
        const uint SYNC = 0x7CD215D8, IDLE = 0x7A89C197;
        int m_baudRate;
        BitSlicer m_slicer;
        Action<string> m_log;
        uint m_bits;
        int m_bitCount;
        /// <summary>
        /// -1 while hunting for sync; 0 to 15 is the codeword's place in the batch, and 16 means
        /// the next word must be the sync again.
        /// </summary>
        int m_codeword = -1;
        bool m_inverted;
        bool m_addressed;
        uint m_address, m_function;
        List<bool> m_data = new List<bool>();

        public PocsagDecoder(int baudRate, double sampleRate, Action<string> log)
        {
            m_baudRate = baudRate;
            m_slicer = new BitSlicer(sampleRate / baudRate, 64);
            m_log = log;
        }

        public void process(float[] samples)
        {
            bool bit;
            foreach (float sample in samples)
            {
                if (m_slicer.next(sample, out bit))
                    receive(bit);
            }
        }

        void receive(bool bit)
        {
            m_bits = (m_bits << 1) | (bit ? 1u : 0u);
            if (m_codeword < 0)
            {
                if (m_bits == SYNC || m_bits == ~SYNC)
                {
                    // A complemented sync means the demodulated signal is inverted, so every later
                    // word is complemented before it is read.
                    m_inverted = m_bits != SYNC;
                    m_codeword = 0;
                    m_bitCount = 0;
                }
                return;
            }
            if (++m_bitCount < 32)
                return;
            m_bitCount = 0;
            uint word = m_inverted ? ~m_bits : m_bits;
            if (m_codeword == 16)
            {
                m_codeword = 0;
                if (word != SYNC)
                {
                    flush();
                    m_codeword = -1;
                }
                return;
            }
            if (word == IDLE)
            {
                flush();
            }
            else if ((word & 0x80000000) == 0)
            {
                flush();
                m_addressed = true;
                // Bits 30 to 13 give the upper 18 bits and the frame number gives the lower 3:
                // address 1234567 arrives as 154320 in frame 7, codeword 14 or 15.
                m_address = ((word >> 13) & 0x3FFFF) << 3 | (uint)(m_codeword / 2);
                m_function = (word >> 11) & 3;
            }
            else if (m_addressed)
            {
                // Bits 30 down to 11 are stored in that order, so the first transmitted bit
                // becomes the least significant bit of the first character.
                for (int k = 30; k > 10; k--)
                    m_data.Add(((word >> k) & 1) != 0);
            }
            m_codeword++;
        }

        void flush()
        {
            if (!m_addressed)
                return;
            m_addressed = false;
            int width = m_function == 0 ? 4 : 7;
            StringBuilder text = new StringBuilder();
            for (int start = 0; start + width <= m_data.Count; start += width)
            {
                int value = 0;
                for (int k = 0; k < width; k++)
                    value |= m_data[start + k] ? 1 << k : 0;
                // Numeric values index the 16-symbol table, where 12 is a space; for 'H' (72) the
                // seven bits arrive as 0,0,0,1,0,0,1.
                text.Append(width == 4 ? "0123456789*U -)("[value] : (char)value);
            }
            m_data.Clear();
            string message = string.Format("POCSAG{0}: Address: {1} Function: {2}", m_baudRate, m_address, m_function);
            if (width == 4)
                m_log(message + " Numeric: " + text.ToString().TrimEnd(' '));
            else
                m_log(message + " Alpha: " + text.ToString().TrimEnd('\0', '\x03', '\x04'));
        }
    }
}
