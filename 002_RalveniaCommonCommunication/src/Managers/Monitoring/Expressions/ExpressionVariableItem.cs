using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Communication.Managers.Monitoring.Expressions
{
    /// <summary>
    /// A watched expression typed or picked by the user (e.g. "Module1.count"). Its type is not
    /// known, so the value is the controller's text for it.
    /// </summary>
    public class ExpressionVariableItem : MonitoringItemBase
    {
        private string bindingValue;

        public override string ValueTypeName => string.Empty;

        /// <summary>The value lines the controller returned, joined without separator; null until read.</summary>
        public string BindingValue
        {
            get { return this.bindingValue; }
            private set { this.UpdateValue(value, ref this.bindingValue); }
        }

        public ExpressionVariableItem(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, string expression)
            : base(languageService, controller, isProjectRunning, projectName, expression)
        {
        }

        /// <summary>An expression the controller rejects shows its status text.</summary>
        protected override void OnRefresh()
        {
            VariableObj variable = this.Controller.Handle.GetGlobal(this.BaseName, this.ProjectName);
            this.BindingValue = variable.objStatusCode < 0
                ? variable.objStatusDesc
                : string.Join(string.Empty, variable.objVariableValue ?? new string[0]);
        }
    }
}
