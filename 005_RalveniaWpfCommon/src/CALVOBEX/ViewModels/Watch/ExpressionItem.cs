/*
 * Holds one module-level variable offered as a watch expression; when IsDuplicated is set, both
 * the displayed and the resolved name are qualified with the module, so variable counter in module
 * Main becomes Main.counter.
 */
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Watch
{
        public class ExpressionItem : NotifierBase
        {
                public string ModuleName { get; private set; }
                public string VariableName { get; private set; }
                public string TypeName { get; private set; }

                /// <summary>
                /// Set by the list builder only once every item exists; changing it raises no
                /// property notification.
                /// </summary>
                public bool IsDuplicated { get; set; }

                public string DisplayName { get { return IsDuplicated ? $"{ModuleName}.{VariableName}" : VariableName; } }

                public string ResolvedName { get { return IsDuplicated ? $"{ModuleName}.{VariableName}" : VariableName; } }

                public ExpressionItem(string module, string variable, string typeName)
                {
                        ModuleName = module;
                        VariableName = variable;
                        TypeName = typeName;
                }
        }
}
