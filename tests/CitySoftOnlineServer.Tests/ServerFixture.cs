using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using BraroLin.IxbeNiaOnline.Server;
using BraroLin.IxbeNiaOnline.Server.WindowsService;
using Xunit;

namespace CitySoftOnlineServer.Tests
{
    /// <summary>
    /// Сервер, запущенный как Program -console: папка сервера — папка тестов (чистая база данных),
    /// сертификат диспетчера — тестовый, созданный openssl и положенный certmgr в LocalMachine\My (README).
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly string _certificateDir;

        internal CitySoftOnlineWindowsService Service { get; private set; }

        public ServerFixture()
        {
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // Relative paths in the tests (Server.config, Data/Backup, Templates, Base) resolve
            // against this folder.
            Directory.SetCurrentDirectory(baseDir);
            var dataDir = Path.Combine(baseDir, "Data");
            if (Directory.Exists(dataDir))
            {
                // Deleting Data gives every fixture a new database and an empty backup folder.
                Directory.Delete(dataDir, true);
            }
            File.Copy(Path.Combine(baseDir, "Base.Original", "OneEsData.xml"), Path.Combine(baseDir, "Base", "OneEsData.xml"), true);

            // A unique temporary folder keeps the openssl files of concurrent or leftover runs
            // apart.
            _certificateDir = Path.Combine(Path.GetTempPath(), "citysoft-cert-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_certificateDir);
            // Mono не читает из хранилища закрытый ключ некоторых ключей RSA (примерно каждый десятый): тогда сертификат новый
            do
            {
                Run("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 2 -subj /CN=dispatcher-test " +
                    "-addext subjectAltName=DNS:dispatcher-test,DNS:localhost,IP:127.0.0.1 -addext extendedKeyUsage=serverAuth");
                // The PBE and MAC algorithms are set explicitly rather than left to openssl's
                // defaults. The password matches the one given to certmgr.
                Run("openssl", "pkcs12 -export -in cert.pem -inkey key.pem -out test.pfx -passout pass:test -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
                Run("certmgr", "-add -c -m -p test My test.pfx");
                // Each loop iteration creates a new key, so the thumbprint is new each time. It
                // identifies the stored copy.
                Thumbprint = new X509Certificate2(Path.Combine(_certificateDir, "cert.pem")).Thumbprint;
            }
            while (!StoredCertificateHasPrivateKey());

            var serverConfig = Path.Combine(baseDir, "Server.config");
            // The server is pointed at the certificate just created.
            File.WriteAllText(serverConfig, Regex.Replace(File.ReadAllText(serverConfig),
                "certificateThumbprint=\"[^\"]*\"", "certificateThumbprint=\"" + Thumbprint + "\""));

            log4net.Config.XmlConfigurator.Configure();
            Service = new CitySoftOnlineWindowsService();
            try
            {
                Service.DoStart();
            }
            catch
            {
                // If start fails, Dispose still removes the stored certificate and the temporary
                // folder.
                Dispose();
                throw;
            }
        }

        public string Thumbprint { get; private set; }

        public void Dispose()
        {
            try
            {
                // The finally block ensures certificate cleanup even when stopping throws.
                Service.DoStop();
            }
            finally
            {
                RemoveStoredCertificate();
                Directory.Delete(_certificateDir, true);
            }
        }

        private bool StoredCertificateHasPrivateKey()
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadOnly);
                if (store.Certificates.Find(X509FindType.FindByThumbprint, Thumbprint, false).Cast<X509Certificate2>().Any(x => x.PrivateKey != null))
                {
                    return true;
                }
            }
            // A copy without a readable private key is removed before retrying, so failed attempts
            // do not pile up in the store.
            RemoveStoredCertificate();
            return false;
        }

        private void RemoveStoredCertificate()
        {
            using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadWrite);
                foreach (var certificate in store.Certificates.Find(X509FindType.FindByThumbprint, Thumbprint, false).Cast<X509Certificate2>())
                {
                    store.Remove(certificate);
                }
            }
        }

        private void Run(string fileName, string arguments)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                WorkingDirectory = _certificateDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(startInfo))
            {
                // Standard output is read asynchronously while standard error is read here, so
                // neither pipe can fill and block openssl or certmgr.
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new Exception(fileName + " " + arguments + ": " + output.Result + error);
                }
            }
        }
    }

    /// <summary>
    /// Все тесты через запущенный сервер — одна коллекция: один сервер на порту из App.config
    /// </summary>
    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
