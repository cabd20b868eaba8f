/*
 * Declares a single Dispatch method that takes an Action to run.
 */
using System;

namespace Ralvenia.Common.Communication.Processes
{
    public interface IProcessDispatcher
    {
        void Dispatch(Action action);
    }
}
