/*
 * Exception that ThemeService throws when asked to work without an active theme identifier.
 */
using System;

namespace CYDAVIK.ThemeService.Exceptions
{
    public sealed class ThemeServiceException : Exception
    {
        public ThemeServiceException(string message) : base(message)
        {
        }
    }
}
