/*
 * Holds the shared picture-password success event, which the injection container hands in. Dispose
 * disposes the event and sets the property to null, so later callers must null-check it.
 */
using System;
using CYDAVIK.Mastery.ChildSelection.PicturePassword.Events;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.Events
{
    public class PicturePasswordEvents : IDisposable
    {
        public PicturePasswordSuccessEvent PicturePasswordSuccessEvent { get; private set; }
        
        internal PicturePasswordEvents(PicturePasswordSuccessEvent picturePasswordSuccessEvent)
        {
            PicturePasswordSuccessEvent = picturePasswordSuccessEvent;
        }

        public void Dispose()
        {
            PicturePasswordSuccessEvent?.Dispose();
            PicturePasswordSuccessEvent = null;
        }
    }
}
