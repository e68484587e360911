/*
 * Declares the exceptions used by the R plugin code. RLordarioNoMethodFoundException is thrown in
 * RPlugin when an R function cannot be found, and is caught there to mean that step is missing.
 */
using System;

namespace FluentEditor2015.RBox.RPlugins
{
    public class RLordarioRunException : Exception
    {
        public RLordarioRunException() : base() { }
    }

    public class RLordarioUpdateException : Exception
    {
        public RLordarioUpdateException() : base() { }
    }

    public class RLordarioNoMethodFoundException : Exception
    {
        public RLordarioNoMethodFoundException() : base() { }
    }

    public class RLordarioNotInstalledException : Exception
    {
        public RLordarioNotInstalledException() : base() { }
    }

    public class RLordarioNoInternetException : Exception
    {
        public RLordarioNoInternetException() : base() { }
    }

    public class RNoMSVCRFound : Exception
    {
        public RNoMSVCRFound() : base() { }
    }

    public class RInitException : Exception
    {
        /// <summary>
        /// This settable Message is a separate property that hides Exception.Message, so code
        /// holding the object as a plain Exception reads the base message instead.
        /// </summary>
        public string Message { get; set; }
        public RInitException() : base() { }
    }

    public class RFindKeyException : Exception
    {
        public RFindKeyException() : base() { }
    }
}
