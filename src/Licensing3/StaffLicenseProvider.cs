using System;
using System.ComponentModel;

namespace Licensing3
{
	/// <summary>
	/// Licence provider of the pages and of Data. No licence is activated here: every type gets the
	/// unregistered licence, and LicenseState changes only for a licence that verifies.
	/// </summary>
	public class StaffLicenseProvider : LicenseProvider
	{
		public StaffLicenseProvider()
		{
		}

		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			return new UnregisteredLicense(type);
		}

		/// <summary>
		/// The text of the stored licence, or null while no stored licence verifies.
		/// </summary>
		public static string GetLicenseText()
		{
			byte[] payload = TrialLicensing.LicenseState.Payload();
			if (!Validate(payload))
			{
				return null;
			}
			System.IO.StringWriter text = new System.IO.StringWriter();
			new Licensing2.ArithmeticSupport.ConfigContext().OpenCipherStream(payload).WriteTo(text);
			return text.ToString();
		}

		public static bool Compare(object first, object second)
		{
			return Equals(first, second);
		}

		/// <summary>
		/// True only for data that decrypts, reads and passes its signature check in
		/// ConfigContext.TryDecryptIntoContext. No key material is available here, so the check runs
		/// against the fresh key of a new context and never passes.
		/// </summary>
		public static bool Validate(object data)
		{
			Licensing2.ArithmeticSupport.ConfigContext licence = new Licensing2.ArithmeticSupport.ConfigContext();
			licence.TryDecryptIntoContext((byte[])data, true, new Licensing2.ArithmeticSupport.ConfigContext());
			return licence.IsLoaded;
		}

		/// <summary>
		/// Keeps the data as LicenseState's payload only when it verifies; it activates nothing.
		/// </summary>
		public void Load(byte[] data)
		{
			if (Validate(data))
			{
				TrialLicensing.LicenseState.SetPayload(data);
			}
		}

		private sealed class UnregisteredLicense : License
		{
			private readonly string key;

			internal UnregisteredLicense(Type type)
			{
				key = type.FullName;
			}

			public override string LicenseKey
			{
				get { return key; }
			}

			public override void Dispose()
			{
			}
		}
	}
}
