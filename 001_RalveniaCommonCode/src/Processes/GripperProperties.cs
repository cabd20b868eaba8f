/*
 * Holds the gripper settings that GenerateCommandBase turns into a DefineGripperStatement and a
 * gripper profile entry. Each setter goes through the base class's UpdateValue, or UpdateName for
 * the profile name. Configuration and ProfileName also raise a change for IsConfigured, because
 * IsConfigured is derived from both.
 */
using Ralvenia.Common.Code.Statements.Standard.Gripper;
using Ralvenia.Common.Core.Naming;

namespace Ralvenia.Common.Code.Processes
{
	public class GripperProperties : ApplicationSamplePropertyBase
	{
		private GripperType configuration;
		private int openDwell;
		private int closeDwell;
		private int openOutputSignal;
		private int closeOutputSignal;
		private int openInputSignal;
		private int closeInputSignal;
		private int timeout;
		private int jointNumber;
		private double servoOpenPosition;
		private double servoClosePosition;
		private bool useForce;
		private string profileName;

		/// <summary>
		/// A change here also raises IsConfigured, since switching between DigitalIO and Servo
		/// changes whether a profile name is needed.
		/// </summary>
		public GripperType Configuration
		{
			get
			{
				return configuration;
			}
			set
			{
				if (UpdateValue(value, ref configuration, nameof(Configuration)))
				{
					OnPropertyChanged(nameof(IsConfigured));
				}
			}
		}

		public int OpenDwell
		{
			get
			{
				return openDwell;
			}
			set
			{
				UpdateValue(value, ref openDwell, nameof(OpenDwell));
			}
		}

		public int CloseDwell
		{
			get
			{
				return closeDwell;
			}
			set
			{
				UpdateValue(value, ref closeDwell, nameof(CloseDwell));
			}
		}

		public int OpenOutputSignal
		{
			get
			{
				return openOutputSignal;
			}
			set
			{
				UpdateValue(value, ref openOutputSignal, nameof(OpenOutputSignal));
			}
		}

		public int CloseOutputSignal
		{
			get
			{
				return closeOutputSignal;
			}
			set
			{
				UpdateValue(value, ref closeOutputSignal, nameof(CloseOutputSignal));
			}
		}

		/// <summary>
		/// Stored in openInputSignal. GenerateCommandBase passes this value as the OpenInputSignal
		/// argument of the DigitalIO gripper definition.
		/// </summary>
		public int OpenInputSignals
		{
			get
			{
				return openInputSignal;
			}
			set
			{
				UpdateValue(value, ref openInputSignal, nameof(OpenInputSignals));
			}
		}

		public int CloseInputSignals
		{
			get
			{
				return closeInputSignal;
			}
			set
			{
				UpdateValue(value, ref closeInputSignal, nameof(CloseInputSignals));
			}
		}

		public int Timeout
		{
			get
			{
				return timeout;
			}
			set
			{
				UpdateValue(value, ref timeout, nameof(Timeout));
			}
		}

		public int JointNumber
		{
			get
			{
				return jointNumber;
			}
			set
			{
				UpdateValue(value, ref jointNumber, nameof(JointNumber));
			}
		}

		public double ServoOpenPosition
		{
			get
			{
				return servoOpenPosition;
			}
			set
			{
				UpdateValue(value, ref servoOpenPosition, nameof(ServoOpenPosition));
			}
		}

		public double ServoClosePosition
		{
			get
			{
				return servoClosePosition;
			}
			set
			{
				UpdateValue(value, ref servoClosePosition, nameof(ServoClosePosition));
			}
		}

		/// <summary>
		/// IsConfigured is raised only when UpdateName reports that the name changed.
		/// </summary>
		public string ProfileName
		{
			get
			{
				return profileName;
			}
			set
			{
				if (UpdateName(value, ref profileName, nameof(ProfileName)))
				{
					OnPropertyChanged(nameof(IsConfigured));
				}
			}
		}

		public bool UseForce
		{
			get
			{
				return useForce;
			}
			set
			{
				UpdateValue(value, ref useForce, nameof(UseForce));
			}
		}

		/// <summary>
		/// For example, Servo with a null or empty ProfileName gives false, while DigitalIO gives
		/// true whatever the name is.
		/// </summary>
		public bool IsConfigured
		{
			// A profile name is only required by the Servo configuration
			get
			{
				return Configuration == GripperType.DigitalIO || !string.IsNullOrEmpty(ProfileName);
			}
		}

		/// <summary>
		/// The defaults make a DigitalIO gripper with 100 open and close dwells, output signal 13,
		/// timeout 1000, servo positions 130 and 121, and profile name gripper_profile. With these
		/// defaults IsConfigured is true.
		/// </summary>
		public GripperProperties(IGplNameService gplNameService) : base(gplNameService)
		{
			configuration = GripperType.DigitalIO;
			openDwell = 100;
			closeDwell = 100;
			openOutputSignal = 13;
			closeOutputSignal = 0;
			openInputSignal = 0;
			closeInputSignal = 0;
			timeout = 1000;
			jointNumber = -1;
			servoOpenPosition = 130;
			servoClosePosition = 121;
			useForce = false;
			profileName = "gripper_profile";
		}
	}
}
