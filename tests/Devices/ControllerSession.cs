using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Protection;
using Xunit;

namespace Ralvenia.Tests.Devices
{
    /// <summary>
    /// The controller side as App.xaml.cs joins it: one log and language service, one
    /// ControllerHelper over one Communications shared by every manager, connected through the
    /// ConnectionManager to the stand-in controller at 127.0.0.1. Managers a test creates are
    /// disabled and the controller disconnected when the session ends.
    /// </summary>
    internal sealed class ControllerSession : IDisposable
    {
        public const string Address = "127.0.0.1";

        private readonly System.Collections.Generic.List<ManagerBase> managers = new System.Collections.Generic.List<ManagerBase>();

        public LogService LogService { get; } = new LogService();
        public LanguageService LanguageService { get; }
        public ControllerHelper Controller { get; } = new ControllerHelper(new Communications());
        public ConnectionManager Connection { get; }
        public string Folder { get; }

        public ControllerSession(DeviceFixture fixture, bool connect = true)
        {
            LanguageService = new LanguageService(LogService);
            LanguageUtils.LoadEmbeddedLanguageFile(LanguageService, typeof(ControllerHelper).Assembly, "Ralvenia.Common.Communication", "DefaultLanguageKeys.xml");
            Folder = Path.Combine(fixture.Folder, "session-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Connection = Add(new ConnectionManager(LanguageService, LogService, Controller));
            if (connect)
            {
                Connection.Connect(Address);
                Wait(() => Controller.IsActive && !Connection.IsBackgroundExecuting);
            }
        }

        /// <summary>Enables the manager, as the contexts do, and disables it when the session ends.</summary>
        public T Add<T>(T manager) where T : ManagerBase
        {
            managers.Add(manager);
            manager.Enable();
            return manager;
        }

        /// <summary>A project manager over a local folder, with the controller's flash and memory repositories while connected.</summary>
        public ProjectManager Projects()
        {
            string projectRoot = Path.Combine(Folder, "GPL Projects");
            Directory.CreateDirectory(projectRoot);
            return Add(new ProjectManager(LanguageService, LogService, new ProtectionService(), new MainModuleGenerator(), Controller, Path.Combine(Folder, "Cache"), projectRoot));
        }

        /// <summary>Creates a project in the controller's memory: its files go to flash over FTP and it is loaded.</summary>
        public void LoadProject(string name)
        {
            ProjectManager projects = Projects();
            ProjectRepository memory = projects.Repositories.Single(r => r.Source == ProjectSource.RemoteMemory);
            projects.CreateNewProject(memory, name);
            Wait(() => !projects.IsBackgroundExecuting && memory.Projects.Any(p => p.Name == name));
        }

        public void Dispose()
        {
            foreach (ManagerBase manager in managers.AsEnumerable().Reverse())
                manager.Disable();
            Controller.Disconnect();
        }

        /// <summary>Polls until the condition holds, failing after the time limit.</summary>
        public static void Wait(Func<bool> condition, int milliseconds = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "Condition not met within " + milliseconds + " ms");
                Thread.Sleep(25);
            }
        }

        /// <summary>Writes a project with one Main.gpl, as a project template would.</summary>
        private sealed class MainModuleGenerator : IDefaultProjectGenerator
        {
            public void GenerateProjectFiles(string projectName, string directory)
            {
                Directory.CreateDirectory(directory);
                File.WriteAllText(Path.Combine(directory, "Main.gpl"), "Module " + projectName + "\r\nEnd Module");
            }

            public string[] GenerateDefaultProjectFiles(GplFileType kind, GplProject project, string fileName) => new string[0];

            public string GenerateDefaultResourceFile() => string.Empty;
        }
    }
}
