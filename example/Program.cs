using System;
using System.Drawing.Imaging;
using System.IO;
using LazyWaveStreams;
using NBSCLib;

namespace NBSCExample
{
    /// <summary>
    /// Decodes a WAV recording into PNG frames: NBSCExample RECORDING.wav STANDARD OUTFOLDER.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            NBSCStandard standard;
            if (args.Length != 3 || !Enum.TryParse(args[1], out standard) || !Enum.IsDefined(typeof(NBSCStandard), standard))
            {
                Console.WriteLine("Usage: NBSCExample RECORDING.wav STANDARD OUTFOLDER");
                Console.WriteLine("Playback formats:");
                foreach (NBSCStandard s in Enum.GetValues(typeof(NBSCStandard)))
                {
                    NBSCFormat f = NBSCFormat.CreateStandard(s);
                    if ((f.Type & NBSCFormatType.Playback) != 0)
                        Console.WriteLine("  " + s + "  " + f);
                }
                return 1;
            }

            Directory.CreateDirectory(args[2]);
            int frames = 0;
            using (NBSCDecoder decoder = new NBSCDecoder(NBSCFormat.CreateStandard(standard), new LazyWaveReader(args[0]), false, new ApertureDefinition(1, 1)))
            {
                try
                {
                    while (true)
                    {
                        decoder.DecodeFrame(false, null);
                        decoder.Image.Save(Path.Combine(args[2], string.Format("frame_{0:0000}.png", frames)), ImageFormat.Png);
                        frames++;
                    }
                }
                catch (EndOfStreamException)
                {
                }
            }

            Console.WriteLine(frames + " frames written to " + args[2]);
            return 0;
        }
    }
}
