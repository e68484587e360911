/*
 * Shows a modal error dialog for an exception, together with a report that bundles the exception
 * with the application ID, the assembly version, the OS version and the .NET runtime version. The
 * reasoner flag picks the wording: either a reasoner failure after which the editor keeps working,
 * or a general failure after which it must close.
 */
using System;

namespace FluentEditor2015
{
	internal static class ErrorReporting 
	{
        /// <summary>
        /// Serializes reports, so concurrent callers show their dialogs one at a time.
        /// </summary>
        private static System.Object lockObject = new System.Object();
		public static void ReportException(System.Exception exc, bool reasoner = false)
		{
            lock (lockObject)
            {
                string appVersionNumber = "No version number is available";
                appVersionNumber = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();


                ErrorReportingService.ExceptionReport report = new ErrorReportingService.ExceptionReport();
                report.ApplicationID = App.ApplicationGlobalID;
                // Environment details are appended to the message text rather than stored in
                // separate fields.
                report.Message = exc.Message + String.Format (" --- OSVersion: {0}", Environment.OSVersion.ToString()) + " --- FluenEditor Version: " + appVersionNumber
                    + " --- .NET Framework Version: " + Environment.Version.ToString() + ".";
                report.Source = exc.Source;
                report.StackTrace = exc.StackTrace;

                // Only the first level of inner exception is recorded.
                if (exc.InnerException != null)
                {
                    report.InnerMessage = exc.InnerException.Message;
                    report.InnerSource = exc.InnerException.Source;
                    report.InnerStackTrace = exc.InnerException.StackTrace;
                }

                ErrorReportingForm errFrm = null;
                if(reasoner)
                     errFrm = new ErrorReportingForm("Reasoner has ecountered a problem and cannot perform reasoning. We are sorry for the inconvenience. (" + exc.Message + ")", "Fluent Editor will continue working.");
                else 
                    errFrm = new ErrorReportingForm("Fluent Editor has ecountered a problem and needs to close We are sorry for the inconvinience.", "If you were in the middle of something, the information you were working on may be recovered via auto recovery.");

                errFrm.Report = report;
                errFrm.ShowDialog();
            }
        }
	}
}
