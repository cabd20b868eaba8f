using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Protection;
using Xunit;

namespace Ralvenia.Tests.Communication
{
    /// <summary>
    /// Projects in local repositories, through a ProjectManager wired as App.xaml.cs does
    /// (one ControllerHelper over one Communications, a cache root and a project root).
    /// </summary>
    public class ProjectManagerTests : IDisposable
    {
        /// <summary>
        /// A unique root per test instance keeps tests apart; Dispose deletes it recursively.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "RalveniaPM_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(this.root))
                Directory.Delete(this.root, true);
        }

        [Fact]
        public void ProjectCreatedWithFileAndSavedIsReadBackByNewManager()
        {
            string location = Path.Combine(this.root, "Repo");
            // Separate cache names make the second manager read the repository, not the first
            // manager's cache.
            ProjectManager first = this.CreateManager("Cache1");
            ProjectRepository repository = first.LinkLocalRepository("Work", location);

            first.CreateNewProject(repository, "Demo");
            // Project operations run in the background; results are read only after WaitIdle.
            WaitIdle(first);
            GplProject project = repository.Projects.Single(p => p.Name == "Demo");
            first.AddProjectFile(project, "Extra.gpl", Encoding.ASCII.GetBytes("Module Extra\r\nEnd Module"));
            WaitIdle(first);
            // Changing the entry point marks the project modified, and saving must clear it.
            project.EntryPoint = "Main";
            Assert.True(project.IsModified);
            first.SaveProject(project);
            WaitIdle(first);
            Assert.False(project.IsModified);

            ProjectManager second = this.CreateManager("Cache2");
            ProjectRepository again = second.LinkLocalRepository("Work", location);
            GplProject read = again.Projects.Single(p => p.Name == "Demo");
            // The generator's Main.gpl comes first and the added file follows, in that order.
            Assert.Equal(new[] { "Main.gpl", "Extra.gpl" }, read.Files.Select(f => f.Name).ToArray());
            Assert.Equal(GplFileType.Code, read.Files[1].Kind);
            Assert.Equal("Main", read.EntryPoint);
            // File contents come from the cache, so it must be updated before ReadFileContents.
            Assert.True(second.UpdateCache(read, 20000));
            Assert.Equal("Module Extra\r\nEnd Module", GplProject.ReadFileContents(read, read.Files[1]));
            // A project read from a linked repository is also listed by the manager.
            Assert.Contains(read, second.Projects);
        }

        [Fact]
        public void ClearCacheDropsUnsavedChangesAndSaveMirrorsDeletions()
        {
            ProjectManager manager = this.CreateManager("Cache");
            ProjectRepository repository = manager.LinkLocalRepository("Work", Path.Combine(this.root, "Repo"));
            manager.CreateNewProject(repository, "Demo");
            WaitIdle(manager);
            GplProject project = repository.Projects.Single();
            // The file list changes under the lock the views bound to it take.
            int unlocked = 0;
            // Counts file list changes raised on a thread that does not hold SyncRoot;
            // Monitor.IsEntered checks only the current thread.
            project.Files.CollectionChanged += (sender, e) => unlocked += Monitor.IsEntered(manager.SyncRoot) ? 0 : 1;

            manager.DeleteProjectFile(project, project.Files.Single());
            WaitIdle(manager);
            Assert.Empty(project.Files);
            // The deletion was never saved, so clearing the cache brings Main.gpl back from the
            // repository, with no wait needed.
            manager.ClearCache(project);
            Assert.Equal("Main.gpl", project.Files.Single().Name);
            Assert.Equal(0, unlocked);

            // Deleting and then saving must remove the file from the source folder but keep the
            // manifest.
            manager.DeleteProjectFile(project, project.Files.Single());
            manager.SaveProject(project);
            WaitIdle(manager);
            Assert.False(File.Exists(Path.Combine(project.SourcePath, "Main.gpl")));
            Assert.True(File.Exists(Path.Combine(project.SourcePath, GplProject.ManifestName)));
        }

        [Fact]
        public void ImportKeepsExistingProjectUnlessOverwriteIsSet()
        {
            ProjectManager manager = this.CreateManager("Cache");
            ProjectRepository repository = manager.LinkLocalRepository("Work", Path.Combine(this.root, "Repo"));
            manager.CreateNewProject(repository, "Demo");
            WaitIdle(manager);
            string source = Path.Combine(this.root, "Import", "Demo");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "Other.gpl"), "Module Other");

            // A project named Demo already exists, so an import without overwrite leaves its files
            // as they are.
            manager.ImportProject(source, repository, false);
            WaitIdle(manager);
            Assert.Equal("Main.gpl", repository.Projects.Single().Files.Single().Name);

            // With overwrite, the file list is replaced, not merged.
            manager.ImportProject(source, repository, true);
            WaitIdle(manager);
            Assert.Equal("Other.gpl", repository.Projects.Single().Files.Single().Name);
            Assert.True(File.Exists(Path.Combine(repository.Location, "Demo", "Other.gpl")));
        }

        [Fact]
        public void FixedRepositoryStaysLinkedAndLinkingTwiceGivesOneRepository()
        {
            ProjectManager manager = this.CreateManager("Cache");
            // A new manager starts with exactly one repository, which is fixed, and unlinking it
            // has no effect.
            ProjectRepository fixedRepository = manager.Repositories.Single();
            Assert.True(fixedRepository.IsFixed);
            manager.UnlinkRepository(fixedRepository);
            Assert.Contains(fixedRepository, manager.Repositories);

            ProjectRepository linked = manager.LinkLocalRepository("A", Path.Combine(this.root, "Repo"));
            // Linking the same location again returns the existing repository, whatever name is
            // given.
            Assert.Same(linked, manager.LinkLocalRepository("B", Path.Combine(this.root, "Repo")));
            manager.UnlinkRepository(linked);
            Assert.DoesNotContain(linked, manager.Repositories);
            Assert.True(manager.DoesProjectExist(fixedRepository, "Nothing") == false);
        }

        [Fact]
        public void InsertedArrayElement_MarksTheFileAndReportsItsChanges()
        {
            GpoDataManager data = this.OpenDataFile(out GplProject project, out GplFile file);
            var element = new LocationData(file.Name) { Name = "P", IsArray = true };
            GplProjectData modified = null;
            data.DataModified += (p, f, item, property) => modified = item;

            // Inserting must mark the file modified and forward later property changes of the
            // element as DataModified.
            data.InsertArrayData(project, file, 0, element);
            Assert.True(file.IsModified);
            element.Text = "Moved";
            Assert.Same(element, modified);
        }

        [Fact]
        public void LocationDescriptionWithParenthesis_IsReadBackWhole()
        {
            GpoDataManager data = this.OpenDataFile(out GplProject project, out GplFile file);
            data.AddData(project, file, new LocationData(file.Name) { Name = "Pick", Text = "Pick (left)" });
            data.SaveFile(project, file);
            // Dereferencing and referencing again forces a reread from the saved file instead of
            // memory.
            data.DereferenceFile(project, file);

            data.ReferenceFile(project, file);
            Assert.Equal("Pick (left)", Assert.IsType<LocationData>(Assert.Single(data.GetProjectData(project, file))).Text);
        }

        [Fact]
        public void QuotedStringAndFractionUnderCommaCulture_AreWrittenForTheControllerAndReadBack()
        {
            // CurrentCulture is per thread and must be restored in finally so it does not leak
            // into other tests.
            CultureInfo culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            // Comma as decimal separator: culture-dependent formatting would write 1.5 as "1,5".
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            try
            {
                GpoDataManager data = this.OpenDataFile(out GplProject project, out GplFile file);
                data.AddData(project, file, new StringVariableData(file.Name) { Name = "Greeting", Value = "Say \"hi\" twice" });
                data.AddData(project, file, new DoubleVariableData(file.Name) { Name = "Gap", Value = 1.5 });
                data.SaveFile(project, file);
                data.DereferenceFile(project, file);

                // The saved data file is read from the cache path.
                string text = File.ReadAllText(Path.Combine(project.CachePath, file.Name));
                // Inner quotes are written doubled.
                Assert.Contains("Greeting = \"Say \"\"hi\"\" twice\"", text);
                // The fraction uses a point whatever the current culture.
                Assert.Contains("Gap = 1.5", text);
                data.ReferenceFile(project, file);
                GplProjectData[] read = data.GetProjectData(project, file);
                Assert.Equal("Say \"hi\" twice", read.OfType<StringVariableData>().Single().Value);
                Assert.Equal(1.5, read.OfType<DoubleVariableData>().Single().Value);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>A saved project with an empty data file, referenced by a GpoDataManager over the same ProjectManager.</summary>
        private GpoDataManager OpenDataFile(out GplProject project, out GplFile file)
        {
            ProjectManager manager = this.CreateManager("Cache");
            ProjectRepository repository = manager.LinkLocalRepository("Work", Path.Combine(this.root, "Repo"));
            manager.CreateNewProject(repository, "Demo");
            WaitIdle(manager);
            project = repository.Projects.Single();
            manager.AddProjectFile(project, "Data.gpo", Encoding.ASCII.GetBytes("Module Data\r\nEnd Module"));
            // Saving first makes the file start out unmodified when the data manager opens it.
            manager.SaveProject(project);
            WaitIdle(manager);
            file = project.GetFile("Data.gpo");
            Assert.False(file.IsModified);

            // The data manager works over the same project manager and its controller.
            var data = new GpoDataManager(new LanguageService(new LogService()), new LogService(), manager, manager.Controller);
            data.ReferenceFile(project, file);
            return data;
        }

        private ProjectManager CreateManager(string cacheName)
        {
            var logService = new LogService();
            var controller = new ControllerHelper(new Communications());
            string projectRoot = Path.Combine(this.root, "GPL Projects");
            // The project root must exist before the ProjectManager is built.
            Directory.CreateDirectory(projectRoot);
            return new ProjectManager(new LanguageService(logService), logService, new ProtectionService(),
                new MainModuleGenerator(), controller, Path.Combine(this.root, cacheName), projectRoot);
        }

        private static void WaitIdle(ProjectManager manager)
        {
            // Waits up to 400 x 25 ms = 10 s, then fails if work is still running.
            for (int i = 0; i < 400 && manager.IsBackgroundExecuting; i++)
                Thread.Sleep(25);
            Assert.False(manager.IsBackgroundExecuting);
        }

        /// <summary>Writes a project with one Main.gpl, as a project template would.</summary>
        private class MainModuleGenerator : IDefaultProjectGenerator
        {
            public void GenerateProjectFiles(string projectName, string directory)
            {
                Directory.CreateDirectory(directory);
                // Writes one Main.gpl holding only "Module " and the project name.
                File.WriteAllText(Path.Combine(directory, "Main.gpl"), "Module " + projectName);
            }

            /// <summary>
            /// No default files are created for added file kinds.
            /// </summary>
            public string[] GenerateDefaultProjectFiles(GplFileType kind, GplProject project, string fileName) => new string[0];

            public string GenerateDefaultResourceFile() => string.Empty;
        }
    }
}
