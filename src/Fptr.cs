/*
 * Wraps the native fptr10 driver behind IFptr: each instance owns one native handle from
 * fptr_create, and every call passes that handle to a native export. Calls that take strings,
 * buffers or typed parameters go through DllImport declarations. The long list of parameterless
 * commands goes through Call instead, which turns the calling method's name into an export name
 * and invokes it through a function pointer. Text output is read into a StringBuilder and read
 * again with a bigger buffer when the driver reports a longer length. Parameters are staged
 * through the Set overloads under a kind of 0, 1 or 2 and read back with the getParam methods.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Zendaren.Drivers10.Fptr
{
	/// <summary>
	/// Its only instance state is the native handle. Nothing in the class releases that handle
	/// except an explicit destroy() call.
	/// </summary>
	public class Fptr : IFptr
	{
		/// <summary>
		/// Serves both as the DllImport library name and as the name loaded explicitly into
		/// _library, so both binding paths name the same native module.
		/// </summary>
		private const string Library = "fptr10";
		private const CallingConvention Cdecl = CallingConvention.Cdecl;
		/// <summary>
		/// Loaded once when the type is initialized, searching relative to this assembly. Call
		/// looks up its exports in this handle. A load failure therefore surfaces as a
		/// TypeInitializationException on first use of Fptr.
		/// </summary>
		private static readonly IntPtr _library = NativeLibrary.Load(Library, typeof(Fptr).Assembly, null);
		/// <summary>
		/// The native object handle, filled by the constructor and passed as the first argument to
		/// every export.
		/// </summary>
		private IntPtr _handle;

		/// <summary>
		/// Fills _handle through the out parameter before any other member can run.
		/// </summary>
		public Fptr() => fptr_create(out _handle);

		#region Native

		/// <summary>
		/// Every string argument and string buffer below crosses the boundary through
		/// WCharMarshaler rather than default marshaling. These imports bind by the library name
		/// and the Cdecl convention declared above.
		/// </summary>
		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern int fptr_create(out IntPtr handle);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern void fptr_destroy(ref IntPtr handle);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern IntPtr fptr_get_version_string();

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern int fptr_log_write(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(WCharMarshaler))] string tag, int level, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(WCharMarshaler))] string message);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern int fptr_change_label(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(WCharMarshaler))] string label);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern int fptr_show_properties(IntPtr handle, int parentType, IntPtr parent);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern int fptr_set_settings(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(WCharMarshaler))] string settings);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern void fptr_set_single_setting(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(WCharMarshaler))] string key, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(WCharMarshaler))] string setting);

		/// <summary>
		/// Buffer getters share one shape: the caller passes a StringBuilder and its capacity, and
		/// the driver returns the full length. Text uses that length to decide whether to read
		/// again.
		/// </summary>
		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern int fptr_get_settings(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(WCharMarshaler))] StringBuilder value, int size);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern int fptr_get_single_setting(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(WCharMarshaler))] string key, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(WCharMarshaler))] StringBuilder value, int size);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern int fptr_error_description(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(WCharMarshaler))] StringBuilder value, int size);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern int fptr_error_recommendation(IntPtr handle, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(WCharMarshaler))] StringBuilder value, int size);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern int fptr_get_param_str(IntPtr handle, int paramID, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(WCharMarshaler))] StringBuilder value, int size);

		/// <summary>
		/// Booleans and signed ints from the setParam families are funneled into this unsigned
		/// form. The kind argument is the 0, 1 or 2 chosen by those families.
		/// </summary>
		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern void fptr_set_param_int(IntPtr handle, int kind, int paramID, UInt32 value);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern void fptr_set_param_double(IntPtr handle, int kind, int paramID, double value);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern void fptr_set_param_bytearray(IntPtr handle, int kind, int paramID, byte[] value, int size);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern void fptr_set_param_datetime(IntPtr handle, int kind, int paramID, int year, int month, int day, int hour, int minute, int second);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern void fptr_set_param_str(IntPtr handle, int kind, int paramID, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(WCharMarshaler))] string value);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern UInt32 fptr_get_param_int(IntPtr handle, int paramID);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern double fptr_get_param_double(IntPtr handle, int paramID);

		/// <summary>
		/// Returns the full size of the stored array, which getParamByteArray compares against the
		/// length of the buffer it passed.
		/// </summary>
		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern int fptr_get_param_bytearray(IntPtr handle, int paramID, byte[] value, int size);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern void fptr_get_param_datetime(IntPtr handle, int paramID, out int year, out int month, out int day, out int hour, out int minute, out int second);

		[DllImport(Library, CallingConvention = Cdecl)]
		private static extern int fptr_is_param_available(IntPtr handle, int paramID);

		/// <summary>
		/// Gets the caller's name through CallerMemberName and turns it into an export name: each
		/// capital letter becomes an underscore plus its lowercase form. So printText calls
		/// fptr_print_text and execDriverScriptById calls fptr_exec_driver_script_by_id. The export
		/// is looked up on every call and invoked with only the handle. Renaming a command method
		/// changes which export it reaches, and NativeLibrary.GetExport throws when that export
		/// does not exist.
		/// </summary>
		private unsafe int Call([CallerMemberName] string member = null) =>
			((delegate* unmanaged[Cdecl]<IntPtr, int>)NativeLibrary.GetExport(_library, "fptr_" + Regex.Replace(member, "[A-Z]", m => "_" + char.ToLowerInvariant(m.Value[0]))))(_handle);

		/// <summary>
		/// The driver writes the text only when it fits, and returns its length either way.
		/// </summary>
		private static string Text(Func<StringBuilder, int> get)
		{
			// 256 characters is a first guess; longer text costs a second native call.
			var value = new StringBuilder(256);
			int length = get(value);
			// Worked case: a 414-character settings string makes the driver return 414. That
			// exceeds 256, so the call repeats into a builder sized to exactly 414, and that
			// builder replaces the first one.
			if (length > value.Capacity)
			{
				get(value = new StringBuilder(length));
			}
			return value.ToString();
		}

		private void Set(int kind, int paramID, UInt32 value) => fptr_set_param_int(_handle, kind, paramID, value);

		private void Set(int kind, int paramID, double value) => fptr_set_param_double(_handle, kind, paramID, value);

		/// <summary>
		/// value.Length is read here, so a null array throws NullReferenceException before anything
		/// reaches the driver.
		/// </summary>
		private void Set(int kind, int paramID, byte[] value) => fptr_set_param_bytearray(_handle, kind, paramID, value, value.Length);

		/// <summary>
		/// Only whole seconds are passed: milliseconds and DateTimeKind are dropped, so
		/// 10:20:30.999 is sent as 10:20:30.
		/// </summary>
		private void Set(int kind, int paramID, DateTime value) =>
			fptr_set_param_datetime(_handle, kind, paramID, value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second);

		private void Set(int kind, int paramID, String value) => fptr_set_param_str(_handle, kind, paramID, value);

		#endregion

		#region IFptr

		/// <summary>
		/// Passes the handle by reference so the native side can write back the stored value.
		/// </summary>
		public void destroy() => fptr_destroy(ref _handle);

		/// <summary>
		/// Reads the returned pointer as a null-terminated UTF-8 string; this wrapper does not
		/// release it.
		/// </summary>
		public string version() => Marshal.PtrToStringUTF8(fptr_get_version_string());

		/// <summary>
		/// Reports the version of the managed assembly, independent of the native library.
		/// </summary>
		public string wrapperVersion() => typeof(Fptr).Assembly.GetName().Version.ToString();

		public int logWrite(string tag, int level, string message) => fptr_log_write(_handle, tag, level, message);

		public int changeLabel(string label) => fptr_change_label(_handle, label);

		public int showProperties(int parentType, IntPtr parent) => fptr_show_properties(_handle, parentType, parent);

		/// <summary>
		/// Any nonzero result from fptr_is_opened counts as open.
		/// </summary>
		public bool isOpened() => Call() != 0;

		/// <summary>
		/// Reads fptr_error_code, which reflects the preceding driver call, as the tests show after
		/// printText fails before open.
		/// </summary>
		public int errorCode() => Call();

		public string errorDescription() => Text(value => fptr_error_description(_handle, value, value.Capacity));

		public string errorRecommendation() => Text(value => fptr_error_recommendation(_handle, value, value.Capacity));

		/// <summary>
		/// The status returned by fptr_reset_error is discarded.
		/// </summary>
		public void resetError() => Call();

		public int setSettings(string settings) => fptr_set_settings(_handle, settings);

		public string getSettings() => Text(value => fptr_get_settings(_handle, value, value.Capacity));

		public void setSingleSetting(string key, string setting) => fptr_set_single_setting(_handle, key, setting);

		public string getSingleSetting(string key) => Text(value => fptr_get_single_setting(_handle, key, value, value.Capacity));

		/// <summary>
		/// The three families below differ only in the kind passed to Set: 0 for setParam, 1 for
		/// setNonPrintableParam and 2 for setUserParam.
		/// </summary>
		public void setParam(int paramID, UInt32 value) => Set(0, paramID, value);

		/// <summary>
		/// The cast keeps the bit pattern in an unchecked context: -5 is stored as 4294967291, and
		/// getParamInt returns that value unchanged.
		/// </summary>
		public void setParam(int paramID, Int32 value) => Set(0, paramID, (UInt32)value);

		/// <summary>
		/// Stored as the integer 1 or 0, which getParamBool maps back through a nonzero test.
		/// </summary>
		public void setParam(int paramID, Boolean value) => Set(0, paramID, value ? 1u : 0u);

		public void setParam(int paramID, double value) => Set(0, paramID, value);

		public void setParam(int paramID, byte[] value) => Set(0, paramID, value);

		public void setParam(int paramID, DateTime value) => Set(0, paramID, value);

		public void setParam(int paramID, String value) => Set(0, paramID, value);

		public void setNonPrintableParam(int paramID, UInt32 value) => Set(1, paramID, value);

		public void setNonPrintableParam(int paramID, Int32 value) => Set(1, paramID, (UInt32)value);

		public void setNonPrintableParam(int paramID, Boolean value) => Set(1, paramID, value ? 1u : 0u);

		public void setNonPrintableParam(int paramID, double value) => Set(1, paramID, value);

		public void setNonPrintableParam(int paramID, byte[] value) => Set(1, paramID, value);

		public void setNonPrintableParam(int paramID, DateTime value) => Set(1, paramID, value);

		public void setNonPrintableParam(int paramID, String value) => Set(1, paramID, value);

		public void setUserParam(int paramID, UInt32 value) => Set(2, paramID, value);

		public void setUserParam(int paramID, Int32 value) => Set(2, paramID, (UInt32)value);

		public void setUserParam(int paramID, Boolean value) => Set(2, paramID, value ? 1u : 0u);

		public void setUserParam(int paramID, double value) => Set(2, paramID, value);

		public void setUserParam(int paramID, byte[] value) => Set(2, paramID, value);

		public void setUserParam(int paramID, DateTime value) => Set(2, paramID, value);

		public void setUserParam(int paramID, String value) => Set(2, paramID, value);

		/// <summary>
		/// There is no signed getter, so a value set as Int32 comes back as its unsigned bit
		/// pattern.
		/// </summary>
		public UInt32 getParamInt(int paramID) => fptr_get_param_int(_handle, paramID);

		public Boolean getParamBool(int paramID) => fptr_get_param_int(_handle, paramID) != 0;

		public double getParamDouble(int paramID) => fptr_get_param_double(_handle, paramID);

		public byte[] getParamByteArray(int paramID)
		{
			var value = new byte[256];
			int size = fptr_get_param_bytearray(_handle, paramID, value, value.Length);
			// Worked case: a 300-byte parameter returns 300, which overflows the 256-byte first
			// buffer, so a 300-byte array is allocated and filled in a second call.
			if (size > value.Length)
			{
				fptr_get_param_bytearray(_handle, paramID, value = new byte[size], size);
			}
			// Trims the array to the reported size. A 10-byte value shrinks the 256-byte first
			// buffer to 10, and a reallocated buffer already has the right length.
			Array.Resize(ref value, size);
			return value;
		}

		public DateTime getParamDateTime(int paramID)
		{
			// new DateTime throws ArgumentOutOfRangeException when the driver returns components
			// outside the valid ranges, such as a month of 0.
			fptr_get_param_datetime(_handle, paramID, out int year, out int month, out int day, out int hour, out int minute, out int second);
			return new DateTime(year, month, day, hour, minute, second);
		}

		public String getParamString(int paramID) => Text(value => fptr_get_param_str(_handle, paramID, value, value.Capacity));

		/// <summary>
		/// Nonzero means the driver holds a value for paramID; resetParams clears it again, as the
		/// tests check.
		/// </summary>
		public Boolean isParamAvailable(int paramID) => fptr_is_param_available(_handle, paramID) != 0;

		/// <summary>
		/// Applies the values staged by setSingleSetting. It is routed through Call, so it reaches
		/// fptr_apply_single_settings.
		/// </summary>
		public int applySingleSettings() => Call();

		#endregion

		#region Commands

		/// <summary>
		/// Each command below is a bare Call, so its method name alone selects the export, and any
		/// parameters must be staged with setParam first. The int returned is the driver's status:
		/// 0 on success in the tests, and -1 when the connection is not open.
		/// </summary>
		public int open() => Call();
		public int close() => Call();
		public int resetParams() => Call();
		public int runCommand() => Call();
		public int beep() => Call();
		public int openDrawer() => Call();
		public int cut() => Call();
		public int devicePoweroff() => Call();
		public int deviceReboot() => Call();
		public int openShift() => Call();
		public int resetSummary() => Call();
		public int initDevice() => Call();
		public int queryData() => Call();
		public int cashIncome() => Call();
		public int cashOutcome() => Call();
		public int openReceipt() => Call();
		public int cancelReceipt() => Call();
		public int closeReceipt() => Call();
		public int checkDocumentClosed() => Call();
		public int receiptTotal() => Call();
		public int receiptTax() => Call();
		public int registration() => Call();
		public int payment() => Call();
		public int report() => Call();
		public int printText() => Call();
		public int printCliche() => Call();
		public int beginNonfiscalDocument() => Call();
		public int endNonfiscalDocument() => Call();
		public int printBarcode() => Call();
		public int printPicture() => Call();
		public int printPictureByNumber() => Call();
		public int uploadPictureFromFile() => Call();
		public int clearPictures() => Call();
		public int writeDeviceSettingRaw() => Call();
		public int readDeviceSettingRaw() => Call();
		public int commitSettings() => Call();
		public int initSettings() => Call();
		public int resetSettings() => Call();
		public int writeDateTime() => Call();
		public int writeLicense() => Call();
		public int fnOperation() => Call();
		public int fnQueryData() => Call();
		public int fnWriteAttributes() => Call();
		public int externalDevicePowerOn() => Call();
		public int externalDevicePowerOff() => Call();
		public int externalDeviceWriteData() => Call();
		public int externalDeviceReadData() => Call();
		public int operatorLogin() => Call();
		public int processJson() => Call();
		public int readDeviceSetting() => Call();
		public int writeDeviceSetting() => Call();
		public int beginReadRecords() => Call();
		public int readNextRecord() => Call();
		public int endReadRecords() => Call();
		public int userMemoryOperation() => Call();
		public int continuePrint() => Call();
		public int initMgm() => Call();
		public int utilFormTlv() => Call();
		public int utilFormNomenclature() => Call();
		public int utilMapping() => Call();
		public int readModelFlags() => Call();
		public int lineFeed() => Call();
		public int flashFirmware() => Call();
		public int softLockInit() => Call();
		public int softLockQuerySessionCode() => Call();
		public int softLockValidate() => Call();
		public int utilCalcTax() => Call();
		public int downloadPicture() => Call();
		public int bluetoothRemovePairedDevices() => Call();
		public int utilTagInfo() => Call();
		public int utilContainerVersions() => Call();
		public int activateLicenses() => Call();
		public int removeLicenses() => Call();
		public int enterKeys() => Call();
		public int validateKeys() => Call();
		public int enterSerialNumber() => Call();
		public int getSerialNumberRequest() => Call();
		public int uploadPixelBuffer() => Call();
		public int downloadPixelBuffer() => Call();
		public int printPixelBuffer() => Call();
		public int utilConvertTagValue() => Call();
		public int parseMarkingCode() => Call();
		public int callScript() => Call();
		public int setHeaderLines() => Call();
		public int setFooterLines() => Call();
		public int uploadPictureCliche() => Call();
		public int uploadPictureMemory() => Call();
		public int uploadPixelBufferCliche() => Call();
		public int uploadPixelBufferMemory() => Call();
		public int execDriverScript() => Call();
		public int uploadDriverScript() => Call();
		public int execDriverScriptById() => Call();
		public int writeUniversalCountersSettings() => Call();
		public int readUniversalCountersSettings() => Call();
		public int queryUniversalCountersState() => Call();
		public int resetUniversalCounters() => Call();
		public int cacheUniversalCounters() => Call();
		public int readUniversalCounterSum() => Call();
		public int readUniversalCounterQuantity() => Call();
		public int clearUniversalCountersCache() => Call();
		public int disableOfdChannel() => Call();
		public int enableOfdChannel() => Call();
		public int validateJson() => Call();
		public int reflectionCall() => Call();
		public int getRemoteServerInfo() => Call();
		public int beginMarkingCodeValidation() => Call();
		public int cancelMarkingCodeValidation() => Call();
		public int getMarkingCodeValidationStatus() => Call();
		public int acceptMarkingCode() => Call();
		public int declineMarkingCode() => Call();
		public int updateFnmKeys() => Call();
		public int writeSalesNotice() => Call();
		public int checkMarkingCodeValidationsReady() => Call();
		public int clearMarkingCodeValidationResult() => Call();
		public int pingMarkingServer() => Call();
		public int getMarkingServerStatus() => Call();
		/// <summary>
		/// Unlike isOpened, this returns the raw int from fptr_is_driver_locked without converting
		/// it to bool.
		/// </summary>
		public int isDriverLocked() => Call();
		public int getLastDocumentJournal() => Call();
		public int findDocumentInJournal() => Call();
		public int formPirsRequest() => Call();
		public int pirsData() => Call();
		/// <summary>
		/// Maps to fptr_run_fn_command. The same rule gives fptr_fn_operation for fnOperation
		/// above.
		/// </summary>
		public int runFnCommand() => Call();

		#endregion
	}
}
