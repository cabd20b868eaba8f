using System;
using System.Linq;
using System.Threading;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Controllers;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.ArmOrFixed
{
  /// <summary>
  /// Auto command for running an arm or fixed camera style
  /// robot to camera calibration.
  /// </summary>
  internal class ArmOrFixedCalibrationAutoCommand : CalibrationAutoCommandBase
  {
    #region Constants

    /// <summary>
    /// The command wait time (60 seconds)
    /// </summary>
    private const int CommandWaitTime = 60 * 1000;

    #endregion

    #region Private Members

    /// <summary>
    /// The vision engine client proxy
    /// </summary>
    private readonly IVisionEngineClientService communicationService;

    /// <summary>
    /// The robot vision calibration service proxy
    /// </summary>
    private readonly IRobotVisionCalibrationService robotCommService;

    /// <summary>
    /// The arm or fixed calibration settings
    /// </summary>
    private readonly ArmOrFixedCalibrationSettings settings;

    /// <summary>
    /// The robot to camera calibration data
    /// </summary>
    private readonly RobotToCameraCalibrationData calibrationData;

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ArmOrFixedCalibrationAutoCommand"/> class.
    /// </summary>
    /// <param name="logService">The log service.</param>
    /// <param name="languageService">The language service.</param>
    /// <param name="notificationService">The notification service</param>
    /// <param name="communicationService">The communication service</param>
    /// <param name="robotCommService">The robot comm service.</param>
    /// <param name="settings">The calibration settings.</param>
    /// <param name="calibrationData">The calibration data.</param>
    public ArmOrFixedCalibrationAutoCommand(ILogService logService, ILanguageService languageService,
      INotificationService notificationService, IVisionEngineClientService communicationService,
      IRobotVisionCalibrationService robotCommService,
      ArmOrFixedCalibrationSettings settings, RobotToCameraCalibrationData calibrationData) :
      base(logService, languageService, notificationService, communicationService, robotCommService)
    {
      this.communicationService = communicationService;
      this.robotCommService = robotCommService;
      this.settings = settings;
      this.calibrationData = calibrationData;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Lock the arm
    /// </summary>
    private void LockJoints()
    {
      // Lock arm
      robotCommService.LockJoints();
      // Each robot call returns before the motion finishes, so every helper waits for IsRunning to
      // clear (up to 60 s) before the next step is issued.
      WaitCondition(() => { return !robotCommService.IsRunning; }, CommandWaitTime);
    }

    /// <summary>
    /// Depart from the specified location
    /// </summary>
    /// <param name="location">The location to depart from</param>
    private void DepartLoc(GplLocation location)
    {
      // A copy of the location is raised, so the caller's location keeps its Z and clearance.
      GplLocation departLocation = new GplLocation(location);
      departLocation.Z += settings.ApproachHeight;
      // Clearance is zeroed so the move goes straight up by ApproachHeight; with the default of 50
      // the depart point sits 50 above the given Z.
      departLocation.ZClearance = 0;
      robotCommService.MoveLocation(departLocation);
      WaitCondition(() => { return !robotCommService.IsRunning; }, CommandWaitTime);
    }

    /// <summary>
    /// Move to the specified location
    /// </summary>
    /// <param name="location">The location to move to</param>
    private void MoveLoc(GplLocation location)
    {
      robotCommService.MoveLocation(location);
      WaitCondition(() => { return !robotCommService.IsRunning; }, CommandWaitTime);
    }

    /// <summary>
    /// Set a signal to on or off
    /// </summary>
    /// <param name="signalNumber">The signal number</param>
    /// <param name="on">The on/off state</param>
    /// <param name="delay">The delay after operation</param>
    private void Signal(int signalNumber, bool on, int delay)
    {
      robotCommService.Signal(signalNumber, on);
      WaitCondition(() => { return !robotCommService.IsRunning; }, CommandWaitTime);
      // A zero or negative delay skips the sleep entirely.
      if (delay > 0)
      {
        Thread.Sleep(delay);
      }
    }

    /// <summary>
    /// Move an axis to the desired position
    /// </summary>
    /// <param name="position">The axis position</param>
    /// <param name="delay">The delay</param>
    private void MoveAxis(double position, int delay)
    {
      // Axis 5 of the configured robot drives the servo gripper; the delay lets the jaws settle
      // before the next move.
      robotCommService.MoveAxis(settings.RobotNumber, 5, position);
      WaitCondition(() => { return !robotCommService.IsRunning; }, CommandWaitTime);
      if (delay > 0)
      {
        Thread.Sleep(delay);
      }
    }

    /// <summary>
    /// Pick or release the target
    /// </summary>
    /// <param name="acquire">True to acquire the target, false to release</param>
    private void GripperOperation(bool acquire)
    {
      // Gripper modes other than DigitalIO and ServoGripper, such as the default Pointer, fall
      // through and do nothing, so no pick or release happens.
      switch (settings.GripperMode)
      {
        case ArmOrFixedCalibrationGripperMode.DigitalIO:
          Signal(settings.VacuumSignalNumber, acquire, settings.VacuumDelay);
          break;

        case ArmOrFixedCalibrationGripperMode.ServoGripper:
          // Acquire closes the servo (default 110) and release opens it (default 135).
          double position = acquire ? settings.ServoClosePosition : settings.ServoOpenPosition;
          MoveAxis(position, settings.ServoDelay);
          break;
      }
    }

    /// <summary>
    /// Move to the picture position defined by the settings
    /// </summary>
    private void MovePicture()
    {
      robotCommService.MovePicturePosition(settings.Camera.CameraNumber);
      WaitCondition(() => { return !robotCommService.IsRunning; }, CommandWaitTime);
    }

    /// <summary>
    /// Take a picture
    /// </summary>
    private void TakePicture()
    {
      communicationService.AcquireImage(settings.Camera.CameraNumber);
      WaitCondition(() => { return !communicationService.IsRunning; }, CommandWaitTime);
    }

    /// <summary>
    /// Find the target
    /// </summary>
    private GplLocation FindTarget()
    {
      VisionToolInstance tool = settings.VisionTool;
      VisionProcess process = settings.VisionProcess;
      // The counter is read before the process runs, so the later wait only ends once a new result
      // set has arrived and not on stale results.
      long resultCounter = tool.ResultsCounter;
      communicationService.RunVisionProcess(process.ProcessName);
      WaitCondition(() => { return !communicationService.IsRunning; }, CommandWaitTime);
      WaitCondition(() => { return tool.ResultsCounter != resultCounter; }, CommandWaitTime);
      // Exactly one result is required; zero or several matches throw and stop the calibration.
      if (tool.Results.Length != 1)
      {
        throw new InvalidOperationException(Translate("PV_RobotVisionCalibration_VisionTargetNotFound"));
      }
      var result = tool.Results.First();
      var location = new GplLocation()
      {
        X = result.XPosition,
        Y = result.YPosition,
        Roll = result.ThetaPosition,
        Width = settings.TargetSize,
        Height = settings.TargetSize,
        TargetRadius = settings.TargetSize / 2
      };
      return location;
    }
    #endregion

    #region CalibrationAutoCommandBase overrides

    /// <summary>
    /// Do the calibration
    /// </summary>
    protected override void DoCalibration()
    {
      // Reset the calibration data
      calibrationData.Reset();

      // Setup data
      ProgressLevel = 5;
      // The pick position is used by reference as the base for every move; the travel points are
      // copies, so only their own X or Y changes.
      GplLocation departLocation = settings.PickPosition;

      // Lock the joints and ensure the gripper is open
      LockJoints();
      // The gripper is opened first so the target is free when the camera first sees it at the
      // pick position.
      GripperOperation(false);
      if (AbortCalibration)
      {
        return;
      }

      // Begin
      PostMessage(Translate("PV_RobotVisionCalibration_Starting"), true);
      string message = string.Format(
        Translate("PV_RobotVisionCalibration_RobotStartingPoint"),
        departLocation.X, departLocation.Y);
      PostMessage(message, false);

      // Set up an array for testing the travel points
      GplLocation[] travelLoc = new GplLocation[4];
      for (int index = 0; index < travelLoc.Length; index++)
      {
        travelLoc[index] = new GplLocation(departLocation);
        // Clearance is zeroed on each travel point so the robot does not route through its
        // clearance height.
        travelLoc[index].ZClearance = 0;    // So we don't collide with other hardware
      }

      // Get a vision picture
      MovePicture();
      if (AbortCalibration)
      {
        return;
      }

      // Unextend the hardware if designed to function that way
      if (settings.GripperMode == ArmOrFixedCalibrationGripperMode.DigitalIO &&
        settings.ExtendSignalNumber != 0)
      {
        Signal(settings.ExtendSignalNumber, false, settings.ExtendDelay);
        if (AbortCalibration)
        {
          return;
        }
      }

      // Take a picture
      TakePicture();
      if (AbortCalibration)
      {
        return;
      }

      // Determine position of vision target
      GplLocation temp = FindTarget();
      if (AbortCalibration)
      {
        return;
      }

      // Calculate the four travel locations
      // Points in front, behind, left and right of the center of the target
      double diameter = settings.TargetSize;
      // With size d the offset is d/2 - 1.5·(d/2) = -d/4, e.g. d = 20 gives X - 5; the four points
      // are therefore d/4 from the pick position in -X, +X, -Y and +Y.
      travelLoc[0].X = departLocation.X + (diameter / 2) - temp.TargetRadius * 1.5;
      travelLoc[1].X = departLocation.X - (diameter / 2) + temp.TargetRadius * 1.5;
      travelLoc[2].Y = departLocation.Y + (diameter / 2) - temp.TargetRadius * 1.5;
      travelLoc[3].Y = departLocation.Y - (diameter / 2) + temp.TargetRadius * 1.5;

      // Re-extend the hardware if designed to work that way
      if (settings.GripperMode == ArmOrFixedCalibrationGripperMode.DigitalIO &&
        settings.ExtendSignalNumber != 0)
      {
        // The depart comes before extending so the hardware extends clear of the target.
        DepartLoc(departLocation);
        if (AbortCalibration)
        {
          return;
        }

        // Extend
        Signal(settings.ExtendSignalNumber, true, settings.ExtendDelay);
        if (AbortCalibration)
        {
          return;
        }
      }

      // Depart from the target
      DepartLoc(departLocation);
      if (AbortCalibration)
      {
        return;
      }

      // Move the robot to the location
      MoveLoc(departLocation);
      if (AbortCalibration)
      {
        return;
      }

      // Pick the target
      GripperOperation(true);
      if (AbortCalibration)
      {
        return;
      }

      // Depart from the target
      DepartLoc(departLocation);
      if (AbortCalibration)
      {
        return;
      }

      // Move through the 4 sample points
      for (int index = 0; index < travelLoc.Length; index++)
      {
        // Update the progress
        ProgressLevel += 20;

        // Abort if required
        if (AbortCalibration)
        {
          return;
        }
        PostMessage(
          string.Format(Translate("PV_RobotVisionCalibration_MovingRobotToPosition"), index + 1), false);

        // Post out the position
        message = string.Format(Translate("PV_RobotVisionCalibration_RobotSamplePoint"),
          travelLoc[index].X, travelLoc[index].Y);
        PostMessage(message, false);

        // Get the average of snapping points
        GplVector visionLocation;
        // This places the target at the travel point and returns with it picked again, so the
        // gripper holds the target on every loop pass.
        CalculateCenter(travelLoc[index], out visionLocation);
        if (AbortCalibration)
        {
          return;
        }

        // Store the vision location and calibration data
        calibrationData.SetVisionLocation(index, visionLocation.X, visionLocation.Y, 0);
        PostMessage(Translate("PV_RobotVisionCalibration_VisionAverageX") + " " +
          visionLocation.X.ToString("###0.00") + " ", false);
        PostMessage(Translate("PV_RobotVisionCalibration_VisionAverageY") + " " +
          visionLocation.Y.ToString("###0.00") + " ", false);

        // Calculate the target robot location; handle uplook cameras
        var robot = new GplTransform(travelLoc[index]);
        // For an up-looking camera the robot point is mapped through the inverted picture position
        // before storing.
        if (settings.CalibrationType == PvCalibrationTypes.CameraUpward)
        {
          //Calcs for uplook.
          robot = -settings.PicturePosition * robot;
        }

        // Store the robot location
        calibrationData.SetRobotLocation(index, robot.X, robot.Y, robot.Z);
      }

      // Go back to depart position
      DepartLoc(departLocation);
      if (AbortCalibration)
      {
        return;
      }

      // Return the part
      MoveLoc(departLocation);
      if (AbortCalibration)
      {
        return;
      }

      // Drop the part
      GripperOperation(false);
      if (AbortCalibration)
      {
        return;
      }

      // Depart from the target
      DepartLoc(departLocation);
      if (AbortCalibration)
      {
        return;
      }

      // Move to the picture position
      MovePicture();
      if (AbortCalibration)
      {
        return;
      }

      // Completed
      ProgressLevel = 100;
    }

    /// <summary>
    /// Calculate a center location for the target
    /// </summary>
    /// <param name="location">The location to use at center</param>
    /// <param name="center">The center location</param>
    private void CalculateCenter(GplLocation location, out GplVector center)
    {
      // Center stays null if the method returns on abort; callers check AbortCalibration before
      // using it.
      center = null;

      // Target angles
      double[] angles = new double[] { 0, -45, 45 };
      GplLocation[] foundPositionsAtAngle = new GplLocation[angles.Length];

      // Without AllowRotation only the 0 degree sample is taken and used directly as the center.
      int numToCheck = settings.AllowRotation ? angles.Length : 1;
      for (int numberCheck = 0; numberCheck < numToCheck; numberCheck++)
      {
        var targetPos = new GplLocation(location);
        targetPos.Yaw += angles[numberCheck];

        // Depart the target
        DepartLoc(targetPos);
        if (AbortCalibration)
        {
          return;
        }

        // Move to the target location
        MoveLoc(targetPos);
        if (AbortCalibration)
        {
          return;
        }

        // Release the target
        GripperOperation(false);
        if (AbortCalibration)
        {
          return;
        }

        // Move to the depart location
        DepartLoc(targetPos);
        if (AbortCalibration)
        {
          return;
        }

        // Move to the picture location
        MovePicture();
        if (AbortCalibration)
        {
          return;
        }

        // Take the picture
        TakePicture();
        if (AbortCalibration)
        {
          return;
        }

        // Get the target position
        foundPositionsAtAngle[numberCheck] = FindTarget();
        if (AbortCalibration)
        {
          return;
        }

        // Post the target position
        string value = string.Format(Translate("PV_RobotVisionCalibration_VisionSamplePoint"),
          foundPositionsAtAngle[numberCheck].X, foundPositionsAtAngle[numberCheck].Y,
          targetPos.Yaw);
        PostMessage(value, false);

        // Move to the depart location
        DepartLoc(targetPos);
        if (AbortCalibration)
        {
          return;
        }

        // Move to the target location
        MoveLoc(targetPos);
        if (AbortCalibration)
        {
          return;
        }

        // Pick the target
        GripperOperation(true);
        if (AbortCalibration)
        {
          return;
        }

        // Move to the depart position
        DepartLoc(targetPos);
        if (AbortCalibration)
        {
          return;
        }
      }

      // Calculate the average
      // the center of the positions or the center of three points.
      if (numToCheck == 1)
      {
        // In the single sample case Z comes from the vision result, which FindTarget never sets.
        center = new GplVector(foundPositionsAtAngle[0].X, foundPositionsAtAngle[0].Y,
          foundPositionsAtAngle[0].Z);
      }
      else
      {
        // Calculate the middle point of the three sample points
        GplVector left = new GplVector(foundPositionsAtAngle[0].X, foundPositionsAtAngle[0].Y, 0);
        GplVector right = new GplVector(foundPositionsAtAngle[1].X, foundPositionsAtAngle[1].Y, 0);
        GplVector top = new GplVector(foundPositionsAtAngle[2].X, foundPositionsAtAngle[2].Y, 0);
        // The three rotated sightings all lie on a circle about the rotation center, so the
        // circumcenter of the three points gives that center.
        center = CalculateCenterFromPoints(left, right, top);
      }
    }

    /// <summary>
    /// Calculate center from points
    /// </summary>
    /// <param name="point1">The point 1</param>
    /// <param name="point2">The point 2</param>
    /// <param name="point3">The point 3</param>
    /// <returns>The center point</returns>
    private GplVector CalculateCenterFromPoints(GplVector point1, GplVector point2, GplVector point3)
    {
      // Get the points of the line segments' midpoints.
      double mid1X = (point2.X + point1.X) / 2;
      double mid1Y = (point2.Y + point1.Y) / 2;
      double mid2X = (point3.X + point2.X) / 2;
      double mid2Y = (point3.Y + point2.Y) / 2;

      // Get the slopes of the line segments.
      double m1X = (point2.X - point1.X);
      // Swapping and negating a segment direction gives its perpendicular; each bisector runs from
      // a chord midpoint along that perpendicular.
      double m1Y = -(point2.Y - point1.Y);
      double m2X = (point3.X - point2.X);
      double m2Y = -(point3.Y - point2.Y);

      // We have the equations:
      //    pt = m1 * t + mid1
      //    pt = m2 * s + mid2
      // So
      //    m1 * t + mid1 = m2 * s + mid2
      // Solve for s.

      // This is wasteful, but it lets us reuse our FindIntersection code:
      bool lines_intersect;
      GplVector intersection;
      bool segments_intersect;
      GplVector close_p1, close_p2;
      FindIntersection(
        new GplVector(mid1X, mid1Y, 0),
        new GplVector(mid1X + m1Y, mid1Y + m1X, 0),
        new GplVector(mid2X, mid2Y, 0),
        new GplVector(mid2X + m2Y, mid2Y + m2X, 0),
        out lines_intersect, out segments_intersect, out intersection, out close_p1, out close_p2);

      // If the lines don't intersect, return the point itself
      if (!lines_intersect)
      {
        // Collinear or coincident points have no circumcenter, so the first point is returned
        // instead.
        return point1;
      }

      // Return the point
      return intersection;
    }

    /// <summary>
    /// Find the intersection between two four point lines
    /// </summary>
    /// <param name="p1">Start point line 1</param>
    /// <param name="p2">End point line 1</param>
    /// <param name="p3">Start point line 2</param>
    /// <param name="p4">End point line 2</param>
    /// <param name="lines_intersect">Output whether they intersect or not</param>
    /// <param name="segments_intersect">Output whether the segments intersect or not</param>
    /// <param name="intersection">Output intersection point</param>
    /// <param name="close_p1">Output closest point on segment 1</param>
    /// <param name="close_p2">Output closest point on segment 2</param>
    private void FindIntersection(GplVector p1, GplVector p2, GplVector p3, GplVector p4,
        out bool lines_intersect, out bool segments_intersect,
        out GplVector intersection,
        out GplVector close_p1, out GplVector close_p2)
    {
      // Get the segments' parameters.
      double dx12 = p2.X - p1.X;
      double dy12 = p2.Y - p1.Y;
      double dx34 = p4.X - p3.X;
      double dy34 = p4.Y - p3.Y;

      // Solve for t1 and t2
      double denominator = dy12 * dx34 - dx12 * dy34;

      // Parallel lines make the denominator zero, so t1 becomes infinite and is caught below; 0/0
      // gives NaN, which this check does not catch.
      double t1 =
          ((p1.X - p3.X) * dy34 + (p3.Y - p1.Y) * dx34)
              / denominator;
      if (double.IsInfinity(t1))
      {
        // The lines are parallel (or close enough to it).
        lines_intersect = false;
        segments_intersect = false;
        intersection = new GplVector(double.NaN, double.NaN, 0);
        close_p1 = new GplVector(double.NaN, double.NaN, 0);
        close_p2 = new GplVector(double.NaN, double.NaN, 0);
        return;
      }
      lines_intersect = true;

      double t2 =
          ((p3.X - p1.X) * dy12 + (p1.Y - p3.Y) * dx12)
              / -denominator;

      // Find the point of intersection.
      intersection =
          new GplVector(p1.X + dx12 * t1, p1.Y + dy12 * t1, 0);

      // The segments intersect if t1 and t2 are between 0 and 1.
      segments_intersect =
          ((t1 >= 0) && (t1 <= 1) &&
           (t2 >= 0) && (t2 <= 1));

      // Find the closest points on the segments.
      if (t1 < 0)
      {
        t1 = 0;
      }
      else if (t1 > 1)
      {
        t1 = 1;
      }

      if (t2 < 0)
      {
        t2 = 0;
      }
      else if (t2 > 1)
      {
        t2 = 1;
      }

      close_p1 = new GplVector(p1.X + dx12 * t1, p1.Y + dy12 * t1, 0);
      close_p2 = new GplVector(p3.X + dx34 * t2, p3.Y + dy34 * t2, 0);
    }
    #endregion
  }
}
