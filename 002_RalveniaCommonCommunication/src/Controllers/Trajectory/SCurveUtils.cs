/*
 * Computes S-curve phase times for one motion block: T1 and T5 are the acceleration and
 * deceleration ramps, T2 and T6 the constant acceleration and deceleration, and T4 the constant
 * speed. CalculateSCurveTimes works out times for each axis in turn. It uses a full profile when
 * the axis can reach peak speed. Otherwise it uses a pure-ramp cubic case, a one-sided quartic
 * case or a both-ramps quadratic case, chosen by the move's scaled length. Results reach
 * motionBlock through AssignTimes, ExtendIfLonger, ExtendOrAssign and ApplyShortMoveTimes, which
 * keep the longer times or stretch both sets to a common total. The block's T fields at entry take
 * part in these comparisons.
 */
using System;

namespace Ralvenia.Common.Communication.Controllers.Trajectory
{
    internal static class SCurveUtils
    {
        public static void CalculateSCurveTimes(TrajectoryParameters parameters,
          TrajectoryMotionBlock motionBlock,
          int startIndex,
          int numberOfDOF)
        {
            // Speed2 overrides Speed whenever it is non-zero. Speed, Accel and Decel act as
            // multipliers of each axis' maximum speed and acceleration; for example, rampTime
            // below is Speed*maxSpeed over Accel*maxAccel.
            double Speed = motionBlock.ActualProfile.Speed2 == 0 ? motionBlock.ActualProfile.Speed : motionBlock.ActualProfile.Speed2;
            double Accel = motionBlock.ActualProfile.Accel;
            double Decel = motionBlock.ActualProfile.Decel;
            double AccelRamp = motionBlock.ActualProfile.AccelRamp;
            double DecelRamp = motionBlock.ActualProfile.DecelRamp;
            // These four caches hold terms that depend only on the profile, not on the axis. Each
            // is filled the first time an axis needs it and reused for later axes in this call.
            shortmve shortMove = default(shortmve);
            cubic cubicTerms = default(cubic);
            quartic quarticTerms = default(quartic);
            quadratic quadraticTerms = default(quadratic);
            shortMove.Valid = false;
            cubicTerms.Valid = false;
            quarticTerms.Valid = false;
            quadraticTerms.Valid = false;
            var invAccel = 1.0 / Accel;
            var decelAccelRatio = invAccel * Decel;
            var invDecel = 1.0 / Decel;
            var accelDecelRatio = invDecel * Accel;

            int rampComparison;
            // rampComparison is 1 when AccelRamp scaled by Accel/Decel is shorter than DecelRamp,
            // -1 when it is longer and 0 when they are equal. It decides which side the short-move
            // formulas solve for first.
            var rampDifference = accelDecelRatio * AccelRamp - DecelRamp;
            if (rampDifference < 0.0)
                rampComparison = 1;
            else if (rampDifference > 0.0)
                rampComparison = -1;
            else
                rampComparison = 0;
            var invSpeed = 1.0 / Speed;
            var speedAccelRatio = Speed * invAccel;
            var accelRampFactor = Math.Sqrt(speedAccelRatio * AccelRamp);
            var decelRampFactor = Math.Sqrt(Speed * invDecel * DecelRamp);
            var isJoint = parameters.MotionType == TrajectoryMotionType.JointInterpolated;
            var planDifferences = isJoint ? motionBlock.PlanJointDifference : motionBlock.PlanCartesianDifference;
            // axis indexes the descriptor arrays from startIndex, while index reads
            // planDifferences from 0. So planDifferences holds only the axes from startIndex on.
            for (int axis = startIndex, index = 0; axis < numberOfDOF; axis++, index++)
            {
                var maxAccel = isJoint
                    ? parameters.Descriptor.JointMaxAccelerations[axis]
                    : parameters.Descriptor.CartesianMaxAccelerations[axis];
                // Axes with zero maximum acceleration or zero planned distance leave the block
                // unchanged.
                if (maxAccel == 0.0)
                    continue;
                var distance = Math.Abs(planDifferences[index]);
                if (distance == 0.0)
                    continue;

                var maxSpeed = isJoint
                    ? parameters.Descriptor.JointMaxSpeeds[axis]
                    : parameters.Descriptor.CartesianMaxSpeeds[axis];
                var invMaxAccel = maxAccel != 0.0 ? 1.0 / maxAccel : 1000000.0;
                var invMaxSpeed = 1.0 / maxSpeed;
                var axisRampTime = maxSpeed * invMaxAccel;
                var sqrtAxisRampTime = Math.Sqrt(axisRampTime);
                double T1;
                double T2;
                double T4;
                double T5;
                double T6;
                // rampTime is the time to reach Speed*maxSpeed at Accel*maxAccel. If it covers the
                // ramp, T1 is the full AccelRamp and T2 the rest. Otherwise the ramp is cut short
                // at sqrt(rampTime*AccelRamp) with no constant phase. Example: Speed 1, Accel 1,
                // maxSpeed 2, maxAccel 4 and AccelRamp 0.2 give rampTime 0.5, so T1 is 0.2 and T2
                // is 0.3.
                var rampTime = speedAccelRatio * axisRampTime;
                if (rampTime >= AccelRamp)
                {
                    T1 = AccelRamp;
                    T2 = rampTime - AccelRamp;
                }
                else
                {
                    T1 = accelRampFactor * sqrtAxisRampTime;
                    T2 = 0.0;
                }
                // Multiplying by Accel/Decel turns this into the time to stop at Decel*maxAccel,
                // which is split into T5 and T6 the same way.
                rampTime *= accelDecelRatio;
                if (rampTime >= DecelRamp)
                {
                    T5 = DecelRamp;
                    T6 = rampTime - DecelRamp;
                }
                else
                {
                    T5 = decelRampFactor * sqrtAxisRampTime;
                    T6 = 0.0;
                }
                // rampDistance is the distance covered during both sides at the axis' scaled peak
                // speed. Continuing the example with Decel 1 and DecelRamp 0.2 (T5 0.2, T6 0.3),
                // it is 2*(0.3+0.4) = 1.4.
                var rampDistance = Speed * maxSpeed * (0.5 * (T6 + T2) + T5 + T1);
                var accelTime = T1 + T2;
                var currentAccelTime = motionBlock.T1 + motionBlock.T2;
                // The axis reaches peak speed, and T4 is the leftover distance over that speed, so
                // distance 3 gives (3-1.4)/2 = 0.8. The block takes these times outright when both
                // cruise and acceleration are at least as long. Otherwise ExtendIfLonger or
                // ExtendOrAssign blend them, and an axis shorter in both is ignored.
                if (distance >= rampDistance)
                {
                    T4 = (distance - rampDistance) * invSpeed * invMaxSpeed;
                    if (T4 >= motionBlock.T4)
                    {
                        if (accelTime >= currentAccelTime)
                            AssignTimes(motionBlock, T1, T2, T4, T5, T6);
                        else
                            ExtendIfLonger(motionBlock, T1, T2, T4, T5, T6, AccelRamp, DecelRamp);
                    }
                    else if (accelTime > currentAccelTime)
                    {
                        ExtendOrAssign(motionBlock, T1, T2, T4, T5, T6, AccelRamp, DecelRamp);
                    }
                    // Long moves stop here, so the cases below only see axes that cannot reach
                    // peak speed.
                    continue;
                }

                // A short axis whose acceleration is not longer than the block's adds nothing.
                if (accelTime <= currentAccelTime)
                    continue;

                double phaseRatio;
                double otherPhaseRatio;
                double otherRate;
                double firstRamp;
                double secondRamp;
                // The reference side's rate and ramp come first. Distance is divided by maxAccel
                // and the reference rate so that the profile-only cached terms fit every axis.
                if (rampComparison >= 0)
                {
                    phaseRatio = accelDecelRatio;
                    otherPhaseRatio = decelAccelRatio;
                    otherRate = Decel;
                    firstRamp = AccelRamp;
                    secondRamp = DecelRamp;
                    distance *= invMaxAccel * invAccel;
                }
                else
                {
                    phaseRatio = decelAccelRatio;
                    otherPhaseRatio = accelDecelRatio;
                    otherRate = Accel;
                    firstRamp = DecelRamp;
                    secondRamp = AccelRamp;
                    distance *= invMaxAccel * invDecel;
                }
                // Filled once per call. P1P2Trns is the scaled distance limit for the cubic case,
                // and P2P4Trns the limit for the quartic case after distance is doubled.
                if (!shortMove.Valid)
                {
                    shortMove.AcDcT5 = phaseRatio * secondRamp;
                    shortMove.SQRT1AD15 = Math.Sqrt(shortMove.AcDcT5 * firstRamp);
                    shortMove.T1AD15 = shortMove.SQRT1AD15 + firstRamp;
                    shortMove.P1P2Trns = firstRamp * shortMove.T1AD15;
                    var otherTime = otherPhaseRatio * secondRamp;
                    shortMove.P2P4Trns = otherTime * (otherTime + 2.0 * secondRamp + firstRamp);
                    shortMove.Valid = true;
                }

                // In the cubic case neither side reaches a constant phase. Since distance*CubeFact
                // is then at most firstRamp cubed, the solved reference ramp never exceeds
                // firstRamp.
                if (AccelRamp != 0.0 && DecelRamp != 0.0 && distance <= shortMove.P1P2Trns)
                {
                    // Blocks that already hold a full ramp on either side are left as they are.
                    if (motionBlock.T1 >= AccelRamp || motionBlock.T5 >= DecelRamp)
                        continue;
                    if (!cubicTerms.Valid)
                    {
                        cubicTerms.CubeFact = firstRamp * firstRamp / shortMove.T1AD15;
                        cubicTerms.Cnvt1t5 = shortMove.SQRT1AD15 / firstRamp;
                        cubicTerms.Valid = true;
                    }
                    // The reference ramp is the cube root of the scaled distance times CubeFact,
                    // and the other ramp follows by the fixed factor Cnvt1t5. The axis is dropped
                    // unless its reference ramp is longer than the block's.
                    if (rampComparison >= 0)
                    {
                        T1 = cbrt(distance * cubicTerms.CubeFact);
                        if (T1 <= motionBlock.T1)
                            continue;
                        T5 = T1 * cubicTerms.Cnvt1t5;
                    }
                    else
                    {
                        T5 = cbrt(distance * cubicTerms.CubeFact);
                        if (T5 <= motionBlock.T5)
                            continue;
                        T1 = T5 * cubicTerms.Cnvt1t5;
                    }
                    T2 = T6 = 0.0;
                    // Short moves carry no cruise, so T4 is not passed on.
                    ApplyShortMoveTimes(motionBlock, T1, T2, T5, T6, AccelRamp, DecelRamp);
                    continue;
                }

                // Doubling puts distance on the scale P2P4Trns was built for. Equal scaled ramps
                // (rampComparison 0) skip the quartic case and go to the quadratic one.
                distance *= 2.0;
                if (distance <= shortMove.P2P4Trns && rampComparison != 0)
                {
                    // Blocks that already have both constant phases are left unchanged.
                    if (motionBlock.T2 != 0.0 && motionBlock.T6 != 0.0)
                        continue;
                    double acDcT5;
                    double acDcT5T1;
                    if (!quarticTerms.Valid)
                    {
                        acDcT5 = shortMove.AcDcT5;
                        quarticTerms.iAcDcT5 = 1.0 / acDcT5;
                        quarticTerms.AcDcT5T1 = acDcT5T1 = acDcT5 - firstRamp;
                        // When acDcT5 is within 0.001 of firstRamp, the degenerate form below is
                        // used instead, with root1 fixed at 0.
                        quarticTerms.NotDegn = Math.Abs(acDcT5T1) >= 1.0 / 1000.0;
                        if (quarticTerms.NotDegn)
                        {
                            quarticTerms.Ek1 = 2.0 * acDcT5 * acDcT5T1;
                            quarticTerms.Ek2 = acDcT5 + acDcT5T1;
                            var third = 1.0 / 3.0 * firstRamp;
                            quarticTerms.T1Max3 = third;
                            var thirdSquared = third * third;
                            var thirdCubed = thirdSquared * third;
                            quarticTerms.T1Max3c = thirdCubed;
                            quarticTerms.bpk1 = 2.0 * (acDcT5 - 2.0 * third);
                            quarticTerms.a3b3k1 = (acDcT5 - 4.0 * third) * acDcT5 + 8.0 / 3.0 * thirdSquared;
                            quarticTerms.a3b3k2 = acDcT5T1 * thirdCubed;
                        }
                        quarticTerms.Valid = true;
                    }
                    else
                    {
                        acDcT5 = shortMove.AcDcT5;
                        acDcT5T1 = quarticTerms.AcDcT5T1;
                    }
                    double root1;
                    double root2;
                    if (quarticTerms.NotDegn)
                    {
                        // The cube roots of p+q and p-q plus T1Max3 form a resolvent, from which
                        // root1 and root2 are built. root1 takes the sign of acDcT5T1.
                        var p = quarticTerms.T1Max3c - distance * quarticTerms.bpk1;
                        var q = 2.0 * Math.Sqrt(distance * ((16.0 / 27.0 * distance + quarticTerms.a3b3k1) * distance - quarticTerms.a3b3k2));
                        var resolvent = cbrt(p + q) + cbrt(p - q) + quarticTerms.T1Max3;
                        root1 = Math.Sqrt(acDcT5 * (acDcT5T1 + resolvent));
                        if (acDcT5T1 < 0.0)
                            root1 = -root1;
                        root2 = Math.Sqrt(acDcT5 * (quarticTerms.Ek1 / root1 + quarticTerms.Ek2 - resolvent));
                    }
                    else
                    {
                        root1 = 0.0;
                        root2 = Math.Sqrt(acDcT5 * (acDcT5 + 4.0 * Math.Sqrt(distance)));
                    }
                    // With rampComparison 1, acceleration gets its full ramp plus a constant phase
                    // T2 equal to T5 squared over acDcT5 minus AccelRamp, while deceleration only
                    // ramps. With -1 the roles swap. The axis counts only if its new constant
                    // phase is longer than the block's.
                    if (rampComparison > 0)
                    {
                        T5 = -0.5 * (acDcT5 + root1 - root2);
                        T6 = 0.0;
                        T1 = AccelRamp;
                        T2 = T5 * T5 * quarticTerms.iAcDcT5 - AccelRamp;
                        if (T2 <= motionBlock.T2)
                            continue;
                    }
                    else
                    {
                        T1 = -0.5 * (acDcT5 + root1 - root2);
                        T2 = 0.0;
                        T5 = DecelRamp;
                        T6 = T1 * T1 * quarticTerms.iAcDcT5 - DecelRamp;
                        if (T6 <= motionBlock.T6)
                            continue;
                    }
                    ApplyShortMoveTimes(motionBlock, T1, T2, T5, T6, AccelRamp, DecelRamp);
                    continue;
                }

                // In the quadratic case both ramps run their full length.
                if (!quadraticTerms.Valid)
                {
                    quadraticTerms.DcAD = otherRate / (Accel + Decel);
                    quadraticTerms.DCADT15 = 0.5 * quadraticTerms.DcAD * (AccelRamp + DecelRamp);
                    quadraticTerms.DCADT15S = quadraticTerms.DCADT15 * quadraticTerms.DCADT15;
                    quadraticTerms.Valid = true;
                }
                // phaseTime is the positive root of x² + 2*DCADT15*x - distance*DcAD = 0.
                // Subtracting the ramp gives the reference side's constant phase, and the other
                // side is scaled by phaseRatio.
                var phaseTime = Math.Sqrt(quadraticTerms.DCADT15S + distance * quadraticTerms.DcAD) - quadraticTerms.DCADT15;
                if (rampComparison >= 0)
                {
                    T2 = dMAX(phaseTime - AccelRamp, 0.0);
                    // T1 still holds the value from the full-profile calculation above. The axis
                    // is dropped if its constant phase is shorter, or if it has none and its ramp
                    // is shorter.
                    if (T2 < motionBlock.T2 || T2 == 0.0 && T1 < motionBlock.T1)
                        continue;
                    T6 = dMAX(phaseTime * phaseRatio - DecelRamp, 0.0);
                }
                else
                {
                    T6 = dMAX(phaseTime - DecelRamp, 0.0);
                    if (T6 < motionBlock.T6 || T6 == 0.0 && T5 < motionBlock.T5)
                        continue;
                    T2 = dMAX(phaseTime * phaseRatio - AccelRamp, 0.0);
                }
                T1 = AccelRamp;
                T5 = DecelRamp;
                ApplyShortMoveTimes(motionBlock, T1, T2, T5, T6, AccelRamp, DecelRamp);
            }
        }

        private static void ApplyShortMoveTimes(TrajectoryMotionBlock motionBlock,
          double T1,
          double T2,
          double T5,
          double T6,
          double AccelRamp,
          double DecelRamp)
        {
            // The axis has no cruise. A block with no cruise yet takes the times directly, since
            // each caller has already compared them with the block's. A block with cruise blends
            // them through ExtendOrAssign.
            if (motionBlock.T4 == 0.0)
                AssignTimes(motionBlock, T1, T2, 0.0, T5, T6);
            else
                ExtendOrAssign(motionBlock, T1, T2, 0.0, T5, T6, AccelRamp, DecelRamp);
        }

        /// <summary>
        /// Overwrites all five block times without any comparison.
        /// </summary>
        private static void AssignTimes(TrajectoryMotionBlock motionBlock,
          double T1,
          double T2,
          double T4,
          double T5,
          double T6)
        {
            motionBlock.T1 = T1;
            motionBlock.T2 = T2;
            motionBlock.T4 = T4;
            motionBlock.T5 = T5;
            motionBlock.T6 = T6;
        }

        /// <summary>
        /// Constant phases are weighted by half, as in rampDistance, so the result equals distance
        /// over peak speed. For T1 0.2, T2 0.3, T4 0.8, T5 0.2 and T6 0.3 it is 0.3+1.2 = 1.5,
        /// which matches 3/2.
        /// </summary>
        private static double TotalTime(double T1, double T2, double T4, double T5, double T6)
        {
            return 0.5 * (T2 + T6) + (T1 + T4 + T5);
        }

        /// <summary>
        /// Used when the axis cruises at least as long but accelerates for less. Nothing changes
        /// unless its total is longer, and then StretchTimes merges the two sets.
        /// </summary>
        private static void ExtendIfLonger(TrajectoryMotionBlock motionBlock,
          double T1,
          double T2,
          double T4,
          double T5,
          double T6,
          double AccelRamp,
          double DecelRamp)
        {
            var newTotal = TotalTime(T1, T2, T4, T5, T6);
            var currentTotal = TotalTime(motionBlock.T1, motionBlock.T2, motionBlock.T4, motionBlock.T5, motionBlock.T6);
            if (newTotal <= currentTotal)
                return;
            StretchTimes(motionBlock, T1, T2, T5, T6, AccelRamp, DecelRamp, newTotal, currentTotal);
        }

        /// <summary>
        /// Used when the axis accelerates longer but cruises for less. If the block's total is not
        /// longer, the axis' times replace it; otherwise StretchTimes merges them under the block's
        /// total.
        /// </summary>
        private static void ExtendOrAssign(TrajectoryMotionBlock motionBlock,
          double T1,
          double T2,
          double T4,
          double T5,
          double T6,
          double AccelRamp,
          double DecelRamp)
        {
            var currentTotal = TotalTime(motionBlock.T1, motionBlock.T2, motionBlock.T4, motionBlock.T5, motionBlock.T6);
            var newTotal = TotalTime(T1, T2, T4, T5, T6);
            if (currentTotal <= newTotal)
            {
                AssignTimes(motionBlock, T1, T2, T4, T5, T6);
                return;
            }
            StretchTimes(motionBlock, T1, T2, T5, T6, AccelRamp, DecelRamp, newTotal, currentTotal);
        }

        private static void StretchTimes(TrajectoryMotionBlock motionBlock,
          double T1,
          double T2,
          double T5,
          double T6,
          double AccelRamp,
          double DecelRamp,
          double newTotal,
          double currentTotal)
        {
            // total is the longer of the two totals. Acceleration and deceleration each take the
            // larger time-times-total product, divided back by total. Example: new acceleration
            // 0.5 with total 2 and current 0.4 with total 3 give total 3 and acceleration max(1.0,
            // 1.2)/3 = 0.4. With AccelRamp 0.2 that splits into T1 0.2 and T2 0.2.
            var total = newTotal;
            if (total < currentTotal)
                total = currentTotal;
            var accelArea = (T1 + T2) * newTotal;
            var currentAccelArea = (motionBlock.T1 + motionBlock.T2) * currentTotal;
            if (accelArea < currentAccelArea)
                accelArea = currentAccelArea;
            var decelArea = (T5 + T6) * newTotal;
            var currentDecelArea = (motionBlock.T5 + motionBlock.T6) * currentTotal;
            if (decelArea < currentDecelArea)
                decelArea = currentDecelArea;
            var accelTime = accelArea / total;
            var decelTime = decelArea / total;
            motionBlock.T1 = dMIN(accelTime, AccelRamp);
            motionBlock.T2 = dMAX(accelTime - AccelRamp, 0.0);
            motionBlock.T5 = dMIN(decelTime, DecelRamp);
            motionBlock.T6 = dMAX(decelTime - DecelRamp, 0.0);
            // T4 takes what remains, so TotalTime of the block equals total.
            motionBlock.T4 = total - 0.5 * (motionBlock.T2 + motionBlock.T6) - (motionBlock.T1 + motionBlock.T5);
        }

        private static double cbrt(double value)
        {
            // Math.Pow returns NaN for a negative base, so the sign is applied separately.
            return value < 0.0 ? -Math.Pow(-value, 1.0 / 3.0) : Math.Pow(value, 1.0 / 3.0);
        }

        /// <summary>
        /// A NaN in A makes the comparison false, so B is returned; dMIN behaves the same way.
        /// </summary>
        private static double dMAX(double A, double B)
        {
            if (A >= B)
                return A;
            return B;
        }

        private static double dMIN(double A, double B)
        {
            if (A <= B)
                return A;
            return B;
        }

        /// <summary>
        /// Short-move limits: AcDcT5 is secondRamp scaled by phaseRatio, and the rest build on it
        /// and firstRamp.
        /// </summary>
        private struct shortmve
        {
            public bool Valid;
            public double AcDcT5;
            public double SQRT1AD15;
            public double T1AD15;
            public double P1P2Trns;
            public double P2P4Trns;
        }

        /// <summary>
        /// Cubic-case factors, filled the first time an axis uses the cubic case.
        /// </summary>
        private struct cubic
        {
            public bool Valid;
            public double CubeFact;
            public double Cnvt1t5;
        }

        /// <summary>
        /// Quartic-case coefficients; NotDegn chooses between the general and the degenerate
        /// formulas.
        /// </summary>
        private struct quartic
        {
            public bool Valid;
            public double iAcDcT5;
            public double AcDcT5T1;
            public bool NotDegn;
            public double Ek1;
            public double Ek2;
            public double T1Max3;
            public double T1Max3c;
            public double bpk1;
            public double a3b3k1;
            public double a3b3k2;
        }

        /// <summary>
        /// Quadratic-case terms: DcAD is otherRate over Accel+Decel, DCADT15 is half of DcAD times
        /// the summed ramps, and DCADT15S is its square.
        /// </summary>
        private struct quadratic
        {
            public bool Valid;
            public double DcAD;
            public double DCADT15;
            public double DCADT15S;
        }
    }
}
