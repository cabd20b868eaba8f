namespace Ralvenia.Common.Communication.Managers.Projects
{
    public enum GplFileType
    {
        /// <summary>
        /// Unknown is 0, so an unset file type reads as Unknown.
        /// </summary>
        Unknown, ProjectManifest, CompileLog, Code, Object, Protected, Sequence, Scene, SaveWarning, ProjectReferences
    }

    public enum ProjectSource
    {
        PClocal, RemoteFlash, RemoteMemory
    }
}
