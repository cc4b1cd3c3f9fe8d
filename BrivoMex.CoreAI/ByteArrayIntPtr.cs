/*
 * Exposes a managed byte array as a pointer for native calls. The base class is a do-nothing
 * version whose Ptr returns IntPtr.Zero. The Pin subclass pins the array with a GCHandle so its
 * address stays fixed. LocalCopy copies the bytes into unmanaged memory from AllocHGlobal. The
 * pointer is valid only until Free or Dispose runs.
 */
using System;
using System.Runtime.InteropServices;

namespace BrivoMex.CoreAI
{
    public class ByteArrayIntPtr : IDisposable
    {
        public ByteArrayIntPtr(byte[] bytes) { }

        public virtual IntPtr Ptr() { return IntPtr.Zero; }

        public static implicit operator System.IntPtr(ByteArrayIntPtr ab)
        {
            return ab.Ptr();
        }

        public virtual void Free() { }

        public virtual void Dispose() { }
    }

    public class ByteArrayIntPtr_Pin : ByteArrayIntPtr
    {
        public ByteArrayIntPtr_Pin(byte[] bytes)
            : base(bytes)
        {
            _pinnedArray = GCHandle.Alloc(bytes, GCHandleType.Pinned);
        }

        public override IntPtr Ptr() { return _pinnedArray.AddrOfPinnedObject(); }

        public override void Free()
        {
            // The IsAllocated check makes repeated Free or Dispose calls harmless.
            if (_pinnedArray.IsAllocated)
                _pinnedArray.Free();
        }

        public override void Dispose()
        {
            Free();
        }

        private GCHandle _pinnedArray;
    }

    internal class ByteArrayIntPtr_LocalCopy : ByteArrayIntPtr
    {
        public ByteArrayIntPtr_LocalCopy(byte[] bytes)
            : base(bytes)
        {
            unmanagedPointer = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, unmanagedPointer, bytes.Length);
            _isFree = false;
        }

        public override IntPtr Ptr() { return unmanagedPointer; }
        public override void Free()
        {
            // _isFree keeps a second Free or Dispose from releasing the same block twice.
            if (!_isFree)
            {
                _isFree = true;
                Marshal.FreeHGlobal(unmanagedPointer);
            }
        }
        public override void Dispose()
        {
            Free();
        }

        IntPtr unmanagedPointer;
        bool _isFree;
    }
}
