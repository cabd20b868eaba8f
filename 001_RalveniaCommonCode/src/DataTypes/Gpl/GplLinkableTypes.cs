/*
 * Declares sixteen link types for GPL items (frames, pallets, locations, paths, profiles, methods,
 * string and numeric variables, and arrays of several of these) and for vision projects,
 * templates, tools and processes, all deriving from LinkableType. None adds fields, properties or
 * methods. Each consists only of a constructor that hands the language and log services straight
 * to the base. All behaviour therefore comes from LinkableType, and the classes differ from one
 * another only by their type.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.DataTypes.Gpl
{
    /// <summary>
    /// Because the body is empty apart from the constructor, any change to how links behave belongs
    /// in LinkableType and affects all sixteen classes at once.
    /// </summary>
    public class GplFrameLink : LinkableType
    {
        /// <summary>
        /// Both services are passed on unchanged and in the same order; the derived class keeps no
        /// copy, so whatever the base does with a null argument applies here too.
        /// </summary>
        public GplFrameLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    public class GplPalletArrayLink : LinkableType
    {
        public GplPalletArrayLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    public class GplStringVariableArrayLink : LinkableType
    {
        public GplStringVariableArrayLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    public class GplNumericVariableArrayLink : LinkableType
    {
        public GplNumericVariableArrayLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    public class GplLocationArrayLink : LinkableType
    {
        public GplLocationArrayLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    public class GplStringVariableLink : LinkableType
    {
        public GplStringVariableLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    public class GplPathLink : LinkableType
    {
        public GplPathLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    public class GplPalletLink : LinkableType
    {
        public GplPalletLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    public class GplMethodLink : LinkableType
    {
        public GplMethodLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    public class GplNumericVariableLink : LinkableType
    {
        public GplNumericVariableLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    /// <summary>
    /// The vision link classes follow the same pattern as the GPL ones and share their namespace,
    /// so they are told apart from them only by type.
    /// </summary>
    public class VisionProjectLink : LinkableType
    {
        public VisionProjectLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    public class VisionTemplateLink : LinkableType
    {
        public VisionTemplateLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    public class VisionToolLink : LinkableType
    {
        public VisionToolLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    public class VisionProcessLink : LinkableType
    {
        public VisionProcessLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    public class GplProfileLink : LinkableType
    {
        public GplProfileLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
    /// <summary>
    /// Adding another link kind means repeating this shape: a LinkableType subclass whose
    /// constructor forwards both services.
    /// </summary>
    public class GplLocationLink : LinkableType
    {
        public GplLocationLink(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
        }
    }
}
