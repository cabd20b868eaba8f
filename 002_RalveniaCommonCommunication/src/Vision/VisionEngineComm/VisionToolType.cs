/*
 * Describes one tool type that can be created. The type name is turned into a translated display
 * name and category, each with a fallback. CreateToolTypeCommand only raises the CreateTool event
 * with empty arguments; the actual creation is left to subscribers. ResourceName is the
 * lower-cased type name.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    public class VisionToolType : PropertyNotifierBase
    {
        public event EventHandler<EventArgs> CreateTool;

        public VisionToolType(
            ILanguageService languageService,
            ILogService logService,
            string typeName) : base(languageService, logService)
        {
            TypeName = typeName;
            // An untranslated display name falls back to the raw type name. A missing category
            // falls back to the translated general category.
            DisplayName = GetLanguageText("PVCommon_ToolType_" + typeName, typeName);
            CategoryName = GetLanguageText("PVCommon_ToolType_Category_" + typeName, Translate("PVCommon_ToolType_Category_General"));
            CreateToolTypeCommand = new DelegateCommand(OnCreateToolType);            
        }

        private void OnCreateToolType()
        {
            CreateTool?.Invoke(this, EventArgs.Empty);
        }

        public string TypeName { get; private set; }

        public string DisplayName { get; private set; }

        public string CategoryName { get; private set; }

        public string ResourceName 
        {
            get
            {
                // ToLower uses the current culture.
                return TypeName.ToLower();
            }
        }

        public DelegateCommand CreateToolTypeCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Translate returning the key unchanged is taken as "no translation", and the given
        /// fallback is returned instead.
        /// </summary>
        private string GetLanguageText(string key, string fallbackValue)
        {
            var translated_key = Translate(key);
            if (translated_key == key)
            {
                return fallbackValue;
            }
            return translated_key;
        }
    }
}
