/*
 * Event data telling how a feature ended: the base class records a close type, the exception
 * subclass fixes that type to EXCEPTION and keeps the exception, and the API subclass adds an
 * error code string.
 */
using System;

namespace CYDAVIK.FeatureServices.V1.Events
{
    public enum FeatureCloseType
    {
        CANCEL,
        COMPLETE,
        EXCEPTION
    }

    public class FeatureCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Written only by the constructor, so it stays fixed once the args object exists.
        /// </summary>
        public FeatureCloseType CloseType { get; private set; }

        public FeatureCompletedEventArgs(FeatureCloseType closeType)
        {
            CloseType = closeType;
        }
    }

    public class FeatureExceptionEventArgs : FeatureCompletedEventArgs
    {
        public Exception Exception { get; private set; }

        public FeatureExceptionEventArgs(Exception exception)
            : base(FeatureCloseType.EXCEPTION)
        {
            Exception = exception;
        }
    }

    public class FeatureApiExceptionEventArgs : FeatureExceptionEventArgs
    {
        /// <summary>
        /// Unlike the other properties this one has a public setter, so it can change after
        /// construction.
        /// </summary>
        public string ApiErrorCode { get; set; }

        public FeatureApiExceptionEventArgs(string apiErrorCode, Exception exception)
            : base(exception)
        {
            ApiErrorCode = apiErrorCode;
        }
    }
}
