#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using Core;
using Jayrock.Json;
using Jayrock.Json.Conversion;
#endregion

namespace Guest
{
    /// <summary>
    /// Reaches the guests of an event: their e-mail and status from the database, push
    /// notifications to their phones and mail. No method throws; on failure a method sets
    /// ErrorFlag, writes ErrorLog and returns its fallback value.
    /// </summary>
    public class GuestXMLJson
    {
        #region VARIABLE DECLARATION

        ClsSQLHelper ocSql = new ClsSQLHelper();
        static HttpClient ocHttp = new HttpClient();
        bool cErrorFlag;
        string cErrorLog;

        /// <summary>
        /// Property ErrorFlag
        /// </summary>
        public bool ErrorFlag
        {
            get { return cErrorFlag; }
            set { cErrorFlag = value; }
        }

        /// <summary>
        /// Property ErrorLog
        /// </summary>
        public string ErrorLog
        {
            get { return cErrorLog; }
            set { cErrorLog = value; }
        }

        /// <summary>
        /// ClearErrors
        /// </summary>
        public void ClearErrors()
        {
            cErrorFlag = false;
            cErrorLog = string.Empty;
        }

        #endregion VARIABLE DECLARATION

        #region NOTIFICATIONS

        /// <summary>
        /// Returns the push payload: the given JSON object (it holds Message) with EventId,
        /// GuestId, Type and OccId added, as JSON text; null on failure.
        /// </summary>
        public string JsonForSendNotification(int vEventId, string vJson, int vGuestId, string vType, int vOccId)
        {
            try
            {
                ClearErrors();
                JsonObject ocPayload = JsonConvert.Import<JsonObject>(vJson);
                ocPayload.Add("EventId", vEventId);
                ocPayload.Add("GuestId", vGuestId);
                ocPayload.Add("Type", vType);
                ocPayload.Add("OccId", vOccId);
                return JsonConvert.ExportToString(ocPayload);
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "JsonForSendNotification :" + e.Message;
                return null;
            }
        }

        /// <summary>
        /// Posts token, type and payload to the push service at RSVP_PUSH_URL, with the key read
        /// from the credential file at vPath. Returns true when the service accepts it.
        /// </summary>
        public bool SendNotification(string vToken, string vType, string vPayload, string vPath)
        {
            try
            {
                ClearErrors();
                string vKey = File.ReadAllText(vPath).Trim();
                var vNotification = new Dictionary<string, string>();
                vNotification.Add("token", vToken);
                vNotification.Add("type", vType);
                vNotification.Add("payload", vPayload);

                HttpRequestMessage ocRequest = new HttpRequestMessage(HttpMethod.Post, Environment.GetEnvironmentVariable("RSVP_PUSH_URL"));
                ocRequest.Headers.TryAddWithoutValidation("Authorization", "key=" + vKey);
                ocRequest.Content = new StringContent(JsonConvert.ExportToString(vNotification), Encoding.UTF8, "application/json");
                HttpResponseMessage ocResponse = ocHttp.Send(ocRequest);
                if (!ocResponse.IsSuccessStatusCode)
                {
                    throw new Exception("the push service answered " + (int)ocResponse.StatusCode);
                }
                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "SendNotification :" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Mails the message from RSVP_MAIL_FROM through the SMTP server RSVP_SMTP_HOST and
        /// RSVP_SMTP_PORT, or into the folder RSVP_MAIL_PICKUP when that is set. The subject
        /// tells the type (Invite or Reminder).
        /// </summary>
        public bool MailRSVP(string vEmail, string vType, string vMessage)
        {
            try
            {
                ClearErrors();
                MailMessage ocMail = new MailMessage(Environment.GetEnvironmentVariable("RSVP_MAIL_FROM"), vEmail, "RSVP " + vType, vMessage);
                ocMail.IsBodyHtml = true;

                SmtpClient ocSmtp = new SmtpClient();
                string vPickup = Environment.GetEnvironmentVariable("RSVP_MAIL_PICKUP");
                if (!string.IsNullOrEmpty(vPickup))
                {
                    ocSmtp.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    ocSmtp.PickupDirectoryLocation = vPickup;
                }
                else
                {
                    ocSmtp.Host = Environment.GetEnvironmentVariable("RSVP_SMTP_HOST");
                    ocSmtp.Port = Convert.ToInt32(Environment.GetEnvironmentVariable("RSVP_SMTP_PORT"));
                }
                ocSmtp.Send(ocMail);
                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "MailRSVP :" + e.Message;
                return false;
            }
        }

        #endregion NOTIFICATIONS

        #region DATABASE OPERATIONS

        /// <summary>
        /// Returns FirstName, LastName and Email of the guests (a comma-separated list of guest
        /// ids) of an event; null on failure.
        /// </summary>
        public DataTable GetGuestEmail(string vGuestIds, int vEventId)
        {
            SqlConnection conn = null;

            try
            {
                ClearErrors();
                DataTable dt = new DataTable();
                dt.Columns.Add("FirstName");
                dt.Columns.Add("LastName");
                dt.Columns.Add("Email");

                string SPName = "spGetGuestEmail";

                SqlParameter[] param = new SqlParameter[2];
                param[0] = new SqlParameter("@GuestIds", SqlDbType.NVarChar);
                param[0].Value = vGuestIds;

                param[1] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[1].Value = vEventId;

                conn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    dt.Rows.Add(
                        dr["FirstName"],
                        dr["LastName"],
                        dr["Email"]
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetGuestEmail :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Returns JSON {"Guest":[...]} of the event's guests at the occasions (a comma-separated
        /// list of ids) with their status there and whether they are on schedule vRSVPSchId.
        /// vInvStatus 0 lists every status, another value only that status; vReminderFlag 1 lists
        /// only the guests on the schedule; the signed-in user vUserId is left out; vFlag is not
        /// used. Returns "" on failure.
        /// </summary>
        public string GetOccGuestStatusRSVP(int vEventId, string vOccIds, int vInvStatus, int vRSVPSchId, int vUserId, int vFlag, int vReminderFlag)
        {
            SqlConnection conn = null;

            try
            {
                ClearErrors();
                string SPName = "spGetOccGuestStatusRSVP";

                SqlParameter[] param = new SqlParameter[6];
                param[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[0].Value = vEventId;

                param[1] = new SqlParameter("@OccIds", SqlDbType.NVarChar);
                param[1].Value = vOccIds;

                param[2] = new SqlParameter("@InvStatus", SqlDbType.Int);
                param[2].Value = vInvStatus;

                param[3] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[3].Value = vRSVPSchId;

                param[4] = new SqlParameter("@UserId", SqlDbType.BigInt);
                param[4].Value = vUserId;

                param[5] = new SqlParameter("@ReminderFlag", SqlDbType.Int);
                param[5].Value = vReminderFlag;

                conn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                var vGuests = new List<Dictionary<string, string>>();
                while (dr.Read())
                {
                    var nn = new Dictionary<string, string>();
                    nn.Add("GuestId", Convert.ToString(dr["Guest_Id"]));
                    nn.Add("FirstName", Convert.ToString(dr["FirstName"]));
                    nn.Add("LastName", Convert.ToString(dr["LastName"]));
                    nn.Add("OccId", Convert.ToString(dr["Occ_Id"]));
                    nn.Add("OccName", Convert.ToString(dr["Occ_Name"]));
                    nn.Add("GuestStatus", Convert.ToString(dr["Guest_Status"]));
                    nn.Add("OnSchedule", Convert.ToString(dr["On_Schedule"]));
                    vGuests.Add(nn);
                }

                dr.Close();

                var GuestReturn = new Dictionary<string, object>();
                GuestReturn.Add("Guest", vGuests);
                return JsonConvert.ExportToString(GuestReturn);
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetOccGuestStatusRSVP :" + e.Message;
                return "";
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        #endregion DATABASE OPERATIONS
    }
}
