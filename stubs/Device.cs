// Stand-in for the host's measuring-device library: plain in-memory devices, boards, inputs and
// recorded blocks that a caller fills; nothing is measured or simulated.
using System;
using System.Collections.Generic;
using System.Linq;
using Elsys.TpcAccess;
using Elsys.TpcAccess.Enumerations;
using Elsys.TransPC.Devices;

namespace Elsys.TpcAccess
{
    public enum DataType
    {
        Measurement,
        TestSignal
    }
}

namespace Elsys.TpcAccess.Enumerations
{
    public enum TimeBaseMode
    {
        Scope,
        ECRDual,
        ECRIntrinsicDual
    }

    public enum InputMode
    {
        Inactive,
        Active
    }
}

namespace Elsys.TransPC.Devices.Api2
{
    /// <summary>
    /// Stand-in: holds the one device system; it starts with no device.
    /// </summary>
    public static class TpcSystemHolder
    {
        public static event EventHandler<ConfigurationChangedEventArgs> DeviceConnected;
        public static event EventHandler<DevicesEventArgs> DevicesDisconnected;
        public static event EventHandler<ErrorStatusChangedEventArgs> ErrorStatusChanged;

        public static TpcSystem TheTpcSystem { get; } = new TpcSystem();

        /// <summary>
        /// Adds the device to the system and raises DeviceConnected.
        /// </summary>
        public static void Connect(Device device)
        {
            TheTpcSystem.Devices.Add(device);
            DeviceConnected?.Invoke(TheTpcSystem, new ConfigurationChangedEventArgs());
        }
    }
}

namespace Elsys.TransPC.Devices
{
    public class ConfigurationChangedEventArgs : EventArgs { }

    public class DevicesEventArgs : EventArgs { }

    public class ErrorStatusChangedEventArgs : EventArgs { }

    /// <summary>
    /// Stand-in for the connected devices; the operation mode of each cluster is set by the caller.
    /// </summary>
    public class TpcSystem
    {
        public List<Device> Devices { get; } = new List<Device>();
        public Dictionary<int, TimeBaseMode> OperationModes { get; } = new Dictionary<int, TimeBaseMode>();

        /// <summary>
        /// The inputs of every board of every device.
        /// </summary>
        public List<Input> GetAllInputs()
        {
            return Devices.SelectMany(d => d.Boards).SelectMany(b => b.Inputs).ToList();
        }

        public bool IsRecording()
        {
            return false;
        }

        public TimeBaseMode GetOperationMode(int cluster)
        {
            OperationModes.TryGetValue(cluster, out TimeBaseMode mode);
            return mode;
        }
    }

    public class Device
    {
        public int DeviceIndex { get; set; }
        public DeviceInfo Info { get; } = new DeviceInfo();
        public List<Board> Boards { get; } = new List<Board>();
    }

    public class DeviceInfo
    {
        public string DeviceName { get; set; }
    }

    public class Board
    {
        public int BoardAddress { get; set; }
        public int ClusterNumber { get; set; }
        public TimeBaseSettings TimeBaseSettings { get; } = new TimeBaseSettings();
        public List<Input> Inputs { get; } = new List<Input>();
    }

    public class TimeBaseSettings
    {
        public bool IsEcr { get; set; }
        public long BlkBlockLength { get; set; }
        public long BlkNumberOfBlocks { get; set; }
        public long EcrMaximumBlockLength { get; set; }
        public long EcrMaximumNumberOfBlocks { get; set; }
    }

    public class Input
    {
        public Device Device { get; set; }
        public Board Board { get; set; }
        public int InputIndex { get; set; }
        public AmplifierSettings AmplifierSettings { get; } = new AmplifierSettings();
        public List<RecordedDataBlock> RecordedBlocks { get; } = new List<RecordedDataBlock>();
        public TpcSystem TransPCSystem => Api2.TpcSystemHolder.TheTpcSystem;
    }

    public class AmplifierSettings
    {
        public InputMode InputMode { get; set; }
    }

    public class RecordedDataBlock
    {
        public int BlockNumber { get; set; }
        public Input Input { get; set; }
        public BlockMetaData TMetaData { get; } = new BlockMetaData();
        public Dictionary<DataType, double[]> Data { get; } = new Dictionary<DataType, double[]>();

        public double[] GetData(DataType type)
        {
            return Data[type];
        }

        public Envelope GetEnvelopeData(long start, long length, int points, DataType type)
        {
            return new Envelope(GetData(type), start, length, points);
        }
    }

    public class BlockMetaData
    {
        public double SampleRateHertz { get; set; }
        public DateTime StartTime { get; set; }
        public double TriggerTimeSeconds { get; set; }
        public long TriggerSample { get; set; }
        public long BlockLength { get; set; }
    }

    /// <summary>
    /// Minimum and maximum of each of <c>points</c> equal slices of <c>length</c> samples from
    /// <c>start</c>; a slice beyond the data gives NaN.
    /// </summary>
    public class Envelope
    {
        public Envelope(double[] data, long start, long length, int points)
        {
            Min = new double[points];
            Max = new double[points];
            for (int i = 0; i < points; i++)
            {
                long from = start + length * i / points;
                long to = Math.Min(start + length * (i + 1) / points, data.Length);
                var slice = data.Skip((int)from).Take((int)Math.Max(0, to - from)).DefaultIfEmpty(double.NaN);
                Min[i] = slice.Min();
                Max[i] = slice.Max();
            }
        }

        public double[] Min { get; }
        public double[] Max { get; }
    }
}
