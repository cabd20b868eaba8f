/*
 * Sets up the command-server GPL project on a controller and starts it. InitializeService picks
 * one of two modes. Direct mode is used when there is no project manager or it is not connected,
 * and it works through ControllerHelper and its file system. Manager mode works through the
 * ProjectManager. In either mode it unloads any existing server, copies the source files, compiles
 * with retries and runs the main program, in that order. Close depends on the flags
 * InitializeService records, so call Close only after InitializeService.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Vision.RobotComm
{
    public class PVProjectInitializer
        : NotifierBase, IPVProjectInitializer
    {
        /// <summary>
        /// Remote destination folder on the controller's file system, written with forward slashes.
        /// </summary>
        private const string Ftp_Gpl_ServerDest = "GPL/Pv_cmd_server";
        /// <summary>
        /// Local relative path, resolved through DirectoryResolver before files are read from it.
        /// </summary>
        private const string Ftp_ServerSourceFiles = @"GPL\Pv_cmd_server";
        private const string CommandServer_ProjectName = "Pv_cmd_server";

        private readonly ProjectManager projectManager;
        private readonly ControllerHelper helper;
        private IDirectoryResolver directoryResolver;

        /// <summary>
        /// Set on each InitializeService call; UnloadServer and CopyGplServerPrograms branch on it.
        /// </summary>
        private bool directConnectionMode;
        /// <summary>
        /// Lets Close disconnect only when InitializeService opened the connection itself.
        /// </summary>
        private bool wasHelperConnected;


        public IDirectoryResolver DirectoryResolver
        {
            get
            {
                return directoryResolver;
            }
            set
            {
                UpdateValue(value, ref directoryResolver);
            }
        }


        /// <summary>
        /// With this constructor projectManager is null, so InitializeService always runs in direct
        /// mode.
        /// </summary>
        public PVProjectInitializer(ControllerHelper helper)
        {
            this.helper = helper;
            DirectoryResolver = new DefaultDirectoryResolver();
        }


        public PVProjectInitializer(ProjectManager projectManager)
        {
            this.projectManager = projectManager;
            this.helper = projectManager.Controller;
            DirectoryResolver = new DefaultDirectoryResolver();
        }


        public void InitializeService(string ipAddress)
        {
            // Manager mode needs a project manager that is already connected; otherwise the helper
            // is used directly.
            directConnectionMode = (projectManager == null) || !projectManager.IsConnected;

            if (directConnectionMode)
            {
                wasHelperConnected = helper.IsActive;
                if (!wasHelperConnected)
                {
                    // Connects on the fixed port 1402 only when the helper was not already active.
                    helper.Connect(ipAddress, 1402);
                }
            }

            // The running server is stopped and unloaded before the new files are copied, compiled
            // and run.
            UnloadServer();

            CopyGplServerPrograms();

            CompileProject();

            ExecuteMainProgram();

        }

        public void Close()
        {
            UnloadServer();
            // A connection that was open before InitializeService is left open.
            if (directConnectionMode && !wasHelperConnected)
            {
                helper.Disconnect();
            }
        }

        private void UnloadServer()
        {
            // The server thread is stopped in both modes before the project is unloaded.
            helper.ThreadStop(CommandServer_ProjectName);
            if (directConnectionMode)
            {
                helper.UnloadProject(CommandServer_ProjectName);
            }
            else
            {
                // Matches the project name ignoring case.
                var project = projectManager.MemoryProjects.FirstOrDefault(p =>
                {
                    return (string.Compare(p.Name, CommandServer_ProjectName, ignoreCase: true) == 0);
                });

                if (project != null)
                {
                    projectManager.UnloadProject(project);
                    // Waits, with a 20000 ms limit, until the manager reports no background work,
                    // so the next step does not overlap the unload.
                    Wait(() => !projectManager.IsBackgroundExecuting, 20000);
                }
            }
        }

        private void CopyGplServerPrograms()
        {
            // Resolves the local folder that holds the server sources.
            var source = DirectoryResolver.Locate(Ftp_ServerSourceFiles);

            if (directConnectionMode)
            {
                var fileSystem = helper.FileSystem;
                if (!fileSystem.DoesFolderExist(Ftp_Gpl_ServerDest))
                {
                    fileSystem.AddFolder(Ftp_Gpl_ServerDest);
                }

                // Directory.GetFiles is not recursive, so only top-level files are uploaded, each
                // under its own file name.
                foreach (var localFile in Directory.GetFiles(source))
                {
                    var remoteFile = Path.GetFileName(localFile);
                    fileSystem.PutFile(localFile, Ftp_Gpl_ServerDest, remoteFile);
                }
            }
            else
            {
                // Imports into the first repository whose source is remote memory, overwriting any
                // project already there.
                var repository = projectManager.Repositories.FirstOrDefault(r =>
                {
                    return (r.Source == ProjectSource.RemoteMemory);
                });

                projectManager.ImportProject(source, repository, overwrite: true);
                Wait(() => !projectManager.IsBackgroundExecuting, 20000);
            }

            // A temporary source folder is deleted once its files have been copied.
            if (DirectoryResolver.IsTemporary)
            {
                FileUtils.DeleteDirectory(source);
            }
        }

        private void CompileProject()
        {
            Thread.Sleep(250); // Give controller time to put files in filesystem

            var result = 0;

            // Makes up to 10 attempts, 1 s apart, and stops at the first result that is zero or
            // more. If every attempt fails, the retries add about 10 s after the initial 250 ms
            // wait.
            for (var i = 0; i < 10; i++)
            {
                result = helper.CompileProject(CommandServer_ProjectName);
                if (result >= 0)
                {
                    break;
                }

                Thread.Sleep(1000);
            }

            // A negative result after all attempts is reported as an InvalidOperationException
            // with no message.
            if (result < 0)
            {
                throw new InvalidOperationException();
            }
        }

        private void ExecuteMainProgram()
        {
            // Starts the project without waiting for it to finish; a negative return is treated as
            // a failed start.
            var result = helper.RunProject(CommandServer_ProjectName, waitExecution: false);

            if (result < 0)
            {
                throw new InvalidOperationException();
            }
        }
    }
}
