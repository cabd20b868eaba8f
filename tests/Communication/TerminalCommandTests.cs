using System;
using System.IO;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Communication.Protocols.TCS;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Xunit;

namespace Ralvenia.Tests.Communication
{
    /// <summary>The terminal's built-in commands, as the TCS manager registers them (no controller needed to type them).</summary>
    public class TerminalCommandTests
    {
        [Fact]
        public void TypedCommandName_FindsItsOwnCommand()
        {
            var logService = new LogService();
            var languageService = new LanguageService(logService);
            // The embedded language keys supply the display names asserted below.
            LanguageUtils.LoadEmbeddedLanguageFile(languageService, typeof(ControllerHelper).Assembly, "Ralvenia.Common.Communication", "DefaultLanguageKeys.xml");
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RalveniaTCS_" + Guid.NewGuid().ToString("N"))).FullName;
            // The controller is never connected; matching typed commands needs no connection.
            var tcs = new TCSManager(languageService, logService, new ControllerHelper(new Communications()), new TCSConnection(logService, 10000, 10100), folder);

            // Matching uses the first word; the arguments after it do not change the match.
            tcs.CommandText = "DestJ 1";
            Assert.Equal(("DestJ", "Joint Destination"), (tcs.CommandMatch.Name, tcs.CommandMatch.DisplayName));
            tcs.CommandText = "DestC 1";
            Assert.Equal("Cartesian Destination", tcs.CommandMatch.DisplayName);
            // The whole first word is matched, so Speed2 is found as its own command.
            tcs.CommandText = "Speed2 1 50";
            Assert.Equal("Speed2", tcs.CommandMatch.Name);
        }
    }
}
