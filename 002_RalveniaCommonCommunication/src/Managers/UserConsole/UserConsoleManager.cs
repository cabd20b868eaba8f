/*
 * Sends console text to a controller, keeps a history of recent distinct commands, and collects
 * the sent text and the replies in a size-bounded output buffer. SendCommand updates the history
 * under a lock, then hands the send to BeginInvoke. That work logs the command, the reply data or
 * the status code with its description, raises "Output", and fires MemoryCommandDetected when the
 * text starts with a load or unload keyword. Readers get copies: PreviousCommands returns an array
 * snapshot, and Output returns the buffer's current text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Communication.Managers.TCS;

namespace Ralvenia.Common.Communication.Managers.UserConsole
{
    public class UserConsoleManager : ManagerControllerBase
    {
        /// <summary>
        /// Passed to the output buffer as its size limit.
        /// </summary>
        private const int MaxLength = 15000;
        
        /// <summary>
        /// Guards previousCommands; both the history update and the PreviousCommands snapshot take
        /// it.
        /// </summary>
        private readonly object lockObject;
        private readonly BottomFillAutomaticStringBuffer buffer;
        private readonly List<string> previousCommands;

        private string command;

        public string[] PreviousCommands
        {
            get { lock (lockObject) return previousCommands.ToArray(); }
        }

        public string Output
        {
            get { return buffer.ToString(); }
        }

        public event EventHandler<EventArgs> MemoryCommandDetected;
        private readonly string[] memoryCommands = new string[] { "unload", "load" };

        public UserConsoleManager(ILanguageService languageService, ILogService logService, ControllerHelper controller) : 
            base(languageService, logService, controller, "ErrorLogManager", false)
        {
            lockObject = new object();
            previousCommands = new List<string>();
            buffer = new BottomFillAutomaticStringBuffer(MaxLength);
        }

        /// <summary>
        /// Empties only the output; the command history is kept.
        /// </summary>
        public void Clear()
        {
            buffer.Clear();
            OnPropertyChanged("Output");
        }

        /// <summary>
        /// The history is most-recent-first, without duplicates, and holds at most 20 entries. With
        /// history [b, a], sending a removes a to leave [b], then puts it in front as [a, b].
        /// </summary>
        public void SendCommand(string command)
        {
            lock (lockObject)
            {
                if (previousCommands.Contains(command))
                {
                    previousCommands.Remove(command);
                }

                // Both branches put the command at the front; Add on an empty list has the same
                // result as Insert at 0.
                if (previousCommands.Count == 0)
                {
                    previousCommands.Add(command);
                }
                else
                {
                    previousCommands.Insert(0, command);
                }

                // Duplicates were removed above, so Remove on the value of the last element drops
                // exactly the oldest entry.
                while (previousCommands.Count > 20)
                {
                    previousCommands.Remove(previousCommands.Last());
                }
            }

            // The lambda captures the method parameter, not the field of the same name.
            Action task = new Action (() =>
            {
                AddOutput(command);
                var obj = Controller.Handle.SendCmd(command);

                if (obj.objStatusCode == 0)
                {
                    AddOutput(obj.objData);
                }
                else
                {
                    if (obj.objData != null)
                    {
                        AddOutput(obj.objData);
                    }

                    // The error line looks like "5:Timeout" for status code 5 and description
                    // "Timeout".
                    AddOutput(string.Format("{0}:{1}", obj.objStatusCode, obj.objStatusDesc));
                }

                OnPropertyChanged("Output");

                // Determine if a command that affects the memory (recipes or gui representations)
                // is executed, and notify if any
                CheckForMemoryCommand(command);
            });

            // The PreviousCommands notification is raised once the work has been handed to
            // BeginInvoke, not after the reply arrives.
            BeginInvoke(task);
            OnPropertyChanged("PreviousCommands");
        }

        /// <summary>
        /// Null or empty text is ignored. Otherwise the text is trimmed and lowercased before a
        /// prefix match, so " Load recipe" matches "load". Any text that merely starts with a
        /// keyword, such as "loader", also matches.
        /// </summary>
        private void CheckForMemoryCommand(string command)
        {
            if (string.IsNullOrEmpty(command))
            {
                return;
            }

            string trimmedCommand = command.Trim().ToLower();
            if (memoryCommands.Any(m => trimmedCommand.StartsWith(m)))
            {
                MemoryCommandDetected?.Invoke(this, EventArgs.Empty);
            }
        }
        
        private void AddOutput(string text)
        {
            buffer.Add(text, true);
        }

    }
}
