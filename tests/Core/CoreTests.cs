using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Ralvenia.Common.Core.CommandLine;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.License;
using Ralvenia.Common.Core.License.Encoding;
using Ralvenia.Common.Core.License.Network;
using Ralvenia.Common.Core.License.Storage;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Protection;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Services;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Xunit;

namespace Ralvenia.Tests.Core
{
    /// <summary>
    /// The Core services as 004's App.xaml.cs joins them, then the rules they rest on.
    /// </summary>
    public class CoreTests : IDisposable
    {
        private readonly string folder = FileUtils.CreateTempFolder();

        public void Dispose() => FileUtils.DeleteDirectory(folder);

        [Fact]
        public void SettingsWrittenThroughFilePersisterAreReadBackByNewService()
        {
            string file = Path.Combine(folder, "RalveniaGDSUI", "Settings52.txt");
            var settings = new SettingsService(new SettingsFilePersister(file));
            settings.UpdateSetting("LastProject", "C:\\Projects\\Cell=1");
            settings.UpdateSettingArray("Sizes", new[] { 1.5, 2.0 });
            Assert.Equal(7, settings.GetSetting("Missing", 7)); // a missing key stores its default

            var reread = new SettingsService(new SettingsFilePersister(file));
            Assert.Equal("C:\\Projects\\Cell=1", reread.GetSetting("LastProject", ""));
            Assert.Equal(new[] { 1.5, 2.0 }, reread.GetSettingArray("Sizes", new double[0]));
            Assert.True(reread.DoesSettingExist("Missing"));
        }

        [Fact]
        public void StringArraySettingKeepsItemsWithCommas()
        {
            string file = Path.Combine(folder, "Settings.txt");
            new SettingsService(new SettingsFilePersister(file)).UpdateSettingArray("Recent", new[] { "Cell 1, left", "Cell 2" });

            Assert.Equal(new[] { "Cell 1, left", "Cell 2" }, new SettingsService(new SettingsFilePersister(file)).GetSettingArray("Recent", new string[0]));
        }

        [Fact]
        public void LanguageFileTranslatesKeysAndAnswersMissingKeyWithItself()
        {
            string file = Path.Combine(folder, "DefaultLanguageKeys.xml");
            File.WriteAllText(file, "<LanguageKeys><Key Name=\"Code_Greeting\">Hello</Key></LanguageKeys>");
            var language = new LanguageService(new LogService());
            language.LoadLanguageFile("DefaultLanguageKeys", file);

            Assert.Equal("Hello", language.GetLanguageText("Code_Greeting"));
            Assert.Equal("Code_Unknown", language.GetLanguageText("Code_Unknown"));
            Assert.True(language.IsLanguageResourceLoaded("DefaultLanguageKeys"));
            Assert.False(LanguageUtils.LoadEmbeddedLanguageFile(language, typeof(CoreTests).Assembly, "Ralvenia.Tests", "None.xml"));
        }

        [Fact]
        public void SerializerRoundTripKeepsPartitionsPropertiesAndValues()
        {
            var container = new SerializationContainer("Project");
            SerializationProperty property = container.Add("Robot");
            property.Add("Name", "Arm = 1");
            property.Add("Speed", 12.5);
            property.Add("Ids", new[] { 3, 4 });
            container.AddPartition("Second").Add("Empty");

            SerializationContainer read = Serializer.FromString(Serializer.ToString(container));

            Assert.Equal(new[] { "Primary Partition", "Second" }, Array.ConvertAll(read.Partitions, p => p.Name));
            SerializationProperty robot = read.GetProperty("Robot");
            Assert.Equal("Arm = 1", robot.GetAttribute<string>("Name"));
            Assert.Equal(12.5, robot.GetAttribute<double>("Speed"));
            Assert.Equal(new[] { 3, 4 }, robot.GetAttributeList<int>("Ids"));
            Assert.Throws<SerializationException>(() => Serializer.FromString("no header"));
        }

        [Fact]
        public void ProtectedFileUnprotectsWithItsPasswordOnly()
        {
            string plain = Path.Combine(folder, "Main.gpl"), locked = Path.Combine(folder, "Main.gpp");
            File.WriteAllText(plain, "Module Main\r\nEnd Module");
            IProtectionService protection = new ProtectionService();
            protection.Protect(plain, locked, "secret", "Cell program");

            protection.GetProtectedFileDetails(locked, out string description, out string original);
            Assert.Equal(("Cell program", "Main.gpl"), (description, original));
            var refused = Assert.Throws<ProtectionException>(() => protection.Unprotect(locked, Path.Combine(folder, "wrong.gpl"), "guess"));
            Assert.Equal(ProtectionFailureCode.PasswordDoesNotMatch, refused.Code);
            Assert.False(File.Exists(Path.Combine(folder, "wrong.gpl")));

            protection.Unprotect(locked, Path.Combine(folder, "out.gpl"), "secret");
            Assert.Equal("Module Main\r\nEnd Module", File.ReadAllText(Path.Combine(folder, "out.gpl")));
        }

        [Fact]
        public void ProtectedFileUnprotectsWithItsLongPassword()
        {
            string plain = Path.Combine(folder, "Main.gpl"), locked = Path.Combine(folder, "Main.gpp");
            File.WriteAllText(plain, "Module Main\r\nEnd Module");
            string password = "a pass phrase longer than thirty-two characters";
            IProtectionService protection = new ProtectionService();
            protection.Protect(plain, locked, password, "Cell program");

            protection.Unprotect(locked, Path.Combine(folder, "out.gpl"), password);
            Assert.Equal("Module Main\r\nEnd Module", File.ReadAllText(Path.Combine(folder, "out.gpl")));
        }

        [Fact]
        public void ServiceCollectionResolvesRegisteredServicesOnly()
        {
            IServiceCollection services = new ServiceCollection();
            var log = new LogService();
            services.Register<ILogService>(log);

            Assert.Same(log, services.Resolve<ILogService>());
            Assert.Throws<InvalidOperationException>(() => services.Resolve<ILanguageService>());
            Assert.Throws<InvalidOperationException>(() => services.Register<ILogService>(new LogService()));
        }

        [Fact]
        public void LicenseKeyRefusesMadeUpKey()
        {
            var log = new LogService();
            var storage = new MemoryLicenseStorage();
            var network = new LicensingNetworkSource(log);
            var service = new LicenseService(log, storage, new LicenseEncodingService(log, storage, network), network);
            ILicenseKey key = service.GetLicenseKey(License.GuidanceDevelopmentApplication, new[] { LicenseOptions.GuidanceDevelopment });

            Assert.False(key.Install("ABCDE-FGHIJ-KLMNO"));
            Assert.False(key.Install("not a key"));
            Assert.Equal(string.Empty, key.GetLicenseKey());
            Assert.False(key.Validate(out _));
        }

        [Fact]
        public void TransformComposedWithItsInverseIsIdentity()
        {
            foreach (var t in new[] { new GplTransform(100, -50, 20, 30, 45, -60), new GplTransform(5, 6, 7, 0, 180, 0), GplTransform.RX(-90) })
            {
                Assert.True(GplTransform.IsEqual(t * -t, GplTransform.Identity, 1e-9, 1e-6));
                Assert.True(GplTransform.IsEqual(-t * t, GplTransform.Identity, 1e-9, 1e-6));
                Assert.True(GplTransform.IsEqual(GplTransform.FromMatrix(t.ToMatrix()), t, 1e-9, 1e-6));
            }
        }

        [Fact]
        public void TransformAnglesFollowZyzAndComposeInLocalFrame()
        {
            // Yaw about Z, Pitch about the new Y, Roll about the new Z.
            Assert.True(GplTransform.IsEqual(GplTransform.RZ(30) * GplTransform.RY(45) * GplTransform.RZ(-60), new GplTransform(0, 0, 0, 30, 45, -60)));
            // A turn of 90 about X takes a point on Y to Z; the offset is applied in the turned frame.
            GplTransform point = new GplTransform(10, 0, 0) * GplTransform.RX(90) * new GplTransform(0, 100, 0);
            Assert.Equal(new[] { 10.0, 0.0, 100.0 }, Array.ConvertAll(new[] { point.X, point.Y, point.Z }, v => Math.Round(v, 9)));
            // Equal rotations written with other angles still match; positions must match to the tolerance.
            Assert.True(GplTransform.IsEqual(new GplTransform(0, 0, 0, 0, -90, 0), new GplTransform(0, 0, 0, 180, 90, 180)));
            Assert.False(GplTransform.IsEqual(new GplTransform(0, 0, 0.01), GplTransform.Identity));
            Assert.Equal(5.0, GplTransform.DistanceBetween(new GplTransform(3, 4, 0, 90, 0, 0), GplTransform.Identity));
        }

        [Fact]
        public void FrameFromThreePointsAndFromNormal()
        {
            var frame = new GplTransform(new GplVector(10, 0, 0), new GplVector(10, 10, 0), new GplVector(0, 0, 0));
            Assert.True(GplTransform.IsEqual(frame, new GplTransform(10, 0, 0, 90, 0, 0)));
            GplTransform tilted = GplTransform.FromNormalVector(new GplVector(0, 2, 0));
            double[,] m = tilted.ToMatrix();
            Assert.Equal(new[] { 0.0, 1.0, 0.0 }, new[] { Math.Round(m[2, 0], 9), Math.Round(m[2, 1], 9), Math.Round(m[2, 2], 9) });
        }

        [Fact]
        public void InStrIsOneBasedWithZeroForNotFound()
        {
            Assert.Equal(4, StringUtils.InStr("loc(3)", "("));
            Assert.Equal(0, StringUtils.InStr("serial", "-"));
            Assert.Equal(4, StringUtils.InStr(3, "a\"b\"c\"", "\"")); // searches from position 3 on
            Assert.Equal("<data>1", StringUtils.Mid("xx<data>1", StringUtils.InStr("xx<data>1", "<data>")));
            Assert.Equal("1.5", StringUtils.ToString(1.5));
        }

        [Fact]
        public void QueuedExecutorRunsInOrderAndReportsErrors()
        {
            var executor = new BackgroundExecutor(new LogService()) { EnableQueue = true };
            var order = new ConcurrentQueue<int>();
            Exception reported = null;
            executor.ErrorDetected = ex => reported = ex;
            for (int i = 0; i < 5; i++)
            {
                int n = i;
                executor.BeginInvoke(() => { System.Threading.Thread.Sleep(5 - n); order.Enqueue(n); });
            }
            executor.BeginInvoke(() => throw new InvalidOperationException("failed"));

            Assert.True(executor.Join(5000));
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, order.ToArray());
            Assert.Equal("failed", reported?.Message);
            Assert.False(executor.IsRunning);
        }

        [Fact]
        public void ArgumentParserReadsOptionsAndFlagsErrors()
        {
            var parser = new ArgumentParser();
            OptionValue<string> language = parser.Add<string>("-language", "The language", false);
            parser.Parse(new[] { "-Language", "de" });
            Assert.Equal(("de", false, false), (language.Value, parser.ParseErrors, parser.WasHelpSelected));

            var bad = new ArgumentParser();
            bad.Add<string>("-language", "The language", false);
            Assert.Throws<ArgumentException>(() => bad.Parse(new[] { "-colour", "red" }));
            Assert.True(bad.ParseErrors);

            var help = new ArgumentParser();
            help.Add<int>("-port", "The port", true);
            help.Parse(new[] { "/?" });
            Assert.True(help.WasHelpSelected && !help.ParseErrors);
            Assert.Contains("-port", help.HelpMessage());
        }

        /// <summary>Licence storage kept in memory instead of the Windows registry.</summary>
        private class MemoryLicenseStorage : ILicenseStorageService
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public bool GetStringInfo(string path, string name, ref string value) => Get(path, name, ref value);
            public void PutStringInfo(string path, string name, string value) => values[path + "\\" + name] = value;
            public bool GetBinaryInfo2(string path, string name, ref byte[] value) => Get(path, name, ref value);
            public void PutBinaryInfo2(string path, string name, byte[] value) => values[path + "\\" + name] = value;
            public string[] GetSubEntries(string path) => new string[0];

            public bool ReadProductID(out byte[] product)
            {
                product = null;
                return false;
            }

            private bool Get<T>(string path, string name, ref T value) where T : class
            {
                bool found = values.TryGetValue(path + "\\" + name, out object stored);
                value = found ? (T)stored : value;
                return found;
            }
        }
    }
}
