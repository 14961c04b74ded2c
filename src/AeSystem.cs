using System;
using System.Collections.Generic;

namespace AcousticEmissionPlugin
{
    /// <summary>
    /// Original data type of all blocks in a measurement.
    /// </summary>
    public enum DataConvertType
    {
        /// <summary>
        /// Raw voltage samples.
        /// </summary>
        Volt,
        /// <summary>
        /// Samples scaled to the physical unit configured for the input.
        /// </summary>
        PhysicalUnit
    }
    
    
    public interface IAEBlock
    {
        /// <summary>
        /// Used together with TriggerSample to place the trigger within the block.
        /// </summary>
        double SampleRateHertz { get; }
        DateTime StartTime { get; }
        double TriggerTimeSeconds { get; }
        long TriggerSample { get; }
        long BlockLength { get; }
        /// <summary>
        /// Block numbers are passed as int here while IAESystem.NrOfBlks is a long.
        /// </summary>
        int BlockNumber { get; }
        bool IsEcrDual { get; }

        double[] GetData(DataConvertType type);
    }

    public interface IAEChannel
    {
        IAESystem System { get; }
        string Name { get; }
        /// <summary>
        /// An inactive channel still appears in GetAllInputs when mustBeActive is false.
        /// </summary>
        bool IsActive { get; }
        int NrOfRecordedBlocks { get; }

        double GetMinValue(int blockNr);
        double GetMaxValue(int blockNr);

        /// <summary>
        /// blockNr is expected to be below NrOfRecordedBlocks.
        /// </summary>
        IAEBlock GetBlock(int blockNr);
    }

    public interface IAESystem : IDisposable
    {
        /// <summary>
        /// Callers should check this before relying on NrOfBlks or Source.
        /// </summary>
        bool IsValid { get; }
        long NrOfBlks { get; }
        string Source { get; }
        bool IsRecording();
        /// <summary>
        /// Returns list of all inputs that can be used as channels.
        /// If parameter mustBeActive is true, only active channels are returned.
        /// An input is active if it is assigned to a board with a clock.
        /// </summary>
        IList<IAEChannel> GetAllInputs(bool mustBeActive);
    }    
}
