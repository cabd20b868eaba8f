using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation;

namespace Ralvenia.Wpf.Common.Resources.Services.Compilation
{
    /// <summary>
    /// Keeps the parse trees of the code files of registered projects. Files are parsed on a
    /// background task with the GPL language's parser, from the cache file or, for a file being
    /// edited, from the snapshot the editor hands over. <see cref="ProjectUpdated"/> is raised
    /// after each parse, and at once when a project without code files is registered.
    /// </summary>
    public class ProjectCompilationHelper : IProjectCompilationHelper
    {
        private readonly ILogSource logSource;
        private readonly GplSyntaxLanguage language;
        private readonly Dictionary<GplProject, ProjectCompilationInformation> projects = new Dictionary<GplProject, ProjectCompilationInformation>();

        public event Action<GplProject> ProjectUpdated;

        public ProjectCompilationHelper(ILanguageService languageService, ILogService logService)
        {
            this.logSource = logService.GetLogSource(nameof(ProjectCompilationHelper));
            this.language = new GplSyntaxLanguage(languageService);
        }

        /// <summary>Collects every node below (and including) the root that matches.</summary>
        public static void FindNodes(IAstNode root, Predicate<IAstNode> predicate, List<IAstNode> nodes)
        {
            if (root == null)
            {
                return;
            }

            if (predicate(root))
            {
                nodes.Add(root);
            }

            foreach (IAstNode child in root.Children)
            {
                FindNodes(child, predicate, nodes);
            }
        }

        public bool IsBeingTracked(GplProject project)
        {
            lock (projects) { return projects.ContainsKey(project); }
        }

        public bool IsCompiled(GplProject project)
        {
            ProjectCompilationInformation information = GetParseData(project);
            return information != null && information.IsCompiled;
        }

        public void Register(GplProject project)
        {
            lock (projects)
            {
                // Registering the same project again does nothing and queues no new parses.
                if (projects.ContainsKey(project))
                {
                    return;
                }
                projects.Add(project, new ProjectCompilationInformation(project));
            }

            // Each Add queues a background parse whose completion raises ProjectUpdated.
            foreach (GplFile file in project.Files.Where(f => f.Kind == GplFileType.Code))
            {
                Add(project, file);
            }

            // Without code files no parse would ever complete, so listeners hear of the project
            // here instead.
            if (!project.Files.Any(f => f.Kind == GplFileType.Code))
            {
                ProjectUpdated?.Invoke(project);
            }
        }

        public void Unregister(GplProject project)
        {
            lock (projects) { projects.Remove(project); }
        }

        public ProjectCompilationInformation GetParseData(GplProject project)
        {
            lock (projects)
            {
                return projects.TryGetValue(project, out ProjectCompilationInformation information) ? information : null;
            }
        }

        public void Add(GplProject project, GplFile file)
        {
            ProjectCompilationInformation information = GetParseData(project);
            // A file already tracked is not parsed twice, and files of unregistered projects are
            // ignored.
            if (information == null || information.GetParseData(file) != null)
            {
                return;
            }

            // Every later parse of this file, whatever queued it, raises ProjectUpdated for the
            // owning project.
            var parseInformation = new ParseInformation(file) { ParseCompleted = p => ProjectUpdated?.Invoke(project) };
            information.Add(parseInformation);
            QueueParse(parseInformation, null);
        }

        public void Remove(GplProject project, GplFile file)
        {
            GetParseData(project)?.Remove(file);
            // Raised even when the project or file was not tracked.
            ProjectUpdated?.Invoke(project);
        }

        /// <summary>An editor's own parse result is taken over; without one the file is parsed again.</summary>
        public void Update(GplProject project, GplFile file, CompilationUnit compilationUnit, ITextSnapshot snapshot)
        {
            ParseInformation information = GetParseData(project)?.GetParseData(file);
            if (information == null)
            {
                return;
            }

            // Both are needed to take over the editor's result; with only a snapshot, that
            // snapshot is parsed again, and with neither the file is read from disk.
            if (compilationUnit == null || snapshot == null)
            {
                QueueParse(information, snapshot);
                return;
            }

            // No parse is queued here; the editor's output and snapshot replace the stored ones
            // directly.
            information.Output = compilationUnit;
            information.Snapshot = snapshot;
            ProjectUpdated?.Invoke(project);
        }

        /// <summary>While a file is edited, the editor supplies its parse results instead of the cache file.</summary>
        public void ChangeEditMode(GplProject project, GplFile file, bool isEditing)
        {
            ParseInformation information = GetParseData(project)?.GetParseData(file);
            if (information == null)
            {
                return;
            }

            information.IsBeingEdited = isEditing;
            if (!isEditing)
            {
                // Leaving edit mode parses the file from disk, so the tree follows the saved text
                // again.
                QueueParse(information, null);
            }
        }

        public void ForceParse(GplProject project, GplFile file)
        {
            ParseInformation information = GetParseData(project)?.GetParseData(file);
            if (information != null)
            {
                // While a file is edited the disk copy can lag the editor, so its last snapshot is
                // parsed instead.
                QueueParse(information, information.IsBeingEdited ? information.Snapshot : null);
            }
        }

        public string[] FindPublicSubroutines(GplProject project)
        {
            ProjectCompilationInformation information = GetParseData(project);
            if (information == null)
            {
                return new string[0];
            }

            var nodes = new List<IAstNode>();
            foreach (ParseInformation file in information.Files)
            {
                // Only public methods without a return type count. A file whose Output is still
                // null adds nothing.
                FindNodes(file.Output, n => n is MethodDeclaration m && m.ReturnType == null && (m.Modifiers & Modifiers.Public) != 0, nodes);
            }

            // A name declared in several files is listed once, and declarations without a name are
            // skipped.
            return nodes.Cast<MethodDeclaration>().Select(m => m.Name?.Text).Where(n => !string.IsNullOrEmpty(n)).Distinct().ToArray();
        }

        private void QueueParse(ParseInformation information, ITextSnapshot snapshot)
        {
            // Each call starts its own task, so two parses of the same file are not ordered
            // against each other.
            Task.Run(() =>
            {
                try
                {
                    if (snapshot == null)
                    {
                        var document = new EditorDocument { Language = language };
                        // A missing or unreadable file throws here and ends up only in the log.
                        document.SetText(File.ReadAllText(information.File.FullPath));
                        snapshot = document.CurrentSnapshot;
                    }

                    IParser parser = language.GetService<IParser>();
                    var request = new ParseRequest(information.File.FullPath, snapshot.GetReader(0).BufferReader, parser, information) { Snapshot = snapshot };
                    // Stored before the result is handed over, so the snapshot matches the output
                    // it produced.
                    information.Snapshot = snapshot;
                    information.NotifyParseComplete(request, parser.Parse(request));
                }
                catch (Exception ex)
                {
                    // Failures never reach the caller, and the previous output of the file stays.
                    logSource.Log(ex, information.File.Name);
                }
            });
        }
    }
}
