/*
 * Lists GPL file types, some of them aliases, and project sources.
 */
namespace Ralvenia.Common.Communication.Managers.Projects
{
    public enum GplFileType
    {
        Unknown, ProjectManifest, CompileLog, Code, Object, Protected, Sequence, Scene, SaveWarning, ProjectReferences,
        /// <summary>
        /// The aliases share numbers: Gpo, GPOF and Variables are all 4, like Object. Main restarts
        /// at 10, so Variable is 15, unlike Variables.
        /// </summary>
        Gpo = Object, GPOF = Object, Variables = Object, Visual = Scene, VisualDisplay = Scene, VisualDisplayScene = Scene,
        Main = ProjectReferences + 1, FlowChart, Binary, Compiled, Profile, Variable
    }

    public enum ProjectSource
    {
        Local, RemoteFlash, RemoteMemory
    }
}
