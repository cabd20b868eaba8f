/*
 * Abstract data type combining DataTypeBase with ILinkableType; it declares only a constructor.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.DataTypes
{
    public abstract class LinkableType : DataTypeBase, ILinkableType
    {
        /// <summary>
        /// Both services are handed unchanged to the DataTypeBase constructor.
        /// </summary>
        public LinkableType(ILanguageService languageService, ILogService logService) : 
            base(languageService, logService)
        { }
    }
}
