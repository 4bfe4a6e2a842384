/*
 * Holds process-wide license and trial state in static fields, read and written through get/set
 * method pairs, and passes license text reads, comparisons, validation and loading on to
 * StaffLicenseProvider. The static constructor first runs two startup initializers and then
 * assigns the defaults, which InitializeState later reassigns for most fields. A license file is
 * read whole into a byte array, then passed through ProcessPayload and StorePayload into a new
 * StaffLicenseProvider. BuildLicenseToken reorders its four flags before they reach
 * AssembleConfigString.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;

namespace TrialLicensing
{
	internal partial class LicenseState
	{
		/// <summary>
		/// All state here is static, so every caller in the process shares one copy; no instance
		/// fields exist.
		/// </summary>
		private static bool activated;
		private static bool trialMode;
		private static bool registered;
		private static bool verified;
		private static bool flagged;
		private static bool locked;
		private static int retryCount;
		private static int graceDays;
		/// <summary>
		/// Held as object, so the string accessors cast on read, and a non-string value given to a
		/// setter throws InvalidCastException only when it is later read.
		/// </summary>
		private static object licenseKey;
		private static object productName;
		private static int attempts;
		private static int skipCount;
		private static int remainingDays;
		private static Licensing.TrialLimit licenseType;
		private static DateTime lastCheck;
		/// <summary>
		/// Typed as object, but Settings() casts it to SortedList on read.
		/// </summary>
		private static object settings;
		private static object payload;

		/// <summary>
		/// Resets the flags and counters to the static constructor's defaults. It does not touch
		/// licenseKey, and it calls GetCurrentTime without storing the result, so lastCheck keeps
		/// its earlier value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeState()
		{
			activated = false;
			trialMode = false;
			registered = false;
			verified = false;
			flagged = false;
			locked = false;
			retryCount = 0;
			graceDays = 0;
			productName = GetResourceValue(28876);
			// Attempts and remainingDays default to 1, not 0.
			attempts = 1;
			skipCount = 0;
			remainingDays = 1;
			licenseType = Licensing.TrialLimit.Trial_Days;
			GetCurrentTime();
			settings = new SortedList();
			// An empty array rather than null, so Payload() returns a zero-length array until
			// something is stored.
			payload = new byte[0];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string FetchLicenseText()
		{
			return (string)ReadStoredLicense();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsSameValue(object first, object second)
		{
			return CompareValues(first, second);
		}

		/// <summary>
		/// Missing or zero-length data is replaced by a one-byte array holding 0, so Load always
		/// receives at least one byte. For example, byte[0] becomes { 0 }.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void StorePayload(object data)
		{
			byte[] bytes = (byte[])data;
			if (data == null || ((Array)data).Length == 0)
			{
				bytes = new byte[1];
			}
			// A new provider is created on every call, and this class keeps no reference to it.
			new Licensing3.StaffLicenseProvider().Load(bytes);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool HasValidSignature(object data)
		{
			return ValidatePayload(data);
		}

		/// <summary>
		/// FileMode.Open throws if the path does not exist. The stream is closed before the bytes
		/// are processed, so it is not held open while they are loaded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void LoadLicenseFile(object path)
		{
			FileStream stream = new FileStream((string)path, FileMode.Open, FileAccess.Read);
			// The buffer is sized to the whole file, and its long length is converted to the array
			// size.
			byte[] buffer = new byte[GetStreamLength(stream)];
			ReadStreamBytes(stream, buffer, 0, buffer.Length);
			CloseStream(stream);
			ProcessPayload(buffer);
		}

		/// <summary>
		/// Each getter below returns its static field, and each setter overwrites it without any
		/// check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static bool Activated()
		{
			return activated;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetActivated(bool value)
		{
			activated = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static string LicenseKey()
		{
			return (string)licenseKey;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetLicenseKey(object value)
		{
			licenseKey = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static string ProductName()
		{
			return (string)productName;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetProductName(object value)
		{
			productName = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static bool TrialMode()
		{
			return trialMode;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetTrialMode(bool value)
		{
			trialMode = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static bool Registered()
		{
			return registered;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetRegistered(bool value)
		{
			registered = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static bool Verified()
		{
			return verified;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetVerified(bool value)
		{
			verified = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static bool Flagged()
		{
			return flagged;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetFlagged(bool value)
		{
			flagged = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static bool Locked()
		{
			return locked;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetLocked(bool value)
		{
			locked = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static int RetryCount()
		{
			return retryCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetRetryCount(int value)
		{
			retryCount = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static int GraceDays()
		{
			return graceDays;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetGraceDays(int value)
		{
			graceDays = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static int RemainingDays()
		{
			return remainingDays;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetRemainingDays(int value)
		{
			remainingDays = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static int Attempts()
		{
			return attempts;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetAttempts(int value)
		{
			attempts = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static int SkipCount()
		{
			return skipCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetSkipCount(int value)
		{
			skipCount = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static Licensing.TrialLimit LicenseType()
		{
			return licenseType;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetLicenseType(Licensing.TrialLimit value)
		{
			licenseType = value;
		}

		/// <summary>
		/// Returns the stored array reference itself, so writing into it changes the shared
		/// payload.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static byte[] Payload()
		{
			return (byte[])payload;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetPayload(object value)
		{
			payload = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static DateTime LastCheck()
		{
			return lastCheck;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetLastCheck(DateTime value)
		{
			lastCheck = value;
		}

		/// <summary>
		/// Returns the shared SortedList instance, so adding or removing entries changes state seen
		/// by every caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static SortedList Settings()
		{
			return (SortedList)settings;
		}

		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public static void SetSettings(object value)
		{
			settings = value;
		}

		/// <summary>
		/// The flags are passed on in a different order, (second, fourth, first, third). For
		/// example, (true, false, false, false) reaches ComputeToken as (false, false, true,
		/// false).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string BuildLicenseToken(bool first, bool second, bool third, bool fourth)
		{
			return (string)ComputeToken(second, fourth, first, third);
		}

		/// <summary>
		/// The only instance constructor is private and only runs the component initializer; all
		/// data lives in static fields.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private LicenseState()
		{
			RefreshState();
		}

		/// <summary>
		/// Both initializers run before any default below is assigned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static LicenseState()
		{
			SyncRemote();
			RefreshState();
			activated = false;
			trialMode = false;
			registered = false;
			verified = false;
			flagged = false;
			locked = false;
			retryCount = 0;
			graceDays = 0;
			// The key and the product name start with the same resource string.
			licenseKey = GetResourceValue(28876);
			productName = GetResourceValue(28876);
			attempts = 1;
			skipCount = 0;
			remainingDays = 1;
			licenseType = Licensing.TrialLimit.Trial_Days;
			// Records local time at type initialization.
			lastCheck = GetCurrentTime();
			settings = new SortedList();
			payload = new byte[0];
		}

		/// <summary>
		/// Looks up a string by its numeric id in StringTable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetResourceValue(int id)
		{
			return ResourceStrings.StringTable.GetString(id);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime GetCurrentTime()
		{
			return DateTime.Now;
		}

		/// <summary>
		/// Returns a constant, whatever the state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsEnabled()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsDisabled()
		{
			return false;
		}

		/// <summary>
		/// Delegate.Combine returns a new delegate. If either argument is null, it returns the
		/// other one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CombineHandlers(object first, object second)
		{
			return Delegate.Combine((Delegate)first, (Delegate)second);
		}

		/// <summary>
		/// Delegate.Remove returns the source unchanged if value is not in its invocation list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object RemoveHandler(object source, object value)
		{
			return Delegate.Remove((Delegate)source, (Delegate)value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReadStoredLicense()
		{
			return Licensing3.StaffLicenseProvider.GetLicenseText();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool CompareValues(object first, object second)
		{
			return Licensing3.StaffLicenseProvider.Compare(first, second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ValidatePayload(object data)
		{
			return Licensing3.StaffLicenseProvider.Validate(data);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long GetStreamLength(object stream)
		{
			return ((Stream)stream).Length;
		}

		/// <summary>
		/// Returns the count actually read, which Stream.Read may make smaller than count.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ReadStreamBytes(object stream, object buffer, int offset, int count)
		{
			return ((Stream)stream).Read((byte[])buffer, offset, count);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CloseStream(object stream)
		{
			((Stream)stream).Close();
		}

		/// <summary>
		/// Only forwards to StorePayload, so the empty-input substitution there applies here too.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ProcessPayload(object data)
		{
			StorePayload(data);
		}

		/// <summary>
		/// Forwards its arguments unchanged. The reordering happens in BuildLicenseToken.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ComputeToken(bool first, bool second, bool third, bool fourth)
		{
			return Licensing2.ArithmeticSupport.AssembleConfigString(first, second, third, fourth);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RefreshState()
		{
			global::Startup.ComponentInitializer.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SyncRemote()
		{
			global::StaticInitializer.StaticInitializer.Initialize();
		}
	}
}
