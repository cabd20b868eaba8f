using System;
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Joint angles (degrees) or joint positions (mm) of a robot, one value per axis. A position
    /// made without values holds <see cref="MaxJoints"/> zeros, the most axes a location stores.
    /// </summary>
    [TypeDescriptionProvider(typeof(GplJointPositionProvider))]
    public class GplJointPosition : NotifierBase
    {
        /// <summary>The number of joints a default position holds.</summary>
        public const int MaxJoints = 12;

        private readonly double[] values;

        /// <summary>Gets the number of joints.</summary>
        public int Length => this.values.Length;

        /// <summary>Gets or sets the value of one joint (0 based).</summary>
        public double this[int index]
        {
            get { return this.values[index]; }
            set
            {
                if (this.values[index] != value)
                {
                    this.values[index] = value;
                    this.OnPropertyChanged("Item[]");
                }
            }
        }

        public GplJointPosition() : this(MaxJoints)
        {
        }

        public GplJointPosition(int jointCount)
        {
            this.values = new double[jointCount];
        }

        public GplJointPosition(params double[] values)
        {
            this.values = values.ToArray();
        }

        public GplJointPosition(float[] values)
        {
            this.values = values.Select(v => (double)v).ToArray();
        }

        public GplJointPosition(GplJointPosition copy)
        {
            this.values = copy.values.ToArray();
        }

        /// <summary>Returns a copy of the joint values.</summary>
        public double[] ToArray()
        {
            return this.values.ToArray();
        }

        public override string ToString()
        {
            return GplJointPositionTypeConverter.ToString(this);
        }
    }
}
