using System;

namespace Ralvenia.Wpf.Common.Resources.Services.CAD
{
    /// <summary>
    /// One CAD import request: the model file, the files that belong with it and the folder the
    /// result is written to. <see cref="Error"/> holds the failure of a finished request.
    /// </summary>
    public class CadImportParameters
    {
        public String FilePath { get; set; }
        public String[] AdditionalFilePaths { get; set; } = new String[0];
        public String DestinationFolder { get; set; }
        public Exception Error { get; set; }
    }
}
