using System;
using System.Configuration;
using System.Web;
using framework_business;
using Npgsql;

namespace framework_library
{
    /// <summary>
    /// Records what failed. The surfaces call it from their catch blocks and then redirect to /error.
    /// </summary>
    public static class exception
    {
        /// <summary>
        /// The session key under which the message of a failure meant for the user (userAlert) is
        /// left for the error page.
        /// </summary>
        public const string alertSessionKey = "exceptionAlert";

        /// <summary>
        /// Writes a row into pal_errorLog (area, method, message, stack trace, the user's recId,
        /// time). With userAlert the message is also left in the session under alertSessionKey for
        /// the error page to show. It never throws: a failure to record is written to the trace.
        /// </summary>
        public static void HandleException(string area, string method, Exception ex, object user, bool userAlert = false)
        {
            string message = ex == null ? string.Empty : ex.GetType().Name + ": " + ex.Message;
            try
            {
                oUser sessionUser = user as oUser;
                using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["db"].ConnectionString))
                using (NpgsqlCommand command = new NpgsqlCommand(
                    "INSERT INTO pal_errorLog (area, method, message, stackTrace, userId, dateCreated) VALUES (@area, @method, @message, @stackTrace, @userId, @dateCreated)", connection))
                {
                    command.Parameters.AddWithValue("area", (object)area ?? DBNull.Value);
                    command.Parameters.AddWithValue("method", (object)method ?? DBNull.Value);
                    command.Parameters.AddWithValue("message", message);
                    command.Parameters.AddWithValue("stackTrace", ex == null ? string.Empty : ex.ToString());
                    command.Parameters.AddWithValue("userId", sessionUser == null ? 0 : sessionUser.recId);
                    command.Parameters.AddWithValue("dateCreated", DateTime.Now);
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception logFailure)
            {
                System.Diagnostics.Trace.TraceError("HandleException could not record " + area + method + " (" + message + "): " + logFailure.Message);
            }
            if (userAlert && HttpContext.Current != null && HttpContext.Current.Session != null)
                HttpContext.Current.Session[alertSessionKey] = message;
        }
    }
}
