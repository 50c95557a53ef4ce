/*
 * Tests the outbound email wrappers for contacts, segments, extended details and digests against
 * the same local servers and data as the Audience Manager tests. The constructor reads
 * AudienceManagerHost.Server so that the server and discovery data exist before any call. The
 * shared collection keeps this class from running alongside the Audience Manager tests.
 */
using System.Collections;
using System.Linq;
using Tridion.OutboundEmail.ContentDelivery.Profile;
using Tridion.OutboundEmail.ContentDelivery.Segmentation;
using Tridion.OutboundEmail.ContentDelivery.Utilities;
using Xunit;

namespace Backend.Tests.Delivery
{
    /// <summary>The 020 Outbound Email wrappers over 018, against the stand-ins.</summary>
    [Collection("AudienceManager")]
    public class OutboundEmailTests
    {
        public OutboundEmailTests()
        {
            Assert.NotNull(AudienceManagerHost.Server);
        }

        [Fact]
        public void WrappersCreateFindSegmentAndDigest()
        {
            using (var contact = new Contact())
            {
                contact.ExtendedDetails["EMAIL"].StringValue = "carl@example.org";
                contact.ExtendedDetails["NAME"].StringValue = "Carl";
                // Saved with the email under EMAIL, so both Exists and the lookup find the contact
                // by that key.
                contact.Save();
                Assert.True(Contact.Exists("carl@example.org"));
                var found = Contact.GetFromContactIdentificatonKeys("carl@example.org");
                Assert.Equal(contact.Id.ItemId, found.Id.ItemId);
                Assert.Equal("Carl", found.ExtendedDetails["NAME"].StringValue);
                // Keywords take URIs as strings and enumerate back items whose text is the same
                // URI.
                contact.Keywords.Add("tcm:5-12-1024");
                Assert.Equal(new[] { "tcm:5-12-1024" }, new ArrayList(contact.Keywords).ToArray().Select(k => k.ToString()));
            }
            // A second contact with the same email fails on save.
            Assert.Throws<ContactAlreadyExistsException>(() =>
            {
                var again = new Contact();
                again.ExtendedDetails["EMAIL"].StringValue = "carl@example.org";
                again.Save();
            });
            Assert.Throws<ContactDoesNotExistException>(() => Contact.GetFromContactIdentificatonKeys("nobody@example.org"));

            // Reloading the cache makes the count come from the server.
            Segment.ReloadCache();
            Assert.Equal(2, Segment.GetSegments().Count);
            var readers = Segment.GetSegment(new TcmUri("tcm:5-11-198656"));
            Assert.Equal("Readers", readers.Title);
            // Evaluate checks the contact from query parameter "1.7" against the segment's filter.
            Assert.True(readers.Evaluate(Contact.GetFromQueryParameter("1.7")));

            var digest = Digests.DigestPassword("pa55");
            Assert.True(Digests.CheckPassword("pa55", digest));
            Assert.False(Digests.CheckPassword("pass", digest));
        }

        [Fact]
        public void DetailsEnumerateEachTimeAndKnowMandatoryFields()
        {
            // Loaded by internal id, so no mailing is attached and MailingUri stays null.
            var contact = Contact.GetFromInternalContactId(new TcmUri(0, 1, 196616));
            Assert.Null(contact.MailingUri);
            var details = contact.ExtendedDetails;
            // Each GetEnumerator call must start a fresh pass over all four details.
            Assert.Equal(4, Count(details.GetEnumerator()));
            Assert.Equal(4, Count(details.GetEnumerator()));
            var identification = details.IdentificationFields;
            // Read twice, the identification list gives the same single field both times.
            Assert.Equal(new[] { "EMAIL" }, identification.Cast<ExtendedDetail>().Select(d => d.FieldName));
            Assert.Equal(new[] { "EMAIL" }, identification.Cast<ExtendedDetail>().Select(d => d.FieldName));
            // IsFieldMandatory is static, so it answers for the field rather than for this
            // contact.
            Assert.True(ExtendedDetails.IsFieldMandatory("EMAIL"));
            Assert.False(ExtendedDetails.IsFieldMandatory("NAME"));
        }

        /// <summary>
        /// Counts with MoveNext only and never calls Reset, so an enumerator that has already
        /// reached its end counts 0.
        /// </summary>
        private static int Count(System.Collections.IEnumerator enumerator)
        {
            var n = 0;
            while (enumerator.MoveNext()) n++;
            return n;
        }
    }
}
