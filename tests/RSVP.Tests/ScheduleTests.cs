/*
 * Tests the schedule side of RSVPJson on the sample data that RSVPTestBase reloads before each
 * test: storing through RSVPEntryPoint, listing with GetRSVPSchedule and GetRSVPScheduLeById,
 * changing through the update methods, and the success 0 answers to bad input or dropped
 * procedures. A test stores schedules with Store, calls the method under test, checks its JSON
 * answer, then reads the tables back with Query. Query hands back the driver's boxed types, so the
 * expected arrays must use the same types, sbyte for tinyint and long for bigint, or Assert.Equal
 * fails.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RSVP.Tests
{
    public class ScheduleTests : RSVPTestBase
    {
        public ScheduleTests(RSVPFixture vFixture) : base(vFixture)
        {
        }

        [Fact]
        public void RSVPEntryPoint_StoresASchedule_AndAScheduleIdReplacesThatSchedule()
        {
            // A 12-hour time is accepted; the row is expected to hold 19:45 on 1900-01-01, the day
            // that StoreTime puts every time on.
            int vFirst = Store(("Monday", "1"), ("time", "07:45 PM"));

            object[] vRow = Query("SELECT Event_Id, Schedule_Type, FromDate, RSVPTime, Monday, Created_By, Status FROM RSVPSchedule WHERE Id = @p0", vFirst).Single();
            // FromDate is tomorrow with no time part, because Schedule writes from_date as
            // tomorrow's dd-MM-yyyy.
            Assert.Equal(new object[] { 1L, (sbyte)1, DateTime.Now.Date.AddDays(1), new DateTime(1900, 1, 1, 19, 45, 0), (sbyte)1, 1L, (sbyte)1 }, vRow);
            Assert.Equal(new object[] { 1L, 2L }, Query("SELECT Occ_Id FROM RSVPScheduleOcc WHERE RSVPSch_Id = @p0 ORDER BY Occ_Id", vFirst).Select(r => r[0]));
            Assert.Equal(new object[] { 3L, 4L, 5L }, Query("SELECT Guest_Id FROM RSVPScheduleGuest WHERE RSVPSch_Id = @p0 ORDER BY Guest_Id", vFirst).Select(r => r[0]));
            Assert.Equal(1L, Query("SELECT Template_Id FROM RSVPScheduleTemplate WHERE RSVPSch_Id = @p0", vFirst).Single()[0]);
            // A daily schedule that starts tomorrow sends nothing while it is stored, so the push
            // log and the mail folder stay empty.
            Assert.Empty(Pushes());
            Assert.Empty(Mails());

            // Passing the first schedule's id as the fourth argument stores a second schedule in
            // its place. Template id 0 with a text is expected to create a new template with Flag
            // 2 and Type 4, and the first schedule is expected to drop to status 0.
            JObject ocAnswer = JObject.Parse(Rsvp.RSVPEntryPoint(Schedule(("Selecttemplate_id", "0"), ("Selecttemaplate_text", "A new text")), 1, 1, vFirst, 2, Fixture.KeyFile));

            int vSecond = (int)ocAnswer["RSVPSchduleId"];
            Assert.Equal((sbyte)0, Query("SELECT Status FROM RSVPSchedule WHERE Id = @p0", vFirst).Single()[0]);
            Assert.Equal(new object[] { "A new text", 2, 4 }, Query("SELECT t.RSVPTemplate, t.Flag, t.Type FROM RSVPScheduleTemplate st JOIN RSVPEventTemplate t ON t.Id = st.Template_Id WHERE st.RSVPSch_Id = @p0", vSecond).Single());
        }

        [Fact]
        public void GetRSVPSchedule_ListsActiveSchedulesOfTheFlagWithSendState()
        {
            int vDaily = Store();
            // A status 3 schedule for today, for guest 5 only, is expected to be listed with
            // SendFlag 1 and today as its send date.
            int vNow = Store(("status", "3"), ("from_date", Today), ("to_date", Today), ("GuestIds", "5"));
            // Occ_guest_flag 1 stores the schedule under the other flag, so the list for flag 0
            // below must not contain it.
            Store(("Occ_guest_flag", "1"));

            JArray ocList = (JArray)JObject.Parse(Rsvp.GetRSVPSchedule(1, 0))["RSVP"];

            Assert.Equal(new[] { vDaily, vNow }, ocList.Select(r => (int)r["RSVPSchId"]));
            Assert.Equal(Tomorrow, (string)ocList[0]["FromDate"]);
            Assert.Equal("10:00", (string)ocList[0]["RSVPTime"]);
            // RSVPTime keeps the 24-hour form and NewRSVPTime gives the same time in 12-hour form
            // with AM or PM.
            Assert.Equal("10:00 AM", (string)ocList[0]["NewRSVPTime"]);
            Assert.Equal("0", (string)ocList[0]["SendFlag"]);
            Assert.Equal("", (string)ocList[0]["RSVPSendDate"]);
            Assert.Equal(new[] { "Ceremony", "Reception" }, ocList[0]["Occ"].Select(o => (string)o["OccName"]));
            Assert.Equal("1", (string)ocList[0]["TemplateId"]);
            Assert.Equal("1", (string)ocList[1]["SendFlag"]);
            Assert.Equal(Today, (string)ocList[1]["RSVPSendDate"]);
        }

        [Fact]
        public void GetRSVPSchedule_EditDelFlag_IsZeroOnceTheScheduleHasPassed()
        {
            // Expected flags in storing order: today at 00:00 has already passed (0), tomorrow is
            // still ahead (1), a status 2 run that ended yesterday is over (0), and one that runs
            // on until tomorrow is not (1).
            Store(("from_date", Today), ("to_date", Today), ("time", "00:00"));
            Store();
            Store(("status", "2"), ("from_date", Yesterday), ("to_date", Yesterday));
            Store(("status", "2"), ("from_date", Yesterday), ("to_date", Tomorrow));

            JArray ocList = (JArray)JObject.Parse(Rsvp.GetRSVPSchedule(1, 0))["RSVP"];

            Assert.Equal(new[] { "0", "1", "0", "1" }, ocList.Select(r => (string)r["EditDelFlag"]));
        }

        [Fact]
        public void GetRSVPScheduLeById_GivesTheScheduleItsOccasionsTemplateAndGuestsLeavingOutTheUser()
        {
            int vId = Store(("OccIds", "1"));

            // The fourth argument, 3, is the signed-in user, so Alice (guest 3) is left out and
            // only Bob and Carol remain. GuestList comes back as a JSON string inside the answer,
            // so it is parsed a second time.
            JObject ocAnswer = JObject.Parse(Rsvp.GetRSVPScheduLeById(1, 0, vId, 3, 0, 0));

            // NewFromDate writes the same date with slashes in place of dashes.
            Assert.Equal(Tomorrow.Replace('-', '/'), (string)ocAnswer["RSVP"][0]["NewFromDate"]);
            Assert.Equal("Ceremony", (string)ocAnswer["Occ"].Single()["OccName"]);
            Assert.Equal(1, (int)ocAnswer["Template"].Single()["TemplateId"]);
            JArray ocGuests = (JArray)JObject.Parse((string)ocAnswer["GuestList"])["Guest"];
            Assert.Equal(new[] { "Bob", "Carol" }, ocGuests.Select(g => (string)g["FirstName"]));
            Assert.Equal(new[] { "3", "5" }, ocGuests.Select(g => (string)g["GuestStatus"]));
            Assert.All(ocGuests, g => Assert.Equal("1", (string)g["OnSchedule"]));
        }

        [Fact]
        public void GetRSVPScheduLeById_GuestList_FiltersByStatusAndBySchedule()
        {
            int vId = Store(("OccIds", "1"), ("GuestIds", "5"));

            // The user here is 1, so no guest is left out. Status filter 3 is expected to keep
            // only Bob. Reminder flag 1 keeps only the guests on this schedule, which holds guest
            // 5 alone, so only Carol remains.
            JObject ocByStatus = JObject.Parse((string)JObject.Parse(Rsvp.GetRSVPScheduLeById(1, 0, vId, 1, 3, 0))["GuestList"]);
            JObject ocOnSchedule = JObject.Parse((string)JObject.Parse(Rsvp.GetRSVPScheduLeById(1, 0, vId, 1, 0, 1))["GuestList"]);

            Assert.Equal("Bob", (string)ocByStatus["Guest"].Single()["FirstName"]);
            Assert.Equal("Carol", (string)ocOnSchedule["Guest"].Single()["FirstName"]);
        }

        [Fact]
        public void UpdateRSVPSchedule_Flag2_ChangesTheScheduleValues()
        {
            int vId = Store();

            // Flag 2 takes the new values from the schedule JSON; a dd/MM/yyyy to_date is
            // accepted, as StoreDate reads both separators. The last argument, 2, is expected to
            // land in Modified_By.
            JObject ocAnswer = JObject.Parse(Rsvp.UpdateRSVPSchedule(2, 0, 1, "", vId, Schedule(("status", "2"), ("to_date", "31/12/2030"), ("time", "18:15"), ("Friday", "1")), 2));

            Assert.Equal("1", (string)ocAnswer["success"]);
            object[] vRow = Query("SELECT Schedule_Type, ToDate, RSVPTime, Friday, Modified_By FROM RSVPSchedule WHERE Id = @p0", vId).Single();
            Assert.Equal(new object[] { (sbyte)2, new DateTime(2030, 12, 31), new DateTime(1900, 1, 1, 18, 15, 0), (sbyte)1, 2L }, vRow);
        }

        [Fact]
        public void UpdateRSVPSchedule_Flag1_EditsATemplateOfOneScheduleInPlace_ElseGivesTheScheduleItsOwn()
        {
            int vFirst = Store();

            // While only this schedule uses template 1, flag 1 is expected to rewrite that
            // template's text in place.
            Rsvp.UpdateRSVPSchedule(1, 1, 1, "Edited", vFirst, "", 1);
            Assert.Equal("Edited", Query("SELECT RSVPTemplate FROM RSVPEventTemplate WHERE Id = @p0", 1).Single()[0]);

            int vSecond = Store();
            // Template 1 is now shared by two schedules, so the edit must leave it untouched and
            // give the second schedule a new template of Type 3.
            JObject ocAnswer = JObject.Parse(Rsvp.UpdateRSVPSchedule(1, 1, 1, "Only mine", vSecond, "", 1));

            Assert.Equal("1", (string)ocAnswer["success"]);
            Assert.Equal("Edited", Query("SELECT RSVPTemplate FROM RSVPEventTemplate WHERE Id = @p0", 1).Single()[0]);
            Assert.Equal(new object[] { "Only mine", 3 }, Query("SELECT t.RSVPTemplate, t.Type FROM RSVPScheduleTemplate st JOIN RSVPEventTemplate t ON t.Id = st.Template_Id WHERE st.RSVPSch_Id = @p0", vSecond).Single());
        }

        [Fact]
        public void UpdateRSVPSchOccAndGuest_ReplacesTheOccasionsAndGuests()
        {
            int vId = Store();

            // The occasion and guest lists are replaced, not extended: only occasion 2 and guest 4
            // remain.
            JObject ocAnswer = JObject.Parse(Rsvp.UpdateRSVPSchOccAndGuest("{\"GuestIds\":\"4\",\"OccIds\":\"2\"}", 1, 1, vId));

            Assert.Equal("1", (string)ocAnswer["success"]);
            Assert.Equal(2L, Query("SELECT Occ_Id FROM RSVPScheduleOcc WHERE RSVPSch_Id = @p0", vId).Single()[0]);
            Assert.Equal(4L, Query("SELECT Guest_Id FROM RSVPScheduleGuest WHERE RSVPSch_Id = @p0", vId).Single()[0]);
        }

        [Fact]
        public void UpdateRSVPSchduleStatus_TakesTheScheduleOutOfTheList()
        {
            int vId = Store();

            // Status 0 is expected to drop the schedule from the flag 0 list, which then comes
            // back empty.
            JObject ocAnswer = JObject.Parse(Rsvp.UpdateRSVPSchduleStatus(vId));

            Assert.Equal("1", (string)ocAnswer["success"]);
            Assert.Equal((sbyte)0, Query("SELECT Status FROM RSVPSchedule WHERE Id = @p0", vId).Single()[0]);
            Assert.Empty(JObject.Parse(Rsvp.GetRSVPSchedule(1, 0))["RSVP"]);
        }

        [Fact]
        public void MalformedJsonDateOrTime_AnswerSuccess0AndStoreNothing()
        {
            // None of these can be stored: truncated JSON, a yyyy-MM-dd date, hour 25, text that
            // is not JSON, and a dotted date that fits neither format StoreDate reads.
            string[] vAnswers =
            {
                Rsvp.RSVPEntryPoint("{\"GuestIds\":", 1, 1, 0, 1, Fixture.KeyFile),
                Rsvp.RSVPEntryPoint(Schedule(("from_date", "2026-12-14")), 1, 1, 0, 1, Fixture.KeyFile),
                Rsvp.RSVPEntryPoint(Schedule(("time", "25:00")), 1, 1, 0, 1, Fixture.KeyFile),
                Rsvp.UpdateRSVPSchOccAndGuest("not json", 1, 1, 1),
                Rsvp.UpdateRSVPSchedule(1, 0, 1, "", 1, Schedule(("to_date", "31.12.2030")), 2),
            };

            Assert.All(vAnswers, a => Assert.Equal("0", (string)JObject.Parse(a)["success"]));
            // The data member starts with the name of the method that failed, followed by the
            // message.
            Assert.StartsWith("RSVPEntryPoint :", (string)JObject.Parse(vAnswers[1])["data"]);
            Assert.Empty(Query("SELECT Id FROM RSVPSchedule"));
        }

        [Fact]
        public void FailingProcedures_AnswerWithTheFailingMethodsName_AndGetRSVPScheduleLogs()
        {
            int vId = Store();
            // Dropping these procedures makes the stored-procedure calls that use them throw, so
            // the failure runs through each caller's catch.
            Query("DROP PROCEDURE spGetTempCount");
            Query("DROP PROCEDURE spGetRSVPTempType");
            Query("DROP PROCEDURE spGetRSVPSchedule");

            JObject ocUpdate = JObject.Parse(Rsvp.UpdateRSVPSchedule(1, 1, 1, "Edited", vId, "", 1));
            JObject ocSend = JObject.Parse(Rsvp.RSVPEntryPoint(Schedule(("status", "3")), 1, 1, 0, 1, Fixture.KeyFile));
            string vList = Rsvp.GetRSVPSchedule(1, 0);

            // The message chains the outer method's name with the data helper's DB_ prefix, so it
            // shows where the failure began.
            Assert.StartsWith("UpdateRSVPSchedule :DB_GetRSVPEventTempCount :", (string)ocUpdate["data"]);
            Assert.StartsWith("RSVPEntryPoint :DB_GetRSVPTempType :", (string)ocSend["data"]);
            // GetRSVPSchedule answers "" and does not return the error. ErrorHandlerClass appends
            // the chained message to Wedding.log in the RSVP_LOG_DIR folder that the fixture set.
            Assert.Equal("", vList);
            Assert.Contains("GetRSVPSchedule :DB_GetRSVPSchedule :", System.IO.File.ReadAllText(System.IO.Path.Combine(Environment.GetEnvironmentVariable("RSVP_LOG_DIR"), "Wedding.log")));
        }
    }
}
