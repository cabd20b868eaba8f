/*
 * Computes constant-acceleration times for a motion block: T2 for acceleration, T4 for cruise and,
 * once every axis is done, T6 for deceleration. Profile terms are cached once in a sqrwve value.
 * Each axis' times come from its maximum speed and acceleration, and the block keeps the combined
 * result across axes.
 */
using System;

namespace Ralvenia.Common.Communication.Controllers.Trajectory
{
    internal static class SquareWaveUtils
    {
        public static void CalculateSquareWaveTimes(TrajectoryParameters parameters,
          TrajectoryMotionBlock motionBlock,
          int startIndex,
          int numberOfDOF)
        {
            // Speed2 overrides Speed whenever it is non-zero. ratio first holds Accel/Decel and
            // then Accel/Decel + 1, which is the value SpS_Ac_AcDc multiplies by.
            var speed = motionBlock.ActualProfile.Speed2 == 0 ? motionBlock.ActualProfile.Speed : motionBlock.ActualProfile.Speed2;
            var accel = motionBlock.ActualProfile.Accel;
            var decel = motionBlock.ActualProfile.Decel;
            var wave = default(sqrwve);
            wave.Speed = speed;
            wave.Accel = accel;
            wave.Decel = decel;
            wave.iSpeed = 1.0 / speed;
            double ratio;
            wave.AcDc = ratio = accel / decel;
            wave.AcDc_1 = ratio = ratio + 1.0;
            wave.iAcDc_1 = 1.0 / ratio;
            wave.i2AcDc_1 = 2.0 * wave.iAcDc_1;
            var invAccel = 1.0 / accel;
            wave.i2AcDc_1_Ac = wave.i2AcDc_1 * invAccel;
            wave.SpAc = speed * invAccel;
            wave.SpS_Ac_AcDc = speed * wave.SpAc * ratio;
            double T2;
            double T4;
            var isJoint = parameters.MotionType == TrajectoryMotionType.JointInterpolated;
            var planDifferences = isJoint ? motionBlock.PlanJointDifference : motionBlock.PlanCartesianDifference;
            for (int axis = startIndex, index = 0; axis < startIndex + numberOfDOF; axis++, index++)
            {
                double accelMax;
                if (isJoint)
                    accelMax = parameters.Descriptor.JointMaxAccelerations[axis];
                else
                    accelMax = parameters.Descriptor.CartesianMaxAccelerations[axis];
                if (accelMax == 0.0)
                    continue;

                double speedMax;
                if (isJoint)
                    speedMax = parameters.Descriptor.JointMaxSpeeds[axis];
                else
                    speedMax = parameters.Descriptor.CartesianMaxSpeeds[axis];
                var invAccelMax = accelMax != 0.0 ? 1.0 / accelMax : 1000000.0;
                var invSpeedMax = 1.0 / speedMax;
                // fullRampDistance is the distance spent accelerating and decelerating at scaled
                // peak speed. Example: speed, accel and decel of 1 with speedMax 2 and accelMax 4
                // give rampTime 0.5, rampDistance 0.5 and fullRampDistance 1. Distance 3 then
                // yields T2 0.5 and T4 1, while distance 0.25 never reaches peak speed and yields
                // T2 0.25 with no cruise.
                var rampTime = speedMax * invAccelMax;
                var rampDistance = 0.5 * speedMax * rampTime;
                var fullRampDistance = wave.SpS_Ac_AcDc * rampDistance;
                var changeInSpeed = Math.Abs(planDifferences[index]);
                if (changeInSpeed >= fullRampDistance)
                {
                    T2 = wave.SpAc * rampTime;
                    T4 = (changeInSpeed - fullRampDistance) * wave.iSpeed * invSpeedMax;
                }
                else
                {
                    T2 = Math.Sqrt(changeInSpeed * wave.i2AcDc_1_Ac * invAccelMax);
                    T4 = 0.0;
                }
                double temp;
                // If both times are longer, the axis replaces them. Otherwise the swap leaves the
                // pair with the longer T2 in the block and the pair with the longer T4 in the
                // locals. An axis longer in neither is skipped.
                if (T2 > motionBlock.T2)
                {
                    if (T4 > motionBlock.T4)
                    {
                        motionBlock.T2 = T2;
                        motionBlock.T4 = T4;
                        continue;
                    }
                    temp = T2;
                    T2 = motionBlock.T2;
                    motionBlock.T2 = temp;
                    temp = T4;
                    T4 = motionBlock.T4;
                    motionBlock.T4 = temp;
                }
                else
                {
                    if (T4 <= motionBlock.T4)
                        continue;
                }
                // temp is the block's T2*(AcDc+1)+T4 minus the axis' value of the same sum. When
                // it is non-negative, cruise is cut by it, and if still longer, T2 becomes the
                // positive root of x² + 2*temp*x - T2*(T2 + T4*i2AcDc_1) = 0. Otherwise T2 is
                // rescaled and T4 follows, falling back to the axis' pair when the rescaled T2 is
                // not longer.
                temp = motionBlock.T4 - T4 + (motionBlock.T2 - T2) * wave.AcDc_1;
                if (temp >= 0.0)
                {
                    T4 -= temp;
                    if (T4 > motionBlock.T4)
                    {
                        temp = T4 * wave.iAcDc_1;
                        motionBlock.T2 = -temp + Math.Sqrt(temp * temp + motionBlock.T2 * (motionBlock.T2 + motionBlock.T4 * wave.i2AcDc_1));
                        motionBlock.T4 = T4;
                    }
                }
                else
                {
                    motionBlock.T2 = motionBlock.T2 * (motionBlock.T2 * wave.AcDc_1 + 2.0 * motionBlock.T4) / (T2 * wave.AcDc_1 + 2.0 * T4);
                    if (motionBlock.T2 > T2)
                        motionBlock.T4 = T4 - 0.5 * (motionBlock.T2 - T2) * wave.AcDc_1;
                    else
                    {
                        motionBlock.T4 = T4;
                        motionBlock.T2 = T2;
                    }
                }
            }
            // Deceleration time is set once, after all axes, as T2 times Accel/Decel.
            motionBlock.T6 = motionBlock.T2 * wave.AcDc;
        }

        private struct sqrwve
        {
            public double Speed;
            public double Accel;
            public double Decel;
            public double iSpeed;
            public double AcDc;
            public double AcDc_1;
            public double iAcDc_1;
            public double i2AcDc_1;
            public double i2AcDc_1_Ac;
            public double SpAc;
            public double SpS_Ac_AcDc;
        }
    }
}
