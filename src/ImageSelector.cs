/*
 * Forwards image bytes to subscribers. SelectImage calls the overridable OnImageSelected, which
 * raises ImageSelected with the same array and does nothing when no handler is attached.
 */
using System;
using System.Windows.Controls;

namespace Ixnenex
{
    public class ImageSelector
    {
        public event EventHandler<ImageSelectedEventArgs> ImageSelected;

        protected virtual void OnImageSelected(byte[] imageData)
        {
            ImageSelected?.Invoke(this, new ImageSelectedEventArgs(imageData));
        }

        public void SelectImage(byte[] imageData)
        {
            OnImageSelected(imageData);
        }
    }

    public class ImageSelectedEventArgs
    {
        public byte[] ImageData { get; set; }

        public ImageSelectedEventArgs(byte[] imageData)
        {
            ImageData = imageData;
        }
    }
}
