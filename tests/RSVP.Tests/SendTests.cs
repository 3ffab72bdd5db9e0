/*
 * Checks how RSVP notifications go out. Each test saves schedules with Store, then triggers a
 * send, then inspects the captured pushes and mails, the guest statuses and the
 * RSVPSchNotificationLog rows. A status-3 schedule is sent as soon as Store saves it or
 * RSVPEntryPoint receives it. Daily and duration schedules are sent only by SendRSVPNotification,
 * and only once they are due. The expected bodies are built from Invitation with a greeting in
 * front and either a companion hint or a full stop after it. Only one guest ever gets a push,
 * while three addresses get mail.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RSVP.Tests
{
    public class SendTests : RSVPTestBase
    {
        public SendTests(RSVPFixture vFixture) : base(vFixture)
        {
        }

        /// <summary>
        /// This is the invitation text after its placeholders are filled. Expected bodies are built
        /// as "Dear &lt;name&gt;, " plus this text plus an ending that varies per test.
        /// </summary>
        const string Invitation = "Priya Sharma and Rahul Mehta invite you to Priya and Rahul's Wedding on 12-06-2027";

        [Fact]
        public void RSVPEntryPoint_SendNow_PushesToGuestsWithTheAppAndNotifications_MailsEveryone_AndReinvites()
        {
            // Status 3 sends at once. Guest_status 2 is expected to be reset to 0 for every guest
            // of occasion 1, as the query below checks.
            int vId = Store(("status", "3"), ("from_date", Today), ("to_date", Today), ("OccIds", "1"), ("Guest_status", "2"));

            // Exactly one push is expected, because only one of the three mailed guests has a push
            // token.
            var ocPush = Assert.Single(Pushes());
            Assert.Equal(("token-alice", "Reminder"), (ocPush.Token, ocPush.Type));
            // With Guest_status set, the companion hint names no occasion, unlike the daily test,
            // where it reads "in Ceremony".
            Assert.Equal("Dear Alice Brown, " + Invitation + " Don't forget to add 2 companions with you.", (string)ocPush.Payload["Message"]);
            // The payload carries OccId 0 even though the schedule was stored with OccIds "1".
            Assert.Equal((1, 3, "Reminder", 0), ((int)ocPush.Payload["EventId"], (int)ocPush.Payload["GuestId"], (string)ocPush.Payload["Type"], (int)ocPush.Payload["OccId"]));
            var vMails = Mails().OrderBy(m => m.To).ToList();
            Assert.Equal(new[] { "alice@example.com", "bob@example.com", "carol@example.com" }, vMails.Select(m => m.To));
            Assert.All(vMails, m => Assert.Equal("RSVP Reminder", m.Subject));
            // After sorting by address, index 1 is the second guest, who gets no companion hint
            // here, so the body ends with a bare full stop.
            Assert.Equal("Dear Bob Green, " + Invitation + ".", vMails[1].Body);
            Assert.Equal(new object[] { 0, 0, 0 }, Query("SELECT Guest_Status FROM OccGuestMaster WHERE Occ_Id = 1 ORDER BY Guest_Id").Select(r => r[0]));
            Assert.Single(Query("SELECT Id FROM RSVPSchNotificationLog WHERE RSVPSch_Id = @p0", vId));
        }

        [Fact]
        public void RSVPEntryPoint_SendNowAsUpdate_ReachesEveryGuest_AndTakesNoOccasions()
        {
            // This calls the entry point directly with a serialized status-3 schedule, and the
            // reply must report success "1".
            string vAnswer = Rsvp.RSVPEntryPoint(Schedule(("status", "3"), ("from_date", Today), ("to_date", Today), ("OccIds", "1")), 1, 1, 0, 2, Fixture.KeyFile);

            Assert.Equal("1", (string)JObject.Parse(vAnswer)["success"]);
            Assert.Single(Pushes());
            Assert.Equal(new[] { "alice@example.com", "bob@example.com", "carol@example.com" }, Mails().Select(m => m.To).OrderBy(t => t));

            // With an empty OccIds the schedule is still sent and logged exactly once.
            int vId = Store(("status", "3"), ("from_date", Today), ("to_date", Today), ("OccIds", ""));
            Assert.Single(Query("SELECT Id FROM RSVPSchNotificationLog WHERE RSVPSch_Id = @p0", vId));
        }

        [Fact]
        public void SendRSVPNotification_SendsADueDailySchedule()
        {
            // A daily schedule for today at 00:00 is already due whenever the test runs.
            int vId = Store(("from_date", Today), ("to_date", Today), ("time", "00:00"), ("OccIds", "1"));

            Assert.True(Rsvp.SendRSVPNotification(1, Fixture.KeyFile));

            var ocPush = Assert.Single(Pushes());
            Assert.Equal(("token-alice", "Reminder"), (ocPush.Token, ocPush.Type));
            // For the daily schedule the hint names the occasion "Ceremony" and carries the first
            // guest's count of 2.
            Assert.Equal("Dear Alice Brown, " + Invitation + " Don't forget to add 2 companions in Ceremony with you.", (string)ocPush.Payload["Message"]);
            var vMails = Mails().OrderBy(m => m.To).ToList();
            Assert.Equal(3, vMails.Count);
            Assert.Equal("Dear Bob Green, " + Invitation + " Don't forget to add 1 companions in Ceremony with you.", vMails[1].Body);
            // The third guest has no companions, so the body ends with a full stop.
            Assert.Equal("Dear Carol White, " + Invitation + ".", vMails[2].Body);
            // DATE(Sent_On) = CURDATE() proves the log row was written today.
            Assert.Single(Query("SELECT Id FROM RSVPSchNotificationLog WHERE RSVPSch_Id = @p0 AND DATE(Sent_On) = CURDATE()", vId));
        }

        [Fact]
        public void SendRSVPNotification_SendsDailyOnItsDayAfterItsTime_AndDurationOnItsWeekdays()
        {
            // These are decoys: one schedule has no dates, and the other is a daily one at 23:59
            // that is not yet due before the day's last minute.
            Store(("time", "00:00"));
            Store(("from_date", Today), ("to_date", Today), ("time", "23:59"));
            // This is the only schedule expected in the log: duration type (status 2), running
            // yesterday to tomorrow, with today's weekday flag set.
            int vDue = Store(("status", "2"), ("from_date", Yesterday), ("to_date", Tomorrow), ("time", "00:00"), (TodayKey(), "1"), ("Occ_guest_flag", "1"));
            // This flags every weekday except today's, so the duration schedule built from it must
            // not be sent today.
            var vOtherDays = new[] { "Monday", "TuesDay", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" }.Where(d => d != TodayKey()).Select(d => (d, "1"));
            Store(vOtherDays.Concat(new[] { ("status", "2"), ("from_date", Yesterday), ("to_date", Tomorrow), ("time", "00:00") }).ToArray());
            // This is captured before sending, because from 23:59 on the decoy daily schedule also
            // becomes due, and the log check is then skipped.
            bool vBeforeLastMinute = DateTime.Now.TimeOfDay < new TimeSpan(23, 59, 0);

            Assert.True(Rsvp.SendRSVPNotification(1, Fixture.KeyFile));

            if (vBeforeLastMinute)
            {
                // Log ids come back as long, hence the cast of vDue.
                Assert.Equal(new object[] { (long)vDue }, Query("SELECT RSVPSch_Id FROM RSVPSchNotificationLog").Select(r => r[0]));
            }
            var ocPush = Assert.Single(Pushes());
            // The invite message ends right after the invitation, with no companion hint and no
            // full stop.
            Assert.Equal(("token-alice", "Invite", "Dear Alice Brown, " + Invitation), (ocPush.Token, ocPush.Type, (string)ocPush.Payload["Message"]));
            Assert.Equal(3, Mails().Count(m => m.Subject == "RSVP Invite"));
        }

        [Fact]
        public void SendRSVPNotification_SendsAScheduleOnceADay()
        {
            Store(("from_date", Today), ("to_date", Today), ("time", "00:00"));

            // Sending twice on the same day must not resend, so mail, push and log counts stay as
            // they were after the first run.
            Rsvp.SendRSVPNotification(1, Fixture.KeyFile);
            int vMails = Mails().Count;
            Rsvp.SendRSVPNotification(1, Fixture.KeyFile);

            Assert.Equal(vMails, Mails().Count);
            Assert.Single(Pushes());
            Assert.Single(Query("SELECT Id FROM RSVPSchNotificationLog"));
        }

        [Fact]
        public void EveryGuestGetsHisOwnName_SentNowAndByDueDailyAndDurationSchedules()
        {
            // These are three schedules for guests 3 and 4 on occasion 2: one sent now, one daily
            // and one duration for today's weekday. Each yields two mails, six in all.
            Store(("status", "3"), ("from_date", Today), ("to_date", Today), ("GuestIds", "3,4"), ("OccIds", "2"), ("Occ_guest_flag", "1"));
            Store(("from_date", Today), ("to_date", Today), ("time", "00:00"), ("GuestIds", "3,4"), ("OccIds", "2"));
            Store(("status", "2"), ("from_date", Today), ("to_date", Today), ("time", "00:00"), (TodayKey(), "1"), ("GuestIds", "3,4"), ("OccIds", "2"));
            Rsvp.SendRSVPNotification(1, Fixture.KeyFile);

            var vMails = Mails();
            Assert.Equal(6, vMails.Count);
            Assert.All(vMails.Where(m => m.To == "alice@example.com"), m => Assert.StartsWith("Dear Alice Brown,", m.Body));
            Assert.All(vMails.Where(m => m.To == "bob@example.com"), m => Assert.StartsWith("Dear Bob Green,", m.Body));
            // Each schedule mails the second guest once, and every one of those mails must carry
            // his own name, not another guest's.
            Assert.Equal(3, vMails.Count(m => m.To == "bob@example.com"));
        }

        [Fact]
        public void GetGuestTemplate_ListsTheTemplatesSentToTheUser()
        {
            // There are two send-now schedules for different guests, and only the one for guest 3
            // should appear in guest 3's list.
            Store(("status", "3"), ("from_date", Today), ("to_date", Today), ("GuestIds", "3"), ("OccIds", "2"));
            Store(("status", "3"), ("from_date", Today), ("to_date", Today), ("GuestIds", "4"), ("OccIds", "2"));

            JArray ocList = (JArray)JObject.Parse(Rsvp.GetGuestTemplate(1, 3, 0))["RSVP"];

            JToken ocTemplate = Assert.Single(ocList);
            Assert.Equal("1", (string)ocTemplate["TemplateId"]);
            Assert.StartsWith("Dear [[GuestName]]", (string)ocTemplate["Template"]);
            // NewSendDate must end with the current month and year, since the schedule was sent
            // today.
            Assert.EndsWith(DateTime.Now.ToString("MMM yyyy"), (string)ocTemplate["NewSendDate"]);
        }
    }
}
