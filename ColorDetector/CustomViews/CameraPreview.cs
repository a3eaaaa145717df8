/*
 * A Xamarin.Forms view that carries camera settings and callbacks. The camera choice is a bindable
 * property that defaults to Rear. The three commands are plain properties, and PictureTaken raises
 * PictureFinished with the picture's bytes.
 */
using System;
using Xamarin.Forms;

namespace ColorDetector.CustomViews
{
    public class CameraPreview : View
    {
        /// <summary>
        /// Being bindable, Camera can be set from bindings and raises change notification, unlike
        /// the command properties.
        /// </summary>
        public static readonly BindableProperty CameraProperty = BindableProperty.Create("Camera", typeof(CameraOptions), typeof(CameraPreview), CameraOptions.Rear);

        public CameraOptions Camera
        {
            get { return (CameraOptions)GetValue(CameraProperty); }
            set { SetValue(CameraProperty, value); }
        }

        Command cameraClick;

        public Command CameraClick
        {
            get { return cameraClick; }
            set { cameraClick = value; }
        }

        Command cameraRun;
        public Command CameraRun
        {
            get { return cameraRun; }
            set { cameraRun = value; }
        }

        Command cameraStop;
        public Command CameraStop
        {
            get { return cameraStop; }
            set { cameraStop = value; }
        }

        public event EventHandler<byte[]> PictureFinished;

        /// <summary>
        /// Raises PictureFinished with this view as sender; with no subscribers, nothing happens.
        /// </summary>
        public void PictureTaken(byte[] buffer)
        {
            PictureFinished?.Invoke(this, buffer);
        }
    }
}
