/*
 * Declares the exception for an invalid flash image, using the three standard Exception
 * constructors.
 */
using System;

namespace Firmware
{
    public class InvalidFlashFileException : Exception
    {
        public InvalidFlashFileException() {}

        public InvalidFlashFileException(string message)
            : base(message) {}

        /// <summary>
        /// The wrapped cause becomes InnerException.
        /// </summary>
        public InvalidFlashFileException(string message, Exception inner)
            : base(message, inner) {}
    }
}
