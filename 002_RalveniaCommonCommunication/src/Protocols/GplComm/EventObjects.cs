/*
 * Plain data holders derived from MessageObj, with public fields and no behavior. StackObj keeps
 * frame details as separate arrays, ThreadStatusObj carries one thread's state plus the
 * objThreadList and objThreadStt arrays, and VariableObj holds a variable's name, type and value
 * strings.
 */
namespace Ralvenia.Common.Communication.Protocols.GplComm
{
    public class StackObj : MessageObj
    {
        /// <summary>
        /// Each frame detail is its own array, and no code here checks that the arrays have equal
        /// lengths.
        /// </summary>
        public int[] objFrameNumber;
        public string[] objProjectName;
        public string[] objProcessName;
        public int[] objProcessLine;
        public string[] objFileName;
        public int[] objFileLine;
        public int[] objFrameSize;

        public StackObj() : base()
        {
        }
    }

    public class ThreadStatusObj : MessageObj
    {
        public string objThreadName;
        public GplThreadState objThreadState;
        public string objProjectName;
        public string objProcessName;
        public int objProcessLine;
        public string objFileName;
        public int objLineNumber;
        public int objThreadStatus;
        public string objThreadStatusString;
        public string[] objThreadList;
        public GplThreadState[] objThreadStt;
        public ThreadStatusObj() : base()
        {
        }
    }

    public class VariableObj : MessageObj
    {
        public string objVariableName;
        public string objVariableType;
        public string[] objVariableValue;
        public VariableObj() : base()
        {
        }
    }
}
