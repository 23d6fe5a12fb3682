/*
 * Declares the contract for a device driver wrapper: lifecycle, version and logging calls, error
 * inspection, settings, typed parameter setters and getters, and a long list of commands. The
 * command methods take no arguments and return only an int. Within this interface, any other data
 * a command uses or produces can pass only through the settings and the numbered parameter
 * members. Error details are read back through separate members rather than from those int
 * results.
 */
using System;

namespace Zendaren.Drivers10.Fptr
{
	/// <summary>
	/// Only method signatures are declared here, so implementations decide what each int result
	/// means.
	/// </summary>
	public interface IFptr
	{
		//Service interface

		#region IFptr (обязательные функции)

		void destroy();

		string version();

		/// <summary>
		/// A second version string, separate from the one returned by version().
		/// </summary>
		string wrapperVersion();

		int logWrite(string tag, int level, string message);

		int changeLabel(string label);

		/// <summary>
		/// The IntPtr is a raw native handle passed as is, alongside an int describing its kind.
		/// </summary>
		int showProperties(int parentType, IntPtr parent);

		//Common interface

		bool isOpened();

		/// <summary>
		/// The error code, description and recommendation are read separately, and resetError
		/// clears them as one group of state.
		/// </summary>
		int errorCode();

		string errorDescription();

		string errorRecommendation();

		void resetError();

		/// <summary>
		/// Settings can be exchanged as one whole string here or key by key through the
		/// single-setting members below.
		/// </summary>
		int setSettings(string settings);

		string getSettings();

		void setSingleSetting(string key, string setting);

		string getSingleSetting(string key);

		/// <summary>
		/// The seven overloads differ only in value type, so the argument's static type picks one:
		/// a literal 5 binds to Int32, and 5u binds to UInt32.
		/// </summary>
		void setParam(int paramID, UInt32 value);

		void setParam(int paramID, Int32 value);

		void setParam(int paramID, Boolean value);

		void setParam(int paramID, double value);

		void setParam(int paramID, byte[] value);

		void setParam(int paramID, DateTime value);

		void setParam(int paramID, String value);

		/// <summary>
		/// Mirrors the seven setParam overloads with the same parameter IDs and value types.
		/// </summary>
		void setNonPrintableParam(int paramID, UInt32 value);

		void setNonPrintableParam(int paramID, Int32 value);

		void setNonPrintableParam(int paramID, Boolean value);

		void setNonPrintableParam(int paramID, double value);

		void setNonPrintableParam(int paramID, byte[] value);

		void setNonPrintableParam(int paramID, DateTime value);

		void setNonPrintableParam(int paramID, String value);

		/// <summary>
		/// A third parallel family of the same seven overloads.
		/// </summary>
		void setUserParam(int paramID, UInt32 value);

		void setUserParam(int paramID, Int32 value);

		void setUserParam(int paramID, Boolean value);

		void setUserParam(int paramID, double value);

		void setUserParam(int paramID, byte[] value);

		void setUserParam(int paramID, DateTime value);

		void setUserParam(int paramID, String value);

		/// <summary>
		/// The integer getter returns UInt32 only, although the setters also accept Int32 values.
		/// </summary>
		UInt32 getParamInt(int paramID);

		Boolean getParamBool(int paramID);

		double getParamDouble(int paramID);

		byte[] getParamByteArray(int paramID);

		DateTime getParamDateTime(int paramID);

		String getParamString(int paramID);

		Boolean isParamAvailable(int paramID);

		/// <summary>
		/// Returns an int, unlike setSingleSetting, which returns nothing.
		/// </summary>
		int applySingleSettings();

		#endregion


		#region Commands

		/// <summary>
		/// Every command below takes no arguments and returns an int status.
		/// </summary>
		int open();

		int close();

		int resetParams();

		/// <summary>
		/// A generic command entry point beside the named commands.
		/// </summary>
		int runCommand();

		int beep();

		int openDrawer();

		int cut();

		int devicePoweroff();

		int deviceReboot();

		int openShift();

		int resetSummary();

		int initDevice();

		int queryData();

		int cashIncome();

		int cashOutcome();

		int openReceipt();

		int cancelReceipt();

		int closeReceipt();

		int checkDocumentClosed();

		int receiptTotal();

		int receiptTax();

		int registration();

		int payment();

		int report();

		int printText();

		int printCliche();

		int beginNonfiscalDocument();

		int endNonfiscalDocument();

		int printBarcode();

		int printPicture();

		int printPictureByNumber();

		int uploadPictureFromFile();

		int clearPictures();

		int writeDeviceSettingRaw();

		int readDeviceSettingRaw();

		int commitSettings();

		int initSettings();

		int resetSettings();

		int writeDateTime();

		int writeLicense();

		int fnOperation();

		int fnQueryData();

		int fnWriteAttributes();

		int externalDevicePowerOn();

		int externalDevicePowerOff();

		int externalDeviceWriteData();

		int externalDeviceReadData();

		int operatorLogin();

		int processJson();

		int readDeviceSetting();

		int writeDeviceSetting();

		/// <summary>
		/// Record reading is split across this call, readNextRecord and endReadRecords.
		/// </summary>
		int beginReadRecords();

		int readNextRecord();

		int endReadRecords();

		int userMemoryOperation();

		int continuePrint();

		int initMgm();

		int utilFormTlv();

		int utilFormNomenclature();

		int utilMapping();

		int readModelFlags();

		int lineFeed();

		int flashFirmware();

		int softLockInit();

		int softLockQuerySessionCode();

		int softLockValidate();

		int utilCalcTax();

		int downloadPicture();

		int bluetoothRemovePairedDevices();

		int utilTagInfo();

		int utilContainerVersions();

		int activateLicenses();

		int removeLicenses();

		int enterKeys();

		int validateKeys();

		int enterSerialNumber();

		int getSerialNumberRequest();

		int uploadPixelBuffer();

		int downloadPixelBuffer();

		int printPixelBuffer();

		int utilConvertTagValue();

		int parseMarkingCode();

		int callScript();

		int setHeaderLines();

		int setFooterLines();

		int uploadPictureCliche();

		int uploadPictureMemory();

		int uploadPixelBufferCliche();

		int uploadPixelBufferMemory();

		int execDriverScript();

		int uploadDriverScript();

		int execDriverScriptById();

		int writeUniversalCountersSettings();

		int readUniversalCountersSettings();

		int queryUniversalCountersState();

		int resetUniversalCounters();

		int cacheUniversalCounters();

		int readUniversalCounterSum();

		int readUniversalCounterQuantity();

		int clearUniversalCountersCache();

		int disableOfdChannel();

		int enableOfdChannel();

		int validateJson();

		int reflectionCall();

		int getRemoteServerInfo();

		int beginMarkingCodeValidation();

		int cancelMarkingCodeValidation();

		int getMarkingCodeValidationStatus();

		int acceptMarkingCode();

		int declineMarkingCode();

		int updateFnmKeys();

		int writeSalesNotice();

		int checkMarkingCodeValidationsReady();

		int clearMarkingCodeValidationResult();

		int pingMarkingServer();

		int getMarkingServerStatus();

		int isDriverLocked();

		int getLastDocumentJournal();

		int findDocumentInJournal();

		int formPirsRequest();

		int pirsData();

		/// <summary>
		/// Closes the command list; like the rest, it returns only an int.
		/// </summary>
		int runFnCommand();

		#endregion
	}
}
