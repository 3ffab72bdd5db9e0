using System;
using System.IO;

namespace ErrorHandler
{
    /// <summary>
    /// Writes the library's error messages to a log file of each application.
    /// </summary>
    public class ErrorHandlerClass
    {
        /// <summary>
        /// Appends a timestamped line with the message to &lt;vApp&gt;.log in the RSVP_LOG_DIR folder.
        /// It never throws: a message that can't be written is lost.
        /// </summary>
        public void GetErrorMessage(string vMessage, string vApp)
        {
            try
            {
                string vFile = Path.Combine(Convert.ToString(Environment.GetEnvironmentVariable("RSVP_LOG_DIR")), vApp + ".log");
                File.AppendAllText(vFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + vMessage + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
