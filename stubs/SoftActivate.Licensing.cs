// STAND-IN: replaces the licensing library of namespace SoftActivate.Licensing and its activation
// server, which no registry serves and this machine can't reach. Only the members the program calls
// are here. It always refuses: no key is valid, no licence is valid, and an activation request
// answers through OnLicensingException with a refusal. It opens no network connection.
using System;
using System.Collections.Generic;
using System.Threading;

namespace SoftActivate.Licensing
{
	public enum LicenseKeyFieldType { Integer, String }

	public enum LICENSE_STATUS { Invalid, Expired, InvalidActivationKey, InvalidHardwareId }

	public delegate void LicensingCompleteEventHandler();

	public delegate void LicensingExceptionEventHandler(Exception ex);

	public class LicenseTemplate
	{
		private readonly HashSet<string> validationFields = new HashSet<string>();
		private readonly HashSet<string> dataFields = new HashSet<string>();

		public int CharactersPerGroup { get; set; }
		public int NumberOfGroups { get; set; }
		public int SignatureSize { get; set; }
		public int DataSize { get; set; }
		public int ValidationDataSize { get; set; }

		public bool ContainsValidationField(string name) { return validationFields.Contains(name); }
		public void DeleteValidationField(string name) { validationFields.Remove(name); }
		public void AddValidationField(string name, LicenseKeyFieldType type, int size, int startPos = 0) { validationFields.Add(name); }
		public void AddDataField(string name, LicenseKeyFieldType type, int size, int startPos) { dataFields.Add(name); }
		public void SetPublicKeyCertificate(string cert) { }
		public void SetSigningServiceParameters(string parameters) { }
	}

	public class KeyValidator
	{
		public KeyValidator(LicenseTemplate template, string key)
		{
			if (template == null)
				throw new ArgumentNullException(nameof(template));
		}

		public void SetValidationData(string field, string value) { }
		public void SetValidationData(string field, int value) { }

		/// <summary>No key is valid.</summary>
		public bool IsKeyValid() { return false; }
		public byte[] QueryValidationData() { return new byte[0]; }
		public int QueryIntKeyData(string field) { return 0; }
	}

	public class LicensingClient
	{
		public LicensingClient(LicenseTemplate template, string licenseKey, byte[] validationData, string hardwareId, string activationKey) { }
		public LicensingClient(string url, LicenseTemplate template, string licenseKey, byte[] validationData, int productId) { }

		public event LicensingCompleteEventHandler OnLicensingComplete;
		public event LicensingExceptionEventHandler OnLicensingException;

		public DateTime LicenseExpirationDate { get { return DateTime.MinValue; } }
		public LICENSE_STATUS LicenseStatus { get { return LICENSE_STATUS.Invalid; } }
		public CrossPlatform.TIME_VALIDATION_METHOD TimeValidationMethod { get; set; }
		public string ActivationKey { get { return null; } }
		public string HardwareId { get { return null; } }

		/// <summary>No licence is valid.</summary>
		public bool IsLicenseValid() { return false; }

		/// <summary>Answers on another thread, as a server reply would, with a refusal.</summary>
		public void BeginAcquireLicense()
		{
			ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(1000); OnLicensingException?.Invoke(new Exception("Forbidden: the licensing server refused the activation")); });
		}

		public void CancelAcquiringLicense() { }
	}
}

namespace SoftActivate.Licensing.CrossPlatform
{
	public enum TIME_VALIDATION_METHOD { UseLocalTime }
}
