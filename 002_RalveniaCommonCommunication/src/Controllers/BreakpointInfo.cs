namespace Ralvenia.Common.Communication.Controllers
{
    using System;

    using Core.Util;

    /// <summary>
    /// Contains information about a breakpoint
    /// </summary>
    public class BreakpointInfo : NotifierBase
    {
        #region Private Fields

        /// <summary>
        /// Breakpoint number connected to this breakpoint
        /// </summary>
        private int breakNumber;

        /// <summary>
        /// Project name of the breakpoint
        /// </summary>
        private string projectName;

        /// <summary>
        /// Process name of the breakpoint
        /// </summary>
        private string processName;

        /// <summary>
        /// Process line of the breakpoint
        /// </summary>
        private int processLine;

        /// <summary>
        /// File name of the breakpoint
        /// </summary>
        private string fileName;

        /// <summary>
        /// File line of the breakpoint
        /// </summary>
        private int fileLine;

        /// <summary>
        /// Number of times this breakpoint was hit since the start
        /// </summary>
        private int hitCount;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets or sets a Breakpoint number connected to this breakpoint
        /// </summary>
        public int BreakNumber
        {
            get => breakNumber;
            set => UpdateValue(value, ref breakNumber);
        }

        /// <summary>
        /// Gets or sets the project name of the breakpoint
        /// </summary>
        public string ProjectName
        {
            get => projectName;
            set => UpdateValue(value, ref projectName);
        }

        /// <summary>
        /// Gets or sets the process name of the breakpoint
        /// </summary>
        public string ProcessName
        {
            get => processName;
            set => UpdateValue(value, ref processName);
        }

        /// <summary>
        /// Gets or sets the line number of the breakpoint in the processfile
        /// </summary>
        public int ProcessLine
        {
            get => processLine;
            set => UpdateValue(value, ref processLine);
        }

        /// <summary>
        /// Gets or sets the file name of the breakpoint
        /// </summary>
        public string FileName
        {
            get => fileName;
            set => UpdateValue(value, ref fileName);
        }

        /// <summary>
        /// Gets or sets the line number of the breakpoint
        /// </summary>
        public int FileLine
        {
            get => fileLine;
            set => UpdateValue(value, ref fileLine);
        }

        /// <summary>
        /// Gets or sets the number of times this breakpoint was hit since the start
        /// </summary>
        public int HitCount
        {
            get => hitCount;
            // HitCount is part of Equals and GetHashCode, so each hit makes this instance unequal
            // to a copy taken before it.
            set => UpdateValue(value, ref hitCount);
        }

        #endregion Public Properties

        #region ctor

        /// <summary>
        /// Ctor that initializes the members to empty strings
        /// </summary>
        public BreakpointInfo()
        {
            // New instances start with empty strings rather than null; setters may still store
            // null, which Equals treats as different from empty. Names are compared with string
            // ==, which is ordinal and case-sensitive.
            projectName = string.Empty;
            processName = string.Empty;
            fileName = string.Empty;
        }

        #endregion ctor

        #region == and != Operators

        /// <summary>
        /// Compares two BreakpointInfo objects, returns true if they are equal
        /// </summary>
        /// <param name="b1">BreakpointInfo 1</param>
        /// <param name="b2">BreakpointInfo 2</param>
        /// <returns>true if the BreakpointInfo objects are equal</returns>
        public static bool operator ==(BreakpointInfo b1, BreakpointInfo b2)
        {
            // Checked first so two nulls compare equal; the is null tests below avoid calling this
            // operator again and recursing.
            if (ReferenceEquals(b1, b2))
            {
                return true;
            }

            if (b1 is null)
            {
                return false;
            }

            if (b2 is null)
            {
                return false;
            }

            return b1.Equals(b2);
        }

        /// <summary>
        /// Compares two BreakpointInfo objects, returns true if they are not equal
        /// </summary>
        /// <param name="b1">BreakpointInfo 1</param>
        /// <param name="b2">BreakpointInfo 2</param>
        /// <returns>true if the BreakpointInfo objects are not equal</returns>
        public static bool operator !=(BreakpointInfo b1, BreakpointInfo b2)
        {
            // Defined through == so the two operators always agree.
            return !(b1 == b2);
        }

        /// <summary>
        /// Compares this object to another object.  Returns true if same
        /// </summary>
        /// <param name="obj">Object to check if equal</param>
        /// <returns>true if the objects are equal</returns>
        public override bool Equals(object obj)
        {
            // Anything that is not a BreakpointInfo becomes null through as, and so compares
            // unequal.
            return Equals(obj as BreakpointInfo);
        }

        /// <summary>
        /// Compares this object to another object.  Returns true if same
        /// </summary>
        /// <param name="other">Object to check if equal</param>
        /// <returns>true if the objects are equal</returns>
        public bool Equals(BreakpointInfo other)
        {
            // Not Equals if null
            if (other is null)
            {
                return false;
            }
            
            // Equals if same reference
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compare all fields
            return 
                this.BreakNumber == other.BreakNumber &&
                this.ProjectName == other.ProjectName &&
                this.ProcessName == other.ProcessName &&
                this.ProcessLine == other.ProcessLine &&
                this.FileName == other.FileName &&
                this.FileLine == other.FileLine &&
                this.HitCount == other.HitCount;
        }

        /// <summary>
        /// Returns a representation of this objects data
        /// </summary>
        /// <returns>a hash code</returns>
        public override int GetHashCode()
        {
            // Every property feeds the hash, HitCount included, so changing any of them changes
            // the hash; change none while the object is a key in a hash-based collection. The
            // multiply wraps on overflow in the default unchecked context.
            var hash = this.BreakNumber.GetHashCode();
            // Null and empty names are skipped, so both hash alike; Equals still tells them apart,
            // which only costs a collision.
            if (!string.IsNullOrEmpty(this.ProjectName))
            {
                hash = (hash * 397) ^ this.ProjectName.GetHashCode();
            }

            if (!string.IsNullOrEmpty(this.ProcessName))
            {
                hash = (hash * 397) ^ this.ProcessName.GetHashCode();
            }

            hash = (hash * 397) ^ this.ProcessLine.GetHashCode();

            if (!string.IsNullOrEmpty(this.FileName))
            {
                hash = (hash * 397) ^ this.FileName.GetHashCode();
            }

            hash = (hash * 397) ^ this.FileLine.GetHashCode();
            hash = (hash * 397) ^ this.HitCount.GetHashCode();
            // With BreakNumber 1, empty names and all other numbers 0, the steps give 397, then
            // 157609, then 62570773.
            return hash;
        }

        #endregion == and != Operators
    }
}
