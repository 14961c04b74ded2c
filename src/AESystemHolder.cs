/*
 * Keeps one process-wide holder for the current acoustic-emission system, created lazily on first
 * access to Instance. Assigning System disposes the previous system, stores the new one and then
 * raises SystemChanged so listeners can re-read it.
 */
using System;

namespace AcousticEmissionPlugin
{
    public class AESystemHolder
    {
        #region Fields

        private static AESystemHolder _instance;
        private IAESystem _system;
        
        #endregion

        #region Events

        public event EventHandler SystemChanged;

        #endregion

        #region Constructor

        private AESystemHolder(){}

        #endregion

        #region Properties

        public static AESystemHolder Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AESystemHolder();
                }

                return _instance;
            }
        }

        public IAESystem System
        {
            get { return _system; }
            set
            {
                // Assigning an equal system returns early, so there is no dispose and no event.
                // Assigning null while already null passes this check and still raises the event.
                if (_system != null && _system.Equals(value))
                {
                    return;
                }

                if (_system != null)
                {
                    _system.Dispose();
                }

                // The old system is disposed before the event fires, so handlers only see the new
                // one.
                _system = value;
                RaiseSystemChangedEvent();
            }
        }

        #endregion

        #region Methods

        protected void RaiseSystemChangedEvent()
        {
            if (SystemChanged != null) 
                SystemChanged(this,EventArgs.Empty);
        }

        #endregion
    }
}
