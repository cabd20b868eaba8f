/*
 * Builds, decodes and solves the kinematics of an arm with a shoulder rotation (joint 0), a
 * vertical column travel (joint 1), an elbow (joint 2) and a wrist (joint 3), with an optional
 * head axis and, on the C5, a transverse rail. The two factory methods encode each C10 or C5
 * option into joint limits, axis-mask bits, extra-info bits and kinematic constants, and the
 * matching Get*DescriptorDetails methods recover the options from those same values by thresholds
 * and bit tests, so any change on one side must be made on the other. Each kinematic override
 * calls SolveDimensionalConstants afresh, which derives the law-of-cosines terms, the rail joint
 * index and the rail direction from the descriptor. ForwardKinematics and InverseKinematics mirror
 * each other around one rule: tool yaw equals joint 0 plus base roll plus joint 2 plus joint 3.
 * The offset, default tool and default position overrides pick their values by robot family and,
 * through the decoders, by head and outer link.
 */
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;

namespace Ralvenia.Common.Communication.Controllers.Kinematics
{


    /// <summary>
    /// The class declares no instance fields, so every override works only from the descriptor and
    /// the arguments passed in.
    /// </summary>
    public class SolverRPRR : SolverBase
    {
        #region Predefined Flags
        /// <summary>
        /// CSeriesBit is set by both factories; C5OrC10Bit is added only by
        /// CreateC5RobotDescriptor, so a C5 carries 2|4 = 6 and a C10 carries 2, or 258 when its
        /// outer link is above.
        /// </summary>
        public const int CSeriesBit = 2;
        public const int C5OrC10Bit = 4;
        /// <summary>
        /// Set by CreateC10RobotDescriptor for C10OuterLink.Above and tested by
        /// GetC10DescriptorDetails to report the outer link back.
        /// </summary>
        public const int OuterLinkBit = 256;
        #endregion
        /// <summary>
        /// Fills fixed C10 joint limits, encoders and motion profiles, then layers on the column
        /// length, head and outer-link choices; GetC10DescriptorDetails must be able to recover
        /// each choice from what is written here.
        /// </summary>
        public static RobotDescriptor CreateC10RobotDescriptor(CSeriesZColumnLength columnLength,
                                                               C10Head head, C10OuterLink outerLink)
        {

            int robotId = 1;
            string planeName = string.Format("Robot {0}", robotId);
            int kinematicParam = 0;
            // The mask starts at 7 and only the head switch adds to it: 8 for any head, 32 for a
            // head with its own encoder in slot 4, and 128 for the dual head.
            int axisMask = (1 + 2 + 4);
            // All per-joint arrays are 16 wide; slots not written keep 0 or the default
            // EncoderType.
            double[] kineDim = new double[16];
            double[] upperJointLimits = new double[16];
            double[] lowerJointLimits = new double[16];
            EncoderType[] encoderTypes = new EncoderType[16];
            List<double> decelerationList = new List<double>();
            List<double> accelerationList = new List<double>();
            List<double> jerkList = new List<double>();
            List<double> vMaxList = new List<double>();

            // Joint 4 starts at 520..562 and keeps that range only when no head with bit 32
            // replaces it.
            lowerJointLimits[0] = -168;
            upperJointLimits[0] = 168;
            lowerJointLimits[2] = 11;
            upperJointLimits[2] = 349;
            lowerJointLimits[3] = -313;
            upperJointLimits[3] = 283;
            upperJointLimits[4] = 562;
            lowerJointLimits[4] = 520;

            // Slot 4 is filled by the head switch; GetC10DescriptorDetails tells the two single
            // heads apart by whether slot 4 holds the reduced-wiring encoder.
            encoderTypes[0] = EncoderType.BiSS_C_NBitEncoder;
            encoderTypes[1] = EncoderType.Tamagawa17_33BitAbsoluteEncoder;
            encoderTypes[2] = EncoderType.BiSS_C_NBitEncoder;
            encoderTypes[3] = EncoderType.Tamagawa17_33BitAbsoluteEncoder;

            // Deceleration and jerk get four base entries, acceleration and vMax only two; each
            // head axis then adds one entry to every list, so the lists stay two apart.
            decelerationList.Add(120.0);
            decelerationList.Add(600.0);
            decelerationList.Add(360.0);
            decelerationList.Add(540.0);

            jerkList.Add(1500.00);
            jerkList.Add(5000.00);
            jerkList.Add(1500.00);
            jerkList.Add(4500.00);

            accelerationList.Add(500.0);
            accelerationList.Add(500.0);

            vMaxList.Add(5000);
            vMaxList.Add(2500);


            // Only joint 1's range depends on the column. The decoder splits at 950 and 1400, so
            // 500, 1000 and 1420 map back to Short, Medium and Tall; a value matching no case
            // leaves the limits at 0 and decodes as Short.
            switch (columnLength)
            {
                case CSeriesZColumnLength.Short:
                    upperJointLimits[1] = 500;
                    lowerJointLimits[1] = 0.0;
                    break;
                case CSeriesZColumnLength.Medium:
                    upperJointLimits[1] = 1000;
                    lowerJointLimits[1] = 0.0;
                    break;
                case CSeriesZColumnLength.Tall:
                    upperJointLimits[1] = 1420;
                    lowerJointLimits[1] = 0.0;
                    break;
            }
            // Example: DualHead23N gives 7 + 8 + 32 + 128 = 175. C10Head.None has no case, so the
            // mask stays 7 and the decoder reports None because bit 8 is clear.
            switch (head)
            {
                case C10Head.Generic:
                    axisMask += 8;
                    break;
                case C10Head.SingleHead23N:
                    encoderTypes[4] = EncoderType.TamagawaReducedWiringIncrementalWithStartupHallSignals;
                    axisMask += 8;
                    axisMask += 32;
                    lowerJointLimits[4] = 69;
                    upperJointLimits[4] = 134;
                    break;
                case C10Head.DualHead23N:
                    encoderTypes[4] = EncoderType.TamagawaReducedWiringIncrementalWithStartupHallSignals;
                    axisMask += 8;
                    axisMask += 32;
                    axisMask += 128;
                    lowerJointLimits[4] = 69;
                    upperJointLimits[4] = 134;
                    break;
                case C10Head.SingleHead60N:
                    encoderTypes[4] = EncoderType.Tamagawa23_39BitSerialAbsoluteEncoder;
                    axisMask += 8;
                    axisMask += 32;
                    lowerJointLimits[4] = 69;
                    upperJointLimits[4] = 134;
                    break;
            }
            // One profile entry per list for the head axis; Generic and None add none.
            switch (head)
            {
                case C10Head.SingleHead23N:
                case C10Head.SingleHead60N:
                case C10Head.DualHead23N:
                    decelerationList.Add(400.0);
                    jerkList.Add(10000.00);
                    accelerationList.Add(400.0);
                    vMaxList.Add(10000);
                    break;
            }
            // The dual head's second axis gets another identical entry, after the first head
            // entry.
            if (head == C10Head.DualHead23N)
            {
                decelerationList.Add(400.0);
                jerkList.Add(10000.00);
                accelerationList.Add(400.0);
                vMaxList.Add(10000);
            }
            // Inner and outer link lengths: fully stretched, joints 0 and 2 at 0 put the wrist 550
            // + 350 = 900 from the base in ForwardKinematics.
            kineDim[KinematicConstantIndex.Y1C] = 550.0;
            kineDim[KinematicConstantIndex.Y2C] = 350.0;

            // With the outer link above, the extra info becomes 2 + 256 = 258 and Y0C becomes 465,
            // which ForwardKinematics adds to Z and GetMountingOffset adds to its 122.
            int robotModelExtraInfo = SolverRPRR.CSeriesBit;
            if (outerLink == C10OuterLink.Above)
            {
                robotModelExtraInfo += SolverRPRR.OuterLinkBit;
                kineDim[KinematicConstantIndex.Y0C] = 465;
            }
            // The profile lists are turned into arrays here, so their lengths, not the 16-slot
            // joint arrays, set how many entries each profile has.
            RobotDescriptor retVal = new RobotDescriptor(robotId, planeName, RobotModel.SollaRaDirectDrive,
                                                         robotModelExtraInfo, KinematicModel.RPRR, kineDim, kinematicParam,
                                                         axisMask, lowerJointLimits, upperJointLimits, encoderTypes,
                                                         decelerationList.ToArray(), jerkList.ToArray(),
                                                         accelerationList.ToArray(), vMaxList.ToArray(), 300.0);
            return retVal;
        }
        /// <summary>
        /// Builds a C5 descriptor. Unlike the C10, a rail adds bit 64 and a profile entry, and that
        /// entry follows the head axis entry, matching the rail joint index.
        /// </summary>
        public static RobotDescriptor CreateC5RobotDescriptor(C5ZColumnLength columnLength,
                                                      C5TransverseLength transverseLength,
                                                      C5TransverseMount transverseMount,
                                                      C5Head head)
        {

            // Same skeleton as the C10 factory; only the numbers, the rail option and the lack of
            // an outer-link choice differ.
            int robotId = 1;
            string planeName = string.Format("Robot {0}", robotId);
            int kinematicParam = 0;
            int axisMask = (1 + 2 + 4);
            double[] kineDim = new double[16];
            double[] upperJointLimits = new double[16];
            double[] lowerJointLimits = new double[16];
            EncoderType[] encoderTypes = new EncoderType[16];
            List<double> decelerationList = new List<double>();
            List<double> accelerationList = new List<double>();
            List<double> jerkList = new List<double>();
            List<double> vMaxList = new List<double>();

            // Joint 3 is symmetric at ±962 on the C5, against -313..283 on the C10.
            lowerJointLimits[0] = -168.0;
            upperJointLimits[0] = 168.0;
            lowerJointLimits[2] = 10.5;
            upperJointLimits[2] = 349.5;
            lowerJointLimits[3] = -962.0;
            upperJointLimits[3] = 962.0;
            upperJointLimits[4] = 562.0;
            lowerJointLimits[4] = 520.0;

            // Unlike the C10, slot 3 uses the BiSS encoder.
            encoderTypes[0] = EncoderType.BiSS_C_NBitEncoder;
            encoderTypes[1] = EncoderType.Tamagawa17_33BitAbsoluteEncoder;
            encoderTypes[2] = EncoderType.BiSS_C_NBitEncoder;
            encoderTypes[3] = EncoderType.BiSS_C_NBitEncoder;

            decelerationList.Add(120.0);
            decelerationList.Add(600.0);
            decelerationList.Add(360.0);
            decelerationList.Add(540.0);

            jerkList.Add(1500.00);
            jerkList.Add(5000.00);
            jerkList.Add(1500.00);
            jerkList.Add(4500.00);

            // The first acceleration entry is 600 here rather than 500 as on the C10.
            accelerationList.Add(600.0);
            accelerationList.Add(500.0);

            vMaxList.Add(5000);
            vMaxList.Add(2500);

            // The decoder splits at 700 and 1000, so 400, 750 and 1160 map back to Short, Medium
            // and Tall.
            switch (columnLength)
            {
                case C5ZColumnLength.Short:
                    upperJointLimits[1] = 400;
                    lowerJointLimits[1] = 0.0;
                    break;
                case C5ZColumnLength.Medium:
                    upperJointLimits[1] = 750;
                    lowerJointLimits[1] = 0.0;
                    break;
                case C5ZColumnLength.Tall:
                    upperJointLimits[1] = 1160;
                    lowerJointLimits[1] = 0.0;
                    break;
            }
            // Rail lists are added after the head axis entry, since SolveDimensionalConstants
            // puts the rail index after the head axis.
            if (transverseLength != C5TransverseLength.None)
            {
                // Bit 64 is what SolveDimensionalConstants tests to find a rail; a rotated mount
                // stores 90 in CGPara, which the decoder reads as Rotated because it is nonzero.
                axisMask += 64;
                if (transverseMount == C5TransverseMount.Rotated)
                {
                    kineDim[KinematicConstantIndex.CGPara] = 90.0;
                }

            }
            // Example: SingleHead60N with a rail gives mask 7 + 64 + 8 + 32 = 111, so railJoint is
            // 5 and SolveDimensionalConstants also computes 4 + 1 = 5.
            int railJoint = (head == C5Head.Generic || head == C5Head.None) ? 4 : 5;
            switch (transverseLength)
            {
                // The decoder splits the rail's soft maximum at 700 and 900, so +500, +750 and
                // +1000 map back to OneMeter, OnePointFiveMeter and TwoMeter.
                case C5TransverseLength.OneMeter:
                    // The rail range is set at the rail index, which is 5 when the head sets bit
                    // 32 and 4 otherwise. GetC5DescriptorDetails reads the range at the computed
                    // rail index.
                    upperJointLimits[railJoint] = 500.0;
                    lowerJointLimits[railJoint] = -500.0;
                    break;
                case C5TransverseLength.OnePointFiveMeter:
                    upperJointLimits[railJoint] = 750.0;
                    lowerJointLimits[railJoint] = -750.0;
                    break;
                case C5TransverseLength.TwoMeter:
                    upperJointLimits[railJoint] = 1000.0;
                    lowerJointLimits[railJoint] = -1000.0;
                    break;
            }
            // This runs after the rail limits: for Generic or None the rail keeps joint 4, while a
            // head with bit 32 overwrites joint 4 with 69..134 and the rail sits at 5.
            switch (head)
            {
                case C5Head.Generic:
                    axisMask += 8;
                    break;
                case C5Head.SingleHead23N:
                    encoderTypes[4] = EncoderType.TamagawaReducedWiringIncrementalWithStartupHallSignals;
                    axisMask += 8;
                    axisMask += 32;
                    lowerJointLimits[4] = 69;
                    upperJointLimits[4] = 134;
                    break;
                case C5Head.DualHead23N:
                    encoderTypes[4] = EncoderType.TamagawaReducedWiringIncrementalWithStartupHallSignals;
                    axisMask += 8;
                    axisMask += 32;
                    axisMask += 128;
                    lowerJointLimits[4] = 69;
                    upperJointLimits[4] = 134;
                    break;
                case C5Head.SingleHead60N:
                    encoderTypes[4] = EncoderType.Tamagawa23_39BitSerialAbsoluteEncoder;
                    axisMask += 8;
                    axisMask += 32;
                    lowerJointLimits[4] = 69;
                    upperJointLimits[4] = 134;
                    break;
            }
            switch (head)
            {
                case C5Head.SingleHead23N:
                case C5Head.SingleHead60N:
                case C5Head.DualHead23N:
                    decelerationList.Add(400.0);
                    jerkList.Add(10000.00);
                    accelerationList.Add(400.0);
                    vMaxList.Add(10000);
                    break;
            }
            // One rail profile entry per list: 750 deceleration and acceleration, 1000 jerk and
            // vMax.
            if (transverseLength != C5TransverseLength.None)
            {
                decelerationList.Add(750.0);
                jerkList.Add(1000.0);
                accelerationList.Add(750.0);
                vMaxList.Add(1000.0);
            }
            // Example: DualHead23N on a rail gives six deceleration entries: 120, 600, 360, 540,
            // then 400 for the head, 750 for the rail and 400 for the second head axis.
            if (head == C5Head.DualHead23N)
            {
                decelerationList.Add(400.0);
                jerkList.Add(10000.00);
                accelerationList.Add(400.0);
                vMaxList.Add(10000);
            }
            // Shorter links than the C10: full stretch reaches 435.4 + 289 = 724.4.
            kineDim[KinematicConstantIndex.Y1C] = 435.4;
            kineDim[KinematicConstantIndex.Y2C] = 289.0;

            // The C5 sets no outer-link bit and no Y0C, so Y0C stays 0 in ForwardKinematics and
            // InverseKinematics.
            int robotModelExtraInfo = SolverRPRR.CSeriesBit | SolverRPRR.C5OrC10Bit;

            RobotDescriptor retVal = new RobotDescriptor(robotId, planeName, RobotModel.SollaRaDirectDrive,
                                                         robotModelExtraInfo, KinematicModel.RPRR, kineDim, kinematicParam,
                                                         axisMask, lowerJointLimits, upperJointLimits, encoderTypes,
                                                         decelerationList.ToArray(), jerkList.ToArray(),
                                                         accelerationList.ToArray(), vMaxList.ToArray(),
                                                         300.0);
            return retVal;
        }

        /// <summary>
        /// Recovers the three CreateC10RobotDescriptor choices from joint 1's soft maximum, the
        /// axis mask, encoder slot 4 and the extra-info word.
        /// </summary>
        public static void GetC10DescriptorDetails(RobotDescriptor descriptor, out CSeriesZColumnLength columnLength,
                                                  out C10Head head, out C10OuterLink outerLink)
        {
            // Example: a Medium column stores 1000, which is not above 1400 but is above 950, so
            // it decodes as Medium.
            double upperLimit = GetSoftMaxLimit(descriptor, 1);
            if (upperLimit > 1400.0)
            {
                columnLength = CSeriesZColumnLength.Tall;
            }
            else if (upperLimit > 950.0)
            {
                columnLength = CSeriesZColumnLength.Medium;
            }
            else
            {
                columnLength = CSeriesZColumnLength.Short;
            }

            // Bit 32 marks a head with its own axis; bit 128 then means dual, and the slot-4
            // encoder separates SingleHead23N from SingleHead60N. Bit 8 alone means Generic, and
            // no head bit means None.
            if ((descriptor.AxisMask & 32) == 32)
            {
                if ((descriptor.AxisMask & 128) == 128)
                {
                    head = C10Head.DualHead23N;

                }
                else if (IsEncoderOfType(descriptor, 4, EncoderType.TamagawaReducedWiringIncrementalWithStartupHallSignals))
                {

                    head = C10Head.SingleHead23N;
                }
                else
                {
                    head = C10Head.SingleHead60N;
                }
            }
            else if ((descriptor.AxisMask & 8) == 8)
            {
                head = C10Head.Generic;
            }
            else
            {
                head = C10Head.None;
            }
            // Only bit 256 decides; the Y0C value is not consulted.
            if ((descriptor.RobotModelExtraInfo & OuterLinkBit) == OuterLinkBit)
            {
                outerLink = C10OuterLink.Above;
            }
            else
            {
                outerLink = C10OuterLink.Below;
            }
        }

        /// <summary>
        /// Recovers the four CreateC5RobotDescriptor choices; the column and head tests follow the
        /// C10 decoder with C5 thresholds, and the rail is found through SolveDimensionalConstants.
        /// </summary>
        public static void GetC5DescriptorDetails(RobotDescriptor descriptor, out C5ZColumnLength columnLength,
                                                  out C5TransverseLength transverseLength,
                                                  out C5TransverseMount transverseMount,
                                                  out C5Head head)
        {
            // Example: a Tall column stores 1160, which is above 1000, so it decodes as Tall.
            double upperLimit = GetSoftMaxLimit(descriptor, 1);
            if (upperLimit > 1000.0)
            {
                columnLength = C5ZColumnLength.Tall;
            }
            else if (upperLimit > 700.0)
            {
                columnLength = C5ZColumnLength.Medium;
            }
            else
            {
                columnLength = C5ZColumnLength.Short;
            }

            if ((descriptor.AxisMask & 32) == 32)
            {
                if ((descriptor.AxisMask & 128) == 128)
                {
                    head = C5Head.DualHead23N;

                }
                else if (IsEncoderOfType(descriptor, 4, EncoderType.TamagawaReducedWiringIncrementalWithStartupHallSignals))
                {

                    head = C5Head.SingleHead23N;
                }
                else
                {
                    head = C5Head.SingleHead60N;
                }
            }
            else if ((descriptor.AxisMask & 8) == 8)
            {
                head = C5Head.Generic;
            }
            else
            {
                head = C5Head.None;
            }

            // The rail index is 0 when mask bit 64 is clear, and then the rail outputs stay None
            // and Standard.
            double[] dimConsD;
            int[] dimConsI;
            SolveDimensionalConstants(descriptor, out dimConsD, out dimConsI);
            int transverseAxis = dimConsI[kDimDI_TRVIDX];
            transverseLength = C5TransverseLength.None;
            transverseMount = C5TransverseMount.Standard;
            if (transverseAxis > 0)
            {
                // The mount is decided by an exact comparison with 0, so any nonzero CGPara reads
                // as Rotated, not just the 90 the factory writes.
                if (descriptor.KinematicConstants[KinematicConstantIndex.CGPara] == 0)
                {
                    transverseMount = C5TransverseMount.Standard;
                }
                else
                {
                    transverseMount = C5TransverseMount.Rotated;
                }

                // The rail's soft maximum is read at the computed rail index, 4 or 5, the same
                // index the factory wrote the range to.
                double transverseLimit = GetSoftMaxLimit(descriptor, transverseAxis);
                if (transverseLimit > 900.0)
                {
                    transverseLength = C5TransverseLength.TwoMeter;
                }
                else if (transverseLimit > 700.0)
                {
                    transverseLength = C5TransverseLength.OnePointFiveMeter;
                }
                else
                {
                    transverseLength = C5TransverseLength.OneMeter;
                }
            }
        }


        /// <summary>
        /// Computes the tool pose from joint values by planar two-link geometry: the shoulder and
        /// elbow angles build X and Y, joint 1 adds height, the rail shifts the plane, and the
        /// summed yaw orients the tool.
        /// </summary>
        public override GplTransform ForwardKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, double[] jointValues)
        {
            GplTransform outTransform = new GplTransform();
            double[] newOffsets = new double[3];
            double[] kineCons;
            int[] dimConsI;
            // kineCons receives the cosine and sine of the CGPara rail angle at KDimD_RRotCs and
            // KDimD_RRotSn, used by the rail shift below.
            SolveDimensionalConstants(robotDescriptor, out kineCons, out dimConsI);
            double outerLink = newOffsets[0];

            int i = 0;
            // The base roll is added to joint 0 so the whole arm turns with the base frame; zAngle
            // is in radians from here on.
            double zAngle = (jointValues[i++] + baseTransform.Roll) * TORAD;
            // The first link, Y1C long, ends at angle zAngle from the base origin.
            double cartX = robotDescriptor.KinematicConstants[KinematicConstantIndex.Y1C] * Math.Cos(zAngle) +
                                            baseTransform.X;
            double cartY = robotDescriptor.KinematicConstants[KinematicConstantIndex.Y1C] * Math.Sin(zAngle) +
                                            baseTransform.Y;
            // Height is Y0C plus the joint 1 travel plus the base Z, plus the tool transform's X
            // component.
            double cartZ = robotDescriptor.KinematicConstants[KinematicConstantIndex.Y0C] + jointValues[i++] +
                                            baseTransform.Z + toolTransform.X;
            if (NormallyFalse(outerLink > 0.0))
            {
                cartZ += robotDescriptor.KinematicConstants[KinematicConstantIndex.CNumric];
            }

            outTransform.Z = cartZ;

            // The elbow angle adds to the running angle, so the second link points at joint0 +
            // roll + joint2.
            zAngle += jointValues[i++] * TORAD;
            cartX += robotDescriptor.KinematicConstants[KinematicConstantIndex.Y2C] * Math.Cos(zAngle);
            cartY += robotDescriptor.KinematicConstants[KinematicConstantIndex.Y2C] * Math.Sin(zAngle);
            double tempX = 0.0;
            // The rail moves the arm along (-sin, cos) of the CGPara angle. Example: CGPara 90 and
            // a rail value of 100 move X by -100 and leave Y unchanged; with CGPara 0 the rail
            // moves along +Y.
            int wristAxis = dimConsI[kDimDI_TRVIDX];
            if (NormallyFalse(wristAxis))
            {
                tempX = jointValues[wristAxis];
                cartX -= tempX * kineCons[KDimD_RRotSn];
                cartY += tempX * kineCons[KDimD_RRotCs];
            }

            if (NormallyFalse(outerLink > 0.0))
            {
                i++;
            }

            // i is 3 here, so this adds the wrist angle, giving the tool yaw as joint0 + roll +
            // joint2 + joint3.
            zAngle += jointValues[i] * TORAD;

            double sZ = Math.Sin(zAngle);
            double cZ = Math.Cos(zAngle);

            // Only the rotation is taken from CalcRot_YawTool; X and Y are overwritten just below.
            double[,] temp = outTransform.ToMatrix();
            temp = CalcRot_YawTool(sZ, cZ, toolTransform, temp);
            outTransform = GplTransform.FromMatrix(temp);
            // The tool's Y and Z offsets are rotated by the yaw. Example: at yaw 0, X gains tool Z
            // and Y loses tool Y.
            outTransform.X = cartX + toolTransform.Y * sZ + toolTransform.Z * cZ;

            outTransform.Y = cartY - toolTransform.Y * cZ + toolTransform.Z * sZ;
            return outTransform;
        }




        /// <summary>
        /// Builds one transform per frame by chaining: the rail-shifted base, the shoulder
        /// rotation, the column lift, the elbow after link Y1C, then the wrist after link Y2C.
        /// </summary>
        public override void CalculateJointPositions(RobotDescriptor robotDescriptor, double[] jointValues, out GplTransform[] jointLocations)
        {
            double length2 = robotDescriptor.KinematicConstants[KinematicConstantIndex.Y1C];
            double length3 = robotDescriptor.KinematicConstants[KinematicConstantIndex.Y2C];

            GplTransform nullTransform = new GplTransform();

            double[] dimConsD;
            int[] dimConsI;
            SolveDimensionalConstants(robotDescriptor, out dimConsD, out dimConsI);
            int transverseAxis = dimConsI[kDimDI_TRVIDX];
            // The rail shift matches ForwardKinematics: dimConsD[3] is the sine and dimConsD[2]
            // the cosine of the CGPara angle.
            if (NormallyFalse(transverseAxis))
            {

                double a5 = jointValues[transverseAxis];
                nullTransform.X -= a5 * dimConsD[3];
                nullTransform.Y += a5 * dimConsD[2];

            }

            // The sixth constructor component carries the joint angle and the three-argument form
            // carries joint 1 in its third component.
            GplTransform linear0 = nullTransform * new GplTransform(0, 0, 0, 0, 0, jointValues[0]);
            GplTransform linear1 = linear0 * new GplTransform(0, 0, jointValues[1]);
            GplTransform rotary0 = linear1 * new GplTransform(length2, 0, 0) * new GplTransform(0, 0, 0, 0, 0, jointValues[2]);
            // The C10 wrist frame is turned by an extra 180; GetDefaultPosition adds the same 180
            // to joint 3 on a C10.
            GplTransform rotary1 = KinematicSolverUtils.IsC10Robot(robotDescriptor) ? new GplTransform(0, 0, 0, 0, 0, 180 + jointValues[3]) :
                                                               new GplTransform(0, 0, 0, 0, 0, jointValues[3]);

            GplTransform rotary2 = rotary0 * new GplTransform(length3, 0, 0) * rotary1;

            // Five frames, base first; the wrist frame rotary2 is built from rotary0, not from
            // rotary1.
            jointLocations = new GplTransform[5] { nullTransform, linear0, linear1, rotary0, rotary2 };
        }

        /// <summary>
        /// Only the elbow sign decides: Mod180 of joint 2 that is 0 or more gives Right, otherwise
        /// Left.
        /// </summary>
        public override int GetConfiguration(RobotDescriptor robotDescriptor, GplTransform toolTransform, double[] jointValues)
        {
            //check for right configuration
            int configuration = 0;

            if (Mod180(jointValues[2]) >= 0.0)
            {
                configuration = JointConfiguration.Right;
            }
            else
            {
                configuration = JointConfiguration.Left;
            }
            return configuration;
        }

        /// <summary>
        /// Solves joint values from a target pose, writing into Angles and returning 0 or an error
        /// code. Trailing axes and joint 1 are set first, then the elbow by the law of cosines, the
        /// shoulder by atan2, and the wrist from the remaining yaw. Current Angles values act as
        /// fallbacks and as references for the limit checks.
        /// </summary>
        public override int InverseKinematics(RobotDescriptor robotDescriptor, GplTransform baseTransform,
            GplTransform toolTransform, GplTransform transformation, SolutionMode solutionMode, int configuration,
            double[] cartesianSetPoints, ref double[] Angles)
        {
            int result = 0;
            int nChk = 0;
            double[] kineCons;
            int[] dimConsI;
            SolveDimensionalConstants(robotDescriptor, out kineCons, out dimConsI);
            double[] newOffsets = new double[3] { 0, 0, 0 };
            double outerLink = newOffsets[0];

            // Mask bit 16 shifts the trailing axes up by one slot, both in Angles and in
            // cartesianSetPoints.
            bool transverseRotary = (robotDescriptor.AxisMask & 16) != 0;
            int indexStart;
            int indexTheta4;
            int indexTheta5;
            if (transverseRotary)
            {
                indexStart = 5;
                indexTheta4 = 5;
                indexTheta5 = 6;
            }
            else
            {
                indexStart = 4;
                indexTheta4 = 4;
                indexTheta5 = 5;
            }

            double value;

            // Up to three trailing axes are copied either from the Cartesian set points or from
            // their current values and passed through the simple limit check. Example: with bit 16
            // clear and six joints, slots 4 and 5 are set, and the third needs at least seven
            // joints.
            if (NormallyTrue(robotDescriptor.JointCount >= indexTheta5))
            {
                if ((solutionMode & SolutionMode.CartesianSetPointArray) == SolutionMode.CartesianSetPointArray)
                {
                    value = cartesianSetPoints[indexStart];
                }
                else
                {
                    value = Angles[indexTheta4];
                }
                Angles[indexTheta4] = CheckJtLimSimple(robotDescriptor, indexTheta4, value, ref nChk);

                if (NormallyTrue(robotDescriptor.JointCount >= (indexTheta5 + 1)))
                {
                    indexTheta4++;
                    if ((solutionMode & SolutionMode.CartesianSetPointArray) == SolutionMode.CartesianSetPointArray)
                    {
                        value = cartesianSetPoints[indexStart + 1];
                    }
                    else
                    {
                        value = Angles[indexTheta4];
                    }

                    Angles[indexTheta4] = CheckJtLimSimple(robotDescriptor, indexTheta4, value, ref nChk);

                    if (NormallyTrue(robotDescriptor.JointCount >= (indexTheta5 + 2)))
                    {
                        indexTheta4++;
                        if ((solutionMode & SolutionMode.CartesianSetPointArray) == SolutionMode.CartesianSetPointArray)
                        {
                            value = cartesianSetPoints[indexStart + 2];
                        }
                        else
                        {
                            value = Angles[indexTheta4];
                        }
                        Angles[indexTheta4] = CheckJtLimSimple(robotDescriptor, indexTheta4, value, ref nChk);
                    }
                }
            }
            // This inverts ForwardKinematics' height: joint 1 is the target Z minus Y0C, the base
            // Z and the tool's X component.
            value = transformation.Z - robotDescriptor.KinematicConstants[KinematicConstantIndex.Y0C] -
                                       baseTransform.Z - toolTransform.X;
            if (NormallyFalse(outerLink > 0.0))
            {
                value = value - robotDescriptor.KinematicConstants[KinematicConstantIndex.CNumric];
            }
            Angles[1] = CheckJtLimSimple(robotDescriptor, 1, value, ref nChk);
            // The tool offset is undone by rotating the negated tool translation through the
            // target's rotation columns, leaving the wrist position relative to the base in the
            // plane.
            GplTransform invTooling = -toolTransform;
            double tempX = invTooling.X;
            double tempY = invTooling.Y;
            double tempZ = invTooling.Z;
            double[,] temp = transformation.ToMatrix();
            double posnX = temp[0, 0] * tempX +
                                        temp[1, 0] * tempY + temp[2, 0] * tempZ +
                                        transformation.X - baseTransform.X;
            double posnY = temp[0, 1] * tempX +
                                        temp[1, 1] * tempY + temp[2, 1] * tempZ +
                                        transformation.Y - baseTransform.Y;
            int compASize = dimConsI[0];
            // dimConsI[0] is the rail index; its displacement is removed with the opposite signs
            // to ForwardKinematics, so the two-link solve sees the arm's own origin.
            if (NormallyFalse(compASize))
            {

                double tempASize = Angles[compASize];
                posnX += tempASize * kineCons[KDimD_RRotSn];
                posnY -= tempASize * kineCons[KDimD_RRotCs];

            }
            // The law of cosines gives cos(elbow) = (r² - a2² - a3²) / (2·a2·a3). Example for the
            // C10: r = 900 gives (810000 - 425000) / 385000 = 1, elbow 0; r = 200 gives -1, elbow
            // 180.
            double valueX = posnX * posnX + posnY * posnY;

            double temp2 = kineCons[KDimD_iA2A32] * (valueX - kineCons[KDimD_A2A3S]);
            bool isOnPath = (solutionMode & SolutionMode.OnPath) == SolutionMode.OnPath ||
                          (solutionMode & SolutionMode.PlanCarteisan) == SolutionMode.PlanCarteisan;
            double jt3;
            // An elbow within 10 degrees of straight, or beyond 170, is only reported as a
            // singularity when planning on a path or in Cartesian mode; if both tests fire, the
            // second code stands.
            if (NormallyTrue(Math.Abs(temp2) <= 1))
            {
                jt3 = Math.Acos(temp2) * TODEG;
                if (NormallyFalse(jt3 <= (JT3_DEGN) & isOnPath))
                {
                    result = ErrorDefines.errRobKinGHSingularity;
                }
                if (NormallyFalse(jt3 >= (JT3_DEGN2) & isOnPath))
                {
                    result = ErrorDefines.errRobKinGHSingularity2;
                }
            }
            else if (temp2 > 0.0)
            {
                // Out of reach: the arm is held fully stretched, and the cosine is clamped so the
                // square root below stays real.
                result = ErrorDefines.errRobKinGHSingularity;
                jt3 = 0.0;
                temp2 = 1.0;
            }
            else
            {
                // Too close to the shoulder to reach: the arm is held fully folded at 180.
                result = ErrorDefines.errRobKinGHSingularity2;
                jt3 = 180.0;
                temp2 = -1.0;
            }
            // This is the elbow sine magnitude; the Left configuration negates it and the angle
            // together.
            double temp2b = Math.Sqrt(1 - temp2 * temp2);
            if ((configuration & JointConfiguration.Right) == 0)
            {
                jt3 = -jt3;
                temp2b = -temp2b;
            }

            // Path and Cartesian planning use the on-path check against the current elbow;
            // otherwise the 360 variant is used.
            if (NormallyTrue(isOnPath))
            {
                Angles[2] = CheckJtLimOnPath(robotDescriptor, 2, Angles[2], jt3, ref nChk);
            }
            else
            {
                Angles[2] = CheckJtLim360(robotDescriptor, 2, Angles[2], jt3, ref nChk);
            }

            double joint1Ex;
            // TXYS_MIN guards the near-axis case, where the bearing of the target is undefined.
            if (valueX >= TXYS_MIN)
            {

                double uTemp = robotDescriptor.KinematicConstants[KinematicConstantIndex.Y2C];
                double xUse = uTemp * temp2 + robotDescriptor.KinematicConstants[KinematicConstantIndex.Y1C];
                uTemp *= temp2b;
                double xTemp = posnY * xUse - posnX * uTemp;
                double yTemp = posnY * uTemp + posnX * xUse;
                // The atan2 arguments combine the target bearing with the elbow-induced offset,
                // giving atan2(y, x) minus atan2(a3·sinE, a2 + a3·cosE). Example: a straight elbow
                // makes the shoulder simply point at the target. jt3 is reused as scratch for the
                // shoulder here.
                joint1Ex = Math.Atan2(xTemp, yTemp) * TODEG;
                jt3 = joint1Ex - baseTransform.Roll;
                if ((solutionMode & SolutionMode.OnPath) == SolutionMode.OnPath)
                {
                    Angles[0] = CheckJtLimOnPath(robotDescriptor, 0, Angles[0], jt3, ref nChk);
                }
                else
                {
                    Angles[0] = CheckJtLim360(robotDescriptor, 0, Angles[0], jt3, ref nChk);
                }

            }
            else
            {
                // Near the axis the shoulder keeps its current value and joint1Ex carries it plus
                // the roll for the wrist step.
                result = ErrorDefines.errRobKinGHSingularity2;
                joint1Ex = Angles[0] + baseTransform.Roll;
            }
            int compXR;
            int compBD;
            if (NormallyTrue(outerLink == 0.0))
            {
                compBD = 3;
                compXR = 4;
            }
            else
            {
                compBD = 4;
                compXR = 3;
            }
            double jt4Ex = Angles[compBD];
            double xyz;
            // Without direct set points, the target yaw is the atan2 of the target rotation
            // applied to the third row of the inverted tool; with them, set point 3 is taken as
            // the yaw in degrees.
            if ((solutionMode & SolutionMode.CartesianSetPoints) == 0)
            {
                double[,] temp3 = invTooling.ToMatrix();
                tempX = temp3[2, 0];
                tempY = temp3[2, 1];
                tempZ = temp3[2, 2];
                xyz = temp[0, 0] * tempX + temp[1, 0] * tempY + temp[2, 0] * tempZ;
                double yOut = temp[0, 1] * tempX + temp[1, 1] * tempY + temp[2, 1] * tempZ;
                xyz = Math.Atan2(yOut, xyz) * TODEG;
            }
            else
            {
                xyz = cartesianSetPoints[3];
            }
            // This inverts the yaw sum. Example: target yaw 30, shoulder with roll 10 and elbow 45
            // leave a wrist angle of -25.
            jt3 = xyz - joint1Ex - Angles[2];
            if ((solutionMode & SolutionMode.OnPath) == SolutionMode.OnPath)
            {
                Angles[compBD] = CheckJtLimOnPath(robotDescriptor, compBD, Angles[compBD], jt3, ref nChk);
            }
            else if ((configuration & JT_CFG_SINGLE) != 0)
            {
                // The single configuration wraps the wrist to within 180 of its joint midpoint.
                // Example: midpoint 0 and a raw 270 give -90 through Mod180.
                double midPointEx = CalculateJointMid(robotDescriptor, compBD);
                jt3 = Mod180(jt3 - midPointEx) + midPointEx;
                Angles[compBD] = CheckJtLimSimple(robotDescriptor, compBD, jt3, ref nChk);
            }
            else
            {
                Angles[compBD] = CheckJtLim360(robotDescriptor, compBD, Angles[compBD], jt3, ref nChk);
            }

            // With bit 16 set, compXR takes the current value or set point 4 and goes through the
            // simple limit check.
            if (NormallyTrue(transverseRotary))
            {
                if (NormallyTrue(newOffsets[1] != 1.0))
                {
                    jt3 = Angles[compXR];
                    if ((solutionMode & SolutionMode.CartesianSetPointArray) == SolutionMode.CartesianSetPointArray)
                    {
                        jt3 = cartesianSetPoints[4];
                    }

                }
                else
                {
                    double offset = newOffsets[2];
                    jt3 = Angles[compBD] + offset;
                    if ((solutionMode & SolutionMode.PlanCarteisan) ==
                        SolutionMode.PlanCarteisan &&
                        Math.Abs(Angles[compXR] - (jt4Ex + offset)) > 0.5)
                    {
                        result = ErrorDefines.errRobKinGHSBadAng4Rot;
                    }
                }
                Angles[compXR] = CheckJtLimSimple(robotDescriptor, compXR, jt3, ref nChk);
            }
            // Geometry errors take priority; a nonzero limit count from any check becomes
            // errRobKinGHSJointLimits only if nothing else was reported.
            if (result == 0 && nChk != 0)
            {
                result = ErrorDefines.errRobKinGHSJointLimits;
            }
            return result;
        }


        /// <summary>
        /// Returns a downward Z offset of the family length minus a head link offset. Example: C10
        /// SingleHead23N below gives -(122 - 15) = -107; above, the link offset flips sign, giving
        /// -137. Neither family gives 0.
        /// </summary>
        public override GplVector GetKinematicCartesianOffset(RobotDescriptor robotDescriptor)
        {
            double robotLength = 0.0;
            double linkOffset = 0.0;
            if (KinematicSolverUtils.IsC10Robot(robotDescriptor))
            {
                robotLength = 122.0;
                C10Head head;
                C10OuterLink outerLink;
                CSeriesZColumnLength columnLength;
                GetC10DescriptorDetails(robotDescriptor, out columnLength, out head, out outerLink);
                switch (head)
                {
                    case C10Head.DualHead23N:
                        linkOffset = 25.0;
                        break;
                    case C10Head.SingleHead23N:
                        linkOffset = 15.0;
                        break;
                    case C10Head.SingleHead60N:
                        linkOffset = 27.0;
                        break;
                    case C10Head.Generic:
                        break;
                }
                if (outerLink == C10OuterLink.Above)
                {
                    linkOffset *= -1.0;
                }
            }
            // This is a separate test, not an else branch, so when both family checks pass the C5
            // values overwrite the C10 ones.
            if (KinematicSolverUtils.IsC5Robot(robotDescriptor))
            {
                robotLength = 210.0;
                C5Head head;
                C5ZColumnLength columnLength;
                C5TransverseLength transverseLength;
                C5TransverseMount transverseMount;
                GetC5DescriptorDetails(robotDescriptor, out columnLength, out transverseLength, out transverseMount, out head);
                switch (head)
                {
                    case C5Head.DualHead23N:
                        linkOffset = 25.0;
                        break;
                    case C5Head.SingleHead23N:
                        linkOffset = 15.0;
                        break;
                    case C5Head.SingleHead60N:
                        linkOffset = 27.0;
                        break;
                    case C5Head.Generic:
                        break;
                }
            }
            double zOffset = robotLength - linkOffset;
            return new GplVector(0.0, 0.0, -zOffset);
        }

        /// <summary>
        /// The C10 base height is 122, plus Y0C when the outer link is above; for the factory's 465
        /// that is 587. The C5 uses 210 and anything else 0.
        /// </summary>
        public override GplVector GetMountingOffset(RobotDescriptor robotDescriptor)
        {
            double mountingOffset = 0;

            if (KinematicSolverUtils.IsC10Robot(robotDescriptor))
            {
                mountingOffset = 122;

                C10Head head;
                C10OuterLink outerLink;
                CSeriesZColumnLength columnLength;
                GetC10DescriptorDetails(robotDescriptor, out columnLength, out head, out outerLink);
                if (outerLink == C10OuterLink.Above)
                {
                    mountingOffset += robotDescriptor.KinematicConstants[KinematicConstantIndex.Y0C];
                }
            }
            if (KinematicSolverUtils.IsC5Robot(robotDescriptor))
            {
                mountingOffset = 210;
            }

            return new GplVector(0.0, 0.0, mountingOffset);
        }

        /// <summary>
        /// The defaults sum to a yaw of -35 + 90 - 55 = 0 on a C5; the C10 adds 180 to joint 3,
        /// matching the 180 in CalculateJointPositions.
        /// </summary>
        public override GplJointPosition GetDefaultPosition(RobotDescriptor robotDescriptor)
        {
            GplJointPosition retval = base.GetDefaultPosition(robotDescriptor);
            retval[0] = -35;
            retval[2] = 90;
            int wrist1 = KinematicSolverUtils.IsC10Robot(robotDescriptor) ? 180 : 0;
            retval[3] = -55 + wrist1;
            return retval;
        }

        /// <summary>
        /// C10 heads get a downward tool of 75 or 162 with 180 in the fifth and sixth components; a
        /// head of None, or any family other than C10 and C5, gives the identity.
        /// </summary>
        public override GplTransform GetDefaultTool(RobotDescriptor robotDescriptor)
        {
            if (KinematicSolverUtils.IsC10Robot(robotDescriptor))
            {
                C10Head head;
                GplTransform retVal = GplTransform.Identity;
                C10OuterLink outerLink;
                CSeriesZColumnLength columnLength;
                GetC10DescriptorDetails(robotDescriptor, out columnLength, out head, out outerLink);

                switch (head)
                {
                    case C10Head.Generic:
                    case C10Head.SingleHead23N:
                        retVal = new GplTransform(0.0, 0.0, -75.0, 0.0, 180.0, 180.0);
                        break;
                    case C10Head.DualHead23N:
                    case C10Head.SingleHead60N:
                        retVal = new GplTransform(0.0, 0.0, -162.0, 0.0, 180.0, 180.0);
                        break;
                    case C10Head.None:
                        break;
                }
                return retVal;
            }
            if (KinematicSolverUtils.IsC5Robot(robotDescriptor))
            {
                C5Head head;
                GplTransform retVal = GplTransform.Identity;
                C5ZColumnLength columnLength;
                C5TransverseLength transverseLength;
                C5TransverseMount transverseMount;
                GetC5DescriptorDetails(robotDescriptor, out columnLength, out transverseLength, out transverseMount, out head);
                switch (head)
                {
                    // Every C5 head gets the same tool, Z 162 with no rotation.
                    case C5Head.Generic:
                    case C5Head.SingleHead23N:
                        retVal = new GplTransform(0.0, 0.0, 162.0, 0.0, 0.0, 0.0);
                        break;
                    case C5Head.DualHead23N:
                    case C5Head.SingleHead60N:
                        retVal = new GplTransform(0.0, 0.0, 162.0, 0.0, 0.0, 0.0);
                        break;
                    case C5Head.None:
                        break;
                }
                return retVal; 
            }
            return GplTransform.Identity;
        }

        /// <summary>
        /// Override of the Rotary Interpolation to handle case where the Wrist 1 is an adjustable axis and not
        /// fully rotary.  We want to use the Wrist 1 feedback as a contribution to the absolute angle as part of
        /// the interpolation algorithm.  We want to use the Wrist 1 tooling as a comman offset to the interpolated
        /// angle as an offet to the interpolated angle.
        /// </summary>
        public override int PlanRotaryInterpolation(RobotDescriptor robotDescriptor, GplTransform baseTransform, GplTransform toolTransform, ITrajectoryInformation trajectoryInformation, ITrajectoryInformation previousMotionTrajectoryInformation)
        {
            // These are the arrays obtained from trajectoryInformation; slot 3 onward is written
            // in place, and compXR and compBD fix the wrist at 3 and the head axis at 4.
            double[] jointFinalSetpoint = trajectoryInformation.SetPointFinal;
            double[] jointPlanDifference = trajectoryInformation.SetPointDifferential;
            int compXR = 3;
            int compBD = 4;

            double[] actuals = trajectoryInformation.ActualJointFinal;
            double[] planDiff = trajectoryInformation.PlanJointDifference;

            //assign set point to do either on path or point to point rotational axis interporlation and 
            //compensation.
            int jtCounter = 3;

            //Use the Wrist1 axis as a contribution to the interpolation
            //use the Wrist2 axis as part of the absolute angle data
            jointFinalSetpoint[jtCounter] = actuals[0] + actuals[2] + actuals[compXR] + baseTransform.Roll;
            // The planned difference uses the same sum without the base roll, since the roll is
            // constant over a move.
            jointPlanDifference[jtCounter] = planDiff[0] + planDiff[2] + planDiff[compXR];

            // Each further joint is copied into the next slot while JointCount allows, up to joint
            // 7.
            if (NormallyTrue(robotDescriptor.JointCount > 4))
            {
                jtCounter++;
                jointFinalSetpoint[jtCounter] = actuals[compBD];
                jointPlanDifference[jtCounter] = planDiff[compBD];

                if (NormallyFalse(robotDescriptor.JointCount > 5))
                {
                    jtCounter++;
                    jointFinalSetpoint[jtCounter] = actuals[5];
                    jointPlanDifference[jtCounter] = planDiff[5];

                    if (NormallyFalse(robotDescriptor.JointCount > 6))
                    {
                        jtCounter++;
                        jointFinalSetpoint[jtCounter] = actuals[6];
                        jointPlanDifference[jtCounter] = planDiff[6];

                        if (NormallyFalse(robotDescriptor.JointCount > 7))
                        {
                            jtCounter++;
                            jointFinalSetpoint[jtCounter] = actuals[7];
                            jointPlanDifference[jtCounter] = planDiff[7];
                        }
                    }
                }
            }
            return ErrorDefines.None;
        }

        /// <summary>
        /// Rebuilds a pose from interpolated set points: indexes 0 to 2 are the position and index
        /// 3 the yaw in degrees.
        /// </summary>
        public override GplTransform CalculateRotaryInterpolationTransform(RobotDescriptor robotDescriptor,
                                                                   GplTransform baseTransform,
                                                                   GplTransform toolTransform,
                                                                   double[] cartesianSetPoints,
                                                                   ITrajectoryInformation trajectoryInformation)
        {
            double angleInRadians = GplVector.ToRadians(cartesianSetPoints[3]);

            double[,] tempMatrix = new GplTransform(cartesianSetPoints[0], cartesianSetPoints[1], cartesianSetPoints[2], 0.0, 0.0, 0.0).ToMatrix();
            tempMatrix = CalcRot_YawTool(Math.Sin(angleInRadians), Math.Cos(angleInRadians), toolTransform, tempMatrix);

            GplTransform toReturn = GplTransform.FromMatrix(tempMatrix);
            // Position is assigned from the set points after the matrix round trip, so the
            // result's translation is exactly the interpolated point.
            toReturn.X = cartesianSetPoints[0];
            toReturn.Y = cartesianSetPoints[1];
            toReturn.Z = cartesianSetPoints[2];
            return toReturn;
        }



        /// <summary>
        /// Delegates entirely to CartesianAxisUtils.Universal with a fixed flag value of 240 and
        /// false.
        /// </summary>
        public override void GetCartesianAxisDetails(RobotDescriptor robotDescriptor, out int numberOfCartesianAxes, out int numberOfIndependentCartesianAxes, out int numberOfCartesianDegreesOfFreedom)
        {
            int flags = 240;

            CartesianAxisUtils.Universal(robotDescriptor, flags, false, out numberOfCartesianAxes,
                out numberOfIndependentCartesianAxes, out numberOfCartesianDegreesOfFreedom);
        }

        /// <summary>
        /// Returns the rail joint index, or 0 when mask bit 64 is clear. Example: bits 64 and 32
        /// give 5.
        /// </summary>
        public override int GetRailAxis(RobotDescriptor robotDescriptor)
        {
            int[] dimConsI;
            double[] dimConsD;
            SolveDimensionalConstants(robotDescriptor, out dimConsD, out dimConsI);
            return dimConsI[kDimDI_TRVIDX];
        }

        public override int[] GetValidCartesianConfigurations(RobotDescriptor robotDescriptor)
        {
            //return 3 configurations for this type of robot. 
            int[] toReturn = new int[3] { JointConfiguration.Right, JointConfiguration.Left, JT_CFG_SINGLE };
            return toReturn;
        }

        private const int kCusParm_GRIP = 0;
        private const int kCusParm_5REL = 1;
        private const int kCusParm_5DEL = 2;

        private const int KDim_S1 = 0;
        private const int KDim_A2 = 1;
        private const int KDim_A3 = 2;
        private const int KDim_S5 = 3;
        private const int KDim_RRotTh = 4;

        /// <summary>
        /// Slot names for SolveDimensionalConstants' double output: a2² + a3², the reciprocal of
        /// 2·a2·a3, and the cosine and sine of the rail angle.
        /// </summary>
        private const int KDimD_A2A3S = 0;
        private const int KDimD_iA2A32 = 1;
        private const int KDimD_RRotCs = 2;
        private const int KDimD_RRotSn = 3;

        /// <summary>
        /// The only slot of the integer output, holding the rail joint index.
        /// </summary>
        private const int kDimDI_TRVIDX = 0;

        /// <summary>
        /// Elbow bands in degrees that InverseKinematics reports as singular while planning on a
        /// path.
        /// </summary>
        private const double JT3_DEGN = 10.0;
        private const double JT3_DEGN2 = 170.0;

        /// <summary>
        /// Derives per-call constants from the descriptor, allocating new arrays each time, so
        /// callers always get values that match the current link lengths, axis mask and CGPara.
        /// </summary>
        private static void SolveDimensionalConstants(RobotDescriptor robotDescriptor, out double[] kineDimD,
                                                     out int[] kineDimDI)
        {
            //total number of dimensional constants
            kineDimD = new double[4];
            kineDimDI = new int[1];

            double length2 = robotDescriptor.KinematicConstants[KinematicConstantIndex.Y1C];
            double length3 = robotDescriptor.KinematicConstants[KinematicConstantIndex.Y2C];

            // Example for the C5: 435.4² + 289² = 189573.16 + 83521 = 273094.16, and the
            // reciprocal uses 2 · 435.4 · 289 = 251661.2.
            kineDimD[KDimD_A2A3S] = length2 * length2 + length3 * length3;
            kineDimD[KDimD_iA2A32] = 1 / (2 * length2 * length3);

            int transverse = 0;
            int axisMask = robotDescriptor.AxisMask;
            // The rail index starts at 4 and moves up one for each of bits 16 and 32, matching
            // where the factories and InverseKinematics place the trailing axes.
            if (NormallyFalse(axisMask & 64))
            {

                transverse = 4;
                if ((axisMask & 16) != 0)
                {
                    transverse++;
                }
                if ((axisMask & 32) != 0)
                {
                    transverse++;
                }
            }
            //---------------------------------------------
            // The rotation angle in the X-Y plane.  This is used on a C5
            // robot with the transverse axis mounted at an angle to the side of
            // the robot.
            //---------------------------------------------
            kineDimDI[kDimDI_TRVIDX] = transverse;
            // CGPara is stored in degrees and converted here; 0 gives cosine 1 and sine 0, so the
            // rail moves along +Y.
            double rRotAng4 = robotDescriptor.KinematicConstants[KinematicConstantIndex.CGPara] * TORAD;

            kineDimD[KDimD_RRotCs] = Math.Cos(rRotAng4);
            kineDimD[KDimD_RRotSn] = Math.Sin(rRotAng4);
        }
    }
}
