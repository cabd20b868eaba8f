/*
 * Bundles a named reference with its project, source location and resolver result, and at
 * construction looks up the project file that the location points to.
 */
using System.Linq;

using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution;

using ISourceFileLocation = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.ISourceFileLocation;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Reference
{
        public class SourceReference
        {
                public string Name { get; private set; }
                public ISourceFileLocation SourceFileLocation { get; private set; }

                public GplProject Project { get; private set; }
                public GplFile File { get; private set; }
                public IResolverResult ResolverResult { get; private set; }

                public SourceReference(GplProject project, string name, ISourceFileLocation sourceFileLocation, IResolverResult resolverResult)
                {
                        Project = project;

                        Name = name;

                        SourceFileLocation = sourceFileLocation;

                        // Only the last path segment of the location key is used, so Project and
                        // SourceFileLocation must be non-null here; the segment is matched exactly
                        // and case-sensitively against each GplFile.Name, the first match wins,
                        // and File stays null when nothing matches.
                        var key = SourceFileLocation.Key;
                        var fileName = System.IO.Path.GetFileName(key);

                        File = Project.Files.FirstOrDefault(f => f.Name == fileName);

                        ResolverResult = resolverResult;
                }
        }
}
