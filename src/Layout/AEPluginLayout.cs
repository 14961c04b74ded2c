/*
 * Holds the selected channel numbers, starting as an empty list.
 */
using System.Collections.Generic;

namespace AcousticEmissionPlugin.Layout
{
    public class AEPluginLayout
    {
        public List<int> SelectedChannels { get; set; } = new List<int>();
    }
}
