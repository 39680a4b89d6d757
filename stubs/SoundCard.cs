// Stand-in for the sound card, a device these machines lack: what SeeDeR would play is written to a 16-bit
// mono PCM WAV file, SeeDeR.wav in the working directory, at the audio rate. Each start of WFM or NFM audio
// begins the file anew.
using System;
using System.IO;

namespace SeeDeR
{
    class SoundCard
    {
        BinaryWriter m_writer;
        int m_dataBytes;

        public SoundCard(int rate)
        {
            m_writer = new BinaryWriter(File.Create("SeeDeR.wav"));
            m_writer.Write(0x46464952);             // "RIFF"
            m_writer.Write(36);
            m_writer.Write(0x45564157);             // "WAVE"
            m_writer.Write(0x20746d66);             // "fmt "
            m_writer.Write(16);
            m_writer.Write((short)1);
            m_writer.Write((short)1);
            m_writer.Write(rate);
            m_writer.Write(rate * 2);
            m_writer.Write((short)2);
            m_writer.Write((short)16);
            m_writer.Write(0x61746164);             // "data"
            m_writer.Write(0);
        }

        public void play(float[] samples)
        {
            foreach (float sample in samples)
                m_writer.Write((short)Math.Max(-32767, Math.Min(32767, sample * 32767)));
            m_dataBytes += samples.Length * 2;
            m_writer.Seek(4, SeekOrigin.Begin);
            m_writer.Write(36 + m_dataBytes);
            m_writer.Seek(40, SeekOrigin.Begin);
            m_writer.Write(m_dataBytes);
            m_writer.Seek(0, SeekOrigin.End);
            m_writer.Flush();
        }

        public void close()
        {
            m_writer.Close();
        }
    }
}
