/*
 * Keeps a lock-guarded map from each reported thread status to its call stack, filled by Add and
 * Associate and queried by thread name. A thread may be added without a stack and get one later
 * through Associate. Name lookups use the first matching entry. Unknown names yield Idle, empty
 * source details or a null stack rather than an error.
 */
namespace Ralvenia.Common.Communication.Controllers
{
	using Protocols.GplComm;

	using System.Collections.Generic;
	using System.Linq;

	public class ThreadExecutionState
	{
		private readonly object lockObject;

		private readonly Dictionary<ThreadStatusObj, StackObj> threadDetails;

		public ThreadExecutionState()
		{
			this.lockObject = new object();
			this.threadDetails = new Dictionary<ThreadStatusObj, StackObj>();
		}

		public int NumberOfThreads
		{
			get
			{
				lock (this.lockObject)
				{
					return this.threadDetails.Count;
				}
			}
		}

		public string[] ThreadNames
		{
			get
			{
				lock (this.lockObject)
				{
					// Returns a new array, so later changes to the map do not alter it.
					return this.threadDetails.Keys.Select(k => k.objThreadName).ToArray();
				}
			}
		}

		public void Add(ThreadStatusObj threadStatusObj)
		{
			lock (this.lockObject)
			{
				// Dictionary.Add throws ArgumentException when the same status object is already
				// present, whereas Associate replaces the stored stack instead.
				this.threadDetails.Add(threadStatusObj, null);
			}
		}

		public void Associate(ThreadStatusObj threadStatusObj, StackObj stackObj)
		{
			lock (this.lockObject)
			{
				if (this.threadDetails.ContainsKey(threadStatusObj))
				{
					this.threadDetails[threadStatusObj] = stackObj;
				}
				else
				{
					this.threadDetails.Add(threadStatusObj, stackObj);
				}
			}
		}

		public GplThreadState GetThreadState(string threadName)
		{
			var threadState = GplThreadState.Idle;

			ThreadStatusObj td;
			StackObj so;
			if (this.GetThreadDetails(threadName, out td, out so))
			{
				threadState = td.objThreadState;
			}

			return threadState;
		}

		public void GetThreadSource(string threadName, out string projectName, out string fileName, out int lineNumber)
		{
			projectName = string.Empty;
			fileName = string.Empty;
			// Stays -1, with empty project and file, when no thread has this name.
			lineNumber = -1;

			ThreadStatusObj td;
			StackObj so;
			if (this.GetThreadDetails(threadName, out td, out so))
			{
				projectName = td.objProjectName;
				fileName = td.objFileName;
				lineNumber = td.objLineNumber;
			}
		}

		public StackObj GetThreadStack(string threadName)
		{
			StackObj stackObj = null;

			StackObj so;
			ThreadStatusObj td;
			if (this.GetThreadDetails(threadName, out td, out so))
			{
				stackObj = so;
			}

			return stackObj;
		}

		private bool GetThreadDetails(string threadName, out ThreadStatusObj threadStatusObj, out StackObj stackObj)
		{
			threadStatusObj = null;
			stackObj = null;

			lock (this.lockObject)
			{
				// When several statuses share a name, the one returned is whichever the dictionary
				// enumerates first.
				var ts = this.threadDetails.Keys.FirstOrDefault(td => td.objThreadName == threadName);

				if (ts != null)
				{
					threadStatusObj = ts;
					stackObj = this.threadDetails[ts];
				}
			}

			return threadStatusObj != null;
		}
	}
}
