/*
 * Adapts an opened recorded trace file to the acoustic-emission system interfaces.
 * FileChannelSystem wraps the read handle and, if the file is open, creates one FileAEChannel for
 * each channel of the first measurement only. Each channel hands out FileAeBlock wrappers that
 * forward sample rate, timing, length and data reads to the file's blocks. Disposing the system
 * disposes the handle.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Elsys.DataSources;
using Elsys.HdfFiles;
using Elsys.HdfFiles.FileStructure;

namespace AcousticEmissionPlugin
{
    
    public class FileAeBlock : IAEBlock
    {
        private IBlock _block;

        /// <summary>
        /// blockNr is the block's index within its channel, and IsEcrDual depends on it.
        /// </summary>
        public FileAeBlock(IBlock block, int blockNr)
        {
            _block = block;
            BlockNumber = blockNr;
        }

        public double SampleRateHertz
        {
            get { return _block.SampleRateHertz; }
        }

        public DateTime StartTime
        {
            get { return _block.StartTime; }
        }

        public double TriggerTimeSeconds
        {
            get { return _block.TriggerTimeSeconds; }
        }

        public long TriggerSample
        {
            get { return _block.TriggerSample; }
        }

        public long BlockLength
        {
            get { return _block.BlockLength; }
        }

        public int BlockNumber { get; private set; }

        public bool IsEcrDual
        {
            get
            {
                IChannel channel = _block.Channel;
                // True only for block 0 when the channel has a second block with a different
                // sample rate. For example, block 0 at 10 MHz and block 1 at 1 MHz gives true. Any
                // later block, a single-block channel or equal rates give false.
                return BlockNumber == 0 && channel.Blocks.Count > 1 && 
                    channel.Blocks[1].SampleRateHertz != _block.SampleRateHertz;
            }
        }

        public double[] GetData(DataConvertType type)
        {
            // Reads the whole block from sample 0. BlockLength is cast to int, so it must fit in
            // an int.
            return _block.GetData(0, (int)BlockLength, 
                type == DataConvertType.Volt ? 
                    DataType_File.Raw : DataType_File.RealValue);
        }
    }

    public class FileAEChannel : IAEChannel
    {
        public FileAEChannel(IAESystem system, IChannel channel)
        {
            System = system;
            _channel = channel;
        }

        private IChannel _channel;
        public IAESystem System { get; private set; }

        public string Name
        {
            get { return _channel.Name; }
        }

        /// <summary>
        /// Every file channel reports itself active, so callers filtering on IsActive see all of
        /// them.
        /// </summary>
        public bool IsActive
        {
            get { return true; }
        }

        public int NrOfRecordedBlocks
        {
            get { return _channel.Blocks.Count; }            
        }

        /// <summary>
        /// Reads the maximum cell of the first slice of a min/max reduction over the start of the
        /// block.
        /// </summary>
        public double GetMaxValue(int blockNr)
        {
            return _channel.Blocks[blockNr].GetMinMaxData(0, 1, 2)[0, 1];
        }

        /// <summary>
        /// Uses the same reduction as GetMaxValue but reads the minimum cell [0, 0] instead of [0,
        /// 1].
        /// </summary>
        public double GetMinValue(int blockNr)
        {
            return _channel.Blocks[blockNr].GetMinMaxData(0, 1, 2)[0, 0];
        }

        public IAEBlock GetBlock(int blockNr)
        {
            // Each call creates a new wrapper. blockNr indexes the channel's block list and is
            // stored for IsEcrDual.
            return new FileAeBlock(_channel.Blocks[blockNr], blockNr);
        }

        static Regex _channelRegex = new Regex(@"
            (?<dev>[0-9]*)[.]
            (?<brd>[A-Za-z])
            (?<inp>[0-9]+)",
            RegexOptions.IgnoreCase |
            RegexOptions.ExplicitCapture |
            RegexOptions.IgnorePatternWhitespace);
    }

    public class FileChannelSystem : IAESystem, IDisposable
    {
        #region Fields

        private Tpc5FileReadHandle _handle;
        private IList<IAEChannel> _allChannels = new List<IAEChannel>();
        
        public FileChannelSystem(Tpc5FileReadHandle handle)
        {
            _handle = handle;

            // Channels are built only when the handle is open. Otherwise the list stays empty and
            // GetAllInputs returns no channels.
            if (IsValid)
            {
                IMeasurement measurement = handle.Tpc5File.Measurements[0];
                _allChannels = new List<IAEChannel>();
                foreach (IChannel channel in measurement.Channels)
                {
                    _allChannels.Add(new FileAEChannel(this, channel));
                }
            }
        }

        public bool IsValid
        {
            get { return _handle.IsOpen;  }
        }

        public long NrOfBlks
        {
            get
            {
                // Counted on the first channel of the first measurement. Returns 0 when the handle
                // is not open.
                if (IsValid)
                {
                    return _handle.Tpc5File.Measurements[0].Channels[0].Blocks.Count;
                }
                
                return 0;
            }
        }

        public string Source
        {
            get
            {
                if (_handle.IsOpen)
                {
                    // Returns the file name without its directory, e.g. a path ending in run.tpc5
                    // gives run.tpc5. Returns empty when the handle is not open.
                    return System.IO.Path.GetFileName(_handle.FilePath);
                }

                return "";
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Closes the underlying file handle. AESystemHolder calls this when another system
        /// replaces this one.
        /// </summary>
        public void Dispose()
        {
            _handle.Dispose();
        }

        public IList<IAEChannel> GetAllInputs(bool mustBeActive)
        {
            // Returns the list instance built in the constructor on every call.
            return _allChannels;
        }

        public bool IsRecording()
        {
            return false;
        }

        #endregion
    }
}
