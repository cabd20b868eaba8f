/*
 * Hands out license checkers: it keeps the log, storage, encoding and network services given to
 * its constructor and passes the first three to a new LicenseKey on each GetLicenseKey call, so
 * every key shares the same storage and encoding back ends, while adapter names come straight from
 * the network source.
 */
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.License.Encoding;
using Ralvenia.Common.Core.License.Network;
using Ralvenia.Common.Core.License.Storage;

namespace Ralvenia.Common.Core.License
{
    public class LicenseService : ILicenseService
    {
        private readonly ILogService logService;
        private readonly ILicenseStorageService licenseStorageService;
        private readonly ILicenseEncodingService licenseEncodingService;
        private readonly ILicensingNetworkSource licensingNetworkSource;

        public LicenseService(ILogService logService,
                              ILicenseStorageService licenseStorageService,
                              ILicenseEncodingService licenseEncodingService,
                              ILicensingNetworkSource licensingNetworkSource)
        {
            this.logService = logService;
            this.licenseStorageService = licenseStorageService;
            this.licenseEncodingService = licenseEncodingService;
            this.licensingNetworkSource = licensingNetworkSource;
        }

        public ILicenseKey GetLicenseKey(License license, LicenseOptions[] options)
        {
            // A new LicenseKey is built per call with no caching, so callers asking twice for the
            // same license get separate instances over the same stored values.
            return new LicenseKey(logService, licenseStorageService, licenseEncodingService, license, options);
        }

        public string[] GetNetworkNames()
        {
            return licensingNetworkSource.GetNames();
        }
    }
}
