using System;
using System.Collections.Generic;

using Elsys.TransPC.Devices;
using Elsys.TransPC.Devices.Api2;
namespace AcousticEmissionPlugin
{
    /// <summary>
    /// ChannelSystem implementation using TpcSystemHolder as data provider.
    /// </summary>
    public class TpcChannelSystem : IAESystem
    {
        /// <summary>
        /// Both lists are rebuilt together on every connect, disconnect or error status change, so
        /// callers must not hold on to a returned list across those events.
        /// </summary>
        IList<IAEChannel> _activeInputs;
        IList<IAEChannel> _allInputs;

        // --- Constructor -------------------------------------------------------------------------

        /// <summary>
        /// Constructor for the TpcChannelSystem implementation.
        /// </summary>
        public TpcChannelSystem()
        {
            // Subscribing to static events keeps this instance alive until Dispose removes the
            // handlers again.
            TpcSystemHolder.DeviceConnected += TpcSystemHolder_DeviceConnected;
            TpcSystemHolder.DevicesDisconnected += TpcSystemHolder_DevicesDisconnected;
            TpcSystemHolder.ErrorStatusChanged += TpcSystemHolder_ErrorStatusChanged;

            // Built once here so GetAllInputs never returns null, even before any device event has
            // fired.
            BuildChannelList();
        }

        public bool IsValid
        {
            get
            {
                // Only the first device and its first board are checked; the other properties rely
                // on this same pair.
                return TpcSystemHolder.TheTpcSystem.Devices.Count > 0 && TpcSystemHolder.TheTpcSystem.Devices[0].Boards.Count > 0;
            }
        }

        /// <summary>
        /// Number of blocks collected in one measurement.
        /// </summary>
        public long NrOfBlks
        {
            get
            {
                if (!IsValid)
                    return 0;

                // Repeats the IsValid check, so this branch is always taken once IsValid has
                // passed and the final return 0 is reached only through the early exit.
                if (TpcSystemHolder.TheTpcSystem.Devices.Count > 0 && TpcSystemHolder.TheTpcSystem.Devices[0].Boards.Count > 0)
                {
                    var board = TpcSystemHolder.TheTpcSystem.Devices[0].Boards[0];
                    // In ECR mode the block count comes from the ECR maximum rather than the fixed
                    // block count, so the value is an upper bound there.
                    if (!board.TimeBaseSettings.IsEcr)
                        return board.TimeBaseSettings.BlkNumberOfBlocks;
                    else
                        return board.TimeBaseSettings.EcrMaximumNumberOfBlocks;
                }

                return 0;
            }
        }

        /// <summary>
        /// If a device is connected, the device name is returned.
        /// Otherwise, "" is returned.
        /// </summary>
        public string Source
        {
            get
            {
                // Only the first device is named; with several devices connected the others are
                // not reflected.
                if (TpcSystemHolder.TheTpcSystem.Devices.Count > 0)
                    return TpcSystemHolder.TheTpcSystem.Devices[0].Info.DeviceName;

                return "";
            }
        }

        void TpcSystemHolder_DeviceConnected(object sender, ConfigurationChangedEventArgs e)
        {
            BuildChannelList();
        }

        void TpcSystemHolder_DevicesDisconnected(object sender, DevicesEventArgs e)
        {
            BuildChannelList();
        }

        void TpcSystemHolder_ErrorStatusChanged(object sender, ErrorStatusChangedEventArgs e)
        {
            BuildChannelList();
        }

        #region IDisposable Members

        /// <summary>
        /// Disposing the object. Unregisters event handlers.
        /// </summary>
        public void Dispose()
        {
            TpcSystemHolder.DeviceConnected -= TpcSystemHolder_DeviceConnected;
            TpcSystemHolder.DevicesDisconnected -= TpcSystemHolder_DevicesDisconnected;
            TpcSystemHolder.ErrorStatusChanged -= TpcSystemHolder_ErrorStatusChanged;
        }

        #endregion

        /// <summary>
        /// Each TpcAEChannel is created fresh, so channel objects from a previous build are not
        /// reused and reference comparisons against them will fail.
        /// </summary>
        void BuildChannelList()
        {
            {
                // The active list holds only the inputs that are active, as separate objects from
                // those of the list of all inputs.
                var inputs = TpcSystemHolder.TheTpcSystem.GetAllInputs();

                var aeChannels = new List<IAEChannel>();
                foreach (var tpcInput in inputs)
                {
                    IAEChannel chn = new TpcAEChannel(this, tpcInput);
                    if (chn.IsActive)
                        aeChannels.Add(chn);
                }
                _activeInputs = aeChannels;
            }

            {
                var inputs = TpcSystemHolder.TheTpcSystem.GetAllInputs();

                var aeChannels = new List<IAEChannel>();
                foreach (var tpcInput in inputs)
                {
                    IAEChannel chn = new TpcAEChannel(this, tpcInput);
                    aeChannels.Add(chn);
                }
                _allInputs = aeChannels;
            }
        }

        /// <summary>
        /// Returns list of all inputs that can be used as channels.
        /// </summary>
        public IList<IAEChannel> GetAllInputs(bool mustBeActive)
        {
            if (mustBeActive)
                return _activeInputs;
            else
                return _allInputs;
        }

        /// <summary>
        /// Is a measurement running?
        /// </summary>
        public bool IsRecording()
        {
            return TpcSystemHolder.TheTpcSystem.IsRecording();
        }
    }
}
