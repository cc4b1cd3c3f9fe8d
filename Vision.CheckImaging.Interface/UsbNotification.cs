/*
 * Registers a window through the Win32 RegisterDeviceNotification call so that it receives
 * WM_DEVICECHANGE messages for USB device interfaces, and unregisters it again later. The public
 * constants let the window's message handler recognize device-change messages and their arrival
 * and removal events. Registration builds the filter in unmanaged memory and keeps the returned
 * handle in one static field, so a second registration overwrites the first and only the latest
 * one can be unregistered.
 */
using System;
using System.Runtime.InteropServices;

namespace Vision.CheckImaging.Interface
{
    public static class UsbNotification
    {
        public const Int32 DBT_DEVICEARRIVAL = 0x8000;
        public const Int32 DBT_DEVICEREMOVECOMPLETE = 0x8004;
        public const Int32 WM_DEVICECHANGE = 0x0219;

        private static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
        
        private const Int32 DBT_DEVTYP_DEVICEINTERFACE = 5;
        private  static IntPtr _notificationHandle;

        /// <summary>
        /// Sequential layout matches the Win32 device-interface broadcast header: size, device
        /// type, reserved, class GUID, then the first name character.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DeviceNotificationBroadcast
        {
            internal Int32 Size;
            internal Int32 DeviceType;
            internal Int32 Reserved;
            internal Guid ClassGuid;
            internal Int16 Name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(
            IntPtr recipient, 
            IntPtr notificationFilter, 
            Int32 flags);

        [DllImport("user32.dll")]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        public static void RegisterForUsbDeviceNotification(IntPtr windowHandle)
        {
            var deviceNotificationBroadcast = new DeviceNotificationBroadcast()
            {
                DeviceType = DBT_DEVTYP_DEVICEINTERFACE,
                Reserved = 0,
                ClassGuid = GUID_DEVINTERFACE_USB_DEVICE,
                Name = 0
            };
            
            // The size field must hold the marshaled byte size of the structure, so it is computed
            // from the layout before the copy into unmanaged memory.
            deviceNotificationBroadcast.Size = Marshal.SizeOf(deviceNotificationBroadcast);
            var deviceNotificationBroadcastPtr = Marshal.AllocHGlobal(deviceNotificationBroadcast.Size);
            Marshal.StructureToPtr(deviceNotificationBroadcast, deviceNotificationBroadcastPtr, true);

            // Flags of 0 mark the recipient as a window handle; a zero return signals failure and
            // is stored unchanged.
            _notificationHandle = RegisterDeviceNotification(windowHandle, deviceNotificationBroadcastPtr, 0);
            // The filter is read during the call only, so its buffer is released here.
            Marshal.FreeHGlobal(deviceNotificationBroadcastPtr);
        }

        public static void UnregisterForUsbDeviceNotification()
        {
             // Releases whichever handle the most recent registration stored.
             UnregisterDeviceNotification(_notificationHandle);
        }
    }
}
