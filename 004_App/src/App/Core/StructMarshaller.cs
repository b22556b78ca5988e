/*
 * Converts a struct to and from its unmanaged byte layout through a temporary native buffer of
 * Marshal.SizeOf(T) bytes. ToBytes marshals the struct into the buffer and copies the bytes out,
 * while FromBytes copies bytes in and marshals a struct back. Each buffer is allocated with
 * AllocHGlobal and freed in finally.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Core {
    public static class StructMarshaller {
        public static byte[] ToBytes<T>(T value) where T : struct {
            int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
            byte[] bytes = new byte[size];
            System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            try {
                // false, because the fresh buffer holds no earlier structure whose fields would
                // need freeing first.
                System.Runtime.InteropServices.Marshal.StructureToPtr<T>(value, buffer, false);
                System.Runtime.InteropServices.Marshal.Copy(buffer, bytes, 0, size);
                // Frees what StructureToPtr allocated for string and array fields.
                System.Runtime.InteropServices.Marshal.DestroyStructure<T>(buffer);
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            }
            return bytes;
        }
        public static T FromBytes<T>(byte[] bytes) where T : struct {
            int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
            System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            try {
                // bytes must hold at least SizeOf(T) bytes, since a shorter array makes
                // Marshal.Copy throw; any extra bytes are ignored.
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, buffer, size);
                return (T)System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, typeof(T));
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
