// Part of the stand-in web service: its own TLS certificate, self-signed for the host name it
// serves (subject and SAN = that name). The certificate and key are kept as PEM files in
// $STANDIN_CERT_DIR (default: <temp>/evnerex-standin), one pair per host, made once and reused by
// every later start, so that a client can trust it with SSL_CERT_FILE=<dir>/<host>.pem.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace StandIn.Server
{
    public static class CertificateStore
    {
        public static string Directory =>
            Environment.GetEnvironmentVariable("STANDIN_CERT_DIR") ?? Path.Combine(Path.GetTempPath(), "evnerex-standin");

        /// <summary>The certificate for the host (with its key) and the path of its PEM file.</summary>
        public static (X509Certificate2 Certificate, string File) GetOrCreate(string host)
        {
            System.IO.Directory.CreateDirectory(Directory);
            var certFile = Path.Combine(Directory, host + ".pem");
            var keyFile = Path.Combine(Directory, host + ".key");
            if (!File.Exists(certFile) || !File.Exists(keyFile))
            {
                using (var key = RSA.Create(2048))
                {
                    var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    var names = new SubjectAlternativeNameBuilder();
                    names.AddDnsName(host);
                    request.CertificateExtensions.Add(names.Build());
                    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                    request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.KeyCertSign, false));
                    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                    using (var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5)))
                    {
                        // Written under temporary names and moved, so that servers starting at the
                        // same time on this machine all end up with one pair.
                        var suffix = "." + Guid.NewGuid().ToString("N");
                        File.WriteAllText(keyFile + suffix, key.ExportPkcs8PrivateKeyPem());
                        File.WriteAllText(certFile + suffix, made.ExportCertificatePem() + "\n");
                        try
                        {
                            File.Move(keyFile + suffix, keyFile, false);
                            File.Move(certFile + suffix, certFile, false);
                        }
                        catch (IOException)
                        {
                            File.Delete(keyFile + suffix);
                            File.Delete(certFile + suffix);
                        }
                    }
                }
            }
            using (var pem = X509Certificate2.CreateFromPemFile(certFile, keyFile))
                return (X509CertificateLoader.LoadPkcs12(pem.Export(X509ContentType.Pkcs12), null), certFile);
        }
    }
}
