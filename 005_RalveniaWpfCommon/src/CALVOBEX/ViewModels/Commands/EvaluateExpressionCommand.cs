/*
 * Resolves an expression supplied by a callback through the execution state and passes the
 * resulting strings to a handler, as a background command. The command is enabled only when the
 * expression is non-empty and the controller helper is active.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    public class EvaluateExpressionCommand : BackgroundCommandBase
    {
        private readonly ControllerHelper controllerHelper;
        private readonly ExecutionState executionState;

        private readonly Func<string> expressionProvider;
        private readonly Action<string[]> handler;

        public EvaluateExpressionCommand(
            ILogService logService,
            ControllerHelper controllerHelper,
            ExecutionState executionState,
            Func<string> expressionProvider,
            Action<string[]> handler)
            : base(logService)
        {
            this.controllerHelper = controllerHelper;
            this.executionState = executionState;
            this.expressionProvider = expressionProvider;
            this.handler = handler;
        }
        
        protected override bool OnCanExecute()
        {
            // The provider is invoked on every can-execute check as well as at execution.
            return !string.IsNullOrEmpty(expressionProvider.Invoke()) && controllerHelper.IsActive;
        }

        protected override void OnExecute()
        {
            // The text is read again at execution because it may have changed since the
            // can-execute check. An empty value ends the command without calling the handler.
            string expression = expressionProvider.Invoke();
            if (string.IsNullOrEmpty(expression))
            {
                return;
            }

            string[] resolvedResult = this.executionState.ResolveVariable(expression);
            // The handler receives the array returned by ResolveVariable unchanged.
            handler.Invoke(resolvedResult);
        }
    }
}
