/*
 * Exercises Fptr against the native library loaded at runtime, with a fresh instance per test from
 * the field initializer. The tests check round trips of settings and typed parameters, the open
 * and close state, and error reporting before open. They also check that every parameterless int
 * command returns 0 once the connection is open.
 */
using System;
using System.Linq;
using Xunit;

namespace Zendaren.Drivers10.Fptr
{
	public class FptrTests
	{
		private readonly IFptr _fptr = new Fptr();

		[Fact]
		public void VersionsAndDestroy()
		{
			Assert.Contains("stand-in", _fptr.version());
			Assert.Equal(typeof(Fptr).Assembly.GetName().Version.ToString(), _fptr.wrapperVersion());
			_fptr.destroy();
		}

		[Fact]
		public void Settings()
		{
			var settings = "{\"Модель\": \"" + new string('ж', 400) + "\"}";
			_fptr.setSettings(settings);
			Assert.Equal(settings, _fptr.getSettings());
			// 200000 parallel reads of the 414-character value exercise the second read in Text
			// from many threads on one handle.
			System.Threading.Tasks.Parallel.For(0, 200000, i => Assert.Equal(settings, _fptr.getSettings()));
			_fptr.setSingleSetting("Port", "USB");
			Assert.Equal("USB", _fptr.getSingleSetting("Port"));
			Assert.Equal(0, _fptr.applySingleSettings());
		}

		[Fact]
		public void Connection()
		{
			Assert.False(_fptr.isOpened());
			_fptr.open();
			Assert.True(_fptr.isOpened());
			_fptr.close();
			Assert.False(_fptr.isOpened());
		}

		[Fact]
		public void Parameters()
		{
			// 300 bytes exceed the 256-byte first buffer, forcing the second read in
			// getParamByteArray.
			var bytes = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
			var date = new DateTime(2026, 12, 13, 10, 20, 30);
			Assert.False(_fptr.isParamAvailable(1));
			_fptr.setParam(1, 7u);
			_fptr.setParam(2, -5);
			_fptr.setParam(3, true);
			_fptr.setParam(4, 2.5);
			_fptr.setParam(5, bytes);
			_fptr.setParam(6, date);
			_fptr.setParam(7, "Чек");
			_fptr.setNonPrintableParam(8, 9u);
			_fptr.setUserParam(9, "user");
			Assert.Equal(7u, _fptr.getParamInt(1));
			Assert.Equal(unchecked((uint)-5), _fptr.getParamInt(2));
			Assert.True(_fptr.getParamBool(3));
			Assert.Equal(2.5, _fptr.getParamDouble(4));
			Assert.Equal(bytes, _fptr.getParamByteArray(5));
			Assert.Equal(date, _fptr.getParamDateTime(6));
			Assert.Equal("Чек", _fptr.getParamString(7));
			Assert.Equal(9u, _fptr.getParamInt(8));
			Assert.Equal("user", _fptr.getParamString(9));
			Assert.True(_fptr.isParamAvailable(1));
			_fptr.resetParams();
			Assert.False(_fptr.isParamAvailable(1));
		}

		[Fact]
		public void CommandsAndErrors()
		{
			Assert.Equal(-1, _fptr.printText());
			Assert.Equal(1, _fptr.errorCode());
			Assert.Equal("Connection is not open", _fptr.errorDescription());
			Assert.Equal("Call open() first", _fptr.errorRecommendation());
			_fptr.resetError();
			Assert.Equal(0, _fptr.errorCode());
			_fptr.open();
			// Reflection picks up every parameterless int method on IFptr, so each name must map
			// to an existing export. close is excluded, so the connection stays open throughout
			// the loop.
			foreach (var member in typeof(IFptr).GetMethods().Where(m => m.ReturnType == typeof(int) && m.GetParameters().Length == 0 && m.Name != "close"))
			{
				Assert.True(0 == (int)member.Invoke(_fptr, null), member.Name);
			}
		}

		[Fact]
		public void ServiceCalls()
		{
			Assert.Equal(0, _fptr.logWrite("tag", 1, "сообщение"));
			Assert.Equal(0, _fptr.changeLabel("till"));
			Assert.Equal(0, _fptr.showProperties(0, IntPtr.Zero));
		}

		[Fact]
		public void MarshalerRefusesOtherTypes() =>
			Assert.Throws<System.Runtime.InteropServices.MarshalDirectiveException>(() => WCharMarshaler.GetInstance(null).MarshalManagedToNative(1));
	}
}
