/*
 * Exception type that adds only a message-only constructor to Exception.
 */
using System;

namespace Lordario.Dispaching
{
    public class ProcessorNotFoundException : Exception
    {
        public ProcessorNotFoundException(string message)
            : base(message)
        {

        }
    }
}
