/*
 * Saves the image of the camera used by the selected Acquire tool instance to a file chosen by the
 * user. CheckCameraImage resolves the tool to a camera through the engine's camera list and backs
 * both the enable test and OnExecute. The image bytes are decoded with System.Drawing and written
 * in a format picked from the file extension.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.Win32;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    public class SaveCameraImageCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        private readonly Func<VisionToolInstance> toolInstanceFunction;

        public bool IsConnected { get { return communicationService.IsConnected; } }
        public VisionToolInstance SelectedToolInstance { get { return toolInstanceFunction(); } }
        public bool IsCameraImageAvailable
        {
            get
            {
                RemoteCamera camera;
                // The camera found is discarded; only whether one exists matters here.
                return CheckCameraImage(out camera);
            }
        }

        public SaveCameraImageCommand(ILanguageService languageService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionToolInstance> toolInstanceFunction)
        {
            this.languageService = languageService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.toolInstanceFunction = toolInstanceFunction;
        }

        protected override bool OnCanExecute()
        {
            return IsConnected && !workSource.IsRunning && IsCameraImageAvailable;
        }

        protected override void OnExecute()
        {
            RemoteCamera camera;
            // Resolved again rather than relying on the enable test, since the selection or the
            // camera list may have changed.
            if (!CheckCameraImage(out camera))
                return;

            SaveFileDialog tempSaveFileDialog = new SaveFileDialog();
            tempSaveFileDialog.DefaultExt = ".bmp";
            // The filter text comes from the language service under this key, so the file types
            // offered depend on that resource.
            tempSaveFileDialog.Filter = languageService.GetLanguageText("PV_SaveCameraImageCommand_Filter");
            var result = tempSaveFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool; null or false means the dialog was cancelled and
            // nothing is written.
            if (result.GetValueOrDefault())
            {
                string fileName = tempSaveFileDialog.FileName;
                // CameraImage is read as encoded image bytes by Image.FromStream; both the stream
                // and the image are disposed after saving.
                using (var stream = new MemoryStream(camera.CameraImage))
                using (var image = Image.FromStream(stream))
                {
                    ImageFormat format = ImageFormat.Bmp;
                    // The extension match ignores case through ToLower; any other extension,
                    // including .jpeg and .bmp, keeps the BMP default. Example: photo.PNG becomes
                    // .png and is saved as PNG.
                    switch (Path.GetExtension(fileName).ToLower())
                    {
                        case ".jpg": format = ImageFormat.Jpeg; break;
                        case ".png": format = ImageFormat.Png; break;
                        case ".gif": format = ImageFormat.Gif; break;
                    }
                    image.Save(fileName, format);
                }
            }
        }

        private bool CheckCameraImage(out RemoteCamera camera)
        {
            camera = null;
            var toolInstance = SelectedToolInstance;
            if (toolInstance == null)
                return false;

            // Only Acquire tools are mapped to a camera; any other type means no image.
            if (toolInstance.TypeName != "Acquire")
                return false;

            int cameraNumber = toolInstance.CameraNumber;
            // CameraNumber is 1-based: number 1 maps to index 0 and must not exceed the array
            // length. Example: with 2 cameras, numbers 1 and 2 are valid, while 0 or 3 return
            // false.
            if (cameraNumber <= 0 || cameraNumber > communicationService.Cameras.Length)
                return false;

            camera = communicationService.Cameras[cameraNumber - 1];
            return true;
        }
    }
}
