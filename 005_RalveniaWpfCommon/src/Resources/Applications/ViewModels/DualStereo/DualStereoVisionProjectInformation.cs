/*
 * Caches, per vision project, which acquisition tool, fiducial tool and process belong to each
 * camera, alongside the project's name and the name it was created from. Entries are appended
 * through AddCameraDetails and read back either by camera object or by camera number. The
 * number-based getters find the camera first and then reuse the object lookup. Lookups never throw
 * for unknown cameras: the object lookup yields nulls and the number lookups yield an empty
 * string.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo
{
    // Used to hold a list of specific vision project settings essentially caching the required 
    // results of the project.
    // Note I don't try and cache a cameras calibration as this is dependent on either the lens
    // or the distance parameter.

    internal class DualStereoVisionProjectInformation
    {
        #region Private data

        /// <summary>
        /// Parallel lists: position i in each of the four belongs to the same camera, which holds
        /// because AddCameraDetails is the only writer and appends to all of them together.
        /// </summary>
        private readonly List<RemoteCamera> cameras;
        private readonly List<string> acquisitionTools;
        private readonly List<string> fiducialTools;
        private readonly List<string> processes;

        #endregion

        #region Properties

        public string ProjectName { get; private set; }

        public string OriginalProjectName { get; private set; }

        #endregion

        public DualStereoVisionProjectInformation(string originalProjectName, string projectName)
        {
            OriginalProjectName = originalProjectName;
            ProjectName = projectName;

            cameras = new List<RemoteCamera>();
            acquisitionTools = new List<string>();
            fiducialTools = new List<string>();
            processes = new List<string>();
        }

        public void AddCameraDetails(RemoteCamera camera, string acquisitionTool, string fiducialTool, string process)
        {
            cameras.Add(camera);
            acquisitionTools.Add(acquisitionTool);
            fiducialTools.Add(fiducialTool);
            processes.Add(process);
        }

        /// <summary>
        /// The outputs start as null, so an unknown camera leaves them null. IndexOf compares with
        /// the camera's Equals and stops at the first match, so if the same camera is added twice,
        /// only the first set of tools is returned.
        /// </summary>
        public void GetCameraDetails(RemoteCamera camera, out string acquisitionTool, out string fiducialTool, out string process)
        {
            acquisitionTool = null;
            fiducialTool = null;
            process = null;

            int index = cameras.IndexOf(camera);
            if (index >= 0)
            {
                acquisitionTool = acquisitionTools[index];
                fiducialTool = fiducialTools[index];
                process = processes[index];
            }
        }

        /// <summary>
        /// Returns null when no camera has that number; if two share it, the one added earlier
        /// wins.
        /// </summary>
        public RemoteCamera GetCamera(int cameraNumber)
        {
            return cameras.FirstOrDefault(c => c.CameraNumber == cameraNumber);
        }

        /// <summary>
        /// Empty rather than null is returned both for an unknown number and for a null stored
        /// tool; for example, with cameras 1 and 2 added, a request for 3 gives an empty string.
        /// </summary>
        public string GetAcquisitionTool(int cameraNumber)
        {
            RemoteCamera camera = cameras.FirstOrDefault(c => c.CameraNumber == cameraNumber);
            if (camera == null)
            {
                return string.Empty;
            }

            GetCameraDetails(camera, out string acquisitionTool, out string fiducialTool, out string process);
            return acquisitionTool ?? string.Empty;
        }

        public string GetFiducialTool(int cameraNumber)
        {
            RemoteCamera camera = cameras.FirstOrDefault(c => c.CameraNumber == cameraNumber);
            if (camera == null)
            {
                return string.Empty;
            }

            GetCameraDetails(camera, out string acquisitionTool, out string fiducialTool, out string process);
            return fiducialTool ?? string.Empty;
        }

        public string GetProcess(int cameraNumber)
        {
            RemoteCamera camera = cameras.FirstOrDefault(c => c.CameraNumber == cameraNumber);
            if (camera == null)
            {
                return string.Empty;
            }

            GetCameraDetails(camera, out string acquisitionTool, out string fiducialTool, out string process);
            return process ?? string.Empty;
        }
    }
}
