/*
 * Holds one channel's hit rate and energy as a row whose two numeric properties raise change
 * notifications through the base class's SetProperty, while the channel stays fixed after
 * construction.
 */
using Elsys.Utils;

namespace AcousticEmissionPlugin
{
    class ScalarRow : NotifyPropertyChangedBase
    {

        public ScalarRow(IAEChannel input, double hitRate, double energy)
        {
            this.Input = input;
            this.HitRate = hitRate;
            this.Energy = energy;
        }
        public IAEChannel Input { get; private set; }
        private double _hitRate;
        private double _energy;
        public double HitRate { get { return _hitRate; } set { SetProperty(ref _hitRate, value); } }
        public double Energy { get { return _energy; } set { SetProperty(ref _energy, value); } }
    }
    
}
