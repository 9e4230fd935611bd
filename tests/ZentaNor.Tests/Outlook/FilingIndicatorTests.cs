/*
 * Checks FilingIndicatorManager over a mocked IOutlookUtilities whose setter and getter share one
 * dictionary, so the custom properties the manager writes can be read between calls. The first
 * test files a mail to two cabinets, unfiles them one at a time, then passes an object that is not
 * a mail item. The second files and unfiles a ReportItem with an explicit entry id and checks
 * every write carries it. Initialize must come before any UpdateFilingIndicator call, since it
 * hands the manager the utilities.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Moq;
using Xunit;
using ZentaNor.EmailManagement.FilingIndicator;
using ZentaNor.EmailManagement.OutlookUtilities;

namespace ZentaNor.Tests.Outlook
{
    // Job B4: filing a mail sets its filing indicator and keeps the (hashed) cabinets it was filed to; unfiling from
    // the last cabinet resets the indicator.
    public class FilingIndicatorTests
    {
        [Fact]
        public void FilingSetsTheIndicatorAndUnfilingFromTheLastCabinetResetsIt()
        {
            // Property name to value, shared by both lambdas below.
            var properties = new Dictionary<string, object>();
            var utilities = new Mock<IOutlookUtilities>();
            // A null value removes the key, which lets the test see the indicator deleted once the
            // last cabinet goes.
            utilities.Setup(u => u.SetCustomProperty(It.IsAny<object>(), It.IsAny<string>(), It.IsAny<object>(), It.IsAny<OlUserPropertyType>(), It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<string>()))
                .Callback<object, string, object, OlUserPropertyType, bool, bool, string>((item, name, value, type, save, overrideValue, entryId) =>
                {
                    if (value == null) properties.Remove(name); else properties[name] = value;
                })
                .Returns(true);
            // An absent property reads as string.Empty, and any other value through ToString.
            utilities.Setup(u => u.GetStringCustomProperty(It.IsAny<object>(), It.IsAny<string>(), It.IsAny<string>()))
                .Returns<object, string, string>((item, name, entryId) => properties.TryGetValue(name, out var value) ? value.ToString() : string.Empty);
            var manager = new FilingIndicatorManager();
            manager.Initialize(utilities.Object);
            var mail = Mock.Of<MailItem>();

            // Filing (true) to two cabinets must succeed and set the indicator.
            Assert.True(manager.UpdateFilingIndicator(mail, true, new List<string> { "NG-CAB1", "NG-CAB2" }, true).Result);
            Assert.Equal(true, properties["FilingIndicator"]);
            // The cabinets are stored joined by '|'; there are two entries, and the raw name
            // "NG-CAB1" is not among them.
            var cabinets = ((string)properties["GFICollection"]).Split('|');
            Assert.Equal(2, cabinets.Length);
            Assert.DoesNotContain("NG-CAB1", cabinets);

            Assert.True(manager.UpdateFilingIndicator(mail, false, new List<string> { "NG-CAB1" }, true).Result);
            // After NG-CAB1 is unfiled, the stored value equals the second entry of the first
            // write, so that entry stood for NG-CAB2. The indicator stays set while a cabinet
            // remains.
            Assert.Equal(cabinets[1], properties["GFICollection"]);
            Assert.Equal(true, properties["FilingIndicator"]);

            // Unfiling NG-CAB2, the last cabinet, removes the indicator through a null write and
            // leaves the collection as an empty string.
            Assert.True(manager.UpdateFilingIndicator(mail, false, new List<string> { "NG-CAB2" }, true).Result);
            Assert.False(properties.ContainsKey("FilingIndicator"));
            Assert.Equal(string.Empty, properties["GFICollection"]);

            // A plain object is not an Outlook item the manager handles, so the update reports
            // false.
            Assert.False(manager.UpdateFilingIndicator(new object(), true, new List<string> { "NG-CAB1" }, true).Result);
        }

        [Fact]
        public void UnfilingAReportItemFromOneOfItsCabinetsWritesTheRemainingCabinetsWithTheMailsEntryId()
        {
            // Any fixed entry id serves, as long as every write carries this one value.
            const string entryId = "00000000C0FFEE01";
            var properties = new Dictionary<string, object>();
            var entryIds = new List<string>();
            var utilities = new Mock<IOutlookUtilities>();
            // Unlike the first test, null values are stored as they are, and each write's entry id
            // argument is collected.
            utilities.Setup(u => u.SetCustomProperty(It.IsAny<object>(), It.IsAny<string>(), It.IsAny<object>(), It.IsAny<OlUserPropertyType>(), It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<string>()))
                .Callback<object, string, object, OlUserPropertyType, bool, bool, string>((item, name, value, type, save, overrideValue, id) =>
                {
                    properties[name] = value;
                    entryIds.Add(id);
                })
                .Returns(true);
            utilities.Setup(u => u.GetStringCustomProperty(It.IsAny<object>(), It.IsAny<string>(), It.IsAny<string>()))
                .Returns<object, string, string>((item, name, id) => properties.TryGetValue(name, out var value) ? value.ToString() : string.Empty);
            var manager = new FilingIndicatorManager();
            manager.Initialize(utilities.Object);
            var report = Mock.Of<ReportItem>();

            // The entry id is passed on both calls, for filing to two cabinets and for unfiling
            // one.
            Assert.True(manager.UpdateFilingIndicator(report, true, new List<string> { "NG-CAB1", "NG-CAB2" }, true, entryId).Result);
            Assert.True(manager.UpdateFilingIndicator(report, false, new List<string> { "NG-CAB1" }, true, entryId).Result);

            // One cabinet is left after the unfiling.
            Assert.Single(((string)properties["GFICollection"]).Split('|'));
            // Every property write of both calls received the given entry id.
            Assert.All(entryIds, id => Assert.Equal(entryId, id));
        }
    }
}
