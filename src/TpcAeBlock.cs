/*
 * Adapts recorded TransPC data to the acoustic-emission interfaces: TpcAEChannel wraps one
 * hardware input and returns a TpcAeBlock for a recorded block chosen by index. Block metadata is
 * not stored but read from the underlying recorded block on each property access. Minimum and
 * maximum values come from an envelope of the test signal, taken over a block length that depends
 * on whether the board's time base is ECR.
 */
using System;

using Elsys.TpcAccess;
using Elsys.TpcAccess.Enumerations;
using Elsys.TransPC.Devices;


namespace AcousticEmissionPlugin
{
    public class TpcAeBlock : IAEBlock
    {
        private RecordedDataBlock _block;

        public TpcAeBlock(RecordedDataBlock block)
        {
            this._block = block;
        }
        public double SampleRateHertz => _block.TMetaData.SampleRateHertz;

        public DateTime StartTime => _block.TMetaData.StartTime;

        public double TriggerTimeSeconds => _block.TMetaData.TriggerTimeSeconds;

        public long TriggerSample => _block.TMetaData.TriggerSample;

        public long BlockLength => _block.TMetaData.BlockLength;

        public int BlockNumber => _block.BlockNumber;

        /// <summary>
        /// True only for block number 0, and only when the board's cluster runs in ECRDual or
        /// ECRIntrinsicDual mode; the operation mode may be queried twice.
        /// </summary>
        public bool IsEcrDual => (_block.Input.TransPCSystem.GetOperationMode(_block.Input.Board.ClusterNumber) == TimeBaseMode.ECRDual
                                   || _block.Input.TransPCSystem.GetOperationMode(_block.Input.Board.ClusterNumber) == TimeBaseMode.ECRIntrinsicDual)
                                 && (_block.BlockNumber == 0);

        public double[] GetData(DataConvertType type)
        {
            // Volt selects the test signal; every other convert type selects the measurement
            // data.
            return _block.GetData(type == DataConvertType.Volt ? DataType.TestSignal : DataType.Measurement);
        }
    }


    public class TpcAEChannel : IAEChannel
    {
        Input _input;
        public TpcAEChannel(IAESystem system, Input input)
        {
            this._input = input;
            System = system;
        }
        public IAESystem System { get; private set; }

        /// <summary>
        /// Joins the device index, board address and one-based input index with no separator, so
        /// device 1, board 2 and input index 0 give "121".
        /// </summary>
        public string Name => string.Format("{0}{1}{2}", _input.Device.DeviceIndex, _input.Board.BoardAddress, _input.InputIndex + 1);
  
        public bool IsActive => _input.AmplifierSettings.InputMode != InputMode.Inactive;

        public int NrOfRecordedBlocks => _input.RecordedBlocks.Count;

        public double GetMinValue(int blockNr)
        {
            RecordedDataBlock block = _input.RecordedBlocks[blockNr];
            long blockSize = GetBlockSize(_input);

            // Requests the envelope from sample 0 across the full block size and returns the first
            // entry of its minimum series.
            return  block.GetEnvelopeData(0, blockSize, 2, DataType.TestSignal).Min[0];
        }

        public double GetMaxValue(int blockNr)
        {
            RecordedDataBlock block = _input.RecordedBlocks[blockNr];
            long blockSize = GetBlockSize(_input);

            return block.GetEnvelopeData(0, blockSize, 2, DataType.TestSignal).Max[0];
        }
        private long GetBlockSize(Input input)
        {
            Board board = input.Board;
            if (!board.TimeBaseSettings.IsEcr) return board.TimeBaseSettings.BlkBlockLength;
            else return board.TimeBaseSettings.EcrMaximumBlockLength;
        }
        public IAEBlock GetBlock(int blockNr)
        {
            return new TpcAeBlock(_input.RecordedBlocks[blockNr]);
        }
        
    }
}
