/*
 * Converts strings and string builders into zero-terminated wide-character buffers in unmanaged
 * memory and reads such buffers back. A buffer made from a StringBuilder is recorded against its
 * pointer, so native text can later be copied back into that same builder. CleanUpNativeData drops
 * the record and frees the memory.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Zendaren.Drivers10.Fptr
{
    public class WCharMarshaler : ICustomMarshaler
    {
        /// <summary>
        /// Maps each buffer made from a StringBuilder to that builder; an entry lasts until
        /// CleanUpNativeData removes it.
        /// </summary>
        private IDictionary<IntPtr, StringBuilder> _strings = new ConcurrentDictionary<IntPtr, StringBuilder>();

        private static WCharMarshaler _staticInstance;

        public IntPtr MarshalManagedToNative(object managedObj)
        {
            if (managedObj == null)
            {
                return IntPtr.Zero;
            }

            byte[] bytes;
            IntPtr pNativeData;

            if (managedObj is string text)
            {
                bytes = OSDetector.Encoding.GetBytes(text);
                // Room for the encoded text plus one zero terminator symbol.
                pNativeData = Marshal.AllocHGlobal(bytes.Length + OSDetector.SymbolSize);
            }
            else if (managedObj is StringBuilder sb)
            {
                bytes = OSDetector.Encoding.GetBytes(sb.ToString());

                // Pads or cuts the bytes to the builder's full capacity so native code has that
                // room to write into; for example, capacity 10 with SymbolSize 2 gives 20 bytes,
                // plus 2 for the terminator.
                Array.Resize(ref bytes, sb.Capacity * OSDetector.SymbolSize);

                pNativeData = Marshal.AllocHGlobal(bytes.Length + OSDetector.SymbolSize);

                _strings.Add(pNativeData, sb);
            }
            else
            {
                throw new MarshalDirectiveException("WCharMarshaler must be used on a String or StringBuilder.");
            }

            // The loop after the copy writes SymbolSize zero bytes as the terminator.
            Marshal.Copy(bytes, 0, pNativeData, bytes.Length);
            for (int i = 0; i < OSDetector.SymbolSize; i++)
            {
                Marshal.WriteByte(pNativeData + bytes.Length + i, 0);
            }
            return pNativeData;
        }

        public unsafe object MarshalNativeToManaged(IntPtr pNativeData)
        {
            int len;
            // Scans 2-byte units on Windows and 4-byte units elsewhere until it reaches a zero
            // unit; len is the unit count times SymbolSize, without the terminator.
            if (OSDetector.Type == OSDetector.OSType.Windows)
            {
                var ptr = (short*)pNativeData;
                while (*ptr != 0)
                {
                    ptr++;
                }
                len = (int)(ptr - (short*)pNativeData) * OSDetector.SymbolSize;
            }
            else
            {
                var ptr = (int*)pNativeData;
                while (*ptr != 0)
                {
                    ptr++;
                }
                len = (int)(ptr - (int*)pNativeData) * OSDetector.SymbolSize;
            }

            var bytes = new byte[len];
            Marshal.Copy(pNativeData, bytes, 0, len);
            // Only pointers made from a StringBuilder are recorded, so any other pointer throws
            // here.
            if (!_strings.TryGetValue(pNativeData, out var buffer))
            {
                throw new MarshalDirectiveException("Can`t find StringBuffer for pointer");
            }
            // Refills the original builder in place and returns that same instance.
            buffer.Clear();
            buffer.Append(OSDetector.Encoding.GetString(bytes));

            return buffer;
        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
            _strings.Remove(pNativeData);
            Marshal.FreeHGlobal(pNativeData);
        }

        public void CleanUpManagedData(object managedObj)
        {
            // Empty.
        }

        public int GetNativeDataSize()
        {
            // -1 marks the native size as not fixed.
            return -1;
        }

        /// <summary>
        /// Every cookie gets the same lazily created instance.
        /// </summary>
        public static ICustomMarshaler GetInstance(string cookie)
        {
            if (_staticInstance == null)
            {
                return _staticInstance = new WCharMarshaler();
            }

            return _staticInstance;
        }
    }
}
