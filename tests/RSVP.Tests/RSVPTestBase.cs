using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MySqlConnector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RSVP.Tests
{
    /// <summary>
    /// Sets the settings once for the whole run: the database connection (the one db/setup.sh makes,
    /// unless RSVP_CONNECTION is set), a log folder and a push service of the run's own on a loopback
    /// port, which writes what it receives to PushLog.
    /// </summary>
    public class RSVPFixture
    {
        public string Root, PushLog, KeyFile;

        public RSVPFixture()
        {
            Root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(Root, "db", "setup.sh")))
            {
                Root = Path.GetDirectoryName(Root);
            }
            string vWork = Directory.CreateTempSubdirectory("rsvp-tests").FullName;
            PushLog = Path.Combine(vWork, "push.log");
            KeyFile = Path.Combine(vWork, "push.key");
            File.WriteAllText(KeyFile, "test-key");
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("RSVP_CONNECTION")))
            {
                Environment.SetEnvironmentVariable("RSVP_CONNECTION", "Server=/run/mysqld/mysqld.sock;Protocol=Unix;Database=rsvp;User ID=rsvp;Password=rsvp");
            }
            Environment.SetEnvironmentVariable("RSVP_LOG_DIR", vWork);
            Environment.SetEnvironmentVariable("RSVP_MAIL_FROM", "rsvp@example.com");

            TcpListener ocPort = new TcpListener(IPAddress.Loopback, 0);
            ocPort.Start();
            string vUrl = "http://127.0.0.1:" + ((IPEndPoint)ocPort.LocalEndpoint).Port + "/";
            ocPort.Stop();
            Environment.SetEnvironmentVariable("RSVP_PUSH_URL", vUrl);
            Task.Run(() => PushService.Program.Main(new string[] { vUrl, PushLog }));
            Task.Delay(500).Wait();
        }
    }

    [CollectionDefinition("RSVP")]
    public class RSVPCollection : ICollectionFixture<RSVPFixture>
    {
    }

    /// <summary>
    /// Each test starts on the sample data loaded afresh, with no pushes and an empty mail folder.
    /// Sample: event 1; guests 3 Alice (app, notifications on), 4 Bob (app, notifications off),
    /// 5 Carol (no app); occasions 1 Ceremony and 2 Reception; template 1 (type 1).
    /// </summary>
    [Collection("RSVP")]
    public abstract class RSVPTestBase
    {
        protected RSVPFixture Fixture;
        protected RSVPJson Rsvp = new RSVPJson();
        protected string MailDir;
        protected static readonly string Today = DateTime.Now.ToString("dd-MM-yyyy");
        protected static readonly string Tomorrow = DateTime.Now.AddDays(1).ToString("dd-MM-yyyy");
        protected static readonly string Yesterday = DateTime.Now.AddDays(-1).ToString("dd-MM-yyyy");

        protected RSVPTestBase(RSVPFixture vFixture)
        {
            Fixture = vFixture;
            Process ocSetup = Process.Start("bash", Path.Combine(Fixture.Root, "db", "setup.sh"));
            ocSetup.WaitForExit();
            Assert.Equal(0, ocSetup.ExitCode);
            File.WriteAllText(Fixture.PushLog, "");
            MailDir = Directory.CreateTempSubdirectory("rsvp-mail").FullName;
            Environment.SetEnvironmentVariable("RSVP_MAIL_PICKUP", MailDir);
        }

        /// <summary>
        /// The JSON of a schedule that RSVPEntryPoint takes: a daily schedule of event 1 for tomorrow
        /// at 10:00, guests 3,4,5, occasions 1,2, template 1, with the given members changed.
        /// </summary>
        protected static string Schedule(params (string Name, string Value)[] vChanges)
        {
            var vSchedule = new Dictionary<string, string>
            {
                { "GuestIds", "3,4,5" }, { "OccIds", "1,2" }, { "Guest_status", "0" }, { "template_send", "1" },
                { "Selecttemplate_id", "1" }, { "Selecttemaplate_text", "Dear [[GuestName]], [[BrideName]] and [[GroomName]] invite you to [[EventName]] on [[EventDate]]" },
                { "status", "1" }, { "from_date", Tomorrow }, { "to_date", Tomorrow }, { "time", "10:00" },
                { "Monday", "0" }, { "TuesDay", "0" }, { "Wednesday", "0" }, { "Thursday", "0" }, { "Friday", "0" },
                { "Saturday", "0" }, { "Sunday", "0" }, { "Occ_guest_flag", "0" },
            };
            foreach (var vChange in vChanges)
            {
                vSchedule[vChange.Name] = vChange.Value;
            }
            return JsonConvert.SerializeObject(vSchedule);
        }

        /// <summary>
        /// Stores a schedule through RSVPEntryPoint (as the bride, user 1) and returns its id.
        /// </summary>
        protected int Store(params (string Name, string Value)[] vChanges)
        {
            JObject ocAnswer = JObject.Parse(Rsvp.RSVPEntryPoint(Schedule(vChanges), 1, 1, 0, 1, Fixture.KeyFile));
            Assert.Equal("1", (string)ocAnswer["success"]);
            return (int)ocAnswer["RSVPSchduleId"];
        }

        /// <summary>
        /// The JSON key of today's weekday in a schedule.
        /// </summary>
        protected static string TodayKey()
        {
            return DateTime.Now.DayOfWeek == DayOfWeek.Tuesday ? "TuesDay" : DateTime.Now.DayOfWeek.ToString();
        }

        /// <summary>
        /// Each push received: token, type and the payload's JSON.
        /// </summary>
        protected List<(string Token, string Type, JObject Payload)> Pushes()
        {
            return File.ReadAllLines(Fixture.PushLog).Select(l => l.Split('\t')).Select(p => (p[0], p[1], JObject.Parse(p[2]))).ToList();
        }

        /// <summary>
        /// Each mail written to the pickup folder: receiver, subject and body.
        /// </summary>
        protected List<(string To, string Subject, string Body)> Mails()
        {
            var vMails = new List<(string, string, string)>();
            foreach (string vFile in Directory.GetFiles(MailDir))
            {
                string vText = File.ReadAllText(vFile);
                int vBodyAt = vText.IndexOf("\r\n\r\n");
                string vBody = Regex.Replace(vText.Substring(vBodyAt + 4).Replace("=\r\n", ""), "=([0-9A-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
                vMails.Add((Regex.Match(vText, "^To: (.*)\r$", RegexOptions.Multiline).Groups[1].Value,
                    Regex.Match(vText, "^Subject: (.*)\r$", RegexOptions.Multiline).Groups[1].Value, vBody.Trim()));
            }
            return vMails;
        }

        /// <summary>
        /// Runs a query on the database with the values as parameters @p0, @p1, ...; returns the rows.
        /// </summary>
        protected static List<object[]> Query(string vSql, params object[] vValues)
        {
            using (MySqlConnection conn = new MySqlConnection(Environment.GetEnvironmentVariable("RSVP_CONNECTION")))
            {
                conn.Open();
                MySqlCommand cmd = new MySqlCommand(vSql, conn);
                for (int i = 0; i < vValues.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@p" + i, vValues[i]);
                }
                var vRows = new List<object[]>();
                using (MySqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        object[] vRow = new object[dr.FieldCount];
                        dr.GetValues(vRow);
                        vRows.Add(vRow);
                    }
                }
                return vRows;
            }
        }
    }
}
