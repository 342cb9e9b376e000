using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using Android.App;
using Veltelio.Util;
using System.IO;

namespace Veltelio
{
	/// <summary>
	/// Servie point configuration.
	/// </summary>
	public static class ServicePointConfiguration
	{
		/// <summary>
		/// The hostname.
		/// </summary>
		private static String _hostname;

		/// <summary>
		/// The ssl not trusted completion handler.
		/// </summary>
		private static TrustFailureCallbackDelegate _sslNotTrustedCompletionHandler;

		/// <summary>
		/// The cert cache.
		/// </summary>
		private static X509Certificate2[] _certCache;

		/// <summary>
		/// Setup specified hostname, VeltelioCertificateAuthorities and sslNotTrustedCompletionHandler.
		/// </summary>
		/// <param name="hostname">Hostname.</param>
		/// <param name="VeltelioCertificateAuthorities">Veltelio certificate authorities.</param>
		/// <param name="sslNotTrustedCompletionHandler">Ssl not trusted completion handler.</param>
		public static void SetUp(string hostname, X509Certificate2[] VeltelioCertificateAuthorities, TrustFailureCallbackDelegate sslNotTrustedCompletionHandler = null)
		{
			// Replaces the authorities used by every later pin check; the array must be non-null
			// before any TLS handshake reaches ValidateCertificate, since AddRange and All read it
			// directly.
			_certCache = VeltelioCertificateAuthorities;
			_hostname = hostname;
			_sslNotTrustedCompletionHandler = sslNotTrustedCompletionHandler;
			// Only TLS 1.2 is offered for every connection made through ServicePointManager after
			// this call, not only for the pinned hosts.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

			// Installed process-wide, so this callback decides trust for every HTTPS request made
			// through ServicePointManager, including hosts outside the pinned list.
			ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertficate);
		}

		public static bool ValidateCertificate(String host, X509Certificate cert, X509Chain inputChain, SslPolicyErrors sslPolicyErrors)
		{
			// A fresh chain is built from the bundled authorities instead of trusting the platform
			// chain; revocation is not checked.
			var localChain = new X509Chain()
			{
				ChainPolicy =
				{
					RevocationMode = X509RevocationMode.NoCheck,
					VerificationFlags = X509VerificationFlags.NoFlag
				}
			};

			try
			{
				// The bundled authorities go into the extra store so Build can reach them even
				// though the device trust store does not hold them.
				localChain.ChainPolicy.ExtraStore.AddRange(_certCache);

				localChain.Build(new X509Certificate2(cert));

				// Element 0 is the leaf, the certificate the server presented.
				var leafCert = localChain.ChainElements[0].Certificate;

				// The subject's simple name counts as a valid host name alongside every SAN entry
				// found below.
				var validNames = new List<String> { leafCert.GetNameInfo(X509NameType.SimpleName, false) };

				X509ExtensionEnumerator enumerator = leafCert.Extensions.GetEnumerator();
				while (enumerator.MoveNext())
				{
					X509Extension extension = enumerator.Current;
					if (extension.Oid.Value != "2.5.29.17")
					{
						continue;
					}

					// Extract items from the SAN List.
					String[] subjectNames = new AsnEncodedData(extension.Oid, extension.RawData).Format(true).SplitNoEmpty('\r', '\n');

					// Each formatted SAN line such as "DNS Name=host.example" keeps only the text
					// after the first "=", giving "host.example".
					validNames.AddRange(subjectNames.Select(name => name.OrdFromFirstIndexEndOf("=")));
				}

				// Exact, case-sensitive match only; a wildcard SAN entry never equals a concrete
				// host, so it never passes here.
				if (true == validNames.All(name => name != host))
				{
					return false;
				}

				// When the only platform error is a name mismatch and the host is in the leaf's
				// names, the certificate is accepted without the root check below.
				if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateNameMismatch)
				{
					return true;
				}

				/* This is the base (i.e. top of the chain) cert in the passed chain.
				 * We want this to be one of our cached certificates.
				 */
				X509Certificate2 rootCert = localChain.ChainElements[localChain.ChainElements.Count - 1].Certificate;

				// The top of the built chain must be one of the bundled authorities, compared by
				// thumbprint.
				if (true == _certCache.All(v => v.Thumbprint != rootCert.Thumbprint))
				{
					return false;
				}

				// UntrustedRoot is expected because the bundled root is not in the system store;
				// any other chain status rejects the certificate.
				return false == localChain.ChainStatus.Any(v => v.Status != X509ChainStatusFlags.UntrustedRoot);
			}
			finally
			{
				localChain.Reset();
			}
		}

		/// <summary>
		/// Gets the android cert.
		/// </summary>
		/// <returns>The android cert.</returns>
		/// <param name="name">Name.</param>
		public static X509Certificate2 GetAndroidCert(string name)
		{
			// The name is an asset path inside the APK; Open throws if no such asset exists.
			using (Stream filePathStream = Application.Context.Assets.Open(name))
			{
				using (MemoryStream ms = new MemoryStream())
				{
					filePathStream.CopyTo(ms);
					return new X509Certificate2(ms.ToArray());
				}
			}
		}

		/// <summary>
		/// Validates the server certficate.
		/// </summary>
		/// <returns><c>true</c>, if server certficate was validated, <c>false</c> otherwise.</returns>
		/// <param name="sender">Sender.</param>
		/// <param name="certificate">Certificate.</param>
		/// <param name="chain">Chain.</param>
		/// <param name="sslPolicyErrors">Ssl policy errors.</param>
		internal static bool ValidateServerCertficate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			// Certificates the platform already accepts pass for any host, without pinning.
			if (sslPolicyErrors == SslPolicyErrors.None)
			{ // Straightforward case
				return true;
			}

			// The sender may be an HttpRequestMessage, a WebRequest or a host or URL string; if it
			// is none of these, Host stays empty and the certificate is rejected.
			String Host = String.Empty;
			String uriString = sender as String;
			HttpRequestMessage httpMsg = sender as HttpRequestMessage;
			if (httpMsg != null) {
				Host = httpMsg.RequestUri.Host;
			}
			else
			{
				var webReq = sender as WebRequest;
				if (webReq != null)
				{
					Host = webReq.RequestUri.Host;
				}
				else if (false == String.IsNullOrEmpty(uriString))
				{
					Host = new Uri(uriString.StartsWith("http", StringComparison.CurrentCultureIgnoreCase) ? uriString : "http://" + uriString).Host;
				}
			}

			// If it's not one of our hostnames, revert to default behaviour.
			// If it's one of our hostnames, and the system doesn't like the certificate, apply certificate pinning.
			if (true == String.IsNullOrEmpty(Host) ||
				false == Host.Contains("vendor-cloud.example") &&
				false == Host.Contains("partner-cloud.example") &&
				false == String.Equals(Host, _hostname, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			// With no server certificate there is nothing to pin against.
			if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
			{
				return false;
			}

			bool result = ValidateCertificate(Host, certificate, chain, sslPolicyErrors);
			if (false == result)
			{
				Console.WriteLine("Invalid certificate detected when connecting to " + Host + ": " + certificate.Subject);
			}
			return result;
		}

	}
}
