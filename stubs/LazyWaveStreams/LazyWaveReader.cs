// Stand-in for the outside LazyWaveStreams library: a small working reader of RIFF/WAVE PCM files
// with only the members that NBSCLib calls. It loads the data chunk when it opens.
using System;
using System.IO;
using System.Text;

namespace LazyWaveStreams
{
    public class LazyWaveReader
    {
        private int samplesPerSecond;
        private int channels;
        private int bitsPerSample;
        private byte[] data;
        private long[] positions;

        public int SamplesPerSecond { get { return samplesPerSecond; } }
        public int Channels { get { return channels; } }
        public int BitsPerSample { get { return bitsPerSample; } }

        public LazyWaveReader(string path)
        {
            using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
            {
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF")
                    throw new InvalidDataException("Not a RIFF file");
                r.ReadInt32();
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE")
                    throw new InvalidDataException("Not a WAVE file");

                while (data == null)
                {
                    string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                    int length = r.ReadInt32();
                    if (id == "fmt ")
                    {
                        byte[] fmt = r.ReadBytes(length);
                        if (BitConverter.ToInt16(fmt, 0) != 1)
                            throw new InvalidDataException("Only PCM recordings are read");
                        channels = BitConverter.ToInt16(fmt, 2);
                        samplesPerSecond = BitConverter.ToInt32(fmt, 4);
                        bitsPerSample = BitConverter.ToInt16(fmt, 14);
                    }
                    else if (id == "data")
                        data = r.ReadBytes(length);
                    else
                        // Chunks are padded to an even length.
                        r.ReadBytes(length + (length & 1));
                }
            }

            positions = new long[channels];
        }

        /// <summary>
        /// Returns the channel's next sample, 16-bit samples signed and 8-bit ones as 0..255, and
        /// moves that channel on; past the end of the data it throws EndOfStreamException.
        /// </summary>
        public short Read(int channel)
        {
            int bytes = bitsPerSample / 8;
            long offset = (positions[channel] * channels + channel) * bytes;
            if (offset + bytes > data.Length)
                throw new EndOfStreamException();

            positions[channel]++;
            if (bytes == 1)
                return data[offset];
            return BitConverter.ToInt16(data, (int)offset);
        }

        /// <summary>
        /// Moves the channel on by samples; past the end of the data it throws EndOfStreamException.
        /// </summary>
        public void Skip(short channel, int samples)
        {
            if ((positions[channel] + samples) * channels * (bitsPerSample / 8) > data.Length)
                throw new EndOfStreamException();
            positions[channel] += samples;
        }
    }
}
