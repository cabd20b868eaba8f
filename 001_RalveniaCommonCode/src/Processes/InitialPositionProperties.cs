/*
 * Holds a safe position and an optional dump position for an application sample, each made of a
 * name, a transform, a configuration number and a profile name. Every setter goes through
 * UpdateName or UpdateValue from the base class. When that call reports a change, the setter also
 * raises PropertyChanged for IsConfigured, so bound views re-read readiness after any edit.
 * IsConfigured needs the safe transform and both safe names, and looks at the dump fields only
 * while UseDumpPosition is true. The constructor seeds default names but leaves both transforms
 * null, so a new instance is not configured until a safe transform is assigned.
 */
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Processes
{
    public class InitialPositionProperties : ApplicationSamplePropertyBase
    {
        private string safePositionName;
        private GplTransform safePosition;
        private int safeConfiguration;
        private string safeProfileName;
        
        private bool useDumpPosition;
        private string dumpPositionName;
        private GplTransform dumpPosition;
        private int dumpConfiguration;
        private string dumpProfileName;
        
        /// <summary>
        /// Name properties use UpdateName while the other fields use UpdateValue; IsConfigured is
        /// signalled only when that call returns true.
        /// </summary>
        public string SafePositionName
        {
            get => safePositionName;
            set
            {
                if (UpdateName(value, ref safePositionName, nameof(SafePositionName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        public GplTransform SafePosition
        {
            get => safePosition;
            set
            {
                if (UpdateValue(value, ref safePosition, nameof(SafePosition)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        /// <summary>
        /// IsConfigured never reads the configuration numbers, so any value here, including zero,
        /// leaves readiness unchanged.
        /// </summary>
        public int SafeConfiguration
        {
            get => safeConfiguration;
            set
            {
                if (UpdateValue(value, ref safeConfiguration, nameof(SafeConfiguration)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        public string SafeProfileName
        {
            get => safeProfileName;
            set
            {
                if (UpdateName(value, ref safeProfileName, nameof(SafeProfileName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }
        
        /// <summary>
        /// Turning this off makes IsConfigured ignore all dump fields; their values are kept but no
        /// longer required.
        /// </summary>
        public bool UseDumpPosition
        {
            get => useDumpPosition;
            set
            {
                if (UpdateValue(value, ref useDumpPosition, nameof(UseDumpPosition)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }
        
        public string DumpPositionName
        {
            get => dumpPositionName;
            set
            {
                if (UpdateName(value, ref dumpPositionName, nameof(DumpPositionName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        public GplTransform DumpPosition
        {
            get => dumpPosition;
            set
            {
                if (UpdateValue(value, ref dumpPosition, nameof(DumpPosition)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        public int DumpConfiguration
        {
            get => dumpConfiguration;
            set
            {
                if (UpdateValue(value, ref dumpConfiguration, nameof(DumpConfiguration)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }
        
        public string DumpProfileName
        {
            get => dumpProfileName;
            set
            {
                if (UpdateName(value, ref dumpProfileName, nameof(DumpProfileName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }
        
        /// <summary>
        /// Computed on every read from the current fields rather than stored, which is why each
        /// setter raises its change notification.
        /// </summary>
        public bool IsConfigured
        {
            get
            {
                var safeConfigured = safePosition != null && !string.IsNullOrEmpty(SafePositionName) && !string.IsNullOrEmpty(SafeProfileName);
                // && binds tighter than ||, so this reads as "dump not used, or transform, name
                // and profile all set". For example, UseDumpPosition false with dumpPosition null
                // still gives true.
                var dumpConfigured = !useDumpPosition || dumpPosition != null && !string.IsNullOrEmpty(DumpPositionName) && !string.IsNullOrEmpty(DumpProfileName);
                
                return safeConfigured && dumpConfigured;
            }
        }

        /// <summary>
        /// Only the four names get defaults; the transforms stay null and the configuration numbers
        /// and UseDumpPosition keep their zero and false defaults.
        /// </summary>
        public InitialPositionProperties(IGplNameService gplNameService) : base(gplNameService)
        {
            safePositionName = "safe_location";
            safeProfileName = "safe_profile";
            
            dumpPositionName = "dump_location";
            dumpProfileName = "dump_profile";
        }
    }
}
