/*
 * Carries a controller's new state and an accompanying text message to handlers.
 */
using System;

namespace Vision.CheckImaging.Interface
{
    public class StateChangedEventArgs : EventArgs
    {
        public ScannerControllerState State { get; set; }
        public string Message { get; set; }
    }
}
