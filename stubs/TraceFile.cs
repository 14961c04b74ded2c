// Stand-in for the host's trace-file reader. The real binary format is not to be had; this one
// reads a plain-text layout, one measurement per file, invariant culture, blank lines and lines
// starting with '#' skipped:
//   channel <name> <scale>
//   block <start time, ISO 8601> <sample rate Hz> <trigger time s> <trigger sample> <v0> <v1> ...
// Each block belongs to the channel line above it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Elsys.DataSources;
using Elsys.HdfFiles.FileStructure;

namespace Elsys.DataSources
{
    public enum DataType_File
    {
        /// <summary>The values as written.</summary>
        Raw,
        /// <summary>The values times the channel's scale.</summary>
        RealValue
    }

    public interface IChannel
    {
        string Name { get; }
        IList<IBlock> Blocks { get; }
    }

    public interface IBlock
    {
        double SampleRateHertz { get; }
        DateTime StartTime { get; }
        double TriggerTimeSeconds { get; }
        long TriggerSample { get; }
        long BlockLength { get; }
        IChannel Channel { get; }
        double[] GetData(long start, int length, DataType_File type);
        double[,] GetMinMaxData(long start, long length, int n);
    }
}

namespace Elsys.HdfFiles.FileStructure
{
    public interface IMeasurement
    {
        IList<IChannel> Channels { get; }
    }

    public class Tpc5File
    {
        public IList<IMeasurement> Measurements { get; } = new List<IMeasurement>();
    }

    class Measurement : IMeasurement
    {
        public IList<IChannel> Channels { get; } = new List<IChannel>();
    }

    class Channel : IChannel
    {
        public string Name { get; set; }
        public double Scale { get; set; }
        public IList<IBlock> Blocks { get; } = new List<IBlock>();
    }

    class Block : IBlock
    {
        public double SampleRateHertz { get; set; }
        public DateTime StartTime { get; set; }
        public double TriggerTimeSeconds { get; set; }
        public long TriggerSample { get; set; }
        public long BlockLength => Values.Length;
        public IChannel Channel => Owner;
        public Channel Owner { get; set; }
        public double[] Values { get; set; }

        public double[] GetData(long start, int length, DataType_File type)
        {
            double scale = type == DataType_File.Raw ? 1 : Owner.Scale;
            return Values.Skip((int)start).Take(length).Select(v => v * scale).ToArray();
        }

        /// <summary>
        /// [i, 0] and [i, 1] are the minimum and maximum real value of the i-th of n equal slices.
        /// </summary>
        public double[,] GetMinMaxData(long start, long length, int n)
        {
            var envelope = new TransPC.Devices.Envelope(GetData(0, Values.Length, DataType_File.RealValue), start, length, n);
            var result = new double[n, 2];
            for (int i = 0; i < n; i++)
            {
                result[i, 0] = envelope.Min[i];
                result[i, 1] = envelope.Max[i];
            }

            return result;
        }
    }
}

namespace Elsys.HdfFiles
{
    public class Tpc5FileReadHandle : IDisposable
    {
        public bool IsOpen { get; private set; }
        public string FilePath { get; }
        public Tpc5File Tpc5File { get; }

        internal Tpc5FileReadHandle(string path, Tpc5File file)
        {
            FilePath = path;
            Tpc5File = file;
            IsOpen = file != null;
        }

        public void Dispose()
        {
            IsOpen = false;
        }
    }

    /// <summary>
    /// Stand-in: reads the whole file at open; a missing file or one not in the layout gives a
    /// handle that is not open.
    /// </summary>
    public static class Tpc5FileManager
    {
        public static Tpc5FileReadHandle OpenFileForRead(string path, bool readOnly, object options, bool cache)
        {
            try
            {
                return new Tpc5FileReadHandle(path, Read(path));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is FormatException
                                      || e is OverflowException)
            {
                return new Tpc5FileReadHandle(path, null);
            }
        }

        static Tpc5File Read(string path)
        {
            var measurement = new Measurement();
            Channel channel = null;
            foreach (string line in File.ReadLines(path).Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("#")))
            {
                string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (f[0] == "channel" && f.Length == 3)
                {
                    channel = new Channel { Name = f[1], Scale = Number(f[2]) };
                    measurement.Channels.Add(channel);
                }
                else if (f[0] == "block" && channel != null && f.Length >= 5)
                {
                    channel.Blocks.Add(new Block
                    {
                        Owner = channel,
                        StartTime = DateTime.Parse(f[1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                        SampleRateHertz = Number(f[2]),
                        TriggerTimeSeconds = Number(f[3]),
                        TriggerSample = long.Parse(f[4], CultureInfo.InvariantCulture),
                        Values = f.Skip(5).Select(Number).ToArray()
                    });
                }
                else
                {
                    throw new FormatException(line);
                }
            }

            if (channel == null)
                throw new FormatException(path);
            var file = new Tpc5File();
            file.Measurements.Add(measurement);
            return file;
        }

        static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
