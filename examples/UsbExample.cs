using System;
using System.Windows.Forms;
using Vision.CheckImaging.Interface;

namespace Examples
{
    /// <summary>
    /// usb: registers a form's window for USB device-interface notifications, then unregisters it.
    /// Run it under xvfb-run; no device arrives here, so no WM_DEVICECHANGE message comes.
    /// </summary>
    public static class UsbExample
    {
        public static int Run(string[] args)
        {
            using (var form = new Form())
            {
                UsbNotification.RegisterForUsbDeviceNotification(form.Handle);
                Console.WriteLine("Registered window 0x" + form.Handle.ToString("x") + " for USB device-interface notifications.");
                UsbNotification.UnregisterForUsbDeviceNotification();
                Console.WriteLine("Unregistered it.");
            }
            return 0;
        }
    }
}
