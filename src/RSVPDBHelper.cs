/*
 * Wraps one SQL Server stored procedure per method for RSVP scheduling data: schedules and their
 * occasion, guest and template links, template text, notification logs, and lookups of users,
 * occasions and event details. Each method clears the shared ErrorFlag and ErrorLog, builds a
 * SqlParameter array, and runs the procedure through the ClsSQLHelper instance made in the
 * constructor. Writes use ExecuteNonQuery and single values use ExecuteScalar, both given a
 * connection string, while row sets use ExecuteReader on a connection the method opens and hands
 * back in a finally block. Reader rows are copied by position into a DataTable whose columns are
 * declared in the same order. Each method catches any exception from its try block, sets
 * ErrorFlag, writes a "DB_" label plus the exception message to ErrorLog, and returns false, 0, an
 * empty string, null or a fixed date, so callers must read ErrorFlag before their next call clears
 * it.
 */
#region USING DIRECTIVES

using System;
using System.Data;
using System.Data.SqlClient;
using Core;
#endregion

namespace RSVP
{
    internal class RSVPDBHelper
    {

        #region VARIABLE DECLARATION

        /// <summary>
        /// The one helper instance every method uses: it supplies the connection string for scalar
        /// and non-query calls, and it opens and closes the connection for reader calls.
        /// </summary>
        ClsSQLHelper ocSql;
        /// <summary>
        /// Set to true only inside a catch block and reset to false by ClearErrors at the start of
        /// every database method, so it describes the most recent call and nothing earlier.
        /// </summary>
        bool cErrorFlag;
        /// <summary>
        /// After a failure it holds a "DB_" label naming the call, then the exception message;
        /// after ClearErrors it holds an empty string.
        /// </summary>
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
            // Each database method calls this first inside its try block, so an error left by an
            // earlier call is wiped before the next procedure runs. A caller that needs the
            // earlier error must read ErrorFlag and ErrorLog before making another call on the
            // same instance.
            cErrorFlag = false;
            cErrorLog = string.Empty;
        }

        #endregion VARIABLE DECLARATION

        #region DATABASE OPERATIONS


        //Constructor
        public RSVPDBHelper()
        {
            // Made once per RSVPDBHelper, so every call on one instance shares this helper and the
            // same two error fields.
            ocSql = new ClsSQLHelper();
        }

        /// <summary>
        /// Returns the scalar from spCheckRSVPSchNotificationLog's sibling procedure
        /// spCheckRSVPSchNotification for one schedule id. A null scalar becomes 0 through
        /// Convert.ToInt32, and failure also returns 0, so only ErrorFlag tells a real zero from an
        /// error.
        /// </summary>
        public int CheckRSVPSchNotification(int RSVPSchId)
        {
            try
            {
                ClearErrors();
                string SPName = "spCheckRSVPSchNotification";
                SqlParameter[] param = new SqlParameter[1];

                // The int id widens into the BigInt parameter without loss; the same holds for
                // every BigInt id parameter in this class.
                param[0] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[0].Value = RSVPSchId;

                // Convert.ToInt32 throws on DBNull and on a bigint above int.MaxValue, for example
                // 3000000000; both end in the catch, which returns 0 with ErrorFlag set.
                int cnt = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, SPName, param));

                return cnt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_CheckRSVPSchNotification :" + e.Message;
                return 0;
            }
        }

        /// <summary>
        /// Runs a delete procedure for every guest link of one schedule. It returns true whenever
        /// the call completes, whatever number of rows it touched, and false only when an exception
        /// reaches the catch.
        /// </summary>
        public bool DeleteRSVPSchduleGuestAll(int RSVPSchId)
        {
            try
            {
                ClearErrors();
                string SPName = "spDeleteRSVPSchduleGuestAll";
                SqlParameter[] param = new SqlParameter[1];

                param[0] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[0].Value = RSVPSchId;

                // The affected-row count from ExecuteNonQuery is not read, so deleting zero rows
                // still returns true.
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_DeleteRSVPSchduleGuestAll:" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Same shape as DeleteRSVPSchduleGuestAll but for the schedule's occasion links; the two
        /// are independent, and calling one does not run the other.
        /// </summary>
        public bool DeleteRSVPSchduleOccAll(int RSVPSchId)
        {
            try
            {
                ClearErrors();
                string SPName = "spDeleteRSVPSchduleOccAll";
                SqlParameter[] param = new SqlParameter[1];

                param[0] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[0].Value = RSVPSchId;

                // As with the guest delete, success means only that the procedure ran without an
                // exception, not that any row was removed.
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_DeleteRSVPSchduleOccAll:" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends a template id and a schedule id to spUpdateTempId; the procedure name does not
        /// match the method name, which matters when looking the procedure up in the database.
        /// </summary>
        public bool UpdateTempIdByRSVPSchId(int vTempId, int RSVPSchId)
        {
            try
            {
                ClearErrors();
                string SPName = "spUpdateTempId";
                SqlParameter[] param = new SqlParameter[2];

                // Stored procedure parameters are bound by name, so the order of this array need
                // not follow the procedure's declared parameter order.
                param[0] = new SqlParameter("@TempId", SqlDbType.BigInt);
                param[0].Value = vTempId;

                param[1] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[1].Value = RSVPSchId;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UpdateTempIdByRSVPSchId :" + e.Message;
                // The boolean result carries the success signal; ErrorLog holds the message with
                // the "DB_UpdateTempIdByRSVPSchId" label.
                return false;
            }
        }

        /// <summary>
        /// Returns the scalar from spGetTempCount for one template id. On failure it returns 0, and
        /// the ErrorLog text on failure begins with "DB_GetRSVPEventTempCount".
        /// </summary>
        public int GetRSVPEventTempCount(int vTempId)
        {
            try
            {
                ClearErrors();
                string SPName = "spGetTempCount";
                SqlParameter[] param = new SqlParameter[1];

                param[0] = new SqlParameter("@TempId", SqlDbType.BigInt);
                param[0].Value = vTempId;

                // A null scalar becomes 0, the same value the catch returns, so a zero count and a
                // failed call look alike without ErrorFlag.
                int cnt = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, SPName, param));

                return cnt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetRSVPEventTempCount :" + e.Message;
                return 0;
            }
        }

        public bool UpdateRSVPSchedule(int vEventId, int vScheduleType, DateTime vFromDate, DateTime vToDate, DateTime vEndDate,
    int vSunday, int vMonday, int vTuesday, int vWednesday, int vThursday, int vFriday, int vSaturday, int vOccGuestFlag,
    int vSendMsgFlag, int vGuestType, int vCreatedBy, DateTime vCreatedOn, DateTime vScheduleTime, int vParentId, int vRSVPSchId)
        {
            try
            {
                ClearErrors();
                string SPName = "spUpdateRSVPScheduleDetails";
                // Array size and the highest index used must change together; leaving a slot
                // unfilled sends a null element to the helper.
                SqlParameter[] param = new SqlParameter[20];

                param[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[0].Value = vEventId;

                // SQL Server TinyInt holds 0 to 255, so the schedule type, the seven weekday
                // values, both flags and the guest type must fit that range for the call to
                // succeed.
                param[1] = new SqlParameter("@ScheduleType", SqlDbType.TinyInt);
                param[1].Value = vScheduleType;

                param[2] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                // Formatting to "yyyy-MM-dd" drops the time of day, so the procedure receives the
                // date at midnight: a value at 18:45 arrives as 00:00 on the same day. The
                // DateTime parameter type turns the text back into a date when the command runs.
                param[2].Value = vFromDate.ToString("yyyy-MM-dd");

                param[3] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                param[3].Value = vToDate.ToString("yyyy-MM-dd");

                param[4] = new SqlParameter("@EndDate", SqlDbType.DateTime);
                param[4].Value = vEndDate.ToString("yyyy-MM-dd");

                // Each weekday is sent as its own TinyInt rather than packed into one mask, so
                // callers pass seven separate values.
                param[5] = new SqlParameter("@Sunday", SqlDbType.TinyInt);
                param[5].Value = vSunday;

                param[6] = new SqlParameter("@Monday", SqlDbType.TinyInt);
                param[6].Value = vMonday;

                param[7] = new SqlParameter("@Tuesday", SqlDbType.TinyInt);
                param[7].Value = vTuesday;

                param[8] = new SqlParameter("@Wednesday", SqlDbType.TinyInt);
                param[8].Value = vWednesday;

                param[9] = new SqlParameter("@Thursday", SqlDbType.TinyInt);
                param[9].Value = vThursday;

                param[10] = new SqlParameter("@Friday", SqlDbType.TinyInt);
                param[10].Value = vFriday;

                param[11] = new SqlParameter("@Saturday", SqlDbType.TinyInt);
                param[11].Value = vSaturday;

                param[12] = new SqlParameter("@OccGuestFlag", SqlDbType.TinyInt);
                param[12].Value = vOccGuestFlag;

                param[13] = new SqlParameter("@SendMsgFlag", SqlDbType.TinyInt);
                param[13].Value = vSendMsgFlag;

                param[14] = new SqlParameter("@GuestType", SqlDbType.TinyInt);
                param[14].Value = vGuestType;

                param[15] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                param[15].Value = vCreatedBy;

                param[16] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                // CreatedOn keeps whole seconds but loses any fractional seconds through the
                // format string.
                param[16].Value = vCreatedOn.ToString("yyyy-MM-dd HH:mm:ss");

                param[17] = new SqlParameter("@ScheduleTime", SqlDbType.DateTime);
                // ScheduleTime is cut to minutes: 14:37:52 is sent as 14:37:00. HH is the 24-hour
                // clock, so afternoon hours survive the round trip.
                param[17].Value = vScheduleTime.ToString("yyyy-MM-dd HH:mm");

                param[18] = new SqlParameter("@ParentId", SqlDbType.BigInt);
                param[18].Value = vParentId;

                param[19] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[19].Value = vRSVPSchId;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                // The label uses the procedure's "Details" name rather than the method name, so
                // logs show "DB_UpdateRSVPScheduleDetails".
                cErrorLog = "DB_UpdateRSVPScheduleDetails :" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads one schedule into a fifteen-column DataTable. No matching row gives an empty
        /// table, while null comes back only from the catch, so callers should test for both.
        /// </summary>
        public DataTable GetRSVPScheduleById(int RSVPSchId)
        {
            // Starts as null so the finally block can pass it on even when opening the connection
            // throws.
            SqlConnection conn = null;

            try
            {
                ClearErrors();

                // Columns added without a type are string columns, so ScheduleType, the weekday
                // values, SendMsgFlag and GuestType come back as text and callers must parse them.
                DataTable dt = new DataTable();
                dt.Columns.Add("RSVPSchId", typeof(int));
                dt.Columns.Add("ScheduleType");
                dt.Columns.Add("FromDate", typeof(DateTime));
                dt.Columns.Add("ToDate", typeof(DateTime));
                dt.Columns.Add("Sunday");
                dt.Columns.Add("Monday");
                dt.Columns.Add("Tuesday");
                dt.Columns.Add("Wednesday");
                dt.Columns.Add("Thursday");
                dt.Columns.Add("Friday");
                dt.Columns.Add("Saturday");
                dt.Columns.Add("OccGuestFlag", typeof(int));
                dt.Columns.Add("SendMsgFlag");
                dt.Columns.Add("GuestType");
                dt.Columns.Add("RSVPTime", typeof(DateTime));

                string SPName = "spGetRSVPScheduleById";

                SqlParameter[] param = new SqlParameter[1];
                param[0] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[0].Value = RSVPSchId;

                // The reader needs an open connection for as long as rows are read, which is why
                // this method opens its own instead of passing a connection string.
                conn = ocSql.OpenDatabaseConnection();

                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    // Rows.Add matches values to columns by position, so adding, removing or
                    // reordering a column needs the same change here. FromDate and ToDate pass
                    // through "yyyy-MM-dd" text that the DateTime columns convert back, leaving
                    // midnight; a DBNull in either makes Convert.ToDateTime throw, and the whole
                    // call returns null, discarding rows already read.
                    dt.Rows.Add(
                        dr["Id"],
                        dr["Schedule_Type"],
                        Convert.ToDateTime(dr["FromDate"]).ToString("yyyy-MM-dd"),
                        Convert.ToDateTime(dr["ToDate"]).ToString("yyyy-MM-dd"),
                        dr["Sunday"],
                        dr["Monday"],
                        dr["Tuesday"],
                        dr["Wednesday"],
                        dr["Thursday"],
                        dr["Friday"],
                        dr["Saturday"],
                        dr["Occ_Guest_Flag"],
                        dr["SendMsg_Flag"],
                        dr["Guest_Type"],
                        dr["RSVPTime"]
                        );
                }

                // Closed on the success path before returning; the connection itself is released
                // in the finally block.
                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetRSVPScheduleById :" + e.Message;
                return null;
            }
            finally
            {
                // Runs after the success return and after the catch alike, with conn still null if
                // opening failed.
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        public int GetGuestOccStatus(int vOccId, int vUserId)
        {
            try
            {
                ClearErrors();
                string SPName = "spGetGuestOccStatus";
                SqlParameter[] param = new SqlParameter[2];

                param[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                param[0].Value = vUserId;

                param[1] = new SqlParameter("@OccId", SqlDbType.BigInt);
                param[1].Value = vOccId;

                // Same conversion rules as the other scalar calls: a null scalar gives 0, while
                // DBNull or an out-of-range value throws into the catch.
                int Cnt = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, SPName, param));

                return Cnt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetGuestOccStatus :" + e.Message;
                return 0;
            }
        }

        /// <summary>
        /// Returns the procedure's scalar as a DateTime. A null scalar gives DateTime.MinValue
        /// through Convert.ToDateTime without setting ErrorFlag, while DBNull throws and reaches
        /// the catch.
        /// </summary>
        public DateTime GetTRSVPSchdSendTime(int vScheduleId)
        {
            try
            {
                ClearErrors();
                string SPName = "spGetTRSVPSchdSendTime";
                SqlParameter[] param = new SqlParameter[1];

                param[0] = new SqlParameter("@ScheduleId", SqlDbType.BigInt);
                param[0].Value = vScheduleId;

                DateTime dt = Convert.ToDateTime(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, SPName, param));

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                // This label keeps the procedure's "sp" prefix, unlike the other labels in this
                // class.
                cErrorLog = "DB_spGetTRSVPSchdSendTime :" + e.Message;
                // Failure returns a fixed date parsed from this literal, not DateTime.MinValue, so
                // a caller that only tests for MinValue will miss failures; ErrorFlag is the
                // dependable check.
                return Convert.ToDateTime("1900-01-01");
            }
        }

        /// <summary>
        /// Loads send-time rows for one template, guest and schedule type into two untyped, and so
        /// string, columns.
        /// </summary>
        public DataTable GetSentTimeByTempIdAndGuestID(int vTempId, int vGuestId, int vSchType)
        {
            SqlConnection conn = null;

            try
            {
                ClearErrors();
                DataTable dt = new DataTable();
                dt.Columns.Add("Id");
                dt.Columns.Add("DateTime");

                string SPName = "spGetSentTime";
                SqlParameter[] param = new SqlParameter[3];

                param[0] = new SqlParameter("@TemplateId", SqlDbType.BigInt);
                param[0].Value = vTempId;

                param[1] = new SqlParameter("@GuestId", SqlDbType.BigInt);
                param[1].Value = vGuestId;

                // The schedule type goes out as BigInt here, while the schedule write methods send
                // it as TinyInt.
                param[2] = new SqlParameter("@SchType", SqlDbType.BigInt);
                param[2].Value = vSchType;

                conn = ocSql.OpenDatabaseConnection();

                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    // The procedure's "COn" column fills the table's "DateTime" column; because
                    // that column is a string column, the value is stored as text and callers must
                    // parse it back.
                    dt.Rows.Add(
                        dr["Id"],
                        dr["COn"]
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetSentTimeByTempIdAndGuestID :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }


        /// <summary>
        /// Returns the scalar from spGetUserEventsIdFoRole, spelled as in the code, for one user
        /// and one event; 0 means a null result or a failure, and ErrorFlag separates the two.
        /// </summary>
        public int GetUserEventsIdForRole(int vUserId, int vEventId)
        {
            try
            {
                ClearErrors();
                string SPName = "spGetUserEventsIdFoRole";
                SqlParameter[] param = new SqlParameter[2];

                param[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                param[0].Value = vUserId;

                param[1] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[1].Value = vEventId;

                int cnt = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, SPName, param));

                return cnt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetUserEventsIdForRole :" + e.Message;
                return 0;
            }
        }

        /// <summary>
        /// Loads the schedule id, schedule type and send time for one guest in one event.
        /// </summary>
        public DataTable GetTemplateDetByGuestId(int vEventId, int vGuestId)
        {
            SqlConnection conn = null;

            try
            {
                ClearErrors();

                DataTable dt = new DataTable();
                dt.Columns.Add("RSVPSchId", typeof(int));
                dt.Columns.Add("ScheduleType");
                dt.Columns.Add("SendTime", typeof(DateTime));

                string SPName = "spGetTemplateDetByGuestId";

                SqlParameter[] param = new SqlParameter[2];

                // @GuestId is placed before @EventId although the signature lists the event first;
                // binding by name makes this order harmless.
                param[0] = new SqlParameter("@GuestId", SqlDbType.BigInt);
                param[0].Value = vGuestId;

                param[1] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[1].Value = vEventId;

                conn = ocSql.OpenDatabaseConnection();

                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    // RSVPSend_Date is formatted down to whole seconds and converted back by the
                    // typed SendTime column, so only fractional seconds are lost. A DBNull send
                    // date throws and turns the whole result into null.
                    dt.Rows.Add(
                        dr["Id"],
                        dr["Schedule_Type"],
                        Convert.ToDateTime(dr["RSVPSend_Date"]).ToString("yyyy-MM-dd HH:mm:ss")
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetTemplateDetByGuestId :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Stores one occasion-guest record from seven values; it returns true when the procedure
        /// completes and false on any exception.
        /// </summary>
        public bool StoreOccGuestMaster(int vOccId, int vUserId, int vGuestStatus, int vCompCount,
                                          int vParentId, int vCreatedBy, DateTime vCreateDate)
        {
            try
            {
                ClearErrors();
                string SPName = "spStoreOccGuestMaster";
                SqlParameter[] param = new SqlParameter[7];

                param[0] = new SqlParameter("@OccId", SqlDbType.BigInt);
                param[0].Value = vOccId;

                param[1] = new SqlParameter("@UserId", SqlDbType.BigInt);
                param[1].Value = vUserId;

                // Guest status and companion count go out as Int, not TinyInt, so values above 255
                // are accepted here.
                param[2] = new SqlParameter("@GuestStatus", SqlDbType.Int);
                param[2].Value = vGuestStatus;

                param[3] = new SqlParameter("@CompCount", SqlDbType.Int);
                param[3].Value = vCompCount;

                param[4] = new SqlParameter("@ParentId", SqlDbType.BigInt);
                param[4].Value = vParentId;

                param[5] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                param[5].Value = vCreatedBy;

                param[6] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                // Formatted to whole seconds before sending, so fractional seconds never reach the
                // database.
                param[6].Value = vCreateDate.ToString("yyyy-MM-dd HH:mm:ss");


                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreOccGuestMaster: " + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns guest id and guest type pairs for one user-event id, both held as text because
        /// the columns are untyped.
        /// </summary>
        public DataTable GetGuestIdAndType(int vUserEventsId)
        {
            SqlConnection conn = null;

            try
            {
                ClearErrors();

                DataTable dt = new DataTable();
                dt.Columns.Add("GuestId");
                dt.Columns.Add("GuestType");

                // The procedure called is spGetUserIdAndType, whose name differs from this
                // method's name.
                string SPName = "spGetUserIdAndType";

                SqlParameter[] param = new SqlParameter[1];

                param[0] = new SqlParameter("@UserEventsId", SqlDbType.BigInt);
                param[0].Value = vUserEventsId;

                conn = ocSql.OpenDatabaseConnection();

                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    // Guest_Id and Guest_Type are copied as read; the string columns hold their
                    // text forms.
                    dt.Rows.Add(
                        dr["Guest_Id"],
                        dr["Guest_Type"]
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetGuestIdAndType :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Returns the occasion name from the procedure's scalar. Convert.ToString turns both null
        /// and DBNull into an empty string, so an unknown occasion and a failed call both return
        /// empty text; only ErrorFlag tells them apart.
        /// </summary>
        public string GetOccName(int vOccId)
        {
            try
            {
                ClearErrors();
                string SPName = "spGetOccName";
                SqlParameter[] param = new SqlParameter[1];

                param[0] = new SqlParameter("@OccId", SqlDbType.BigInt);
                param[0].Value = vOccId;

                string OccName = Convert.ToString(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, SPName, param));

                return OccName;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetOccName :" + e.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the procedure's notification status for one user as an int; a null scalar and a
        /// failure both produce 0.
        /// </summary>
        public int CheckUserRSVPNoti(int vUserId)
        {
            try
            {
                ClearErrors();
                string SPName = "spCheckUserRSVPNoti";
                SqlParameter[] param = new SqlParameter[1];

                param[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                param[0].Value = vUserId;

                int vNotiStatus = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, SPName, param));

                return vNotiStatus;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_CheckUserRSVPNoti :" + e.Message;
                return 0;
            }
        }


        /// <summary>
        /// Returns the type value of one template. On failure it returns 0, with ErrorLog prefixed
        /// "DB_GetRSVPTempType".
        /// </summary>
        public int GetRSVPTempType(int TempId)
        {
            try
            {
                ClearErrors();
                string SPName = "spGetRSVPTempType";
                SqlParameter[] param = new SqlParameter[1];

                param[0] = new SqlParameter("@Id", SqlDbType.BigInt);
                param[0].Value = TempId;

                // The procedure's scalar lands in cnt; a null scalar yields 0, the same as the
                // failure value.
                int cnt = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, SPName, param));


                return cnt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetRSVPTempType :" + e.Message;
                return 0;
            }
        }

        /// <summary>
        /// Returns the companion count stored for one user on one occasion; 0 covers no stored
        /// count, a null result and a failure alike.
        /// </summary>
        public int GetGuestCompCount(int vUserId, int vOccId)
        {
            try
            {
                ClearErrors();
                string SPName = "spGetGuestCompCount";
                SqlParameter[] param = new SqlParameter[2];

                param[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                param[0].Value = vUserId;

                param[1] = new SqlParameter("@OccId", SqlDbType.BigInt);
                param[1].Value = vOccId;

                int cnt = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, SPName, param));

                return cnt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetGuestCompCount :" + e.Message;
                return 0;
            }
        }

        /// <summary>
        /// Inserts a schedule from nineteen values and returns only whether the procedure
        /// completed; use StoreRSVPScheduleId when the new id is needed.
        /// </summary>
        public bool StoreRSVPSchedule(int vEventId, int vScheduleType, DateTime vFromDate, DateTime vToDate, DateTime vEndDate,
            int vSunday, int vMonday, int vTuesday, int vWednesday, int vThursday, int vFriday, int vSaturday, int vOccGuestFlag,
            int vSendMsgFlag, int vGuestType, int vCreatedBy, DateTime vCreatedOn, DateTime vScheduleTime, int vParentId)
        {
            try
            {
                ClearErrors();
                string SPName = "spStoreRSVPSchedule";
                // The nineteen indexes here match those in StoreRSVPScheduleId, GetRSVPScheduleId
                // and the first nineteen of UpdateRSVPSchedule, so a new schedule field must be
                // added in all four places.
                SqlParameter[] param = new SqlParameter[19];

                param[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[0].Value = vEventId;

                param[1] = new SqlParameter("@ScheduleType", SqlDbType.TinyInt);
                param[1].Value = vScheduleType;

                param[2] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                // FromDate, ToDate and EndDate lose their time of day as in UpdateRSVPSchedule,
                // while CreatedOn keeps seconds and ScheduleTime keeps minutes.
                param[2].Value = vFromDate.ToString("yyyy-MM-dd");

                param[3] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                param[3].Value = vToDate.ToString("yyyy-MM-dd");

                param[4] = new SqlParameter("@EndDate", SqlDbType.DateTime);
                param[4].Value = vEndDate.ToString("yyyy-MM-dd");

                param[5] = new SqlParameter("@Sunday", SqlDbType.TinyInt);
                param[5].Value = vSunday;

                param[6] = new SqlParameter("@Monday", SqlDbType.TinyInt);
                param[6].Value = vMonday;

                param[7] = new SqlParameter("@Tuesday", SqlDbType.TinyInt);
                param[7].Value = vTuesday;

                param[8] = new SqlParameter("@Wednesday", SqlDbType.TinyInt);
                param[8].Value = vWednesday;

                param[9] = new SqlParameter("@Thursday", SqlDbType.TinyInt);
                param[9].Value = vThursday;

                param[10] = new SqlParameter("@Friday", SqlDbType.TinyInt);
                param[10].Value = vFriday;

                param[11] = new SqlParameter("@Saturday", SqlDbType.TinyInt);
                param[11].Value = vSaturday;

                param[12] = new SqlParameter("@OccGuestFlag", SqlDbType.TinyInt);
                param[12].Value = vOccGuestFlag;

                param[13] = new SqlParameter("@SendMsgFlag", SqlDbType.TinyInt);
                param[13].Value = vSendMsgFlag;

                param[14] = new SqlParameter("@GuestType", SqlDbType.TinyInt);
                param[14].Value = vGuestType;

                param[15] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                param[15].Value = vCreatedBy;

                param[16] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                param[16].Value = vCreatedOn.ToString("yyyy-MM-dd HH:mm:ss");

                param[17] = new SqlParameter("@ScheduleTime", SqlDbType.DateTime);
                param[17].Value = vScheduleTime.ToString("yyyy-MM-dd HH:mm");

                param[18] = new SqlParameter("@ParentId", SqlDbType.BigInt);
                param[18].Value = vParentId;

                // Any rows or results the procedure produces are ignored; only an exception
                // changes the outcome.
                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreRSVPSchedule :" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends the same nineteen values as StoreRSVPSchedule but reads the procedure's scalar and
        /// returns it as an int, or 0 when that scalar is null or the call fails.
        /// </summary>
        public int StoreRSVPScheduleId(int vEventId, int vScheduleType, DateTime vFromDate, DateTime vToDate, DateTime vEndDate,
            int vSunday, int vMonday, int vTuesday, int vWednesday, int vThursday, int vFriday, int vSaturday, int vOccGuestFlag,
            int vSendMsgFlag, int vGuestType, int vCreatedBy, DateTime vCreatedOn, DateTime vScheduleTime, int vParentId)
        {
            try
            {
                ClearErrors();
                string SPName = "spStoreRSVPScheduleId";
                SqlParameter[] param = new SqlParameter[19];

                param[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[0].Value = vEventId;

                param[1] = new SqlParameter("@ScheduleType", SqlDbType.TinyInt);
                param[1].Value = vScheduleType;

                param[2] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                param[2].Value = vFromDate.ToString("yyyy-MM-dd");

                param[3] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                param[3].Value = vToDate.ToString("yyyy-MM-dd");

                param[4] = new SqlParameter("@EndDate", SqlDbType.DateTime);
                param[4].Value = vEndDate.ToString("yyyy-MM-dd");

                param[5] = new SqlParameter("@Sunday", SqlDbType.TinyInt);
                param[5].Value = vSunday;

                param[6] = new SqlParameter("@Monday", SqlDbType.TinyInt);
                param[6].Value = vMonday;

                param[7] = new SqlParameter("@Tuesday", SqlDbType.TinyInt);
                param[7].Value = vTuesday;

                param[8] = new SqlParameter("@Wednesday", SqlDbType.TinyInt);
                param[8].Value = vWednesday;

                param[9] = new SqlParameter("@Thursday", SqlDbType.TinyInt);
                param[9].Value = vThursday;

                param[10] = new SqlParameter("@Friday", SqlDbType.TinyInt);
                param[10].Value = vFriday;

                param[11] = new SqlParameter("@Saturday", SqlDbType.TinyInt);
                param[11].Value = vSaturday;

                param[12] = new SqlParameter("@OccGuestFlag", SqlDbType.TinyInt);
                param[12].Value = vOccGuestFlag;

                param[13] = new SqlParameter("@SendMsgFlag", SqlDbType.TinyInt);
                param[13].Value = vSendMsgFlag;

                param[14] = new SqlParameter("@GuestType", SqlDbType.TinyInt);
                param[14].Value = vGuestType;

                param[15] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                param[15].Value = vCreatedBy;

                param[16] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                param[16].Value = vCreatedOn.ToString("yyyy-MM-dd HH:mm:ss");

                param[17] = new SqlParameter("@ScheduleTime", SqlDbType.DateTime);
                param[17].Value = vScheduleTime.ToString("yyyy-MM-dd HH:mm");

                param[18] = new SqlParameter("@ParentId", SqlDbType.BigInt);
                param[18].Value = vParentId;

                // A scalar above int.MaxValue makes Convert.ToInt32 throw, so an id beyond the int
                // range comes back as 0 with ErrorFlag set.
                int vId = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, SPName, param));

                return vId;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreRSVPScheduleId :" + e.Message;
                return 0;
            }
        }

        /// <summary>
        /// Sends the nineteen schedule values to spGetRSVPScheduleId and returns its scalar as an
        /// int. Because the dates drop their time and ScheduleTime drops seconds, two inputs that
        /// differ only below those limits send identical parameters.
        /// </summary>
        public int GetRSVPScheduleId(int vEventId, int vScheduleType, DateTime vFromDate, DateTime vToDate, DateTime vEndDate,
            int vSunday, int vMonday, int vTuesday, int vWednesday, int vThursday, int vFriday, int vSaturday, int vOccGuestFlag,
            int vSendMsgFlag, int vGuestType, int vCreatedBy, DateTime vCreatedOn, DateTime vScheduleTime, int vParentId)
        {
            try
            {
                ClearErrors();
                string SPName = "spGetRSVPScheduleId";
                SqlParameter[] param = new SqlParameter[19];

                param[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[0].Value = vEventId;

                param[1] = new SqlParameter("@ScheduleType", SqlDbType.TinyInt);
                param[1].Value = vScheduleType;

                param[2] = new SqlParameter("@FromDate", SqlDbType.DateTime);
                param[2].Value = vFromDate.ToString("yyyy-MM-dd");

                param[3] = new SqlParameter("@ToDate", SqlDbType.DateTime);
                param[3].Value = vToDate.ToString("yyyy-MM-dd");

                param[4] = new SqlParameter("@EndDate", SqlDbType.DateTime);
                param[4].Value = vEndDate.ToString("yyyy-MM-dd");

                param[5] = new SqlParameter("@Sunday", SqlDbType.TinyInt);
                param[5].Value = vSunday;

                param[6] = new SqlParameter("@Monday", SqlDbType.TinyInt);
                param[6].Value = vMonday;

                param[7] = new SqlParameter("@Tuesday", SqlDbType.TinyInt);
                param[7].Value = vTuesday;

                param[8] = new SqlParameter("@Wednesday", SqlDbType.TinyInt);
                param[8].Value = vWednesday;

                param[9] = new SqlParameter("@Thursday", SqlDbType.TinyInt);
                param[9].Value = vThursday;

                param[10] = new SqlParameter("@Friday", SqlDbType.TinyInt);
                param[10].Value = vFriday;

                param[11] = new SqlParameter("@Saturday", SqlDbType.TinyInt);
                param[11].Value = vSaturday;

                param[12] = new SqlParameter("@OccGuestFlag", SqlDbType.TinyInt);
                param[12].Value = vOccGuestFlag;

                param[13] = new SqlParameter("@SendMsgFlag", SqlDbType.TinyInt);
                param[13].Value = vSendMsgFlag;

                param[14] = new SqlParameter("@GuestType", SqlDbType.TinyInt);
                param[14].Value = vGuestType;

                param[15] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                param[15].Value = vCreatedBy;

                param[16] = new SqlParameter("@CreatedOn", SqlDbType.DateTime);
                param[16].Value = vCreatedOn.ToString("yyyy-MM-dd HH:mm:ss");

                param[17] = new SqlParameter("@ScheduleTime", SqlDbType.DateTime);
                param[17].Value = vScheduleTime.ToString("yyyy-MM-dd HH:mm");

                param[18] = new SqlParameter("@ParentId", SqlDbType.BigInt);
                param[18].Value = vParentId;

                // 0 covers a null result, a DBNull result and any failure; ErrorFlag is set only
                // for the last two.
                int vId = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, SPName, param));

                return vId;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetRSVPScheduleId :" + e.Message;
                return 0;
            }
        }

        /// <summary>
        /// Stores one template's text for an event with a flag and a type; returns true when the
        /// procedure completes.
        /// </summary>
        public bool StoreRSVPEventTemp(int vEventId, string vRSVPTemplate, int vCreatedBy, int vFlag, int vType)
        {
            try
            {
                ClearErrors();
                string SPName = "spStoreRSVPEventTemp";
                SqlParameter[] param = new SqlParameter[5];

                param[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[0].Value = vEventId;

                // No size is given, so the NVarChar parameter's size follows the length of the
                // string passed.
                param[1] = new SqlParameter("@RSVPTemplate", SqlDbType.NVarChar);
                param[1].Value = vRSVPTemplate;

                param[2] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                param[2].Value = vCreatedBy;

                param[3] = new SqlParameter("@Flag", SqlDbType.Int);
                param[3].Value = vFlag;

                param[4] = new SqlParameter("@Type", SqlDbType.Int);
                param[4].Value = vType;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreRSVPEventTemp :" + e.Message;
                return false;
            }
        }


        /// <summary>
        /// Same five parameters as StoreRSVPEventTemp, but returns the procedure's scalar as an
        /// int, 0 on a null result or a failure.
        /// </summary>
        public int StoreRSVPEventTempId(int vEventId, string vRSVPTemplate, int vCreatedBy, int vFlag, int vType)
        {
            try
            {
                ClearErrors();
                string SPName = "spStoreRSVPEventTempId";
                SqlParameter[] param = new SqlParameter[5];

                param[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[0].Value = vEventId;

                param[1] = new SqlParameter("@RSVPTemplate", SqlDbType.NVarChar);
                param[1].Value = vRSVPTemplate;

                param[2] = new SqlParameter("@CreatedBy", SqlDbType.BigInt);
                param[2].Value = vCreatedBy;

                param[3] = new SqlParameter("@Flag", SqlDbType.Int);
                param[3].Value = vFlag;

                param[4] = new SqlParameter("@Type", SqlDbType.Int);
                param[4].Value = vType;

                // The scalar conversion follows the same rules as the other id-returning calls,
                // including the int.MaxValue limit.
                int vId = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(), CommandType.StoredProcedure, SPName, param));

                return vId;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreRSVPEventTempId :" + e.Message;
                return 0;
            }
        }

        /// <summary>
        /// Lists templates for one event filtered by a flag value, as id and text pairs in string
        /// columns; returns an empty table when none match and null on failure.
        /// </summary>
        public DataTable GetRSVPEventTemp(int vEventId, int vFlag)
        {
            SqlConnection conn = null;

            try
            {
                ClearErrors();
                DataTable dt = new DataTable();
                dt.Columns.Add("TemplateId");
                dt.Columns.Add("RSVPTemplate");

                string SPName = "spGetRSVPEventTemp";

                SqlParameter[] param = new SqlParameter[2];

                param[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[0].Value = vEventId;

                param[1] = new SqlParameter("@Flag", SqlDbType.Int);
                param[1].Value = vFlag;

                conn = ocSql.OpenDatabaseConnection();

                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    // The reader's "Id" column fills TemplateId, so callers read the id under the
                    // table's name, not the procedure's.
                    dt.Rows.Add(
                        dr["Id"],
                        dr["RSVPTemplate"]
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetRSVPEventTemp :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Replaces the text of one template, sending both the template id and the event id; true
        /// means the procedure ran, not that a row changed.
        /// </summary>
        public bool UpdateRSVPEventTemp(int vEventTempId, int vEventId, string vRSVPTemplate)
        {
            try
            {
                ClearErrors();
                string SPName = "spUpdateRSVPEventTemp";
                SqlParameter[] param = new SqlParameter[3];

                param[0] = new SqlParameter("@EventTempId", SqlDbType.BigInt);
                param[0].Value = vEventTempId;

                param[1] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[1].Value = vEventId;

                param[2] = new SqlParameter("@RSVPTemplate", SqlDbType.NVarChar);
                param[2].Value = vRSVPTemplate;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UpdateRSVPEventTemp :" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads the list of template column ids and names; the procedure takes no arguments, so
        /// null is passed where the parameter array would go.
        /// </summary>
        public DataTable GetRSVPTemplateColumn()
        {
            SqlConnection conn = null;

            try
            {
                ClearErrors();
                DataTable dt = new DataTable();
                dt.Columns.Add("ColumnId");
                dt.Columns.Add("ColumnName");

                string SPName = "spGetRSVPTemplateColumn";

                conn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, null);

                while (dr.Read())
                {
                    // Template_Column becomes ColumnName, and both columns hold text.
                    dt.Rows.Add(
                        dr["Id"],
                        dr["Template_Column"]
                    );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetRSVPTemplateColumn :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Returns the scalar the procedure yields for an event id and a template text; 0 stands
        /// for a null result as well as a failure.
        /// </summary>
        public int GetTempByTempText(int vEventId, string vRSVPTemplate)
        {
            try
            {
                ClearErrors();
                string SPName = "spGetTempByTempText";
                SqlParameter[] param = new SqlParameter[2];

                param[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[0].Value = vEventId;

                param[1] = new SqlParameter("@RSVPTemplate", SqlDbType.NVarChar);
                param[1].Value = vRSVPTemplate;

                int tempId = Convert.ToInt32(ocSql.ExecuteScalar(ocSql.connString(),
                                        CommandType.StoredProcedure, SPName, param));

                return tempId;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetTempByTempText :" + e.Message;
                return 0;
            }
        }

        /// <summary>
        /// Links one occasion to one schedule; a schedule with several occasions needs one call per
        /// occasion.
        /// </summary>
        public bool StoreRSVPSchduleOcc(int vRSVPSchId, int vOccId)
        {
            try
            {
                ClearErrors();
                string SPName = "spStoreRSVPSchduleOcc";
                SqlParameter[] param = new SqlParameter[2];

                param[0] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[0].Value = vRSVPSchId;

                param[1] = new SqlParameter("@OccId", SqlDbType.BigInt);
                param[1].Value = vOccId;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreRSVPSchduleOcc :" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Links one guest to one schedule with a creator id and a creation time.
        /// </summary>
        public bool StoreRSVPScheduleGuest(int vRSVPSchId, int vGuestId, int vCreatedBy, DateTime vCreatedOn)
        {
            try
            {
                ClearErrors();
                string SPName = "spStoreRSVPScheduleGuest";
                SqlParameter[] param = new SqlParameter[4];

                param[0] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[0].Value = vRSVPSchId;

                param[1] = new SqlParameter("@GuestId", SqlDbType.BigInt);
                param[1].Value = vGuestId;

                param[2] = new SqlParameter("@CBY", SqlDbType.BigInt);
                param[2].Value = vCreatedBy;

                param[3] = new SqlParameter("@CON", SqlDbType.DateTime);
                // Unlike the other write methods, the DateTime is passed as is rather than
                // formatted, so it keeps its fractional seconds up to the precision of the SQL
                // datetime type.
                param[3].Value = vCreatedOn;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreRSVPScheduleGuest :" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Links one template to one schedule by calling spRSVPSchTemplate, a procedure name
        /// without the "Store" prefix the method uses.
        /// </summary>
        public bool StoreRSVPSchTemplate(int vRSVPSchId, int vTemplateId)
        {
            try
            {
                ClearErrors();
                string SPName = "spRSVPSchTemplate";
                SqlParameter[] param = new SqlParameter[2];

                param[0] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[0].Value = vRSVPSchId;

                param[1] = new SqlParameter("@TemplateId", SqlDbType.BigInt);
                param[1].Value = vTemplateId;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreRSVPSchTemplate :" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns every schedule of one event in the same fifteen-column layout as
        /// GetRSVPScheduleById, so callers can handle both results alike; the two column lists and
        /// Rows.Add calls must be kept in step.
        /// </summary>
        public DataTable GetRSVPSchedule(int vEventId)
        {
            SqlConnection conn = null;
            try
            {
                ClearErrors();

                DataTable dt = new DataTable();
                dt.Columns.Add("RSVPSchId", typeof(int));
                dt.Columns.Add("ScheduleType");
                dt.Columns.Add("FromDate", typeof(DateTime));
                dt.Columns.Add("ToDate", typeof(DateTime));
                dt.Columns.Add("Sunday");
                dt.Columns.Add("Monday");
                dt.Columns.Add("Tuesday");
                dt.Columns.Add("Wednesday");
                dt.Columns.Add("Thursday");
                dt.Columns.Add("Friday");
                dt.Columns.Add("Saturday");
                dt.Columns.Add("OccGuestFlag", typeof(int));
                dt.Columns.Add("SendMsgFlag");
                dt.Columns.Add("GuestType");
                dt.Columns.Add("RSVPTime", typeof(DateTime));


                string SPName = "spGetRSVPSchedule";

                SqlParameter[] param = new SqlParameter[1];
                param[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[0].Value = vEventId;

                conn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    // Same positional copy as in GetRSVPScheduleById: a DBNull FromDate or ToDate
                    // throws and the whole result becomes null.
                    dt.Rows.Add(
                        dr["Id"],
                        dr["Schedule_Type"],
                        Convert.ToDateTime(dr["FromDate"]).ToString("yyyy-MM-dd"),
                        Convert.ToDateTime(dr["ToDate"]).ToString("yyyy-MM-dd"),
                        dr["Sunday"],
                        dr["Monday"],
                        dr["Tuesday"],
                        dr["Wednesday"],
                        dr["Thursday"],
                        dr["Friday"],
                        dr["Saturday"],
                        dr["Occ_Guest_Flag"],
                        dr["SendMsg_Flag"],
                        dr["Guest_Type"],
                        dr["RSVPTime"]
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetRSVPSchedule :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Returns the occasion ids and names linked to one schedule within one event, both as
        /// text.
        /// </summary>
        public DataTable GetRSVPScheduleOcc(int vRSVPSchId, int vEventId)
        {
            SqlConnection conn = null;
            try
            {
                ClearErrors();
                DataTable dt = new DataTable();
                dt.Columns.Add("OccId");
                dt.Columns.Add("OccName");

                string SPName = "spGetRSVPScheduleOcc";

                SqlParameter[] param = new SqlParameter[2];
                param[0] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[0].Value = vRSVPSchId;

                param[1] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[1].Value = vEventId;

                conn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    // Occ_Id and Occ_Name come from the procedure and fill OccId and OccName in
                    // that order.
                    dt.Rows.Add(
                        dr["Occ_Id"],
                        dr["Occ_Name"]
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetRSVPScheduleOcc :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Returns the templates linked to one schedule with their text and type, all three held as
        /// text.
        /// </summary>
        public DataTable GetSelectedRSVPTemp(int vRSVPSchId)
        {
            SqlConnection conn = null;
            try
            {
                ClearErrors();
                DataTable dt = new DataTable();
                dt.Columns.Add("TemplateId");
                dt.Columns.Add("RSVPTemplate");
                dt.Columns.Add("Type");

                string SPName = "spGetSelectedRSVPTemp";

                SqlParameter[] param = new SqlParameter[1];
                param[0] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[0].Value = vRSVPSchId;

                conn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    // Reader names Template_Id, RSVPTemplate and Type fill the three columns by
                    // position.
                    dt.Rows.Add(
                        dr["Template_Id"],
                        dr["RSVPTemplate"],
                        dr["Type"]
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetSelectedRSVPTemp :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Sends only the schedule id; the new status is chosen by the procedure, not by this
        /// method.
        /// </summary>
        public bool UpdateRSVPSchduleStatus(int vRSVPSchId)
        {
            try
            {
                ClearErrors();
                string SPName = "spUpdateRSVPSchduleStatus";
                SqlParameter[] param = new SqlParameter[1];

                param[0] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[0].Value = vRSVPSchId;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_UpdateRSVPSchduleStatus :" + e.Message;
                return false;
            }
        }

        public DataTable GetUserToken(string vUserId)
        {
            SqlConnection conn = null;

            try
            {
                ClearErrors();

                DataTable dt = new DataTable();
                dt.Columns.Add("UserId");
                dt.Columns.Add("UserToken");

                string SPName = "spGetUserToken";

                SqlParameter[] param = new SqlParameter[1];
                param[0] = new SqlParameter("@UserIds", SqlDbType.NVarChar);
                param[0].Value = vUserId;

                conn = ocSql.OpenDatabaseConnection();

                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    // Each row read adds one row here, so the table has as many rows as the
                    // procedure returns.
                    dt.Rows.Add(
                        dr["User_Id"],
                         dr["User_Token"]
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetUserToken :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Returns details for one occasion in one event in seven string columns, with date and
        /// time already turned into text.
        /// </summary>
        public DataTable GetOccAllDetails(int vOccId, int vEventId)
        {
            SqlConnection conn = null;

            try
            {
                ClearErrors();

                DataTable dt = new DataTable();
                dt.Columns.Add("OccId");
                dt.Columns.Add("OccName");
                dt.Columns.Add("OccDate");
                dt.Columns.Add("OccTime");
                dt.Columns.Add("VenueId");
                dt.Columns.Add("VenueName");
                dt.Columns.Add("EventImage");

                string SPName = "spGetOccAllDetails";

                SqlParameter[] param = new SqlParameter[2];

                param[0] = new SqlParameter("@OccId", SqlDbType.BigInt);
                param[0].Value = vOccId;

                param[1] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[1].Value = vEventId;

                conn = ocSql.OpenDatabaseConnection();

                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    // Occ_Date becomes "yyyy-MM-dd" text and Occ_Time becomes "HH:mm" text, so
                    // 19:05:30 is stored as "19:05". A DBNull in either throws and makes the whole
                    // result null.
                    dt.Rows.Add(
                        dr["Id"],
                        dr["Occ_Name"],
                        Convert.ToDateTime(dr["Occ_Date"]).ToString("yyyy-MM-dd"),
                        Convert.ToDateTime(dr["Occ_Time"]).ToString("HH:mm"),
                        dr["Venue_Id"],
                        dr["Venue_Name"],
                        dr["Event_Image"]
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetOccAllDetails :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Returns the id, first name and last name for one user in one event, all as text.
        /// </summary>
        public DataTable GetEventUserName(int vUserId, int vEventId)
        {
            SqlConnection conn = null;

            try
            {
                ClearErrors();

                DataTable dt = new DataTable();
                dt.Columns.Add("UserId");
                dt.Columns.Add("FirstName");
                dt.Columns.Add("LastName");

                string SPName = "spGetEventUserName";

                SqlParameter[] param = new SqlParameter[2];

                param[0] = new SqlParameter("@UserId", SqlDbType.BigInt);
                param[0].Value = vUserId;

                param[1] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[1].Value = vEventId;

                conn = ocSql.OpenDatabaseConnection();

                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    dt.Rows.Add(
                        dr["User_Id"],
                        dr["FirstName"],
                        dr["LastName"]
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetEventUserName :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Returns id, name and type rows for one event; the UserType column holds the reader's
        /// UserType_Id value as text.
        /// </summary>
        public DataTable GetEventBrideGroom(int vEventId)
        {
            SqlConnection conn = null;

            try
            {
                ClearErrors();

                DataTable dt = new DataTable();
                dt.Columns.Add("UserId");
                dt.Columns.Add("FirstName");
                dt.Columns.Add("LastName");
                dt.Columns.Add("UserType");

                string SPName = "spGetEventBrideGroom";

                SqlParameter[] param = new SqlParameter[1];
                param[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[0].Value = vEventId;

                conn = ocSql.OpenDatabaseConnection();

                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    dt.Rows.Add(
                        dr["User_Id"],
                        dr["FirstName"],
                        dr["LastName"],
                        dr["UserType_Id"]
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetEventBrideGroom :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Returns id, name, date, budget and occasion-name rows for one event, all stored as text
        /// without reformatting.
        /// </summary>
        public DataTable GetWeddingInfo(int vEventId)
        {
            SqlConnection conn = null;

            try
            {
                ClearErrors();
                DataTable dt = new DataTable();
                dt.Columns.Add("WeddingInfoId");
                dt.Columns.Add("WeddingName");
                dt.Columns.Add("WeddingDate");
                dt.Columns.Add("WeddingBudget");
                dt.Columns.Add("OccName");


                string SPName = "spGetWeddingInfo";
                // The connection is opened before the parameters are built; the finally block
                // releases it on either path.
                conn = ocSql.OpenDatabaseConnection();

                SqlParameter[] param = new SqlParameter[1];

                param[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[0].Value = vEventId;
                
                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    // Event_Name, Event_Date, Event_Budget and Occassion_Name, spelled as the
                    // procedure returns them, fill WeddingName, WeddingDate, WeddingBudget and
                    // OccName.
                    dt.Rows.Add(
                        dr["Id"],
                        dr["Event_Name"],
                        dr["Event_Date"],
                        dr["Event_Budget"],
                        dr["Occassion_Name"]
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetWeddingInfo :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Returns the guest ids linked to one schedule within one event in a single int column.
        /// </summary>
        public DataTable GetRSVPSchGuest(int vRSVPSchId, int vEventId)
        {
            SqlConnection conn = null;
            try
            {
                ClearErrors();
                DataTable dt = new DataTable();
                // This column is typed int, so each Guest_Id is converted on add; a value that
                // cannot convert throws and the call returns null.
                dt.Columns.Add("GuestId", typeof(int));

                string SPName = "spGetRSVPSchGuest";

                SqlParameter[] param = new SqlParameter[2];
                param[0] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[0].Value = vRSVPSchId;

                param[1] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[1].Value = vEventId;

                conn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                while (dr.Read())
                {
                    dt.Rows.Add(
                        dr["Guest_Id"]
                        );
                }

                dr.Close();

                return dt;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_GetRSVPSchGuest :" + e.Message;
                return null;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        /// <summary>
        /// Writes a notification log entry for one schedule; only the schedule id is sent, so any
        /// date recorded is chosen by the procedure.
        /// </summary>
        public bool StoreRSVPSchNotificationLog(int vRSVPSchId)
        {
            try
            {
                ClearErrors();
                string SPName = "spStoreRSVPSchNotificationLog";
                SqlParameter[] param = new SqlParameter[1];

                param[0] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[0].Value = vRSVPSchId;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreRSVPSchNotificationLog :" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Asks whether a notification log entry exists for one schedule on the day, month and year
        /// given as separate ints.
        /// </summary>
        public bool CheckRSVPSchNotificationLog(int vRSVPSchId, int vRSVPDay, int vRSVPMonth, int vRSVPYear)
        {
            SqlConnection conn = null;
            try
            {
                ClearErrors();

                string SPName = "spCheckRSVPSchNotificationLog";

                SqlParameter[] param = new SqlParameter[4];
                param[0] = new SqlParameter("@RSVPSchId", SqlDbType.BigInt);
                param[0].Value = vRSVPSchId;

                param[1] = new SqlParameter("@RSVPDay", SqlDbType.Int);
                param[1].Value = vRSVPDay;

                param[2] = new SqlParameter("@RSVPMonth", SqlDbType.Int);
                param[2].Value = vRSVPMonth;

                param[3] = new SqlParameter("@RSVPYear", SqlDbType.Int);
                param[3].Value = vRSVPYear;

                conn = ocSql.OpenDatabaseConnection();
                SqlDataReader dr = ocSql.ExecuteReader(conn, CommandType.StoredProcedure, SPName, param);

                // Only whether at least one row came back is used; no row is read, so the row's
                // contents never affect the answer.
                if (dr.HasRows)
                {
                    dr.Close();
                    return true;
                }

                dr.Close();
                return false;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_CheckRSVPSchNotificationLog :" + e.Message;
                // Failure returns false, the same as "no entry found", so a caller that acts on
                // false without reading ErrorFlag treats a failed check as "not yet logged".
                return false;
            }
            finally
            {
                ocSql.CloseDatabaseConncetion(conn);
            }
        }

        public bool StoreGuestEventTable(int vEventId, int vUserId, int vTableId, int vGuestStatus)
        {
            try
            {
                ClearErrors();
                string SPName = "spStoreGuestEventTable";
                SqlParameter[] param = new SqlParameter[4];

                param[0] = new SqlParameter("@EventId", SqlDbType.BigInt);
                param[0].Value = vEventId;

                param[1] = new SqlParameter("@GuestId", SqlDbType.BigInt);
                param[1].Value = vUserId;

                param[2] = new SqlParameter("@TableId", SqlDbType.BigInt);
                param[2].Value = vTableId;

                // Guest status goes out as TinyInt here but as Int in StoreOccGuestMaster, so this
                // call needs a value from 0 to 255.
                param[3] = new SqlParameter("@GuestStatus", SqlDbType.TinyInt);
                param[3].Value = vGuestStatus;

                ocSql.ExecuteNonQuery(ocSql.connString(), CommandType.StoredProcedure, SPName, param);

                return true;
            }
            catch (Exception e)
            {
                cErrorFlag = true;
                cErrorLog = "DB_StoreGuestEventTable :" + e.Message;
                return false;
            }
        }
        #endregion
    }
}
