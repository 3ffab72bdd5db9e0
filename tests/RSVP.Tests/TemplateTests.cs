/*
 * Checks the template side of RSVP: the placeholder and occasion columns offered for an event, and
 * storing, listing and updating event templates through JSON replies and the RSVPEventTemplate
 * table. It also covers the two RSVPJson string helpers that strip HTML tags and drop a link.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RSVP.Tests
{
    public class TemplateTests : RSVPTestBase
    {
        public TemplateTests(RSVPFixture vFixture) : base(vFixture)
        {
        }

        [Fact]
        public void GetRSVPTemplateColumn_ListsPlaceholdersThenOccasionsWithDateAndTimeWhereSet()
        {
            JArray ocColumns = (JArray)JObject.Parse(Rsvp.GetRSVPTemplateColumn("1,2", 1))["RSVPColumn"];

            // The five placeholder columns come first and the occasions follow. Only occasion 1
            // has its date and time appended, so occasion 2 shows its name alone.
            Assert.Equal(new[] { "[[GuestName]]", "[[EventName]]", "[[EventDate]]", "[[BrideName]]", "[[GroomName]]", "Ceremony-12-06-2027-17:30", "Reception" },
                ocColumns.Select(c => (string)c["ColumnName"]));
            // Flag 1 marks placeholders and 0 marks occasions. An occasion row's ColumnId is its
            // occasion id, 1 for the first.
            Assert.Equal(new[] { "1", "1", "1", "1", "1", "0", "0" }, ocColumns.Select(c => (string)c["Flag"]));
            Assert.Equal("1", (string)ocColumns[5]["ColumnId"]);
        }

        [Fact]
        public void StoreRSVPEventTemp_StoresTheTemplateWithFlagAndType()
        {
            // The new template is expected to get Id 2, next after template 1.
            JObject ocAnswer = JObject.Parse(Rsvp.StoreRSVPEventTemp(1, "Hello [[GuestName]]", 2, 2, 0));

            Assert.Equal("1", (string)ocAnswer["success"]);
            object[] vRow = Query("SELECT RSVPTemplate, Created_By, Flag, Type FROM RSVPEventTemplate WHERE Id = @p0", 2).Single();
            // Created_By reads back as long, while Flag and Type read back as int.
            Assert.Equal(new object[] { "Hello [[GuestName]]", 2L, 2, 0 }, vRow);
        }

        [Fact]
        public void GetRSVPEventTemp_ListsTheEventsTemplatesOfTheFlagWithBrideAndGroomNamed()
        {
            // This template is stored under flag 2, so listing flag 1 must still return template 1
            // alone.
            Rsvp.StoreRSVPEventTemp(1, "Other flag", 1, 2, 0);

            JArray ocTemplates = (JArray)JObject.Parse(Rsvp.GetRSVPEventTemp(1, 1))["RSVPTemplate"];

            JToken ocTemplate = Assert.Single(ocTemplates);
            Assert.Equal("1", (string)ocTemplate["TemplateId"]);
            // The bride and groom names come back already filled in, while the guest, event and
            // date placeholders stay as they are.
            Assert.Equal("Dear [[GuestName]], Priya Sharma and Rahul Mehta invite you to [[EventName]] on [[EventDate]]", (string)ocTemplate["RSVPTemplate"]);
        }

        [Fact]
        public void UpdateRSVPEventTemp_ReplacesTheText()
        {
            JObject ocAnswer = JObject.Parse(Rsvp.UpdateRSVPEventTemp(1, 1, "New text"));

            Assert.Equal("1", (string)ocAnswer["success"]);
            // The text is read back from the table to prove it was replaced.
            Assert.Equal("New text", Query("SELECT RSVPTemplate FROM RSVPEventTemplate WHERE Id = @p0", 1).Single()[0]);
        }

        [Fact]
        public void StripHTML_RemovesTags()
        {
            // Tags are removed and their inner text is kept.
            Assert.Equal("Come to the party", RSVPJson.StripHTML("<b>Come</b> to the <a href=\"x\">party</a>"));
        }

        [Fact]
        public void Remove_DropsTheLink()
        {
            // The whole anchor is removed, its text included, and the trailing space before it
            // stays.
            Assert.Equal("Reply here: ", RSVPJson.Remove("Reply here: <a href=\"https://rsvp\">RSVP</a>"));
        }
    }
}
