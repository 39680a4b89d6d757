/*
 * Loads receiver and decoder settings from the current user's Software\\SeeDeR registry key into
 * public fields at construction, exposes them through plain get/set properties, and writes them
 * all back only when Dispose is called. The key is opened once and held in m_seederSettings until
 * SaveSettings closes it, so an instance is created, read and changed, then disposed. Setting a
 * property changes only the in-memory field.
 */
using System;
using Microsoft.Win32;

namespace SeeDeR
{
    public class SeeDeRSettings : IDisposable
    {
        /// <summary>
        /// Opened or created by the constructor and kept open for the object's lifetime;
        /// SaveSettings closes it.
        /// </summary>
        public RegistryKey m_seederSettings;
        public uint m_centerFreq;
        public uint m_tuningFreq;
        public uint m_sampleRate;
        public EnumDecodeMode m_decodeMode;
        public string m_bookmarks;
        public uint m_volume;
        public uint m_ax25BaudRate;
        public string m_ax25Modulation;
        public uint m_ax25TrainingBits;
        public bool m_useAGC;
        public int m_gain;
        public string m_visualizationQuality;

        public SeeDeRSettings()
        {
            // CreateSubKey opens the key if it exists and creates it otherwise, so on a first run
            // every read below falls back to its default.
            m_seederSettings = Registry.CurrentUser.CreateSubKey("Software\\SeeDeR");
            // Registry DWORD values come back as boxed int, so each numeric read unboxes to int
            // first and then converts to uint; a value stored with another registry type makes the
            // cast throw. A uint above int.MaxValue, such as 3000000000, is saved as -1294967296,
            // and this double cast turns it back into 3000000000.
            m_centerFreq = (uint)(int)m_seederSettings.GetValue("CenterFrequency", 0);
            m_tuningFreq = (uint)(int)m_seederSettings.GetValue("TuningFrequency", 0);
            m_sampleRate = (uint)(int)m_seederSettings.GetValue("SampleRate", 2048000);
            m_decodeMode = (EnumDecodeMode)(int)m_seederSettings.GetValue("DecodeMode", (int)EnumDecodeMode.DECODE_NONE);
            m_bookmarks = (string)m_seederSettings.GetValue("Bookmarks", "");
            m_volume = (uint)(int)m_seederSettings.GetValue("Volume", 10);
            m_ax25BaudRate = (uint)(int)m_seederSettings.GetValue("AX25BaudRate", 57600);
            m_ax25Modulation = (string)m_seederSettings.GetValue("AX25Modulation", "BPSK");
            m_ax25TrainingBits = (uint)(int)m_seederSettings.GetValue("AX25TrainingBits", 64);
            // Stored as an int flag: any nonzero value reads as true, and SaveSettings writes back
            // 1 or 0.
            m_useAGC = (int)m_seederSettings.GetValue("UseAGC", 1) != 0;
            m_gain = (int)m_seederSettings.GetValue("Gain", 4);
            m_visualizationQuality = (string)m_seederSettings.GetValue("VisualizationQuality", "Low");
        }

        /// <summary>
        /// Reached only through Dispose(true). Each field is written under the same name and in the
        /// same integer form the constructor reads, then the key is closed, so later property
        /// changes are not saved by this instance.
        /// </summary>
        private void SaveSettings()
        {
            m_seederSettings.SetValue("CenterFrequency", (int)m_centerFreq);
            m_seederSettings.SetValue("TuningFrequency", (int)m_tuningFreq);
            m_seederSettings.SetValue("SampleRate", (int)m_sampleRate);
            m_seederSettings.SetValue("DecodeMode", (int)m_decodeMode);
            m_seederSettings.SetValue("Bookmarks", m_bookmarks);
            m_seederSettings.SetValue("Volume", (int)m_volume);
            m_seederSettings.SetValue("AX25BaudRate", (int)m_ax25BaudRate);
            m_seederSettings.SetValue("AX25Modulation", m_ax25Modulation);
            m_seederSettings.SetValue("AX25TrainingBits", (int)m_ax25TrainingBits);
            m_seederSettings.SetValue("UseAGC", m_useAGC ? 1 : 0);
            m_seederSettings.SetValue("Gain", m_gain);
            m_seederSettings.SetValue("VisualizationQuality", m_visualizationQuality);
            m_seederSettings.Close();
        }
        /// <summary>
        /// Each property passes straight through to its field with no validation or range check.
        /// </summary>
        public uint CenterFrequency
        {
            get
            {
                return m_centerFreq;
            }
            set
            {
                m_centerFreq = value;
            }
        }

        public uint TuningFrequency
        {
            get
            {
                return m_tuningFreq;
            }
            set
            {
                m_tuningFreq = value;
            }
        }

        public uint SampleRate
        {
            get
            {
                return m_sampleRate;
            }
            set
            {
                m_sampleRate = value;
            }
        }

        public EnumDecodeMode DecodeMode
        {
            get
            {
                return m_decodeMode;
            }
            set
            {
                m_decodeMode = value;
            }
        }

        public string Bookmarks
        {
            get
            {
                return m_bookmarks;
            }
            set
            {
                m_bookmarks = value;
            }
        }

        public uint Volume
        {
            get
            {
                return m_volume;
            }
            set
            {
                m_volume = value;
            }
        }

        public uint AX25BaudRate
        {
            get
            {
                return m_ax25BaudRate;
            }
            set
            {
                m_ax25BaudRate = value;
            }
        }

        public string AX25Modulation
        {
            get
            {
                return m_ax25Modulation;
            }
            set
            {
                m_ax25Modulation = value;
            }
        }

        public uint AX25TrainingBits
        {
            get
            {
                return m_ax25TrainingBits;
            }
            set
            {
                m_ax25TrainingBits = value;
            }
        }

        public bool UseAGC
        {
            get
            {
                return m_useAGC;
            }
            set
            {
                m_useAGC = value;
            }
        }

        public int Gain
        {
            get
            {
                return m_gain;
            }
            set
            {
                m_gain = value;
            }
        }

        public string VisualizationQuality
        {
            get
            {
                return m_visualizationQuality;
            }
            set
            {
                m_visualizationQuality = value;
            }
        }

        /// <summary>
        /// Only the disposing path saves; a call with false does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                SaveSettings();
            }
        }

        /// <summary>
        /// Saves through Dispose(true), then tells the GC that no finalization is needed for this
        /// object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
