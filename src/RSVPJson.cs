/*
 * Builds the JSON and XML replies for RSVP scheduling and sends RSVP invites and reminders by push
 * notification and email. Each public method clears the shared error state, pulls rows through the
 * RSVPDBHelper instance, shapes them into dictionaries or XmlDocument nodes, and passes
 * dictionaries to Jayrock through giveJson. Helpers signal failure by returning null, false or 0;
 * where 0 or false can be a real result, the helper's ErrorFlag decides. A failure is rethrown so
 * the method's single catch records it in ErrorFlag and ErrorLog with the method name in front.
 * RSVPEntryPoint stores a schedule and, for status "3", sends at once, while SendRSVPNotification
 * is the timed path that checks and writes a daily notification log per schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ErrorHandler;
using Common;
using Guest;
using Jayrock.Json;
using Jayrock.Json.Conversion;
using System.Xml;
using System.Xml.Serialization;

namespace RSVP
{
    /// <summary>
    /// Instances carry state between calls: ErrorFlag and ErrorLog describe only the most recent
    /// public call, because each working method calls ClearErrors first and sets both fields in its
    /// catch. The helper objects below are also shared by all calls on one instance, so a caller
    /// should read the error pair straight after the call it wants to judge, before making another
    /// call on the same object.
    /// </summary>
    public class RSVPJson
    {
        /// <summary>
        /// Becomes true only in a catch block; ClearErrors resets it at the start of each working
        /// call, so a true value never comes from an earlier call that has already been followed by
        /// another.
        /// </summary>
        private Boolean cErrorFlag;
        /// <summary>
        /// Holds the failing method's name and the exception text, for example "StoreRSVPEventTemp
        /// :" followed by the message; it is the empty string after ClearErrors and stays empty
        /// when a call succeeds.
        /// </summary>
        private String cErrorLog;       

        public void ClearErrors()
        {
            // Called first in each working public method so a flag left from an earlier failure is
            // not read as a failure of the current call; without it, one failed call would make
            // every later successful call look failed.
            cErrorFlag = false;
            cErrorLog = String.Empty;
        }

        public Boolean ErrorFlag
        {
            get { return cErrorFlag; }
            // The setter lets a caller reset or force the flag directly, but the next working call
            // overwrites it through ClearErrors and its own catch.
            set { cErrorFlag = value; }
        }

        public String ErrorLog
        {
            get { return cErrorLog; }
            // Like ErrorFlag, a value set here lasts only until the next working call clears it.
            set { cErrorLog = value; }
        }

        /// <summary>
        /// Used only in the catch blocks of GetRSVPSchedule, SendRSVPNotification,
        /// GetRSVPScheduleXML and GetRSVPScheduleByIdXML, which pass the error text plus the event
        /// id and the tag "Wedding" to GetErrorMessage; the other methods only fill ErrorLog.
        /// </summary>
        ErrorHandler.ErrorHandlerClass objErr = new ErrorHandler.ErrorHandlerClass();
        /// <summary>
        /// Supplies StoreDate and StoreTime, which turn the from_date, to_date and time strings of
        /// an incoming schedule JSON into DateTime values before they reach the database helper.
        /// </summary>
        Common.clsComman ocCommon = new Common.clsComman();
        /// <summary>
        /// Builds notification payloads, sends push notifications and RSVP mails, reads guest email
        /// addresses and produces the guest status list; after a null, false or empty result its
        /// own ErrorFlag and ErrorLog are checked in the same way as the database helper's.
        /// </summary>
        Guest.GuestXMLJson ocGuest = new Guest.GuestXMLJson();
        Guest.Guest ocGst = new Guest.Guest();
        /// <summary>
        /// The database helper behind nearly every call. It reports failure by returning null,
        /// false or 0 and leaves the reason in its ErrorLog, which the methods here rethrow as the
        /// exception message so it ends up in this class's ErrorLog.
        /// </summary>
        RSVPDBHelper ocRSVP;

        public RSVPJson()
        {
            // The constructor's only work; every other helper field is created by its declaration.
            ocRSVP = new RSVPDBHelper();
        }
        #region Usefull methods

        private String giveJson(Object convertme)
        {
            // Every JSON reply in this class passes through here. Jayrock exports a dictionary as
            // a JSON object and a list as an array, so a Dictionary<string,string> holding success
            // "1" and data "" becomes an object with those two string members, and a list of
            // dictionaries becomes an array of objects.
            String JsonString = JsonConvert.ExportToString(convertme);
            return JsonString;
        }
        private String HumanisedDate(DateTime date)
        {
            // Picks the English ordinal suffix from the day of the month: 1, 21 and 31 take "st",
            // 2 and 22 take "nd", 3 and 23 take "rd", and every other day, including 11, 12 and
            // 13, falls through to "th".
            String ending;

            switch (date.Day)
            {
                case 1:
                case 21:
                case 31:
                    ending = "st";
                    break;

                case 2:
                case 22:
                    ending = "nd";
                    break;

                case 3:
                case 23:
                    ending = "rd";
                    break;

                default:
                    ending = "th";
                    break;
            }

            // In "{0: d}" the leading space makes the format custom rather than the standard
            // short-date "d", so it yields a literal space and the day without a leading zero; the
            // result therefore starts with a space. For the 22nd of a March it gives " 22nd Mar"
            // followed by the four-digit year, with the month abbreviation taken from the current
            // culture.
            return string.Format("{0: d}{1} {0:MMM yyyy}", date, ending);
        }
        #endregion

        /// <summary>
        /// This method is use to get guest template during RSVP scheduling and create RSVP in guest login
        /// </summary>
        /// <param name="vEventId"></param>
        /// <param name="vUserId"></param>
        /// <param name="vRoleId"></param>
        /// <returns></returns>
        public string GetGuestTemplate(Int32 vEventId,Int32 vUserId,Int32 vRoleId)
        {
             // Returns one entry per schedule row found for the user's link to the event, each
             // with its template and its send time in three forms. Failures come back as an object
             // with success "0" and the message in data instead of an exception; a normal reply
             // has only the "RSVP" array and no success member, so callers tell the two apart by
             // which members are present.
             try
            {
                ClearErrors();
                // A zero id counts as failure only when the helper's ErrorFlag is set; with the
                // flag clear the method carries on and asks for templates with a user-event id of
                // 0.
                Int32 vUserEventId = ocRSVP.GetUserEventsIdForRole(vUserId,vEventId);
                if (vUserEventId == 0)
                {
                    if(ocRSVP.ErrorFlag)
                    {
                        throw new Exception(ocRSVP.ErrorLog);
                    }
                }
                // Unlike the id lookup above, a null table is always a failure, and the helper's
                // ErrorLog becomes the exception message.
                DataTable ldGuestTemp = ocRSVP.GetTemplateDetByGuestId(vEventId,vUserEventId);
                if (ldGuestTemp == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                List<Dictionary<string, object>> RSVPs = new List<Dictionary<string, object>>();
                Dictionary<string, object> nn;
                foreach (DataRow dr in ldGuestTemp.Rows)
                {
                    // Each conversion throws on DBNull or a value that cannot be converted, which
                    // ends the whole call in the catch rather than skipping the row.
                    Int32 RSVPSchId = Convert.ToInt32(dr["RSVPSchId"]);
                    Int32 NSchType = Convert.ToInt32(dr["ScheduleType"]);
                    DateTime NSendTime = Convert.ToDateTime(dr["SendTime"]);
                    nn = new Dictionary<string, object>();

                    // Templates are fetched per schedule row, so a reply with N schedules costs N
                    // further queries on top of the first one.
                    DataTable ldTemp = ocRSVP.GetSelectedRSVPTemp(RSVPSchId);
                    if (ldTemp == null)
                    {
                        throw new Exception(ocRSVP.ErrorLog);
                    }
                    // When the schedule has no template row, the entry still goes out, carrying
                    // only the three send-time members.
                    foreach (DataRow row in ldTemp.Rows)
                    {
                        nn.Add("TemplateId", Convert.ToString(row["TemplateId"]));
                        nn.Add("Template", Convert.ToString(row["RSVPTemplate"]));
                    }

                    // SendTime keeps the raw DateTime for the exporter, while NewSendDate and
                    // NewSendTime are display strings: a send time of 14:05 gives "02:05 PM" for
                    // NewSendTime under a culture that uses AM and PM designators.
                    nn.Add("SendTime", NSendTime);
                    String strFormatedDate = HumanisedDate(NSendTime);
                    nn.Add("NewSendDate", strFormatedDate);                    
                    nn.Add("NewSendTime", NSendTime.ToString("hh:mm tt"));
                    RSVPs.Add(nn);
                }
                // The reply is a single object whose "RSVP" member is the array built above; an
                // empty table gives an empty array, not an error.
                var TemplateReturn = new Dictionary<string, Object>();
                TemplateReturn.Add("RSVP", RSVPs);
                return giveJson(TemplateReturn);
            }
            catch(Exception ex)
            {
                // Catches every failure of the method, including conversion errors, and turns it
                // into the same success "0" reply shape used by the store and update methods.
                cErrorFlag = true;
                cErrorLog = "GetGuestTemplate :" + ex.Message;
                var TemplateReturn = new Dictionary<string, string>();
                TemplateReturn.Add("success", "0");
                TemplateReturn.Add("data", cErrorLog);
                return giveJson(TemplateReturn);
            }
        }
        /// <summary>
        /// This method is used to store RSVP event template
        /// </summary>
        /// <param name="vEventId"></param>
        /// <param name="vRSVPTemplate"></param>
        /// <param name="vCreatedBy"></param>
        /// <param name="vFlag"></param>
        /// <param name="vType"></param>
        /// <returns></returns>
        public String StoreRSVPEventTemp(Int32 vEventId, String vRSVPTemplate,Int32 vCreatedBy, Int32 vFlag, Int32 vType)
        {
            try
            {
                // Passes all five arguments straight to the helper; this layer adds only the JSON
                // wrapper, success "1" with empty data, or success "0" with the error text in
                // data.
                ClearErrors();
                bool llStoreTemp = ocRSVP.StoreRSVPEventTemp(vEventId, vRSVPTemplate,vCreatedBy, vFlag, vType);
                // A false result is treated as failure without consulting the helper's ErrorFlag,
                // unlike the checks on counts and ids elsewhere in this class.
                if (llStoreTemp == false)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                var TemplateReturn = new Dictionary<string, string>();
                TemplateReturn.Add("success", "1");
                TemplateReturn.Add("data", "");
                return giveJson(TemplateReturn);
            }
            catch(Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "StoreRSVPEventTemp :" + ex.Message;
                var TemplateReturn = new Dictionary<string, string>();
                TemplateReturn.Add("success", "0");
                TemplateReturn.Add("data", cErrorLog);
                return giveJson(TemplateReturn);
            }
        }

        /// <summary>
        /// This method is used to get RSVP event template
        /// </summary>
        /// <param name="vEventId"></param>
        /// <param name="vFlag"></param>
        /// <returns></returns>
        public String GetRSVPEventTemp(Int32 vEventId, Int32 vFlag)
        {
            try
            {
                // Returns the event's templates with the bride and groom names filled in. On
                // failure it returns the bare ErrorLog text rather than JSON, so a caller parsing
                // the result must be ready for either shape.
                ClearErrors();
                DataTable ldTemp = ocRSVP.GetRSVPEventTemp(vEventId,vFlag);
                if (ldTemp == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                string vText = string.Empty;
                // Names are loaded once, before the template loop, so every template of the event
                // receives the same two names.
                DataTable ldBrideGroom = ocRSVP.GetEventBrideGroom(vEventId);
                if (ldBrideGroom == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                string vBride = string.Empty;
                string vGroom = string.Empty;
                foreach(DataRow dr in ldBrideGroom.Rows)
                {
                    // Rows with UserType 3 or 6 set the bride name and rows with 2 or 5 the groom
                    // name, each as first name, a space and last name. If several rows match, the
                    // last one wins; if none match, the name stays empty and the placeholder is
                    // replaced by an empty string.
                    Int32 vUserType = Convert.ToInt32(dr["UserType"]);
                    if(vUserType == 3 || vUserType == 6)
                    {
                        vBride = Convert.ToString(dr["FirstName"]) + " " + Convert.ToString(dr["LastName"]);
                    }
                    if (vUserType == 2 || vUserType == 5)
                    {
                        vGroom = Convert.ToString(dr["FirstName"]) + " " + Convert.ToString(dr["LastName"]);
                    }
                }
                var vEventTemp = new List<Dictionary<string, string>>();                
               
                foreach (DataRow dr in ldTemp.Rows)
                {
                    Dictionary<string, string> nn;
                    nn = new Dictionary<string, string>();
                    // Replace swaps every occurrence of [[BrideName]] and then [[GroomName]],
                    // matched case-sensitively; any other placeholder in the template, such as
                    // [[GuestName]], is left in the text untouched.
                    vText = Convert.ToString(dr["RSVPTemplate"]).Replace("[[BrideName]]", vBride);
                    vText = vText.Replace("[[GroomName]]", vGroom);
                    nn.Add("TemplateId", Convert.ToString(dr["TemplateId"]));
                    nn.Add("RSVPTemplate", vText);
                    vEventTemp.Add(nn);                    
                }                
                
                // The reply is an object whose "RSVPTemplate" member is an array of objects
                // holding TemplateId and the filled text; an event with no templates gets an empty
                // array.
                var RSVPReturn = new Dictionary<string, object>();
                RSVPReturn.Add("RSVPTemplate", vEventTemp);
                return giveJson(RSVPReturn);                
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "GetRSVPEventTemp :" + ex.Message;
                return cErrorLog;
            }
        }
        /// <summary>
        /// This method is use to update RSVP event template
        /// </summary>
        /// <param name="vEventTempId"></param>
        /// <param name="vEventId"></param>
        /// <param name="vRSVPTemplate"></param>
        /// <returns></returns>
        public string UpdateRSVPEventTemp(Int32 vEventTempId, Int32 vEventId, String vRSVPTemplate)
        {
            try
            {
                // Same contract as StoreRSVPEventTemp: a false result from the helper is always
                // failure, and the reply is success "1" with empty data or success "0" with the
                // error text.
                ClearErrors();
                bool llUpdateTemp = ocRSVP.UpdateRSVPEventTemp(vEventTempId, vEventId, vRSVPTemplate);
                if (llUpdateTemp == false)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                var TemplateReturn = new Dictionary<string, string>();
                TemplateReturn.Add("success", "1");
                TemplateReturn.Add("data", "");
                return giveJson(TemplateReturn);
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "UpdateRSVPEventTemp :" + ex.Message;
                var TemplateReturn = new Dictionary<string, string>();
                TemplateReturn.Add("success", "0");
                TemplateReturn.Add("data", cErrorLog);
                return giveJson(TemplateReturn); 
            }
        }

        /// <summary>
        /// This method is use to get RSVP Template Column
        /// </summary>
        /// <param name="vOccIds"></param>
        /// <param name="vEventId"></param>
        /// <returns></returns>
        public String GetRSVPTemplateColumn(String vOccIds, Int32 vEventId)
        {
            try
            {
                // Builds the columns a template editor can offer: fixed columns from the helper
                // marked Flag "1", then one entry per occurrence row marked Flag "0", whose
                // ColumnId is the occurrence id. vOccIds is a comma-separated list of integers; an
                // empty string skips the occurrence part, and a piece that is not an integer, such
                // as the empty piece in "4,,5", throws FormatException and the method returns the
                // bare error text.
                ClearErrors();
                DataTable ldCol = ocRSVP.GetRSVPTemplateColumn();
                if (ldCol == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                var vTempCol = new List<Dictionary<string, string>>();
                Dictionary<string, string> nn;
                foreach (DataRow dr in ldCol.Rows)
                {
                    nn = new Dictionary<string, string>();
                    nn.Add("ColumnId", Convert.ToString(dr["ColumnId"]));
                    nn.Add("ColumnName", Convert.ToString(dr["ColumnName"]));
                    nn.Add("Flag", "1");// flag for column
                    vTempCol.Add(nn);
                }

                // A null vOccIds passes this test and then fails at Split, which also ends in the
                // catch and returns the plain error text.
                if (vOccIds != "")
                {
                    String[] arrOccIds = vOccIds.Split(',');
                    for (int i = 0; i < arrOccIds.Length; i++)
                    {
                        int vOccId = Convert.ToInt32(arrOccIds[i]);

                        // Each id queries that occurrence within this event; an id with no
                        // matching row adds nothing to the list, so absent ids are dropped
                        // quietly.
                        DataTable ldOcc = ocRSVP.GetOccAllDetails(vOccId, vEventId);
                        if (ldOcc == null)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }
                        foreach (DataRow dr in ldOcc.Rows)
                        {
                            String vOccName = Convert.ToString(dr["OccName"]);
                            DateTime vOccDate = Convert.ToDateTime(dr["OccDate"]);
                            DateTime vOccTime = Convert.ToDateTime(dr["OccTime"]);
                            nn = new Dictionary<string, string>();
                            nn.Add("ColumnId", Convert.ToString(vOccId));
                            // A date of 1900-01-01 and a time of 00:00 are each treated as unset
                            // and left out of the name. With OccName "Dinner": unset date and
                            // 19:30 gives "Dinner-19:30"; a set date at 00:00 gives "Dinner-" plus
                            // the date as dd-MM-yyyy; both set gives name, date and 24-hour time
                            // joined by hyphens; both unset gives just "Dinner".
                            if (vOccDate.ToString("yyyy-MM-dd") == "1900-01-01")
                            {
                                if (vOccTime.ToString("HH:mm") == "00:00")
                                {
                                    nn.Add("ColumnName", vOccName);
                                }
                                else
                                {
                                    nn.Add("ColumnName", vOccName + "-" + vOccTime.ToString("HH:mm"));

                                }
                            }
                            else
                            {
                                if (vOccTime.ToString("HH:mm") == "00:00")
                                {
                                    nn.Add("ColumnName", vOccName + "-" + vOccDate.ToString("dd-MM-yyyy"));
                                }
                                else
                                {
                                    nn.Add("ColumnName", vOccName + "-" + vOccDate.ToString("dd-MM-yyyy") + "-" + vOccTime.ToString("HH:mm"));
                                   
                                } 
                            }
                            nn.Add("Flag", "0");//flag for occurrance
                            vTempCol.Add(nn);
                        }
                    }
                }
                // All fixed columns come before all occurrence columns in the array, and
                // occurrences keep the order of the ids in vOccIds.
                var RSVPReturn = new Dictionary<string, object>();
                RSVPReturn.Add("RSVPColumn", vTempCol);
                return giveJson(RSVPReturn);
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "GetRSVPTemplateColumn :" + ex.Message;
                return cErrorLog;
            }
        }

        /// <summary>
        /// This method is use to update RSVP occurrance and guest
        /// </summary>
        /// <param name="vRSVPJson"></param>
        /// <param name="vEventId"></param>
        /// <param name="vUserId"></param>
        /// <param name="vRSVPSchId"></param>
        /// <returns></returns>
        public string UpdateRSVPSchOccAndGuest(string vRSVPJson, Int32 vEventId, Int32 vUserId, Int32 vRSVPSchId)
        {
            try
            {
                // Replaces a schedule's occurrence and guest links: both link sets are deleted
                // first, then rebuilt from the comma-separated OccIds and GuestIds members of the
                // JSON. This method makes no attempt to undo earlier steps when a later one fails,
                // such as a bad id partway through a list.
                ClearErrors();
                DateTime vCreatedDate = DateTime.Now;
                // GuestIds and OccIds are read as text such as "12,15"; an empty string means no
                // links of that kind. Both members must be present, since each value is turned
                // into a string with ToString.
                JsonObject UpdateRSVPResponse = JsonConvert.Import<JsonObject>(vRSVPJson);
                String vGuestIds = UpdateRSVPResponse["GuestIds"].ToString();
                String vOccIds = UpdateRSVPResponse["OccIds"].ToString();

                // A false return with the helper's flag clear is ignored and the method goes on,
                // so only a reported error stops the replacement here.
                bool RSDel = ocRSVP.DeleteRSVPSchduleOccAll(vRSVPSchId);
                if (RSDel == false)
                {
                    if (ocRSVP.ErrorFlag)
                    {
                        throw new Exception(ocRSVP.ErrorLog);
                    }
                }

                // Guest links are deleted after occurrence links and before any insert, so the
                // inserts below always start from an empty set for this schedule.
                bool GSDel = ocRSVP.DeleteRSVPSchduleGuestAll(vRSVPSchId);
                if (GSDel == false)
                {
                    if (ocRSVP.ErrorFlag)
                    {
                        throw new Exception(ocRSVP.ErrorLog);
                    }
                }

                // Pieces are split with empty entries kept, so a trailing comma in "3,4," yields
                // an empty piece that Convert.ToInt32 rejects, ending the call after the deletes
                // and the earlier inserts have run.
                if (vOccIds != string.Empty)
                {
                    String[] vArrOccId = vOccIds.Split(',');
                    for (int i = 0; i < vArrOccId.Length; i++)
                    {
                        int vOccId = Convert.ToInt32(vArrOccId[i]);
                        bool ltOcc = ocRSVP.StoreRSVPSchduleOcc(vRSVPSchId, vOccId);
                        if (ltOcc == false)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }
                    }
                }

                // Every guest link gets the same vCreatedDate, taken once at the start of the
                // call, together with vUserId as the creator.
                if (vGuestIds != string.Empty)
                {
                    String[] vArrGuestId = vGuestIds.Split(',');
                    for (int i = 0; i < vArrGuestId.Length; i++)
                    {
                        Int32 vGuestId = Convert.ToInt32(vArrGuestId[i]);
                        bool ltGst = ocRSVP.StoreRSVPScheduleGuest(vRSVPSchId, vGuestId, vUserId, vCreatedDate);
                        if (ltGst == false)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }
                    }
                }
                // Success reply in the standard shape, success "1" with empty data; the link lists
                // themselves are not echoed back.
                var PublishReturn = new Dictionary<string, string>();
                PublishReturn.Add("success", "1");
                PublishReturn.Add("data", "");
                return giveJson(PublishReturn); 
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "UpdateRSVPSchOccAndGuest :" + ex.Message;
                var PublishReturn = new Dictionary<string, string>();
                PublishReturn.Add("success", "0");
                PublishReturn.Add("data",cErrorLog);
                return giveJson(PublishReturn);
            }
        }

        /// <summary>
        /// This method is update RSVPScheduleTable
        /// </summary>
        /// <param name="vUserId"></param>
        /// <param name="vEventTempId"></param>
        /// <param name="vEventId"></param>
        /// <param name="vRSVPTemplate"></param>
        /// <param name="vRSVPSchId"></param>
        /// <param name="vRSVPJson"></param>
        /// <param name="vFlag"></param>
        /// <returns></returns>
        public string UpdateRSVPSchedule(Int32 vUserId,Int32 vEventTempId,Int32 vEventId,String vRSVPTemplate,Int32 vRSVPSchId,string vRSVPJson,Int32 vFlag)
        {
            try
            {
                // vFlag chooses the work: 1 edits or replaces the template text, 2 rewrites the
                // schedule's timing and options from vRSVPJson. Any other value does nothing and
                // still returns success "1". The two branches never both run, since vFlag holds
                // one value.
                ClearErrors();

                if (vFlag == 1)
                {
                    // A template id of 0 means there is no template to touch, and the flag 1
                    // branch then does nothing at all.
                    if (vEventTempId != 0)
                    {
                        // The count decides whether the template can be edited in place. Exactly 1
                        // updates it directly; any other count, including 0 when the helper
                        // reports no error, stores the text as a new event template and points
                        // this schedule at the new id, leaving the old template row as it was.
                        Int32 vEventTempCount = ocRSVP.GetRSVPEventTempCount(vEventTempId);
                        if (vEventTempCount == 0)
                        {
                            if (ocRSVP.ErrorFlag)
                            {
                                throw new Exception(ocRSVP.ErrorLog);
                            }
                        }
                        if (vEventTempCount == 1)
                        {
                            Boolean UpdateTemp = ocRSVP.UpdateRSVPEventTemp(vEventTempId, vEventId, vRSVPTemplate);
                            if (UpdateTemp == false)
                            {
                                throw new Exception(ocRSVP.ErrorLog);
                            }
                        }
                        else
                        {
                            int vTemplateType = 3;//event template type.3=for rsvp event template,. 4=for rsvp schedule template
                            // vFlag is 1 on this path, so the new template is always stored with
                            // flag 1 and template type 3, with vUserId as its creator.
                            int StoreTempId = ocRSVP.StoreRSVPEventTempId(vEventId, vRSVPTemplate, vUserId, vFlag, vTemplateType);
                            if (StoreTempId == 0)
                            {
                                throw new Exception(ocRSVP.ErrorLog);
                            }
                            // A false result with the helper's flag clear is not treated as
                            // failure, and the method still reports success.
                            Boolean UpdateSchTemp = ocRSVP.UpdateTempIdByRSVPSchId(StoreTempId, vRSVPSchId);
                            if (UpdateSchTemp == false)
                            {
                                if (ocRSVP.ErrorFlag)
                                {
                                    throw new Exception(ocRSVP.ErrorLog);
                                }
                            }
                        }
                    }
                }
                if (vFlag == 2)
                {
                    DateTime vCreatedDate = DateTime.Now;
                    // Reads the same member names as RSVPEntryPoint, including the spelling
                    // "TuesDay"; every member must be present because each is turned into a
                    // string. The day members, status, template_send, Guest_status and
                    // Occ_guest_flag must hold integer text, since Convert.ToInt32 parses them
                    // below.
                    JsonObject UpdateRSVPResponse = JsonConvert.Import<JsonObject>(vRSVPJson);
                    String vGuestStatus = UpdateRSVPResponse["Guest_status"].ToString();
                    String vTemplateSend = UpdateRSVPResponse["template_send"].ToString();
                    String vStatus = UpdateRSVPResponse["status"].ToString();
                    String vFromDate = UpdateRSVPResponse["from_date"].ToString();
                    String vToDate = UpdateRSVPResponse["to_date"].ToString();
                    String vTime = UpdateRSVPResponse["time"].ToString();
                    String vMonday = UpdateRSVPResponse["Monday"].ToString();
                    String vTuesday = UpdateRSVPResponse["TuesDay"].ToString();
                    String vWednesday = UpdateRSVPResponse["Wednesday"].ToString();
                    String vThursday = UpdateRSVPResponse["Thursday"].ToString();
                    String vFriday = UpdateRSVPResponse["Friday"].ToString();
                    String vSaturday = UpdateRSVPResponse["Saturday"].ToString();
                    String vSunday = UpdateRSVPResponse["Sunday"].ToString();
                    String vIndivOccFlag = UpdateRSVPResponse["Occ_guest_flag"].ToString();                 
                   
                    // StoreDate and StoreTime convert the strings; only the date part of each date
                    // is passed on, while vTimeS carries the time of day separately.
                    DateTime vUpdateFromDate = ocCommon.StoreDate(vFromDate);
                    DateTime vUpdateToDate = ocCommon.StoreDate(vToDate);
                    DateTime vTimeS = ocCommon.StoreTime(vTime);
                    // Passed in the slot after the to-date; 1900-01-01 is the same value this file
                    // compares against elsewhere to mean that no date is set.
                    DateTime vStorenull = new DateTime(1900, 1, 1);                  
                    // Argument order follows the helper's signature, with Sunday first among the
                    // day flags even though the JSON is read starting from Monday; the 0 just
                    // before vRSVPSchId is a fixed value.
                    Boolean lfRSVPSchedule = ocRSVP.UpdateRSVPSchedule(vEventId, Convert.ToInt32(vStatus), vUpdateFromDate.Date, vUpdateToDate.Date, vStorenull, Convert.ToInt32(vSunday), Convert.ToInt32(vMonday), Convert.ToInt32(vTuesday), Convert.ToInt32(vWednesday), Convert.ToInt32(vThursday), Convert.ToInt32(vFriday), Convert.ToInt32(vSaturday), Convert.ToInt32(vIndivOccFlag), Convert.ToInt32(vTemplateSend), Convert.ToInt32(vGuestStatus), vUserId, vCreatedDate, vTimeS, 0,vRSVPSchId);
                    if (lfRSVPSchedule == false)
                    {
                        if (ocRSVP.ErrorFlag)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }
                    }
                }
                var PublishReturn = new Dictionary<string, string>();
                PublishReturn.Add("success", "1");
                PublishReturn.Add("data", "");
                return giveJson(PublishReturn);
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "UpdateRSVPSchedule :" + ex.Message;
                var PublishReturn = new Dictionary<string, string>();
                PublishReturn.Add("success", "0");
                PublishReturn.Add("data", cErrorLog);
                return giveJson(PublishReturn); 
            }
        }
       
        /// <summary>
        /// This method is use for create RSVP webservice
        /// </summary>
        /// <param name="vRSVPJson"></param>
        /// <param name="vEventId"></param>
        /// <param name="vUserId"></param>
        /// <param name="vRSVPSchId"></param>
        /// <param name="vFlag"></param>
        /// <param name="vPath"></param>
        /// <returns></returns>
        public string RSVPEntryPoint(string vRSVPJson, Int32 vEventId, Int32 vUserId, Int32 vRSVPSchId, Int32 vFlag, string vPath)
        {
            try
            {
                // Stores a schedule from the app's JSON and, when status is "3", sends the RSVP at
                // once to each listed guest by push and email. A non-zero vRSVPSchId marks an
                // existing schedule: its status is updated first and the id is passed to
                // StoreRSVPScheduleId with the new values. The reply carries the resulting
                // schedule id in RSVPSchduleId, or "0" there on failure.
                ClearErrors();
                if (vRSVPSchId != 0)
                {
                    // Runs before the JSON is parsed, so a malformed body still leaves this status
                    // change in place when the call fails.
                    Boolean RSUpdate = ocRSVP.UpdateRSVPSchduleStatus(vRSVPSchId);
                    if (RSUpdate == false)
                    {
                        throw new Exception(ocRSVP.ErrorLog);
                    }
                }
                DateTime vCreatedDate = DateTime.Now;
                // Every member read below must be present. Selecttemplate_id must be integer text,
                // and 0 means the text in Selecttemaplate_text is to be stored as a new template.
                // Member names are matched exactly, including "TuesDay" and
                // "Selecttemaplate_text".
                JsonObject oCreateRSVPResponse = JsonConvert.Import<JsonObject>(vRSVPJson);
                String vGuestIds = oCreateRSVPResponse["GuestIds"].ToString();
                String vOccIds = oCreateRSVPResponse["OccIds"].ToString();
                String vGuestStatus = oCreateRSVPResponse["Guest_status"].ToString();
                String vTemplateSend = oCreateRSVPResponse["template_send"].ToString();
                Int32 vSelecttemplate_id = Convert.ToInt32(oCreateRSVPResponse["Selecttemplate_id"].ToString());
                String vSelecttemaplate_text = oCreateRSVPResponse["Selecttemaplate_text"].ToString();
                String vStatus = oCreateRSVPResponse["status"].ToString();
                String vFromDate = oCreateRSVPResponse["from_date"].ToString();
                String vToDate = oCreateRSVPResponse["to_date"].ToString();
                String vTime = oCreateRSVPResponse["time"].ToString();
                String vMonday = oCreateRSVPResponse["Monday"].ToString();
                String vTuesday = oCreateRSVPResponse["TuesDay"].ToString();
                String vWednesday = oCreateRSVPResponse["Wednesday"].ToString();
                String vThursday = oCreateRSVPResponse["Thursday"].ToString();
                String vFriday = oCreateRSVPResponse["Friday"].ToString();
                String vSaturday = oCreateRSVPResponse["Saturday"].ToString();
                String vSunday = oCreateRSVPResponse["Sunday"].ToString();
                String vIndivOccFlag = oCreateRSVPResponse["Occ_guest_flag"].ToString();                

                // The strings become DateTime values here; only the date parts of the two dates
                // are passed on, and vTimeS supplies the time of day.
                DateTime vFromDateS = ocCommon.StoreDate(vFromDate);
                DateTime vToDateS = ocCommon.StoreDate(vToDate);
                DateTime vTimeS = ocCommon.StoreTime(vTime);
                // Template type stays 0 when vFlag is neither 1 nor 2, and that 0 is then passed
                // to the helper with the new template.
                int vTemplateType = 0;
                if (vSelecttemplate_id == 0)
                {
                    if (vFlag == 1)
                    {
                        vTemplateType = 3;//event template type.3=for rsvp event template,. 4=for rsvp schedule template                        
                    }
                    if (vFlag == 2)
                    {
                        vTemplateType = 4;//event template type.3=for rsvp event template,. 4=for rsvp schedule template                        
                    }
                    // After this call vSelecttemplate_id names a stored template, either the one
                    // chosen in the app or the one just created; 0 here is treated as failure.
                    vSelecttemplate_id = ocRSVP.StoreRSVPEventTempId(vEventId, vSelecttemaplate_text, vUserId, vFlag, vTemplateType);

                    if (vSelecttemplate_id == 0)
                    {
                        throw new Exception(ocRSVP.ErrorLog);
                    }
                }
                DateTime vStorenull = new DateTime(1900, 1, 1);

                // A returned id of 0 is failure; any other value is the schedule id used for every
                // link, the template link and the reply.
                Int32 vRSVPSchduleId = ocRSVP.StoreRSVPScheduleId(vEventId, Convert.ToInt32(vStatus), vFromDateS.Date, vToDateS.Date, vStorenull, Convert.ToInt32(vSunday), Convert.ToInt32(vMonday), Convert.ToInt32(vTuesday), Convert.ToInt32(vWednesday), Convert.ToInt32(vThursday), Convert.ToInt32(vFriday), Convert.ToInt32(vSaturday), Convert.ToInt32(vIndivOccFlag), Convert.ToInt32(vTemplateSend), Convert.ToInt32(vGuestStatus), vUserId, vCreatedDate, vTimeS, vRSVPSchId);
                if (vRSVPSchduleId == 0)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                // OccIds and GuestIds are split on commas with empty pieces kept, so "3,,4" fails
                // on the empty piece. The send loop further down splits OccIds with
                // RemoveEmptyEntries instead, but it is reached only after these stores have
                // succeeded.
                if (vOccIds != string.Empty)
                {
                    String[] vArrOccId = vOccIds.Split(',');
                    for (int i = 0; i < vArrOccId.Length; i++)
                    {
                        int vOccId = Convert.ToInt32(vArrOccId[i]);
                        bool ltOcc = ocRSVP.StoreRSVPSchduleOcc(vRSVPSchduleId, vOccId);
                        if (ltOcc == false)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }
                    }
                }
                if (vGuestIds != string.Empty)
                {
                    String[] vArrGuestId = vGuestIds.Split(',');
                    for (int i = 0; i < vArrGuestId.Length; i++)
                    {
                        Int32 vGuestId = Convert.ToInt32(vArrGuestId[i]);
                        // Each guest link records vUserId and the single vCreatedDate taken before
                        // parsing, so all links of one call share one timestamp.
                        bool ltGst = ocRSVP.StoreRSVPScheduleGuest(vRSVPSchduleId, vGuestId, vUserId, vCreatedDate);
                        if (ltGst == false)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }
                    }
                }
                // Links the schedule to its template; the other methods read this link back
                // through GetSelectedRSVPTemp.
                bool ltTemplate = ocRSVP.StoreRSVPSchTemplate(vRSVPSchduleId, vSelecttemplate_id);
                if (ltTemplate == false)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                // Status is compared as the text that came in the JSON; any status other than "3"
                // only stores the schedule and its links here, and no message is sent by this
                // call.
                if (vStatus == "3")//rsvp reccuring
                {
                   

                    // If several wedding rows come back the last one wins; with none, the name
                    // stays empty and [[EventDate]] becomes "01-01-1900" from the default date
                    // below.
                    DataTable ldWedding = ocRSVP.GetWeddingInfo(vEventId);
                    if (ldWedding == null)
                    {
                        throw new Exception(ocRSVP.ErrorLog);
                    }
                    string vWeddingName = string.Empty;
                    DateTime vWeddingDate = new DateTime(1900, 1, 1);

                    foreach (DataRow dr in ldWedding.Rows)
                    {
                        vWeddingName = Convert.ToString(dr["WeddingName"]);
                        vWeddingDate = Convert.ToDateTime(dr["WeddingDate"]);
                    }
                    vSelecttemaplate_text = vSelecttemaplate_text.Replace("[[EventName]]", vWeddingName);
                    // Placeholders are filled in a fixed order: event name and date, then bride
                    // and groom, then [[GuestName]] per guest, so the shared text is built once
                    // and only the guest name differs per guest.
                    vSelecttemaplate_text = vSelecttemaplate_text.Replace("[[EventDate]]", vWeddingDate.ToString("dd-MM-yyyy"));

                    DataTable ldBrideGroom = ocRSVP.GetEventBrideGroom(vEventId);
                    if (ldBrideGroom == null)
                    {
                        throw new Exception(ocRSVP.ErrorLog);
                    }
                    string vBride = string.Empty;
                    string vGroom = string.Empty;

                    foreach (DataRow dr in ldBrideGroom.Rows)
                    {
                        Int32 vUserType = Convert.ToInt32(dr["UserType"]);
                        // Same name rule as GetRSVPEventTemp: UserType 3 or 6 gives the bride and
                        // 2 or 5 the groom, with the last matching row winning.
                        if (vUserType == 3 || vUserType == 6)
                        {
                            vBride = Convert.ToString(dr["FirstName"]) + " " + Convert.ToString(dr["LastName"]);
                        }
                        if (vUserType == 2 || vUserType == 5)
                        {
                            vGroom = Convert.ToString(dr["FirstName"]) + " " + Convert.ToString(dr["LastName"]);
                        }
                    }
                    vSelecttemaplate_text = vSelecttemaplate_text.Replace("[[BrideName]]", vBride);
                    vSelecttemaplate_text = vSelecttemaplate_text.Replace("[[GroomName]]", vGroom);

                    if (vGuestIds != string.Empty)
                    {
                        String[] vArrGuestId = vGuestIds.Split(',');
                        // Guests are handled one after another, but a failure for one guest throws
                        // out of the whole loop, so guests after it get nothing and no
                        // notification log is written for the schedule.
                        for (int i = 0; i < vArrGuestId.Length; i++)
                        {
                            // Once set, it skips the whole message, push and email block for this
                            // guest's remaining occurrences. It is set only after a successful
                            // reminder push when vFlag is 2, so an updated RSVP's reminder goes
                            // once per guest, while invites and vFlag 1 reminders repeat for each
                            // occurrence.
                            bool Flag=false;
                            Int32 vGuestId = Convert.ToInt32(vArrGuestId[i]);
                            DataTable ldGuest = ocRSVP.GetEventUserName(vGuestId, vEventId);
                            if (ldGuest == null)
                            {
                                throw new Exception(ocRSVP.ErrorLog);
                            }
                            string vGuestName = string.Empty;
                            foreach (DataRow dr in ldGuest.Rows)
                            {
                                vGuestName = Convert.ToString(dr["FirstName"]) + " " + Convert.ToString(dr["LastName"]);
                            }
                            string vGuestText = vSelecttemaplate_text.Replace("[[GuestName]]", vGuestName);
                            // RemoveEmptyEntries makes a trailing comma harmless: "3,4," yields
                            // two ids. An empty OccIds gives no occurrences, and the guest then
                            // gets neither push nor email.
                            String[] vArrOccId = vOccIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            for (int j = 0; j < vArrOccId.Length; j++)
                            {
                                Int32 vOccId = Convert.ToInt32(vArrOccId[j]);
                                // A status of 0 counts as failure only when the helper's flag is
                                // set; a real 0 is kept and later decides whether an invite is
                                // pushed when Guest_status is "1".
                                Int32 vStatusE = ocRSVP.GetGuestOccStatus(vOccId, vGuestId);
                                if (vStatusE == 0)
                                {
                                    if (ocRSVP.ErrorFlag)
                                    {
                                        throw new Exception(ocRSVP.ErrorLog);
                                    }
                                }
                                // With Guest_status "2", a guest whose occurrence status is 5 or 3
                                // gets a StoreOccGuestMaster call with the zeros shown and vUserId
                                // as the actor. vStatusE is not read again, so the push decision
                                // below uses the status from before this store.
                                if (vGuestStatus == "2")
                                {
                                    if (vStatusE == 5 || vStatusE == 3)
                                    {
                                        Boolean StoreStatus = ocRSVP.StoreOccGuestMaster(vOccId, vGuestId, 0, 0, 0, vUserId, vCreatedDate);
                                        if (StoreStatus == false)
                                        {
                                            if (ocRSVP.ErrorFlag)
                                            {
                                                throw new Exception(ocRSVP.ErrorLog);
                                            }
                                        }
                                    }
                                }
                                if (Flag == false)
                                {
                                    // Pushes go out only when this setting equals 1; the email
                                    // further down does not depend on it.
                                    int vENotiStatus = ocRSVP.CheckUserRSVPNoti(vGuestId);
                                    if (vENotiStatus == 0)
                                    {
                                        if (ocRSVP.ErrorFlag)
                                        {
                                            throw new Exception(ocRSVP.ErrorLog);
                                        }
                                    }

                                    // The template's type, looked up by the schedule's template
                                    // id, decides whether the companion sentence is added; type 1
                                    // adds it.
                                    int vTempType = ocRSVP.GetRSVPTempType(vSelecttemplate_id);
                                    if (vTempType == 0)
                                    {
                                        if (ocRSVP.ErrorFlag)
                                        {
                                            throw new Exception(ocRSVP.ErrorLog);
                                        }
                                    }
                                  
                                        string vMessage = vGuestText;
                                        if (vTempType == 1)
                                        {
                                            // Example: guest text "Please reply" with 2 companions
                                            // becomes "Please reply Don't forget to add 2
                                            // companions with you." and the period check below
                                            // then leaves it as it is, since it already ends in a
                                            // period.
                                            Int32 vCompCount = ocRSVP.GetGuestCompCount(vGuestId, vOccId);
                                            if (vCompCount == 0)
                                            {
                                                if (ocRSVP.ErrorFlag)
                                                {
                                                    throw new Exception(ocRSVP.ErrorLog);
                                                }
                                            }
                                            if (vCompCount != 0)
                                            {
                                                vMessage = vGuestText + " Don't forget to add " + vCompCount + " companions with you.";
                                            }
                                        }
                                        // Adds a final period when one is absent: "See you soon"
                                        // becomes "See you soon." while text already ending in "."
                                        // is kept unchanged.
                                        var lastChar = vMessage[vMessage.Length - 1];
                                        if (lastChar == '.')
                                        { }
                                        else
                                        {
                                            vMessage = vMessage + ".";
                                        }

                                        // GuestId and vGType come from the last row; with no rows
                                        // both stay 0 and the push block is skipped, though the
                                        // email is still attempted. The token lookup uses the
                                        // GuestId from this row, not vGuestId.
                                        DataTable ldUsr = ocRSVP.GetGuestIdAndType(vGuestId);
                                        if (ldUsr == null)
                                        {
                                            if (ocRSVP.ErrorFlag)
                                            {
                                                throw new Exception(ocRSVP.ErrorLog);
                                            }
                                        }
                                        int GuestId = 0; int vGType = 0;
                                        if (ldUsr.Rows.Count > 0)
                                        {
                                            foreach (DataRow dr in ldUsr.Rows)
                                            {
                                                GuestId = Convert.ToInt32(dr["GuestId"]);
                                                vGType = Convert.ToInt32(dr["GuestType"]);
                                            }
                                        }
                                        // Only guest types 1 and 2 have tokens looked up, and each
                                        // token row may get its own push.
                                        if (vGType == 1 || vGType == 2)
                                        {
                                            DataTable ldToken = ocRSVP.GetUserToken(Convert.ToString(GuestId));
                                            if (ldToken == null)
                                            {
                                                throw new Exception(ocRSVP.ErrorLog);
                                            }
                                            String vUserToken = string.Empty;
                                            bool loopflag = false;
                                            var vTransDetails = new Dictionary<string, object>();
                                           
                                            // On each token row vMessage is stripped of HTML,
                                            // which also changes the text mailed later. The
                                            // Message member is added only on the first pass,
                                            // since Dictionary.Add would throw on a repeated key,
                                            // and the payload is rebuilt for every row from the
                                            // same message.
                                            foreach (DataRow dr in ldToken.Rows)
                                            {
                                                vMessage = StripHTML(vMessage);
                                                if (loopflag == false)
                                                {
                                                    vTransDetails.Add("Message", vMessage);
                                                    loopflag = true;
                                                }
                                                string vMessageJson = giveJson(vTransDetails);   
                                                string vPayload="";
                                                // Occ_guest_flag "1" builds an Invite payload tied
                                                // to the current occurrence; any other value builds
                                                // a Reminder payload with occurrence 0. A null
                                                // payload with ocGuest's flag clear is passed on to
                                                // SendNotification as it is.
                                                if (vIndivOccFlag == "1")//sending individual occurance
                                                {
                                                    vPayload = ocGuest.JsonForSendNotification(vEventId, vMessageJson, vGuestId, "Invite", vOccId);
                                                    if (vPayload == null)
                                                    {
                                                        if (ocGuest.ErrorFlag)
                                                        {
                                                            throw new Exception(ocGuest.ErrorLog);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    vPayload = ocGuest.JsonForSendNotification(vEventId, vMessageJson, vGuestId, "Reminder", 0);
                                                    if (vPayload == null)
                                                    {
                                                        if (ocGuest.ErrorFlag)
                                                        {
                                                            throw new Exception(ocGuest.ErrorLog);
                                                        }
                                                    }                                                
                                                }

                                                // Pushes need the notification setting at 1 and a
                                                // non-empty token. Invites with Guest_status "1" go
                                                // only to guests whose occurrence status was 0;
                                                // invites with any other Guest_status always go;
                                                // reminders always go.
                                                if (vENotiStatus == 1)
                                                {
                                                    vUserToken = Convert.ToString(dr["UserToken"]);
                                                    if (vUserToken != string.Empty)
                                                    {
                                                        if (vIndivOccFlag == "1")//sending individual occurance
                                                        {
                                                            if (vGuestStatus == "1")//only not invited
                                                            {
                                                                if (vStatusE == 0)
                                                                {
                                                                    bool SendPushNotification = ocGuest.SendNotification(vUserToken, "Invite", vPayload,vPath);
                                                                    if (SendPushNotification == false)
                                                                    {
                                                                        if (ocGuest.ErrorFlag)
                                                                        {
                                                                            throw new Exception(ocGuest.ErrorLog);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                bool SendPushNotification = ocGuest.SendNotification(vUserToken, "Invite", vPayload,vPath);
                                                                if (SendPushNotification == false)
                                                                {
                                                                    if (ocGuest.ErrorFlag)
                                                                    {
                                                                        throw new Exception(ocGuest.ErrorLog);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else//sending reminder
                                                        {
                                                            bool SendPushNotification = ocGuest.SendNotification(vUserToken, "Reminder", vPayload,vPath);
                                                            if (SendPushNotification == false)
                                                            {
                                                                if (ocGuest.ErrorFlag)
                                                                {
                                                                    throw new Exception(ocGuest.ErrorLog);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Only a successful reminder push sets Flag; a false
                                                                // result with ocGuest's flag clear leaves it false,
                                                                // so the next occurrence tries again.
                                                                if (vFlag==2)//only send once per guest for update RSVP
                                                                {
                                                                    Flag = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // The mail goes to the last Email value returned, and an
                                        // empty address skips mail. No result of MailRSVP is read
                                        // here. The text mailed is the HTML-stripped one if at
                                        // least one token row was processed above, otherwise the
                                        // text before stripping.
                                        DataTable ldE = ocGuest.GetGuestEmail(Convert.ToString(vGuestId), vEventId);
                                        if (ldE == null)
                                        {
                                            throw new Exception(ocGuest.ErrorLog);
                                        }
                                        string vEmail = string.Empty;
                                        foreach (DataRow dr in ldE.Rows)
                                        {
                                            vEmail = Convert.ToString(dr["Email"]);
                                        }
                                        if (vEmail != "")
                                        {
                                            if (vIndivOccFlag == "1")//sending individual occurance
                                            {
                                                ocGuest.MailRSVP(vEmail, "Invite", vMessage);
                                            }
                                            else
                                            {
                                                ocGuest.MailRSVP(vEmail, "Reminder", vMessage);
                                            }
                                        }
                                }
                            }
                        }
                        // Written once per schedule after all guests, and only on this
                        // immediate-send path with a non-empty guest list; a false result is
                        // failure.
                        Boolean SNoti = ocRSVP.StoreRSVPSchNotificationLog(vRSVPSchduleId);
                        if (SNoti == false)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }
                    }
                }

                // Success reply with the schedule id as a string, so the app can refer to the
                // schedule it just stored.
                var PublishReturn = new Dictionary<string, string>();
                PublishReturn.Add("success", "1");
                PublishReturn.Add("RSVPSchduleId", Convert.ToString(vRSVPSchduleId));
                PublishReturn.Add("data", "");
                return giveJson(PublishReturn); 
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "RSVPEntryPoint :" + ex.Message;
                var PublishReturn = new Dictionary<string, string>();
                PublishReturn.Add("success", "0");
                PublishReturn.Add("RSVPSchduleId", "0");
                PublishReturn.Add("data", cErrorLog);
                return giveJson(PublishReturn);              
            }
        }

        /// <summary>
        /// This method is use to get RSVP by EventID
        /// </summary>
        /// <param name="vEventId"></param>
        /// <param name="vOccGuestFlagId"></param>
        /// <returns></returns>
        public string GetRSVPScheduLeById(Int32 vEventId, Int32 vOccGuestFlagId,Int32 RSVPSchId, Int32 vLUserId, Int32 vInvStatus, Int32 vReminderFlag)
        {
            try
            {
                // Builds the edit view of one schedule in a single object: its rows filtered by
                // OccGuestFlag, its occurrences, a guest status list from ocGuest and its template
                // table. The user lookup at the start stops the call only when the helper reports
                // an error.
                ClearErrors();
                // To check wether the user have right to create a RSVP. 1=Bride,2=Groom.     
                Int32 vUserEventId = ocRSVP.GetUserEventsIdForRole(vLUserId, vEventId);
                if (vUserEventId == 0)
                {
                    if (ocRSVP.ErrorFlag)
                    {
                        throw new Exception(ocRSVP.ErrorLog);
                    }
                }
                DataTable ldRSVP = ocRSVP.GetRSVPScheduleById(RSVPSchId);
                if (ldRSVP == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                var RSVPReturn = new Dictionary<string, object>();
                var RSVPs = new List<Dictionary<string, object>>();
                Dictionary<string, object> nn;
                // DataTable.Select takes a filter expression; with vOccGuestFlagId 1 the filter
                // reads OccGuestFlag = '1'. The flag arrives as an Int32, so only digits and a
                // minus sign can appear in the expression text.
                DataRow[] foundRow = ldRSVP.Select("OccGuestFlag = '" + vOccGuestFlagId + "'");// to filter by guest or occurance
                if (foundRow.Length != 0)
                {
                    foreach (DataRow dr in foundRow)
                    {
                        int vRSVPSchId = Convert.ToInt32(dr["RSVPSchId"]);
                        int vSchType = Convert.ToInt32(dr["ScheduleType"]);
                        DateTime vFromDate = Convert.ToDateTime(dr["FromDate"]);
                        DateTime vToDate = Convert.ToDateTime(dr["ToDate"]);
                        int vSunday = Convert.ToInt32(dr["Sunday"]);
                        int vMonday = Convert.ToInt32(dr["Monday"]);
                        int vTuesday = Convert.ToInt32(dr["Tuesday"]);
                        int vWednesday = Convert.ToInt32(dr["Wednesday"]);
                        int vThursday = Convert.ToInt32(dr["Thursday"]);
                        int vFriday = Convert.ToInt32(dr["Friday"]);
                        int vSaturday = Convert.ToInt32(dr["Saturday"]);
                        int vIndivOccFlag = Convert.ToInt32(dr["OccGuestFlag"]);
                        int vSendMsgFlag = Convert.ToInt32(dr["SendMsgFlag"]);
                        int vGuestType = Convert.ToInt32(dr["GuestType"]);
                        DateTime vRSVPTime = Convert.ToDateTime(dr["RSVPTime"]);
                      
                        nn = new Dictionary<string, object>();

                        nn.Add("RSVPSchId", vRSVPSchId);
                        nn.Add("ScheduleType", vSchType);
                        // FromDate and ToDate go out twice: dd-MM-yyyy with literal hyphens, and
                        // dd/MM/yyyy in which the slash is the culture's date separator, so under
                        // a culture using dots the second form shows dots.
                        nn.Add("FromDate", vFromDate.ToString("dd-MM-yyyy"));
                        nn.Add("ToDate", vToDate.ToString("dd-MM-yyyy"));
                        nn.Add("NewFromDate", vFromDate.ToString("dd/MM/yyyy"));
                        nn.Add("NewToDate", vToDate.ToString("dd/MM/yyyy"));
                        nn.Add("Sunday", Convert.ToString(vSunday));
                        nn.Add("Monday", Convert.ToString(vMonday));
                        nn.Add("Tuesday", Convert.ToString(vTuesday));
                        nn.Add("Wednesday", Convert.ToString(vWednesday));
                        nn.Add("Thursday", Convert.ToString(vThursday));
                        nn.Add("Friday", Convert.ToString(vFriday));
                        nn.Add("Saturday", Convert.ToString(vSaturday));
                        nn.Add("OccGuestFlag", Convert.ToString(vIndivOccFlag));
                        nn.Add("SendMsgFlag", Convert.ToString(vSendMsgFlag));
                        nn.Add("GuestType", Convert.ToString(vGuestType));
                        // RSVPTime is given as 24-hour HH:mm and as 12-hour hh:mm tt; 18:45 gives
                        // "18:45" and "06:45 PM".
                        nn.Add("RSVPTime", vRSVPTime.ToString("HH:mm"));
                        nn.Add("NewRSVPTime", vRSVPTime.ToString("hh:mm tt"));
                        RSVPs.Add(nn);
                    }
                }

                //occ
                DataTable ldRSVPOcc = ocRSVP.GetRSVPScheduleOcc(RSVPSchId, vEventId);
                if (ldRSVPOcc == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }

                // Occurrences are read for the requested schedule id, not for each filtered row,
                // so they are the same whatever the OccGuestFlag filter matched.
                var vOccArr = new List<Dictionary<string, string>>();
                Dictionary<string, string> o;
                // Collects the occurrence ids into a comma-separated string for ocGuest: rows with
                // ids 4, 7 and 9 give "4,7,9", with no comma before the first; no rows give an
                // empty string.
                string vOccId_s = "";
                foreach (DataRow dr1 in ldRSVPOcc.Rows)
                {
                    string vOccIdS = Convert.ToString(dr1["OccId"]);
                    if (vOccId_s == "")
                    {
                        vOccId_s = vOccIdS;
                    }
                    else
                    {
                        vOccId_s = vOccId_s + ",";
                        vOccId_s = vOccId_s + vOccIdS;
                    }
                    o = new Dictionary<string, string>();
                    o.Add("OccId", Convert.ToString(dr1["OccId"]));
                    o.Add("OccName", Convert.ToString(dr1["OccName"]));
                    vOccArr.Add(o);
                }
                //template
                DataTable ldTemp = ocRSVP.GetSelectedRSVPTemp(RSVPSchId);
                if (ldTemp == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }

                Dictionary<string, string> e;
                foreach (DataRow dr2 in ldTemp.Rows)
                {
                    e = new Dictionary<string, string>();
                    e.Add("TemplateId", Convert.ToString(dr2["TemplateId"]));
                    e.Add("Template", Convert.ToString(dr2["RSVPTemplate"]));
                }

                // The last two arguments are a fixed 1 and the caller's reminder flag. An empty
                // result is an error only when ocGuest's flag is set. The returned string is put
                // into the reply as a string value, so any JSON inside it arrives quoted, not as
                // nested objects.
                string vGuestList = ocGuest.GetOccGuestStatusRSVP(vEventId,vOccId_s,vInvStatus,RSVPSchId, vLUserId,1,vReminderFlag);
                if (vGuestList == "")
                {
                    if (ocGuest.ErrorFlag)
                    {
                        throw new Exception(ocGuest.ErrorLog);
                    }
                }
                RSVPReturn.Add("Occ", vOccArr);
                RSVPReturn.Add("GuestList", vGuestList);
                RSVPReturn.Add("RSVP", RSVPs);
                // The DataTable itself is handed to the exporter as the Template member, so its
                // shape is whatever Jayrock produces for a table, unlike the hand-built
                // dictionaries beside it.
                RSVPReturn.Add("Template", ldTemp);

                return giveJson(RSVPReturn);
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                // This prefix has no " :" separator, unlike the other methods, so ErrorLog reads
                // the method name directly followed by the message.
                cErrorLog = "GetRSVPScheduLeById" + ex.Message;
                var RSVPReturn = new Dictionary<string, string>();
                RSVPReturn.Add("success", "0");
                RSVPReturn.Add("data", cErrorLog);
                return giveJson(RSVPReturn);
            }
        }
        /// <summary>
        /// This method is use to get RSVP scheduLe by event Id and occurance id and guest id
        /// </summary>
        /// <param name="vEventId"></param>
        /// <param name="vOccGuestFlagId"></param>
        /// <returns></returns>
        public String GetRSVPSchedule(Int32 vEventId, Int32 vOccGuestFlagId)
        {
            try
            {
                // Lists each schedule of the event that matches the OccGuestFlag filter, with
                // flags the client uses: SendFlag, RSVPSendDate and RSVPSendTime, EditDelFlag,
                // plus its occurrences and template. Each matching schedule costs three more
                // queries, four for type 3. On failure it logs through objErr and returns an empty
                // string rather than JSON.
                ClearErrors();
                DataTable ldRSVP = ocRSVP.GetRSVPSchedule(vEventId);
                if (ldRSVP == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                var RSVPReturn = new Dictionary<string, object>();
                var RSVPs = new List<Dictionary<string, object>>();
                Dictionary<string, object> nn;
                DataRow[] foundRow = ldRSVP.Select("OccGuestFlag = '" + vOccGuestFlagId + "'");// to filter by guest or occurance
                if (foundRow.Length != 0)
                {
                    foreach (DataRow dr in foundRow)
                    {
                        int vRSVPSchId = Convert.ToInt32(dr["RSVPSchId"]);
                        int vSchType = Convert.ToInt32(dr["ScheduleType"]);
                        DateTime vFromDate = Convert.ToDateTime(dr["FromDate"]);
                        DateTime vToDate = Convert.ToDateTime(dr["ToDate"]);
                        int vSunday = Convert.ToInt32(dr["Sunday"]);
                        int vMonday = Convert.ToInt32(dr["Monday"]);
                        int vTuesday = Convert.ToInt32(dr["Tuesday"]);
                        int vWednesday = Convert.ToInt32(dr["Wednesday"]);
                        int vThursday = Convert.ToInt32(dr["Thursday"]);
                        int vFriday = Convert.ToInt32(dr["Friday"]);
                        int vSaturday = Convert.ToInt32(dr["Saturday"]);
                        int vIndivOccFlag = Convert.ToInt32(dr["OccGuestFlag"]);
                        int vSendMsgFlag = Convert.ToInt32(dr["SendMsgFlag"]);
                        int vGuestType = Convert.ToInt32(dr["GuestType"]);
                        DateTime vRSVPTime = Convert.ToDateTime(dr["RSVPTime"]);
                        nn = new Dictionary<string, object>();

                        nn.Add("RSVPSchId", vRSVPSchId);
                        nn.Add("ScheduleType", vSchType);
                        nn.Add("FromDate", vFromDate.ToString("dd-MM-yyyy"));
                        nn.Add("ToDate", vToDate.ToString("dd-MM-yyyy"));
                        nn.Add("Sunday", Convert.ToString(vSunday));
                        nn.Add("Monday", Convert.ToString(vMonday));
                        nn.Add("Tuesday", Convert.ToString(vTuesday));
                        nn.Add("Wednesday", Convert.ToString(vWednesday));
                        nn.Add("Thursday", Convert.ToString(vThursday));
                        nn.Add("Friday", Convert.ToString(vFriday));
                        nn.Add("Saturday", Convert.ToString(vSaturday));
                        nn.Add("OccGuestFlag", Convert.ToString(vIndivOccFlag));
                        nn.Add("SendMsgFlag", Convert.ToString(vSendMsgFlag));
                        nn.Add("GuestType", Convert.ToString(vGuestType));
                        nn.Add("RSVPTime", vRSVPTime.ToString("HH:mm"));
                        nn.Add("NewRSVPTime", vRSVPTime.ToString("hh:mm tt"));

                        // A result of 0 is a failure only when the helper's flag is set; otherwise
                        // it feeds SendFlag below.
                        int vSch = ocRSVP.CheckRSVPSchNotification(vRSVPSchId);
                        if (vSch == 0)
                        {
                            if (ocRSVP.ErrorFlag)
                            {
                                throw new Exception(ocRSVP.ErrorLog);
                            }
                        }
                        // SendFlag is "1" for schedule type 3 in every case; for other types it is
                        // "1" when CheckRSVPSchNotification returned a non-zero value and "0" when
                        // it returned 0.
                        if (vSchType == 3)
                        {
                            nn.Add("SendFlag", "1");
                        }
                        else
                        {
                            if (vSch == 0)
                            {
                                nn.Add("SendFlag", "0");
                            }
                            else
                            {
                                nn.Add("SendFlag", "1");
                            }
                        }

                        if (vSchType == 3)
                        {
                            // Only type 3 reads a stored send time; 1900-01-01 means none is
                            // stored, and both send members are then empty strings. Every other
                            // type gets empty strings as well.
                            DateTime StoreDate = ocRSVP.GetTRSVPSchdSendTime(vRSVPSchId);
                            if (StoreDate == Convert.ToDateTime("1900-01-01"))
                            {
                                if (ocRSVP.ErrorFlag)
                                {
                                    throw new Exception(ocRSVP.ErrorLog);
                                }
                            }
                            if (StoreDate != Convert.ToDateTime("1900-01-01"))
                            {
                                nn.Add("RSVPSendDate", StoreDate.ToString("dd-MM-yyyy"));
                                nn.Add("RSVPSendTime", StoreDate.ToString("hh:mm tt"));
                            }
                            else
                            {
                                nn.Add("RSVPSendDate", "");
                                nn.Add("RSVPSendTime", "");
                            }

                        }
                        else
                        {
                            nn.Add("RSVPSendDate", "");
                            nn.Add("RSVPSendTime", "");
                        }
                        // A to-date before today gives "0". Otherwise type 1 compares its
                        // from-date at the RSVP time with now, and type 2 its to-date at that
                        // time; a moment already past gives "0", one still ahead "1". Any other
                        // type gives "1". Example: type 1, from-date today, RSVP time 09:30,
                        // checked at 10:00, gives "0".
                        if (vToDate.Date < DateTime.Now.Date)
                        {
                            nn.Add("EditDelFlag", "0");//1=edit. 0=no edit

                        }
                        else
                        {
                            if (vSchType == 1)
                            {
                                DateTime SendTime = new DateTime(vFromDate.Year, vFromDate.Month, vFromDate.Day, vRSVPTime.Hour, vRSVPTime.Minute, 0);
                                if (SendTime < DateTime.Now)
                                {
                                    nn.Add("EditDelFlag", "0");//1=edit. 0=no edit
                                }
                                else
                                {
                                    nn.Add("EditDelFlag", "1");//1=edit. 0=no edit
                                }
                            }
                            else if (vSchType == 2)
                            {
                                DateTime SendTime = new DateTime(vToDate.Year, vToDate.Month, vToDate.Day, vRSVPTime.Hour, vRSVPTime.Minute, 0);
                                if (SendTime < DateTime.Now)
                                {
                                    nn.Add("EditDelFlag", "0");//1=edit. 0=no edit
                                }
                                else
                                {
                                    nn.Add("EditDelFlag", "1");//1=edit. 0=no edit
                                }
                            }
                            else
                            {
                                nn.Add("EditDelFlag", "1");//1=edit. 0=no edit
                            }
                        }

                        // Unlike GetRSVPScheduLeById, occurrences are read per schedule row and
                        // nested in that row's entry as the "Occ" array.
                        DataTable ldRSVPOcc = ocRSVP.GetRSVPScheduleOcc(vRSVPSchId, vEventId);
                        if (ldRSVPOcc == null)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }

                        var vOccArr = new List<Dictionary<string, string>>();
                        Dictionary<string, string> o;
                        foreach (DataRow dr1 in ldRSVPOcc.Rows)
                        {
                            o = new Dictionary<string, string>();
                            o.Add("OccId", Convert.ToString(dr1["OccId"]));
                            o.Add("OccName", Convert.ToString(dr1["OccName"]));
                            vOccArr.Add(o);
                        }
                        nn.Add("Occ", vOccArr);

                        DataTable ldTemp = ocRSVP.GetSelectedRSVPTemp(vRSVPSchId);
                        if (ldTemp == null)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }
                        // The template is flattened into the schedule entry as TemplateId and
                        // Template members; a schedule without a template row has neither member.
                        foreach (DataRow dr2 in ldTemp.Rows)
                        {
                            nn.Add("TemplateId", Convert.ToString(dr2["TemplateId"]));
                            nn.Add("Template", Convert.ToString(dr2["RSVPTemplate"]));
                        }

                        RSVPs.Add(nn);
                    }
                }
                RSVPReturn.Add("RSVP", RSVPs);
              
                // On success the reply holds only the "RSVP" array, which is empty when no
                // schedule matched the filter.
                return giveJson(RSVPReturn);
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "GetRSVPSchedule :" + ex.Message;
                objErr.GetErrorMessage(cErrorLog + " EventId :" + vEventId, "Wedding");
                return string.Empty;
            }
        }
        /// <summary>
        /// This method is use to Update RSVP Schdule status as 0
        /// </summary>
        /// <param name="vRSVPSchId"></param>
        /// <returns></returns>
        public string UpdateRSVPSchduleStatus(Int32 vRSVPSchId)
        {
            try
            {
                // Wraps the helper call of the same name with the standard success/data JSON;
                // RSVPEntryPoint makes the same helper call directly when given a non-zero
                // schedule id.
                ClearErrors();
                Boolean RSUpdate = ocRSVP.UpdateRSVPSchduleStatus(vRSVPSchId);
                if (RSUpdate == false)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                var PublishReturn = new Dictionary<string, string>();
                PublishReturn.Add("success", "1");
                PublishReturn.Add("data", "");
                return giveJson(PublishReturn);                
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "UpdateRSVPSchduleStatus :" + ex.Message;
                var PublishReturn = new Dictionary<string, string>();
                PublishReturn.Add("success", "0");
                PublishReturn.Add("data", cErrorLog);
                return giveJson(PublishReturn);
            }
        }

        public static string Remove(string original)
        {
            // Takes the text from the first "<a" through the end of the first "</a>" (the + 4
            // covers the four characters of "</a>"), then removes every copy of that exact text.
            // Example: "Hi <a href=x>here</a>!" gives "Hi !". Both markers must be present, with
            // "<a" before "</a>".
            string URLs = original.Substring(original.IndexOf("<a"), original.IndexOf("</a>") - original.IndexOf("<a") + 4);
            string result = original.Replace(URLs, "");
            return result;
        }
        /// <summary>
        /// This method is use to remove a tag from RSVP STring(This method is use for guest app)
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string StripHTML(string input)
        {
            // The lazy pattern removes each tag separately: "<b>Hi</b> there" becomes "Hi there".
            // Because "." does not match a newline, a tag split across lines stays in the text,
            // and so does a lone "<" with no later ">".
            return System.Text.RegularExpressions.Regex.Replace(input, "<.*?>", String.Empty);
        }
        /// <summary>
        /// This method is use to send scheduled RSVP notifications
        /// </summary>
        /// <param name="vEventId"></param>
        /// <param name="vPath"></param>
        /// <returns></returns>
        public bool SendRSVPNotification(int vEventId,string vPath)
        {
            try
            {
                // Timed sender for one event: returns true when it finishes and false after
                // logging any failure through objErr. Each schedule is first checked against
                // today's notification log, and the log is written only after a send completes
                // without throwing, so repeated runs on one day send a schedule once, while a run
                // that failed partway sends again next time.
                ClearErrors();

                // Event name, date and couple names are read once and shared by every schedule of
                // the event; with no wedding row, the date falls back to 1900-01-01.
                DataTable ldWedding = ocRSVP.GetWeddingInfo(vEventId);
                if (ldWedding == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                string vWeddingName = string.Empty;
                DateTime vWeddingDate = new DateTime(1900, 1, 1);
                foreach (DataRow dr in ldWedding.Rows)
                {
                    vWeddingName = Convert.ToString(dr["WeddingName"]);
                    vWeddingDate = Convert.ToDateTime(dr["WeddingDate"]);
                }
                DataTable ldBrideGroom = ocRSVP.GetEventBrideGroom(vEventId);
                if (ldBrideGroom == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                string vBride = string.Empty;
                string vGroom = string.Empty;

                foreach (DataRow dr in ldBrideGroom.Rows)
                {
                    Int32 vUserType = Convert.ToInt32(dr["UserType"]);
                    if (vUserType == 3 || vUserType == 6)
                    {
                        vBride = Convert.ToString(dr["FirstName"]) + " " + Convert.ToString(dr["LastName"]);
                    }
                    if (vUserType == 2 || vUserType == 5)
                    {
                        vGroom = Convert.ToString(dr["FirstName"]) + " " + Convert.ToString(dr["LastName"]);
                    }
                }

                DataTable ldRSVP = ocRSVP.GetRSVPSchedule(vEventId);
                if (ldRSVP == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                foreach (DataRow dr in ldRSVP.Rows)
                {
                    int vRSVPSchId = Convert.ToInt32(dr["RSVPSchId"]);

                    // Day, month and year of the local clock are passed separately; true means
                    // today's log already exists and the schedule is skipped. false is an error
                    // only when the helper's flag is set.
                    Boolean bFlag = ocRSVP.CheckRSVPSchNotificationLog(vRSVPSchId, DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);
                    if (bFlag == false)
                    {
                        if (ocRSVP.ErrorFlag)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }
                    }
                    if (bFlag == false)
                    {
                        int vSchType = Convert.ToInt32(dr["ScheduleType"]);
                        // Only types 1 and 2 are handled; a schedule of any other type is never
                        // sent by this method.
                        if (vSchType == 1 || vSchType == 2)//daily or duration
                        {
                            DateTime vFromDate = Convert.ToDateTime(dr["FromDate"]);
                            DateTime vToDate = Convert.ToDateTime(dr["ToDate"]);
                            int vSunday = Convert.ToInt32(dr["Sunday"]);
                            int vMonday = Convert.ToInt32(dr["Monday"]);
                            int vTuesday = Convert.ToInt32(dr["Tuesday"]);
                            int vWednesday = Convert.ToInt32(dr["Wednesday"]);
                            int vThursday = Convert.ToInt32(dr["Thursday"]);
                            int vFriday = Convert.ToInt32(dr["Friday"]);
                            int vSaturday = Convert.ToInt32(dr["Saturday"]);
                            int vIndivOccFlag = Convert.ToInt32(dr["OccGuestFlag"]);
                            // SendMsgFlag and GuestType are read as strings, and GuestType is then
                            // compared with the texts "1" and "2".
                            string vSendMsgFlag = Convert.ToString(dr["SendMsgFlag"]);
                            string vGuestType = Convert.ToString(dr["GuestType"]);
                            DateTime vTime = Convert.ToDateTime(dr["RSVPTime"]);


                            // Guest list and template are fetched for each type 1 or 2 schedule
                            // not yet logged today, even when the date and time checks below then
                            // skip it.
                            DataTable ldGuestId = ocRSVP.GetRSVPSchGuest(vRSVPSchId, vEventId);
                            if (ldGuestId == null)
                            {
                                throw new Exception(ocRSVP.ErrorLog);
                            }
                            DataTable ldTemp = ocRSVP.GetSelectedRSVPTemp(vRSVPSchId);
                            if (ldTemp == null)
                            {
                                throw new Exception(ocRSVP.ErrorLog);
                            }
                            string vMessage = string.Empty;
                            int vTempType = 0;//1= with guest name(companions)
                            // The last template row wins; type 1 here means the companion sentence
                            // is added to each message.
                            foreach (DataRow dr1 in ldTemp.Rows)
                            {
                                vMessage = Convert.ToString(dr1["RSVPTemplate"]);
                                vTempType = Convert.ToInt32(dr1["Type"]);//1= with guest name(companions)
                            }
                            // Same fixed order as RSVPEntryPoint: event name, event date as
                            // dd-MM-yyyy, bride, groom, and later the guest name per guest.
                            vMessage = vMessage.Replace("[[EventName]]", vWeddingName);
                            vMessage = vMessage.Replace("[[EventDate]]", vWeddingDate.ToString("dd-MM-yyyy"));
                            vMessage = vMessage.Replace("[[BrideName]]", vBride);
                            vMessage = vMessage.Replace("[[GroomName]]", vGroom);

                            if (vSchType == 1)//daily
                            {
                                // Type 1 sends only on its from-date and only at or after the RSVP
                                // time; a run before that time does nothing and writes no log, so
                                // a later run that day still sends. Example: from-date today with
                                // time 18:00: a run at 17:55 skips, one at 18:05 sends.
                                if (vFromDate.Date==DateTime.Now.Date)//check weather the schedule is for now
                                { 
                                DateTime SendTime = new DateTime(vFromDate.Year, vFromDate.Month, vFromDate.Day, vTime.Hour, vTime.Minute, 0);
                                if (DateTime.Now >= SendTime)//check weather the time has come for sending notification
                                {
                                    // Occurrences are read once per schedule and reused for every
                                    // guest below.
                                    DataTable ldOcc = ocRSVP.GetRSVPScheduleOcc(vRSVPSchId, vEventId);
                                    if (ldOcc == null)
                                    {
                                        throw new Exception(ocRSVP.ErrorLog);
                                    }
                                    foreach (DataRow dr1 in ldGuestId.Rows)
                                    {
                                        int vGuestId = Convert.ToInt32(dr1["GuestId"]);
                                        // Set after a successful reminder push; once true, the
                                        // guest's later occurrences skip the whole message, push
                                        // and email block. Invites never set it, so they repeat
                                        // for each occurrence.
                                        bool loopcheck = false;
                                        DataTable ldGuest = ocRSVP.GetEventUserName(vGuestId, vEventId);
                                        if (ldGuest == null)
                                        {
                                            throw new Exception(ocRSVP.ErrorLog);
                                        }
                                        string vGuestName = string.Empty;
                                        foreach (DataRow dr2 in ldGuest.Rows)
                                        {
                                            vGuestName = Convert.ToString(dr2["FirstName"]) + " " + Convert.ToString(dr2["LastName"]);
                                        }
                                        string vGuestMessage = vMessage.Replace("[[GuestName]]", vGuestName);

                                        foreach (DataRow dr3 in ldOcc.Rows)
                                        {
                                            int vOccId = Convert.ToInt32(dr3["OccId"]);

                                            // A status of 0 is an error only when the helper's
                                            // flag is set; a real 0 decides later whether an
                                            // invite is pushed for GuestType "1".
                                            int vStatus = ocRSVP.GetGuestOccStatus(vOccId, vGuestId);
                                            if (vStatus == 0)
                                            {
                                                if (ocRSVP.ErrorFlag)
                                                {
                                                    throw new Exception(ocRSVP.ErrorLog);
                                                }
                                            }
                                            // With GuestType "2", occurrence status 5 or 3 leads
                                            // to a StoreOccGuestMaster call with 0 as the actor
                                            // and the current time; vStatus is not refreshed
                                            // afterwards, so the push decision uses the earlier
                                            // value.
                                            if (vStatus==5 || vStatus==3)//notinvited && accepted
                                            {
                                                if (vGuestType == "2")//force invite beond likelyhood
                                                {
                                                    DateTime StoreTime = DateTime.Now;
                                                    Boolean StoreStatus = ocRSVP.StoreOccGuestMaster(vOccId, vGuestId, 0, 0, 0, 0, StoreTime);
                                                    if (StoreStatus == false)
                                                    {
                                                        if (ocRSVP.ErrorFlag)
                                                        {
                                                            throw new Exception(ocRSVP.ErrorLog);
                                                        }
                                                    }
                                                }
                                            }
                                            if (loopcheck==false)
                                            {
                                                int vENotiStatus = ocRSVP.CheckUserRSVPNoti(vGuestId);
                                                if (vENotiStatus == 0)
                                                {
                                                    if (ocRSVP.ErrorFlag)
                                                    {
                                                        throw new Exception(ocRSVP.ErrorLog);
                                                    }
                                                }
                                                    // The occurrence name is used only in the companion
                                                    // sentence; an empty name is an error only when the
                                                    // helper's flag is set.
                                                    string Occname = ocRSVP.GetOccName(vOccId);
                                                    if (Occname == string.Empty)
                                                    {
                                                        if (ocRSVP.ErrorFlag)
                                                        {
                                                            throw new Exception(ocRSVP.ErrorLog);
                                                        }
                                                    }
                                                    string vMessage1 = vGuestMessage;
                                                    if (vTempType == 1)
                                                    {

                                                        Int32 vCompCount = ocRSVP.GetGuestCompCount(vGuestId, vOccId);
                                                        if (vCompCount == 0)
                                                        {
                                                            if (ocRSVP.ErrorFlag)
                                                            {
                                                                throw new Exception(ocRSVP.ErrorLog);
                                                            }
                                                        }
                                                        if (vCompCount != 0)
                                                        {
                                                            // Example: "See you" with 3 companions for
                                                            // occurrence "Dinner" gives "See you Don't forget to
                                                            // add 3 companions in Dinner with you." and no
                                                            // second period is added.
                                                            vMessage1 = vGuestMessage + " Don't forget to add " + vCompCount + " companions in " + Occname + " with you.";
                                                        }                                                       
                                                    }
                                                    
                                                    // Same final-period rule as in RSVPEntryPoint,
                                                    // applied after the optional companion sentence.
                                                    var lastChar = vMessage1[vMessage1.Length - 1];
                                                    if (lastChar == '.')
                                                    { }
                                                    else
                                                    {
                                                        vMessage1 = vMessage1 + ".";
                                                    }
                                                    
                                                    // GuestId and vGType come from the last row; with no
                                                    // rows both stay 0 and the push block is skipped,
                                                    // though the email is still attempted.
                                                    DataTable ldUsr = ocRSVP.GetGuestIdAndType(vGuestId);
                                                    if (ldUsr == null)
                                                    {
                                                        if (ocRSVP.ErrorFlag)
                                                        {
                                                            throw new Exception(ocRSVP.ErrorLog);
                                                        }
                                                    }
                                                    int GuestId = 0; int vGType = 0;
                                                    if (ldUsr.Rows.Count > 0)
                                                    {
                                                        foreach (DataRow dr4 in ldUsr.Rows)
                                                        {
                                                            GuestId = Convert.ToInt32(dr4["GuestId"]);
                                                            vGType = Convert.ToInt32(dr4["GuestType"]);
                                                        }
                                                    }
                                                  
                                                    if (vGType == 1 || vGType == 2)
                                                    {
                                                        DataTable ldToken = ocRSVP.GetUserToken(Convert.ToString(GuestId));
                                                        if (ldToken == null)
                                                        {
                                                            throw new Exception(ocRSVP.ErrorLog);
                                                        }
                                                        String vUserToken = string.Empty;
                                                        bool loopflag = false;
                                                        var vTransDetails = new Dictionary<string, object>();
                                                        // Per token row the message is stripped of HTML, and
                                                        // the Message member is added on the first pass
                                                        // only; an empty token gets neither payload nor
                                                        // push. The push also needs the notification setting
                                                        // to be 1.
                                                        foreach (DataRow dr4 in ldToken.Rows)
                                                        {
                                                            vUserToken = Convert.ToString(dr4["UserToken"]);

                                                            vMessage1 = StripHTML(vMessage1);
                                                            if (loopflag==false)
                                                            {
                                                                vTransDetails.Add("Message", vMessage1);
                                                                loopflag = true;
                                                            }
                                                            string vMessageJson = giveJson(vTransDetails);

                                                            if (vUserToken != string.Empty)
                                                            {
                                                                string vPayload = "";
                                                                // OccGuestFlag 1 builds an Invite payload for the
                                                                // current occurrence; any other value builds a
                                                                // Reminder payload with occurrence 0.
                                                                if (vIndivOccFlag == 1)//individual occ time
                                                                {
                                                                    vPayload = ocGuest.JsonForSendNotification(vEventId, vMessageJson, vGuestId, "Invite", vOccId);
                                                                    if (vPayload == null)
                                                                    {
                                                                        if (ocGuest.ErrorFlag)
                                                                        {
                                                                            throw new Exception(ocGuest.ErrorLog);
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    vPayload = ocGuest.JsonForSendNotification(vEventId, vMessageJson, vGuestId, "Reminder", 0);
                                                                    if (vPayload == null)
                                                                    {
                                                                        if (ocGuest.ErrorFlag)
                                                                        {
                                                                            throw new Exception(ocGuest.ErrorLog);
                                                                        }
                                                                    }
                                                                }

                                                                if (vENotiStatus == 1)
                                                                {
                                                                    // OccGuestFlag 1 sends invites: with GuestType "1"
                                                                    // only to guests whose status for this occurrence
                                                                    // was 0, otherwise to all. Any other value sends
                                                                    // reminders and sets loopcheck on success.
                                                                    if (vIndivOccFlag == 1)//individual occ time
                                                                    {
                                                                        if (vGuestType == "1")//for notseen and inviteda
                                                                        {
                                                                            if (vStatus == 0)
                                                                            {
                                                                                bool SendPushNotification = ocGuest.SendNotification(vUserToken, "Invite", vPayload, vPath);
                                                                                if (SendPushNotification == false)
                                                                                {
                                                                                    if (ocGuest.ErrorFlag)
                                                                                    {
                                                                                        throw new Exception(ocGuest.ErrorLog);
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            bool SendPushNotification = ocGuest.SendNotification(vUserToken, "Invite", vPayload, vPath);
                                                                            if (SendPushNotification == false)
                                                                            {
                                                                                if (ocGuest.ErrorFlag)
                                                                                {
                                                                                    throw new Exception(ocGuest.ErrorLog);
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        bool SendPushNotification = ocGuest.SendNotification(vUserToken, "Reminder", vPayload, vPath);
                                                                        if (SendPushNotification == false)
                                                                        {
                                                                            if (ocGuest.ErrorFlag)
                                                                            {
                                                                                throw new Exception(ocGuest.ErrorLog);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            loopcheck = true;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // The mail goes to the last Email value; an empty
                                                    // address skips it. As in RSVPEntryPoint, the mailed
                                                    // text is the stripped one only if a token row was
                                                    // processed.
                                                    DataTable ldE = ocGuest.GetGuestEmail(Convert.ToString(vGuestId), vEventId);
                                                    if (ldE == null)
                                                    {
                                                        throw new Exception(ocGuest.ErrorLog);
                                                    }
                                                    string vEmail = string.Empty;
                                                    foreach (DataRow dr5 in ldE.Rows)
                                                    {
                                                        vEmail = Convert.ToString(dr5["Email"]);
                                                    }
                                                    if (vEmail != "")
                                                    {
                                                        if (vIndivOccFlag == 1)//individual occ time
                                                        {
                                                            ocGuest.MailRSVP(vEmail, "Invite", vMessage1);
                                                        }
                                                        else
                                                        {
                                                            ocGuest.MailRSVP(vEmail, "Reminder", vMessage1);
                                                        }
                                                    }
                                            }
                                        }
                                    }
                                    // Logged once per schedule after all guests, still inside the
                                    // time check, so only a run that actually sent writes today's
                                    // log.
                                    Boolean lfUpdStatus = ocRSVP.StoreRSVPSchNotificationLog(vRSVPSchId);
                                    if (lfUpdStatus == false)
                                    {
                                        throw new Exception(ocRSVP.ErrorLog);
                                    }
                                }
                                }
                            }

                            if (vSchType == 2)//duration
                            {
                                // Type 2 is active from its from-date through its to-date
                                // inclusive, and then only on weekdays whose flag is 1.
                                if (vFromDate.Date <= DateTime.Now.Date && vToDate.Date >= DateTime.Now.Date)
                                {
                                    // ToString("dddd") gives the day name in the current culture;
                                    // a name that matches none of the seven cases leaves isToday
                                    // false and nothing is sent.
                                    String day = DateTime.Now.ToString("dddd");
                                    bool isToday = false;

                                    switch (day)
                                    {
                                        case "Monday":
                                            if (vMonday == 1)
                                            {
                                                isToday = true;
                                            }
                                            break;
                                        case "Tuesday":
                                            if (vTuesday == 1)
                                            {
                                                isToday = true;
                                            }
                                            break;
                                        case "Wednesday":
                                            if (vWednesday == 1)
                                            {
                                                isToday = true;
                                            }
                                            break;
                                        case "Thursday":
                                            if (vThursday == 1)
                                            {
                                                isToday = true;
                                            }
                                            break;
                                        case "Friday":
                                            if (vFriday == 1)
                                            {
                                                isToday = true;
                                            }
                                            break;
                                        case "Saturday":
                                            if (vSaturday == 1)
                                            {
                                                isToday = true;
                                            }
                                            break;
                                        case "Sunday":
                                            if (vSunday == 1)
                                            {
                                                isToday = true;
                                            }
                                            break;
                                    }
                                    if (isToday)//check weather the schedule is for now
                                    {
                                        // The send moment is today at the RSVP time, seconds set
                                        // to 0; from then on, any run that finds no log for today
                                        // sends.
                                        DateTime SendTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, vTime.Hour, vTime.Minute, 0);
                                        if (DateTime.Now >= SendTime)//check weather the time has come for sending notification
                                        {
                                            foreach (DataRow dr1 in ldGuestId.Rows)
                                            {
                                                int vGuestId = Convert.ToInt32(dr1["GuestId"]);

                                                // Same rule as the daily branch: values from the
                                                // last row, and 0 for both when no row exists, which
                                                // skips the push block.
                                                DataTable ldUsr = ocRSVP.GetGuestIdAndType(vGuestId);
                                                if (ldUsr == null)
                                                {
                                                    if (ocRSVP.ErrorFlag)
                                                    {
                                                        throw new Exception(ocRSVP.ErrorLog);
                                                    }
                                                }
                                                int GuestId = 0; int vGType = 0;
                                                if (ldUsr.Rows.Count > 0)
                                                {
                                                    foreach (DataRow dr2 in ldUsr.Rows)
                                                    {
                                                        GuestId = Convert.ToInt32(dr2["GuestId"]);
                                                        vGType = Convert.ToInt32(dr2["GuestType"]);
                                                    }
                                                }

                                                DataTable ldGuest = ocRSVP.GetEventUserName(vGuestId, vEventId);
                                                if (ldGuest == null)
                                                {
                                                    throw new Exception(ocRSVP.ErrorLog);
                                                }
                                                string vGuestName = string.Empty;
                                                foreach (DataRow dr2 in ldGuest.Rows)
                                                {
                                                    vGuestName = Convert.ToString(dr2["FirstName"]) + " " + Convert.ToString(dr2["LastName"]);
                                                }
                                                // Unlike the daily branch, the duration message has
                                                // no companion sentence, no HTML stripping and no
                                                // final period added; it is built once per guest
                                                // rather than once per occurrence.
                                                string vGuestMessage = vMessage.Replace("[[GuestName]]", vGuestName);

                                                int vENotiStatus = ocRSVP.CheckUserRSVPNoti(vGuestId);
                                                if (vENotiStatus == 0)
                                                {
                                                    if (ocRSVP.ErrorFlag)
                                                    {
                                                        throw new Exception(ocRSVP.ErrorLog);
                                                    }
                                                }

                                                if (vGType == 1 || vGType == 2)
                                                {
                                                    DataTable ldToken = ocRSVP.GetUserToken(Convert.ToString(GuestId));
                                                    if (ldToken == null)
                                                    {
                                                        throw new Exception(ocRSVP.ErrorLog);
                                                    }
                                                    String vUserToken = string.Empty;
                                                    String vPayload = string.Empty;
                                                    var vTransDetails = new Dictionary<string, object>();
                                                    // The message JSON is built once per guest and
                                                    // shared by every token row of that guest.
                                                    vTransDetails.Add("Message", vGuestMessage);
                                                    string vMessageJson = giveJson(vTransDetails);
                                                    foreach (DataRow dr4 in ldToken.Rows)
                                                    {
                                                        vUserToken = Convert.ToString(dr4["UserToken"]);
                                                        if (vUserToken != string.Empty)
                                                        {
                                                            // The payload is always an Invite with occurrence 0,
                                                            // even when the push itself goes out as a Reminder
                                                            // below.
                                                            vPayload = ocGuest.JsonForSendNotification(vEventId, vMessageJson, vGuestId,"Invite",0);
                                                            if (vPayload == null)
                                                            {
                                                                if (ocGuest.ErrorFlag)
                                                                {
                                                                    throw new Exception(ocGuest.ErrorLog);
                                                                }
                                                            }
                                                            // Pushes need the notification setting at 1;
                                                            // OccGuestFlag 1 sends an Invite push and any other
                                                            // value a Reminder push, and no guest-status filter
                                                            // applies here.
                                                            if (vENotiStatus == 1)//if user notification on
                                                            {
                                                                if (vIndivOccFlag == 1)//individual occ time
                                                                {
                                                                    bool SendPushNotification = ocGuest.SendNotification(vUserToken, "Invite", vPayload,vPath);
                                                                    if (SendPushNotification == false)
                                                                    {
                                                                        if (ocGuest.ErrorFlag)
                                                                        {
                                                                            throw new Exception(ocGuest.ErrorLog);
                                                                        }
                                                                    }
                                                                }
                                                                else//reminder time
                                                                {
                                                                    bool SendPushNotification = ocGuest.SendNotification(vUserToken, "Reminder", vPayload,vPath);
                                                                    if (SendPushNotification == false)
                                                                    {
                                                                        if (ocGuest.ErrorFlag)
                                                                        {
                                                                            throw new Exception(ocGuest.ErrorLog);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // The mail uses the last Email value and the
                                                // unstripped guest message; an empty address skips
                                                // it.
                                                DataTable ldE = ocGuest.GetGuestEmail(Convert.ToString(vGuestId), vEventId);
                                                if (ldE == null)
                                                {
                                                    throw new Exception(ocGuest.ErrorLog);
                                                }
                                                string vEmail = string.Empty;
                                                foreach (DataRow dr3 in ldE.Rows)
                                                {
                                                    vEmail = Convert.ToString(dr3["Email"]);
                                                }
                                                if (vEmail != "")
                                                {
                                                    if (vIndivOccFlag == 1)//individual occ time
                                                    {
                                                        ocGuest.MailRSVP(vEmail, "Invite", vGuestMessage);
                                                    }
                                                    else//reminder occ time
                                                    {
                                                        ocGuest.MailRSVP(vEmail, "Reminder", vGuestMessage);
                                                    }
                                                }
                                            }
                                            // Logged once per schedule after all guests, inside
                                            // the time check, so only a day on which the send ran
                                            // gets a log.
                                            Boolean lfUpdStatus = ocRSVP.StoreRSVPSchNotificationLog(vRSVPSchId);
                                            if (lfUpdStatus == false)
                                            {
                                                throw new Exception(ocRSVP.ErrorLog);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "SendRSVPNotification :" + ex.Message;
                objErr.GetErrorMessage(cErrorLog + " EventId :" + vEventId, "Wedding");
                return false;
            }
        }

        /// <summary>
        /// This is called from admin portal to put rsvp event template as xml
        /// </summary>
        /// <param name="vEventId"></param>
        /// <param name="vFilePath"></param>
        /// <param name="vFlag"></param>
        /// <returns></returns>
        public bool GetRSVPEventTempXML(int vEventId, string vFilePath,Int32 vFlag)
        {
            try
            {
                // Writes the event's templates as XML to vFilePath and returns true, or false with
                // ErrorLog set; no objErr logging happens here. Unlike GetRSVPEventTemp, the
                // template text is written as stored, with no names filled in.
                ClearErrors();
                DataTable ldTemp = ocRSVP.GetRSVPEventTemp(vEventId,vFlag);
                if (ldTemp == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                // The file is a UTF-8-declared document with root RSVPTemplates holding one
                // RSVPTemplate per row, each with TemplateId and Template children; an empty table
                // still yields a file with an empty root.
                XmlDocument xdoc = new XmlDocument();// Create the XML Declaration, and append it to XML document
                XmlDeclaration xDecl = xdoc.CreateXmlDeclaration("1.0", "utf-8", null);
                xdoc.AppendChild(xDecl);
                // Create the root element
                XmlElement RSVPTempsNode = xdoc.CreateElement("RSVPTemplates");
                xdoc.AppendChild(RSVPTempsNode);
                foreach (DataRow dr in ldTemp.Rows)
                {                       
                    XmlElement RSVPTempNode = xdoc.CreateElement("RSVPTemplate");
                    RSVPTempsNode.AppendChild(RSVPTempNode);
                    
                    XmlElement TemplateIdNode = xdoc.CreateElement("TemplateId");
                    TemplateIdNode.InnerText = Convert.ToString(dr["TemplateId"]);
                    RSVPTempNode.AppendChild(TemplateIdNode);
                    XmlElement TemplateNode = xdoc.CreateElement("Template");
                    // InnerText escapes characters such as < and &, so HTML inside a template is
                    // stored as text, not as child elements.
                    TemplateNode.InnerText = Convert.ToString(dr["RSVPTemplate"]);
                    RSVPTempNode.AppendChild(TemplateNode);
                }
                // Save writes to the path, replacing any file already there; an I/O error ends in
                // the catch and returns false.
                xdoc.Save(vFilePath);              
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "GetRSVPEventTempXML :" + ex.Message;                
                return false;
            }
        }

        /// <summary>
        /// This method is called from admin to put rsvp as xml
        /// </summary>
        /// <param name="vEventId"></param>
        /// <param name="vOccGuestFlagId"></param>
        /// <param name="vFilePath"></param>
        /// <returns></returns>
        public bool GetRSVPScheduleXML(int vEventId, int vOccGuestFlagId, string vFilePath)
        {
            try
            {
                // Writes the same filtered schedule rows and EditDelFlag rule as GetRSVPSchedule
                // as XML: root RSVPS with one RSVP element per matching schedule. It has no
                // SendFlag or send-date elements, and dates use literal hyphens.
                ClearErrors();
                DataTable ldRSVP = ocRSVP.GetRSVPSchedule(vEventId);
                if (ldRSVP == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                XmlDocument xdoc = new XmlDocument();// Create the XML Declaration, and append it to XML document
                XmlDeclaration xDecl = xdoc.CreateXmlDeclaration("1.0", "utf-8", null);
                xdoc.AppendChild(xDecl);
                // Create the root element
                XmlElement RSVPsNode = xdoc.CreateElement("RSVPS");
                xdoc.AppendChild(RSVPsNode);
                // Same filter as in GetRSVPSchedule; with no match the file holds only the empty
                // RSVPS root.
                DataRow[] foundRow = ldRSVP.Select("OccGuestFlag = '" + vOccGuestFlagId + "'");// to filter by guest or occurance
                if (foundRow.Length != 0)
                {
                    foreach (DataRow dr in foundRow)
                    {
                        XmlElement RSVPNode = xdoc.CreateElement("RSVP");
                        RSVPsNode.AppendChild(RSVPNode);

                        int vRSVPSchId = Convert.ToInt32(dr["RSVPSchId"]);
                        int vSchType = Convert.ToInt32(dr["ScheduleType"]);
                        DateTime vFromDate = Convert.ToDateTime(dr["FromDate"]);
                        DateTime vToDate = Convert.ToDateTime(dr["ToDate"]);
                        int vSunday = Convert.ToInt32(dr["Sunday"]);
                        int vMonday = Convert.ToInt32(dr["Monday"]);
                        int vTuesday = Convert.ToInt32(dr["Tuesday"]);
                        int vWednesday = Convert.ToInt32(dr["Wednesday"]);
                        int vThursday = Convert.ToInt32(dr["Thursday"]);
                        int vFriday = Convert.ToInt32(dr["Friday"]);
                        int vSaturday = Convert.ToInt32(dr["Saturday"]);
                        int vIndivOccFlag = Convert.ToInt32(dr["OccGuestFlag"]);
                        int vSendMsgFlag = Convert.ToInt32(dr["SendMsgFlag"]);
                        int vGuestType = Convert.ToInt32(dr["GuestType"]);
                        DateTime vRSVPTime = Convert.ToDateTime(dr["RSVPTime"]);

                        XmlElement RSVPSchIdNode = xdoc.CreateElement("RSVPSchId");
                        RSVPSchIdNode.InnerText = Convert.ToString(vRSVPSchId);
                        RSVPNode.AppendChild(RSVPSchIdNode);

                        XmlElement vSchTypeNode = xdoc.CreateElement("ScheduleType");
                        vSchTypeNode.InnerText = Convert.ToString(vSchType);
                        RSVPNode.AppendChild(vSchTypeNode);

                        XmlElement vFromDateNode = xdoc.CreateElement("FromDate");
                        vFromDateNode.InnerText = vFromDate.ToString("dd-MM-yyyy");
                        RSVPNode.AppendChild(vFromDateNode);

                        XmlElement vToDateNode = xdoc.CreateElement("ToDate");
                        vToDateNode.InnerText = vToDate.ToString("dd-MM-yyyy");
                        RSVPNode.AppendChild(vToDateNode);

                        XmlElement vSundayNode = xdoc.CreateElement("Sunday");
                        vSundayNode.InnerText = Convert.ToString(vSunday);
                        RSVPNode.AppendChild(vSundayNode);

                        XmlElement vMondayNode = xdoc.CreateElement("Monday");
                        vMondayNode.InnerText = Convert.ToString(vMonday);
                        RSVPNode.AppendChild(vMondayNode);

                        XmlElement vTuesdayNode = xdoc.CreateElement("Tuesday");
                        vTuesdayNode.InnerText = Convert.ToString(vTuesday);
                        RSVPNode.AppendChild(vTuesdayNode);

                        XmlElement vWednesdayNode = xdoc.CreateElement("Wednesday");
                        vWednesdayNode.InnerText = Convert.ToString(vWednesday);
                        RSVPNode.AppendChild(vWednesdayNode);

                        XmlElement vThursdayNode = xdoc.CreateElement("Thursday");
                        vThursdayNode.InnerText = Convert.ToString(vThursday);
                        RSVPNode.AppendChild(vThursdayNode);

                        XmlElement vFridayNode = xdoc.CreateElement("Friday");
                        vFridayNode.InnerText = Convert.ToString(vFriday);
                        RSVPNode.AppendChild(vFridayNode);

                        XmlElement vSaturdayNode = xdoc.CreateElement("Saturday");
                        vSaturdayNode.InnerText = Convert.ToString(vSaturday);
                        RSVPNode.AppendChild(vSaturdayNode);
                        XmlElement vIndivOccFlagNode = xdoc.CreateElement("OccGuestFlag");
                        vIndivOccFlagNode.InnerText = Convert.ToString(vIndivOccFlag);
                        RSVPNode.AppendChild(vIndivOccFlagNode);
                        XmlElement vSendMsgFlagNode = xdoc.CreateElement("SendMsgFlag");
                        vSendMsgFlagNode.InnerText = Convert.ToString(vSendMsgFlag);
                        RSVPNode.AppendChild(vSendMsgFlagNode);

                        XmlElement vGuestTypeNode = xdoc.CreateElement("GuestType");
                        vGuestTypeNode.InnerText = Convert.ToString(vGuestType);
                        RSVPNode.AppendChild(vGuestTypeNode);

                        XmlElement vRSVPTimeNode = xdoc.CreateElement("RSVPTime");
                        vRSVPTimeNode.InnerText = vRSVPTime.ToString("HH:mm");
                        RSVPNode.AppendChild(vRSVPTimeNode);

                        // EditDelFlag follows the same rule as GetRSVPSchedule: a past to-date
                        // gives "0", type 1 tests its from-date at the RSVP time, type 2 its
                        // to-date at that time, and other types give "1".
                        if (vToDate.Date<DateTime.Now.Date)
                        {
                            XmlElement vEditDelFlagNode = xdoc.CreateElement("EditDelFlag");
                            vEditDelFlagNode.InnerText = "0";
                            RSVPNode.AppendChild(vEditDelFlagNode);
                        }
                        else
                        {
                            if (vSchType == 1)
                            {
                                DateTime SendTime = new DateTime(vFromDate.Year, vFromDate.Month, vFromDate.Day, vRSVPTime.Hour, vRSVPTime.Minute, 0);
                                if (SendTime < DateTime.Now)
                                {
                                    XmlElement vEditDelFlagNode = xdoc.CreateElement("EditDelFlag");
                                    vEditDelFlagNode.InnerText = "0";
                                    RSVPNode.AppendChild(vEditDelFlagNode);
                                }
                                else
                                {
                                    XmlElement vEditDelFlagNode = xdoc.CreateElement("EditDelFlag");
                                    vEditDelFlagNode.InnerText = "1";
                                    RSVPNode.AppendChild(vEditDelFlagNode);
                                }
                            }
                            else if (vSchType == 2)
                            {
                                DateTime SendTime = new DateTime(vToDate.Year, vToDate.Month, vToDate.Day, vRSVPTime.Hour, vRSVPTime.Minute, 0);
                                if (SendTime < DateTime.Now)
                                {
                                    XmlElement vEditDelFlagNode = xdoc.CreateElement("EditDelFlag");
                                    vEditDelFlagNode.InnerText = "0";
                                    RSVPNode.AppendChild(vEditDelFlagNode);
                                }
                                else
                                {
                                    XmlElement vEditDelFlagNode = xdoc.CreateElement("EditDelFlag");
                                    vEditDelFlagNode.InnerText = "1";
                                    RSVPNode.AppendChild(vEditDelFlagNode);
                                }
                            }
                            else
                            {
                                XmlElement vEditDelFlagNode = xdoc.CreateElement("EditDelFlag");
                                vEditDelFlagNode.InnerText = "1";
                                RSVPNode.AppendChild(vEditDelFlagNode);
                            }
                        }
                        DataTable ldRSVPOcc = ocRSVP.GetRSVPScheduleOcc(vRSVPSchId, vEventId);
                        if (ldRSVPOcc == null)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }

                        // Each RSVP element gets an Occs child holding one Occ per occurrence,
                        // with OccId and OccName, even when the list is empty.
                        XmlElement  OccsNode = xdoc.CreateElement("Occs");
                        RSVPNode.AppendChild(OccsNode);

                        foreach (DataRow dr1 in ldRSVPOcc.Rows)
                        {
                            XmlElement OccNode = xdoc.CreateElement("Occ");
                            OccsNode.AppendChild(OccNode);

                            XmlElement OccIdNode = xdoc.CreateElement("OccId");
                            OccIdNode.InnerText = Convert.ToString(dr1["OccId"]);
                            OccNode.AppendChild(OccIdNode);
                            XmlElement OccNameNode = xdoc.CreateElement("OccName");
                            OccNameNode.InnerText = Convert.ToString(dr1["OccName"]);
                            OccNode.AppendChild(OccNameNode);
                        }

                        DataTable ldTemp = ocRSVP.GetSelectedRSVPTemp(vRSVPSchId);
                        if (ldTemp == null)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }
                        // TemplateId and Template are appended straight under RSVP, after Occs, so
                        // their position in the element depends on the order of the appends above.
                        foreach (DataRow dr2 in ldTemp.Rows)
                        {
                            XmlElement vTemplateIdNode = xdoc.CreateElement("TemplateId");
                            vTemplateIdNode.InnerText = Convert.ToString(dr2["TemplateId"]);
                            RSVPNode.AppendChild(vTemplateIdNode);

                            XmlElement vTemplateNode = xdoc.CreateElement("Template");
                            vTemplateNode.InnerText = Convert.ToString(dr2["RSVPTemplate"]);
                            RSVPNode.AppendChild(vTemplateNode);
                        }
                    }
                }             
                
                // Overwrites vFilePath; a failure here, as anywhere above, returns false after
                // logging through objErr.
                xdoc.Save(vFilePath);
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "GetRSVPScheduleXML :" + ex.Message;
                objErr.GetErrorMessage(cErrorLog + " EventId :" + vEventId, "Wedding");
                return false;
            }
        }
        /// <summary>
        /// This method is called from admin to put rsvp by id as xml
        /// </summary>
        /// <param name="vEventId"></param>
        /// <param name="vRSVPSchId"></param>
        /// <param name="vFilePath"></param>
        /// <param name="vFlag"></param>
        /// <returns></returns>
        public bool GetRSVPScheduleByIdXML(int vEventId, Int32 vRSVPSchId,string vFilePath,Int32 vFlag)
        {
            try
            {
                // Exports one schedule, picked by RSVPSchId from the event's schedules, followed
                // by all event templates for vFlag. If the id is not among the event's schedules,
                // the file has no RSVP element but still gets the template list.
                ClearErrors();
                DataTable ldRSVP = ocRSVP.GetRSVPSchedule(vEventId);
                if (ldRSVP == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                XmlDocument xdoc = new XmlDocument();// Create the XML Declaration, and append it to XML document
                XmlDeclaration xDecl = xdoc.CreateXmlDeclaration("1.0", "utf-8", null);
                xdoc.AppendChild(xDecl);
                // Create the root element
                XmlElement RSVPsNode = xdoc.CreateElement("RSVPS");
                xdoc.AppendChild(RSVPsNode);

                // Filters by schedule id instead of OccGuestFlag; the id is an Int32, so the
                // expression holds only digits and a minus sign.
                DataRow[] foundRow = ldRSVP.Select("RSVPSchId = '" + vRSVPSchId + "'");// to filter by schedule id
                if (foundRow.Length != 0)
                {
                    foreach (DataRow dr in foundRow)
                    {
                        XmlElement RSVPNode = xdoc.CreateElement("RSVP");
                        RSVPsNode.AppendChild(RSVPNode);

                        int vSchType = Convert.ToInt32(dr["ScheduleType"]);
                        DateTime vFromDate = Convert.ToDateTime(dr["FromDate"]);
                        DateTime vToDate = Convert.ToDateTime(dr["ToDate"]);
                        int vSunday = Convert.ToInt32(dr["Sunday"]);
                        int vMonday = Convert.ToInt32(dr["Monday"]);
                        int vTuesday = Convert.ToInt32(dr["Tuesday"]);
                        int vWednesday = Convert.ToInt32(dr["Wednesday"]);
                        int vThursday = Convert.ToInt32(dr["Thursday"]);
                        int vFriday = Convert.ToInt32(dr["Friday"]);
                        int vSaturday = Convert.ToInt32(dr["Saturday"]);
                        int vIndivOccFlag = Convert.ToInt32(dr["OccGuestFlag"]);
                        int vSendMsgFlag = Convert.ToInt32(dr["SendMsgFlag"]);
                        int vGuestType = Convert.ToInt32(dr["GuestType"]);
                        DateTime vRSVPTime = Convert.ToDateTime(dr["RSVPTime"]);

                        XmlElement RSVPSchIdNode = xdoc.CreateElement("RSVPSchId");
                        RSVPSchIdNode.InnerText = Convert.ToString(vRSVPSchId);
                        RSVPNode.AppendChild(RSVPSchIdNode);

                        XmlElement vSchTypeNode = xdoc.CreateElement("ScheduleType");
                        vSchTypeNode.InnerText = Convert.ToString(vSchType);
                        RSVPNode.AppendChild(vSchTypeNode);

                        XmlElement vFromDateNode = xdoc.CreateElement("FromDate");
                        // Here the dates use dd/MM/yyyy, where the slash is the culture's date
                        // separator, unlike the hyphens of GetRSVPScheduleXML.
                        vFromDateNode.InnerText = vFromDate.ToString("dd/MM/yyyy");
                        RSVPNode.AppendChild(vFromDateNode);

                        XmlElement vToDateNode = xdoc.CreateElement("ToDate");
                        vToDateNode.InnerText = vToDate.ToString("dd/MM/yyyy");
                        RSVPNode.AppendChild(vToDateNode);

                        XmlElement vSundayNode = xdoc.CreateElement("Sunday");
                        vSundayNode.InnerText = Convert.ToString(vSunday);
                        RSVPNode.AppendChild(vSundayNode);

                        XmlElement vMondayNode = xdoc.CreateElement("Monday");
                        vMondayNode.InnerText = Convert.ToString(vMonday);
                        RSVPNode.AppendChild(vMondayNode);

                        XmlElement vTuesdayNode = xdoc.CreateElement("Tuesday");
                        vTuesdayNode.InnerText = Convert.ToString(vTuesday);
                        RSVPNode.AppendChild(vTuesdayNode);

                        XmlElement vWednesdayNode = xdoc.CreateElement("Wednesday");
                        vWednesdayNode.InnerText = Convert.ToString(vWednesday);
                        RSVPNode.AppendChild(vWednesdayNode);

                        XmlElement vThursdayNode = xdoc.CreateElement("Thursday");
                        vThursdayNode.InnerText = Convert.ToString(vThursday);
                        RSVPNode.AppendChild(vThursdayNode);

                        XmlElement vFridayNode = xdoc.CreateElement("Friday");
                        vFridayNode.InnerText = Convert.ToString(vFriday);
                        RSVPNode.AppendChild(vFridayNode);

                        XmlElement vSaturdayNode = xdoc.CreateElement("Saturday");
                        vSaturdayNode.InnerText = Convert.ToString(vSaturday);
                        RSVPNode.AppendChild(vSaturdayNode);
                        XmlElement vIndivOccFlagNode = xdoc.CreateElement("OccGuestFlag");
                        vIndivOccFlagNode.InnerText = Convert.ToString(vIndivOccFlag);
                        RSVPNode.AppendChild(vIndivOccFlagNode);
                        XmlElement vSendMsgFlagNode = xdoc.CreateElement("SendMsgFlag");
                        vSendMsgFlagNode.InnerText = Convert.ToString(vSendMsgFlag);
                        RSVPNode.AppendChild(vSendMsgFlagNode);

                        XmlElement vGuestTypeNode = xdoc.CreateElement("GuestType");
                        vGuestTypeNode.InnerText = Convert.ToString(vGuestType);
                        RSVPNode.AppendChild(vGuestTypeNode);

                        XmlElement vRSVPTimeNode = xdoc.CreateElement("RSVPTime");
                        vRSVPTimeNode.InnerText = vRSVPTime.ToString("HH:mm");
                        RSVPNode.AppendChild(vRSVPTimeNode);

                        if (vToDate.Date < DateTime.Now.Date)
                        {
                            XmlElement vEditDelFlagNode = xdoc.CreateElement("EditDelFlag");
                            vEditDelFlagNode.InnerText = "0";
                            RSVPNode.AppendChild(vEditDelFlagNode);
                        }
                        else
                        {
                            if (vSchType == 1)
                            {
                                DateTime SendTime = new DateTime(vFromDate.Year, vFromDate.Month, vFromDate.Day, vRSVPTime.Hour, vRSVPTime.Minute, 0);
                                if (SendTime < DateTime.Now)
                                {
                                    XmlElement vEditDelFlagNode = xdoc.CreateElement("EditDelFlag");
                                    vEditDelFlagNode.InnerText = "0";
                                    RSVPNode.AppendChild(vEditDelFlagNode);
                                }
                                else
                                {
                                    XmlElement vEditDelFlagNode = xdoc.CreateElement("EditDelFlag");
                                    vEditDelFlagNode.InnerText = "1";
                                    RSVPNode.AppendChild(vEditDelFlagNode);
                                }
                            }
                            else if (vSchType == 2)
                            {
                                DateTime SendTime = new DateTime(vToDate.Year, vToDate.Month, vToDate.Day, vRSVPTime.Hour, vRSVPTime.Minute, 0);
                                if (SendTime < DateTime.Now)
                                {
                                    XmlElement vEditDelFlagNode = xdoc.CreateElement("EditDelFlag");
                                    vEditDelFlagNode.InnerText = "0";
                                    RSVPNode.AppendChild(vEditDelFlagNode);
                                }
                                else
                                {
                                    XmlElement vEditDelFlagNode = xdoc.CreateElement("EditDelFlag");
                                    vEditDelFlagNode.InnerText = "1";
                                    RSVPNode.AppendChild(vEditDelFlagNode);
                                }
                            }
                            else
                            {
                                XmlElement vEditDelFlagNode = xdoc.CreateElement("EditDelFlag");
                                vEditDelFlagNode.InnerText = "1";
                                RSVPNode.AppendChild(vEditDelFlagNode);
                            }
                        }
                        DataTable ldRSVPOcc = ocRSVP.GetRSVPScheduleOcc(vRSVPSchId, vEventId);
                        if (ldRSVPOcc == null)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }

                        XmlElement OccsNode = xdoc.CreateElement("Occs");
                        RSVPNode.AppendChild(OccsNode);

                        foreach (DataRow dr1 in ldRSVPOcc.Rows)
                        {
                            XmlElement OccNode = xdoc.CreateElement("Occ");
                            OccsNode.AppendChild(OccNode);

                            XmlElement OccIdNode = xdoc.CreateElement("OccId");
                            OccIdNode.InnerText = Convert.ToString(dr1["OccId"]);
                            OccNode.AppendChild(OccIdNode);
                            XmlElement OccNameNode = xdoc.CreateElement("OccName");
                            OccNameNode.InnerText = Convert.ToString(dr1["OccName"]);
                            OccNode.AppendChild(OccNameNode);
                        }

                        DataTable ldTemp = ocRSVP.GetSelectedRSVPTemp(vRSVPSchId);
                        if (ldTemp == null)
                        {
                            throw new Exception(ocRSVP.ErrorLog);
                        }
                        foreach (DataRow dr2 in ldTemp.Rows)
                        {
                            XmlElement vTemplateIdNode = xdoc.CreateElement("TemplateId");
                            vTemplateIdNode.InnerText = Convert.ToString(dr2["TemplateId"]);
                            RSVPNode.AppendChild(vTemplateIdNode);

                            XmlElement vTemplateNode = xdoc.CreateElement("Template");
                            vTemplateNode.InnerText = Convert.ToString(dr2["RSVPTemplate"]);
                            RSVPNode.AppendChild(vTemplateNode);
                        }
                    }
                }
                // The event templates are appended inside RSVPS after the RSVP elements, so the
                // root holds both kinds of children, with the same layout as GetRSVPEventTempXML.
                DataTable ldTempA = ocRSVP.GetRSVPEventTemp(vEventId, vFlag);
                if (ldTempA == null)
                {
                    throw new Exception(ocRSVP.ErrorLog);
                }
                XmlElement RSVPTempsNode = xdoc.CreateElement("RSVPTemplates");
                RSVPsNode.AppendChild(RSVPTempsNode);
                foreach (DataRow dr in ldTempA.Rows)
                {
                    XmlElement RSVPTempNode = xdoc.CreateElement("RSVPTemplate");
                    RSVPTempsNode.AppendChild(RSVPTempNode);

                    XmlElement TemplateIdNode = xdoc.CreateElement("TemplateId");
                    TemplateIdNode.InnerText = Convert.ToString(dr["TemplateId"]);
                    RSVPTempNode.AppendChild(TemplateIdNode);
                    XmlElement TemplateNode = xdoc.CreateElement("Template");
                    TemplateNode.InnerText = Convert.ToString(dr["RSVPTemplate"]);
                    RSVPTempNode.AppendChild(TemplateNode);
                }
                xdoc.Save(vFilePath);              
                return true;
            }
            catch (Exception ex)
            {
                cErrorFlag = true;
                cErrorLog = "GetRSVPScheduleByIdXML :" + ex.Message;
                objErr.GetErrorMessage(cErrorLog + " EventId :" + vEventId, "Wedding");
                return false;
            }
        }
    }
}
