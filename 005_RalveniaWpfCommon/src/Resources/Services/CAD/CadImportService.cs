using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Wpf.Common.Resources.Services.CAD
{
    /// <summary>
    /// Runs each import on a background task. The visualizer reads Wavefront models, so a Wavefront
    /// file is taken over as it is, together with its additional files; any other format is
    /// refused with an error on the request.
    /// </summary>
    public class CadImportService : ICadImportService
    {
        private readonly ILanguageService languageService;
        /// <summary>
        /// Holds only running imports. Each entry is removed when its task ends.
        /// </summary>
        private readonly Dictionary<CadImportParameters, Tuple<Task, CancellationTokenSource>> requests =
            new Dictionary<CadImportParameters, Tuple<Task, CancellationTokenSource>>();

        public CadImportService(ILanguageService languageService)
        {
            this.languageService = languageService;
        }

        public void StartConvert(CadImportParameters parameters)
        {
            var cancellation = new CancellationTokenSource();
            Task task = Task.Run(() => Convert(parameters, cancellation.Token));
            lock (requests)
            {
                // Stored before the continuation is attached, so its Remove cannot run ahead of
                // this add.
                requests[parameters] = Tuple.Create(task, cancellation);
            }
            // Convert catches every exception, so the task always ends normally and the entry is
            // always removed.
            task.ContinueWith(t => { lock (requests) { requests.Remove(parameters); } });
        }

        public void Cancel(CadImportParameters parameters)
        {
            lock (requests)
            {
                if (requests.TryGetValue(parameters, out var request))
                {
                    // Cancellation is checked only between file copies, so a copy in progress
                    // completes. Unknown parameters are ignored.
                    request.Item2.Cancel();
                }
            }
        }

        public Boolean IsProcessing(CadImportParameters parameters)
        {
            lock (requests)
            {
                return requests.ContainsKey(parameters);
            }
        }

        /// <summary>
        /// False both when no import with these parameters is running, because it never started or
        /// already ended, and on timeout (default 60000 ms).
        /// </summary>
        public Boolean Wait(CadImportParameters parameters, Int32 timeout = 60000)
        {
            Task task;
            lock (requests)
            {
                if (!requests.TryGetValue(parameters, out var request))
                {
                    return false;
                }
                task = request.Item1;
            }
            // Waits outside the lock so other calls are not blocked meanwhile.
            return task.Wait(timeout);
        }

        private void Convert(CadImportParameters parameters, CancellationToken token)
        {
            try
            {
                // Case-insensitive, so ".OBJ" is accepted.
                if (string.Compare(Path.GetExtension(parameters.FilePath), ".obj", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    throw new NotSupportedException(string.Format(languageService.GetLanguageText("Common_CadImportService_UnsupportedFormat"), Path.GetFileName(parameters.FilePath)));
                }

                Directory.CreateDirectory(parameters.DestinationFolder);
                // The model file is copied first, then the additional files; null additional files
                // count as none. Existing files are overwritten, and two files with the same name
                // overwrite each other.
                foreach (string file in new[] { parameters.FilePath }.Concat(parameters.AdditionalFilePaths ?? new string[0]))
                {
                    token.ThrowIfCancellationRequested();
                    File.Copy(file, Path.Combine(parameters.DestinationFolder, Path.GetFileName(file)), true);
                }
            }
            catch (Exception ex)
            {
                // Errors, including cancellation, are reported through the parameters rather than
                // by faulting the task.
                parameters.Error = ex;
            }
        }
    }
}
