/*
 * Drives the receiver. StartSDR allocates the shared SDR block in unmanaged memory, opens either
 * the named capture file or the first RTL-SDR, and starts a background worker. The setters write
 * into that block from the UI, and the worker reads it on every pass. Each pass reads about 50 ms
 * of 8-bit I/Q and adds it to a ring-buffer history. It then converts the block to floats, updates
 * both spectrum displays and feeds the current demodulator, rebuilding it when the mode, the rate
 * or the AX.25 settings change. ShutdownSDR stops the loop and waits for the worker before it
 * frees the device, the file and the memory.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;
using NativeInterop;
using SeeDeR;
using SeeDeRControls;

/// <summary>
/// device stays IntPtr.Zero when reading a file, and every setter checks it before calling
/// librtlsdr. The worker adds to bytesRead and ComputeSubtitleText drains it, both through
/// Interlocked.
/// </summary>
internal struct IOSource
{
    public NativeBuffer fileName;
    public IntPtr device;
    public uint centerFrequency;
    public uint sampleRate;
    public float gain;
    public int useAGC;
    public long bytesRead;
}

/// <summary>
/// These settings are copied into each new demodulator; a nonzero newsettings makes the worker
/// rebuild it and clear the flag.
/// </summary>
internal struct AX25Decoder
{
    public int bauddesired;
    public int modulationdesired;
    public int trainingbitsdesired;
    public int newsettings;
}

/// <summary>
/// Shared between the UI thread and the worker. A nonzero running keeps the worker looping,
/// historySize is the history length in MiB, and the FFT size is 512 &lt;&lt; visualizationType.
/// </summary>
internal struct SDR
{
    public IOSource ioSource;
    public AX25Decoder ax25Decoder;
    public float volume;
    public int visualizationType;
    public uint tuningFrequency;
    public int decodeMode;
    public int historySize;
    public int running;
}

// The receiver engine: the SDR, its source (a capture file or the first RTL-SDR) and the worker thread that
// reads each block, keeps the history, hands the spectrum to the displays and runs the chosen demodulator.
internal static unsafe class SDREngine
{
    /// <summary>
    /// Kept in AllocHGlobal memory so its address never moves and pointers to its fields can be
    /// handed out; it is set to null at shutdown so ComputeSubtitleText does nothing afterwards.
    /// </summary>
    public static SDR* g_sdr;
    static SeeDeRForm g_form;
    static SpectrumDisplay g_spectrumDisplay;
    static WaterfallDisplay g_waterfallDisplay;
    static Thread g_worker;
    static FileStream g_file;
    static Stopwatch g_rateClock;
    /// <summary>
    /// Guards g_history, g_historyPosition and g_historyFull, which the worker writes and
    /// SaveHistory reads from another thread.
    /// </summary>
    static object g_historyLock = new object();
    static byte[] g_history = new byte[0];
    static int g_historyPosition;
    static bool g_historyFull;

    /// <summary>
    /// librtlsdr is loaded by name the first time any of these functions is called; tuner gains are
    /// given in tenths of a dB.
    /// </summary>
    const string RTLSDR = "librtlsdr.so.0";
    [DllImport(RTLSDR)] static extern uint rtlsdr_get_device_count();
    [DllImport(RTLSDR)] static extern IntPtr rtlsdr_get_device_name(uint index);
    [DllImport(RTLSDR)] static extern int rtlsdr_open(out IntPtr dev, uint index);
    [DllImport(RTLSDR)] static extern int rtlsdr_close(IntPtr dev);
    [DllImport(RTLSDR)] static extern int rtlsdr_set_center_freq(IntPtr dev, uint freq);
    [DllImport(RTLSDR)] static extern int rtlsdr_set_sample_rate(IntPtr dev, uint rate);
    [DllImport(RTLSDR)] static extern int rtlsdr_set_tuner_gain_mode(IntPtr dev, int manual);
    [DllImport(RTLSDR)] static extern int rtlsdr_set_tuner_gain(IntPtr dev, int gain);
    [DllImport(RTLSDR)] static extern int rtlsdr_set_agc_mode(IntPtr dev, int on);
    [DllImport(RTLSDR)] static extern int rtlsdr_reset_buffer(IntPtr dev);
    [DllImport(RTLSDR)] static extern int rtlsdr_read_sync(IntPtr dev, byte[] buf, int len, out int read);

    public static void StartSDR(SeeDeRForm form, SpectrumDisplay spectrumDisplay, WaterfallDisplay waterfallDisplay, string iqFilename)
    {
        // The block is zeroed after allocation, so rates and frequencies start at 0 and the worker
        // idles until a sample rate is set.
        g_sdr = (SDR*)Marshal.AllocHGlobal(sizeof(SDR));
        g_rateClock = Stopwatch.StartNew();
        *g_sdr = new SDR();
        g_form = form;
        g_spectrumDisplay = spectrumDisplay;
        g_waterfallDisplay = waterfallDisplay;
        g_file = null;
        g_worker = null;
        IOSource* io = &g_sdr->ioSource;
        if (iqFilename != null)
        {
            // The path is stored in the native buffer and read back from it, so the opened file
            // and the name shown in the title come from the same text.
            NativeBuffer name = new NativeBuffer();
            assign(&name, iqFilename);
            NativeBuffer.CopyFrom(&io->fileName, &name);
            NativeBuffer.Release(&name);
            try
            {
                g_file = File.OpenRead(text(&io->fileName));
            }
            catch (Exception e)
            {
                form.Log(Color.Red, "Cannot open the capture file: " + e.Message + "\n");
                // On failure no worker starts and running stays 0.
                return;
            }
        }
        else if (rtlsdr_get_device_count() == 0 || rtlsdr_open(out io->device, 0) != 0)
        {
            // Cleared so the setters and ShutdownSDR see no device.
            io->device = IntPtr.Zero;
            form.Log(Color.Red, "No RTL-SDR device was found, and no capture file was named on the command line.\n");
            return;
        }
        else
        {
            // Clears the device's buffer before the first synchronous read.
            rtlsdr_reset_buffer(io->device);
        }
        g_sdr->running = 1;
        g_worker = new Thread(Worker);
        g_worker.IsBackground = true;
        g_worker.Start();
    }

    public static void ShutdownSDR(SDR* sdr)
    {
        // g_sdr is cleared first so ComputeSubtitleText stops using the block. The worker keeps
        // its own pointer and leaves at its next check of running, and Join waits for that before
        // the device, the file and the memory are released.
        g_sdr = null;
        sdr->running = 0;
        if (g_worker != null)
            g_worker.Join();
        if (g_file != null)
            g_file.Close();
        if (sdr->ioSource.device != IntPtr.Zero)
            rtlsdr_close(sdr->ioSource.device);
        NativeBuffer.Release(&sdr->ioSource.fileName);
        Marshal.FreeHGlobal((IntPtr)sdr);
    }

    public static void SetIOSourceCenterFrequency(IOSource* io, uint freq)
    {
        io->centerFrequency = freq;
        if (io->device != IntPtr.Zero)
            rtlsdr_set_center_freq(io->device, freq);
    }

    public static void SetIOSourceSampleRate(IOSource* io, uint rate)
    {
        io->sampleRate = rate;
        if (io->device != IntPtr.Zero)
            rtlsdr_set_sample_rate(io->device, rate);
    }

    public static void SetIOSourceGain(IOSource* io, float gain)
    {
        io->gain = gain;
        if (io->device != IntPtr.Zero)
        {
            // A negative gain selects automatic tuner gain (mode 0). Otherwise manual mode is used
            // with the gain in tenths of a dB, so 19.7 dB becomes 197.
            rtlsdr_set_tuner_gain_mode(io->device, gain < 0 ? 0 : 1);
            if (gain >= 0)
                rtlsdr_set_tuner_gain(io->device, (int)(gain * 10));
        }
    }

    public static void SetIOSourceUseAGC(IOSource* io, bool useAGC)
    {
        io->useAGC = useAGC ? 1 : 0;
        if (io->device != IntPtr.Zero)
            rtlsdr_set_agc_mode(io->device, io->useAGC);
    }

    public static void SetSDRTuningFrequency(SDR* sdr, uint freq)
    {
        sdr->tuningFrequency = freq;
    }

    public static void SetDecodeModeNone(SDR* sdr) { sdr->decodeMode = (int)EnumDecodeMode.DECODE_NONE; }
    public static void SetDecodeModeWFM(SDR* sdr) { sdr->decodeMode = (int)EnumDecodeMode.DECODE_WFM; }
    public static void SetDecodeModeNFM(SDR* sdr) { sdr->decodeMode = (int)EnumDecodeMode.DECODE_NFM; }
    public static void SetDecodeModeAX25(SDR* sdr) { sdr->decodeMode = (int)EnumDecodeMode.DECODE_AX25; }
    public static void SetDecodeModePOCSAG(SDR* sdr) { sdr->decodeMode = (int)EnumDecodeMode.DECODE_POCSAG; }

    public static void ComputeSubtitleText()
    {
        SDR* sdr = g_sdr;
        if (sdr == null)
            return;
        // Exchange takes the bytes counted since the last call and resets the count, while the
        // clock restart begins the next interval.
        long bytes = Interlocked.Exchange(ref sdr->ioSource.bytesRead, 0);
        double seconds = g_rateClock.Elapsed.TotalSeconds;
        g_rateClock.Restart();
        string source = "no source";
        if (g_file != null)
            source = Path.GetFileName(text(&sdr->ioSource.fileName));
        else if (sdr->ioSource.device != IntPtr.Zero)
            source = Marshal.PtrToStringAnsi(rtlsdr_get_device_name(0));
        // Each sample is two bytes: 2,048,000 bytes over 0.5 s gives 2.048 MS/s.
        g_form.SetTitleText(string.Format("- {0} - {1:0.000} MS/s", source, bytes / 2 / seconds / 1e6));
    }

    // Writes the history, oldest first.
    public static void SaveHistory(string filename)
    {
        lock (g_historyLock)
        {
            using (FileStream file = File.Create(filename))
            {
                // Once the ring has wrapped, the bytes from the write position to the end are the
                // oldest, so they go first, followed by the newer bytes before the position.
                if (g_historyFull)
                    file.Write(g_history, g_historyPosition, g_history.Length - g_historyPosition);
                file.Write(g_history, 0, g_historyPosition);
            }
        }
    }

    static void writeHistory(SDR* sdr, byte[] data, int count)
    {
        lock (g_historyLock)
        {
            // The size is in MiB, so 4 gives 4,194,304 bytes. A change of size discards the
            // history and starts empty, and a size of 0 stores nothing.
            if (g_history.Length != sdr->historySize << 20)
            {
                g_history = new byte[sdr->historySize << 20];
                g_historyPosition = 0;
                g_historyFull = false;
            }
            for (int done = 0; done < count && g_history.Length > 0; )
            {
                // Copies up to the end of the ring and then wraps to 0, so a block larger than the
                // ring leaves only its last bytes.
                int n = Math.Min(count - done, g_history.Length - g_historyPosition);
                Array.Copy(data, done, g_history, g_historyPosition, n);
                done += n;
                g_historyPosition += n;
                if (g_historyPosition == g_history.Length)
                {
                    g_historyPosition = 0;
                    g_historyFull = true;
                }
            }
        }
    }

    static void Worker()
    {
        SDR* sdr = g_sdr;
        Stopwatch clock = new Stopwatch();
        long samplesRead = 0;
        uint rate = 0;
        Demodulator demodulator = null;
        while (sdr->running != 0)
        {
            // A rate change restarts the pacing clock so file playback keeps to the new rate.
            if (sdr->ioSource.sampleRate != rate)
            {
                rate = sdr->ioSource.sampleRate;
                samplesRead = 0;
                clock.Restart();
            }
            if (rate == 0)
            {
                Thread.Sleep(10);
                continue;
            }
            // A tenth of the rate in bytes, rounded down to a multiple of 512: at 2,048,000 S/s
            // that is 204,800 bytes, 102,400 samples or 50 ms.
            byte[] buffer = new byte[(rate / 10) & ~511u];
            int read;
            if (g_file != null)
            {
                read = g_file.Read(buffer, 0, buffer.Length) & ~1;
                if (read <= 0)
                {
                    g_form.Log(Color.Blue, "End of the capture file: reading stopped.\n");
                    break;
                }
                samplesRead += read / 2;
                // Sleeps until the wall clock catches up with the samples read, so a file plays at
                // its real rate: after 1,024,000 samples at 2,048,000 S/s the loop waits until 500
                // ms have passed.
                long wait = samplesRead * 1000 / rate - clock.ElapsedMilliseconds;
                if (wait > 0)
                    Thread.Sleep((int)wait);
            }
            else if (rtlsdr_read_sync(sdr->ioSource.device, buffer, buffer.Length, out read) != 0)
            {
                g_form.Log(Color.Red, "Reading the RTL-SDR failed: reading stopped.\n");
                break;
            }
            Interlocked.Add(ref sdr->ioSource.bytesRead, read);
            writeHistory(sdr, buffer, read);

            int count = read / 2;
            float[] re = new float[count], im = new float[count];
            for (int k = 0; k < count; k++)
            {
                // Unsigned bytes are centred on 127.5 and scaled to about -1..1.
                re[k] = (buffer[2 * k] - 127.5f) / 127.5f;
                im[k] = (buffer[2 * k + 1] - 127.5f) / 127.5f;
            }
            showSpectrum(512 << sdr->visualizationType, re, im);

            EnumDecodeMode mode = (EnumDecodeMode)sdr->decodeMode;
            AX25Decoder* ax25 = &sdr->ax25Decoder;
            // A demodulator is made for the first block and rebuilt when the mode or the rate
            // changes or new AX.25 settings arrive; the old one is closed first.
            if (demodulator == null || demodulator.m_mode != mode || demodulator.m_rate != rate
                || (mode == EnumDecodeMode.DECODE_AX25 && ax25->newsettings != 0))
            {
                ax25->newsettings = 0;
                if (demodulator != null)
                    demodulator.close();
                demodulator = new Demodulator(mode, rate, ax25->bauddesired, ax25->modulationdesired != 0,
                    ax25->trainingbitsdesired, message => g_form.Log(Color.Black, message + "\n"), g_form.SetImageFile);
            }
            // Computed as a double so a tuning frequency below the centre gives a negative offset
            // instead of wrapping around.
            double offset = (double)sdr->tuningFrequency - sdr->ioSource.centerFrequency;
            demodulator.process(re, im, offset, sdr->volume);
        }
        // The demodulator is closed however the loop ends: shutdown, end of file or a read error.
        if (demodulator != null)
            demodulator.close();
    }

    // Power in dB of the first size samples, 0 Hz in the middle, handed to both displays.
    static void showSpectrum(int size, float[] re, float[] im)
    {
        // Blocks shorter than the FFT size are skipped, leaving the displays unchanged.
        if (re.Length < size)
            return;
        Complex32[] bins = new Complex32[size];
        for (int k = 0; k < size; k++)
        {
            // A Hann window limits leakage between bins.
            float window = 0.5f - 0.5f * (float)Math.Cos(2 * Math.PI * k / size);
            bins[k] = new Complex32(re[k] * window, im[k] * window);
        }
        Fourier.Forward(bins, FourierOptions.NoScaling);
        float[] power = new float[size];
        for (int k = 0; k < size; k++)
            power[k] = 20 * (float)Math.Log10(bins[(k + size / 2) % size].Magnitude / (size / 2) + 1e-9);
        g_spectrumDisplay.setSpectrum(power);
        g_waterfallDisplay.setSpectrum(power);
    }

    // NativeBuffer has the layout of a 32-bit MSVC std::string: 16 bytes of inline text or a heap pointer,
    // the size at offset 16 and the capacity at 20.
    static byte* textOf(NativeBuffer* buf)
    {
        // A capacity of 16 or more means the text is on the heap and the first field is its
        // pointer; otherwise the text sits inline.
        return *(uint*)((byte*)buf + 20) >= 16 ? *(byte**)buf : (byte*)buf;
    }

    static string text(NativeBuffer* buf)
    {
        return Encoding.UTF8.GetString(textOf(buf), *(int*)((byte*)buf + 16));
    }

    static void assign(NativeBuffer* buf, byte* source, uint count)
    {
        // Frees any heap text and leaves an empty inline string with capacity 15 before the new
        // text is written.
        TidyString(buf, true, 0);
        byte* b = (byte*)buf;
        // Text of 16 bytes or more gets a heap block of count + 1 bytes so the terminating zero
        // fits, and the capacity records count.
        if (count >= 16)
        {
            b = (byte*)Marshal.AllocHGlobal((int)count + 1);
            *(byte**)buf = b;
            *(uint*)((byte*)buf + 20) = count;
        }
        Buffer.MemoryCopy(source, b, count, count);
        b[count] = 0;
        *(uint*)((byte*)buf + 16) = count;
    }

    static void assign(NativeBuffer* buf, string s)
    {
        // Appending a zero keeps the array non-empty, so fixed never yields a null pointer for an
        // empty name; the count leaves that zero out.
        byte[] bytes = Encoding.UTF8.GetBytes(s + "\0");
        fixed (byte* p = bytes)
            assign(buf, p, (uint)bytes.Length - 1);
    }

    public static void TidyString(NativeBuffer* buf, bool built, uint newsize)
    {
        byte* b = (byte*)buf;
        // Only a built string with heap capacity owns memory: its first newsize bytes are moved
        // inline and the block is freed. newsize must be at most 15 so the text and its zero fit
        // inline.
        if (built && *(uint*)(b + 20) >= 16)
        {
            byte* heap = *(byte**)b;
            Buffer.MemoryCopy(heap, b, 16, newsize);
            Marshal.FreeHGlobal((IntPtr)heap);
        }
        *(uint*)(b + 16) = newsize;
        *(uint*)(b + 20) = 15;
        b[newsize] = 0;
    }

    public static void AssignString(NativeBuffer* dest, NativeBuffer* src, uint pos, uint count)
    {
        uint size = *(uint*)((byte*)src + 16);
        // Copies at most count bytes from position pos, stopping at the end of the source text.
        assign(dest, textOf(src) + pos, Math.Min(count, size - pos));
    }
}
