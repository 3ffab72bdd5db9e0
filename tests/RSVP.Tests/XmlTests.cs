/*
 * Checks the XML exports. Each test has one of the Get...XML methods write out.xml in MailDir and
 * return true. It then loads the file with XDocument and reads elements by name to compare
 * template ids, schedule ids, dates and occasion names.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace RSVP.Tests
{
    public class XmlTests : RSVPTestBase
    {
        public XmlTests(RSVPFixture vFixture) : base(vFixture)
        {
        }

        /// <summary>
        /// This is the single output path that all three tests write to and read back.
        /// </summary>
        string XmlFile()
        {
            return Path.Combine(MailDir, "out.xml");
        }

        [Fact]
        public void GetRSVPEventTempXML_WritesTheTemplatesOfTheFlag()
        {
            Assert.True(Rsvp.GetRSVPEventTempXML(1, XmlFile(), 1));

            XElement ocTemplate = XDocument.Load(XmlFile()).Root.Elements("RSVPTemplate").Single();
            Assert.Equal("1", ocTemplate.Element("TemplateId").Value);
            Assert.StartsWith("Dear [[GuestName]]", ocTemplate.Element("Template").Value);
        }

        [Fact]
        public void GetRSVPScheduleXML_WritesTheSchedulesOfTheFlag()
        {
            // Only this schedule, tied to occasion 2, should be exported for flag 0. The next one,
            // with Occ_guest_flag 1, is left out.
            int vId = Store(("OccIds", "2"));
            Store(("Occ_guest_flag", "1"));

            Assert.True(Rsvp.GetRSVPScheduleXML(1, 0, XmlFile()));

            XElement ocSchedule = XDocument.Load(XmlFile()).Root.Elements("RSVP").Single();
            Assert.Equal(vId.ToString(), ocSchedule.Element("RSVPSchId").Value);
            // This export keeps the dash form of Tomorrow, whereas the by-id export writes
            // slashes.
            Assert.Equal(Tomorrow, ocSchedule.Element("FromDate").Value);
            Assert.Equal("1", ocSchedule.Element("EditDelFlag").Value);
            Assert.Equal("Reception", ocSchedule.Element("Occs").Element("Occ").Element("OccName").Value);
            Assert.Equal("1", ocSchedule.Element("TemplateId").Value);
        }

        [Fact]
        public void GetRSVPScheduleByIdXML_WritesTheScheduleAndTheEventsTemplates()
        {
            // This is a decoy schedule, so the export must pick the one with the requested id.
            Store();
            int vId = Store(("time", "09:05"));

            Assert.True(Rsvp.GetRSVPScheduleByIdXML(1, vId, XmlFile(), 1));

            XElement ocRoot = XDocument.Load(XmlFile()).Root;
            XElement ocSchedule = ocRoot.Elements("RSVP").Single();
            Assert.Equal(vId.ToString(), ocSchedule.Element("RSVPSchId").Value);
            // The by-id export turns the dashes into slashes.
            Assert.Equal(Tomorrow.Replace('-', '/'), ocSchedule.Element("FromDate").Value);
            Assert.Equal("09:05", ocSchedule.Element("RSVPTime").Value);
            // The event's templates are written next to the schedule, under RSVPTemplates.
            Assert.Equal("1", ocRoot.Element("RSVPTemplates").Element("RSVPTemplate").Element("TemplateId").Value);
        }
    }
}
