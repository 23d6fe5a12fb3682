/*
 * Detects the host OS lazily and exposes it with the byte size of a native wide character and the
 * matching text encoding: two-byte UTF-16 on Windows, four-byte UTF-32 elsewhere. Each public
 * getter runs detection on its first read, so callers need no setup call.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zendaren.Drivers10.Fptr
{
    public class OSDetector
    {
        public enum OSType
        {
            None,
            Unknown,
            Linux,
            Windows,
            OSX,
        }

        /// <summary>
        /// Checks Windows, then Linux, then macOS; any other platform gets Unknown with the
        /// four-byte UTF-32 defaults.
        /// </summary>
        private static void Initialize()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                _os = OSType.Windows;
            _symbolSize = 2;
            _textEncoding = Encoding.Unicode;
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                _os = OSType.Linux;
                _symbolSize = 4;
                _textEncoding = Encoding.UTF32;
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                _os = OSType.OSX;
                _symbolSize = 4;
                _textEncoding = Encoding.UTF32;
            }
            else
            {
                _os = OSType.Unknown;
                _symbolSize = 4;
                _textEncoding = Encoding.UTF32;
            }
            // Set last, after all three values are assigned.
            _initialized = true;
        }

        public static OSType Type
        {
            get
            {
                if (!_initialized)
                {
                    Initialize();
                }
                return _os;
            }
        }

        public static int SymbolSize
        {
            get
            {
                if (!_initialized)
            {
                Initialize();
            }
            return _symbolSize;
            }
        }

        public static Encoding Encoding
        {
            get
            {
                if (!_initialized)
                {
                    Initialize();
                }
                return _textEncoding;
            }
        }

        private static bool _initialized = false;
        /// <summary>
        /// These placeholder values (-1, None, Encoding.Default) are never returned, because each
        /// getter runs Initialize first.
        /// </summary>
        private static int _symbolSize = -1;
        private static OSType _os = OSType.None;
        private static Encoding _textEncoding = Encoding.Default;
    }
}
