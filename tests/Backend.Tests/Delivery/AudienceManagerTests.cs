/*
 * Tests the contact, segment, password digest and mail tracking calls of the Audience Manager
 * delivery API against local servers. AudienceManagerHost starts those servers and registers them
 * with the discovery server. The constructor reads AudienceManagerHost.Server, which starts the
 * server and loads the discovery data once, before any API call looks up the service. The data
 * serve only publication 5, through the Default target, so calls succeed only when the current
 * publication resolves to 5. This class shares the AudienceManager collection with the outbound
 * email tests, so the two never run in parallel against the same data.
 */
using System;
using System.Linq;
using Garletor.AudienceManager.ContentDelivery;
using Garletor.AudienceManager.ContentDelivery.Exceptions;
using Garletor.AudienceManager.ContentDelivery.Profile;
using Garletor.AudienceManager.ContentDelivery.Segmentation;
using Garletor.Web.Delivery.ServicesCore.ClaimStore;
using Xunit;
using AmTracking = Garletor.AudienceManager.ContentDelivery.Tracking.Tracking;

namespace Backend.Tests.Delivery
{
    /// <summary>Contacts, segments, digests and tracking through the 018 API, against the Discovery and Audience Manager stand-ins.</summary>
    [Collection("AudienceManager")]
    public class AudienceManagerTests
    {
        /// <summary>
        /// Reading Server forces the lazy start, so discovery holds the publication mapping before
        /// the test body runs.
        /// </summary>
        public AudienceManagerTests()
        {
            Assert.NotNull(AudienceManagerHost.Server);
        }

        /// <summary>
        /// Builds a new, unsaved contact with its identifying email and a NAME value.
        /// </summary>
        private static Contact NewContact(string email, string name)
        {
            var contact = new Contact();
            contact.ExtendedDetails.EmailAddress = email;
            contact.ExtendedDetails["NAME"].StringValue = name;
            return contact;
        }

        [Fact]
        public void ContactIsCreatedReadUpdatedAndIdentified()
        {
            var contact = NewContact("bob@example.org", "Bob");
            contact.ExtendedDetails["AGE"].SetValueFromString("42");
            contact.ExtendedDetails["BIRTHDATE"].SetValueFromString("1980-05-17T10:00:00");
            // Save assigns the internal id; it must be above 1, because item 1 belongs to the
            // contact that the other tests read.
            contact.Save(null);
            Assert.True(contact.InternalId.ItemId > 1);

            var read = Contact.FromInternalId(contact.InternalId);
            Assert.Equal("Bob", read.ExtendedDetails["NAME"].StringValue);
            Assert.Equal(42, read.ExtendedDetails["AGE"].IntegerValue);
            // Values set from strings come back typed: AGE as an integer and BIRTHDATE as a
            // DateTime.
            Assert.Equal(new DateTime(1980, 5, 17, 10, 0, 0), (DateTime)read.ExtendedDetails["BIRTHDATE"].Value);
            Assert.Equal(contact.ExtendedDetails["BIRTHDATE"].GetValueAsString(), read.ExtendedDetails["BIRTHDATE"].GetValueAsString());
            read.ExtendedDetails["NAME"].StringValue = "Robert";
            read.Save(null);

            // The lookup ignores the case of the email, and it sees the new name saved through the
            // second instance.
            var found = Contact.FromIdentificationKeys(new[] { "BOB@example.org" });
            Assert.Equal(contact.InternalId.ItemId, found.InternalId.ItemId);
            Assert.Equal("Robert", found.ExtendedDetails["NAME"].StringValue);

            // Identifying the contact writes its internal id into the ambient claim store under
            // the tracking contact claim.
            found.IdentifyAsCurrentVisitor();
            Assert.Equal(found.InternalId.ToString(), AmbientDataContext.CurrentClaimStore.Get<string>(new Uri("taf:claim:tracking:internalcontactid")));
        }

        [Fact]
        public void ContactErrorsAreTyped()
        {
            // Saving a contact whose email already exists fails rather than overwriting the stored
            // one.
            Assert.Throws<ContactAlreadyExistsException>(() => NewContact("ann@example.org", "Other Ann").Save(null));
            Assert.Throws<ContactDoesNotExistException>(() => Contact.FromIdentificationKeys(new[] { "nobody@example.org" }));
            // An empty key list is a different error from an unknown key.
            Assert.Throws<ContactNotIdentifiableException>(() => Contact.FromIdentificationKeys(new string[0]));
            // The length check runs when the value is set, not at save: 51 characters is more than
            // NAME accepts.
            Assert.Throws<InvalidContactDataException>(() => new Contact().ExtendedDetails["NAME"].SetValueFromString(new string('x', 51)));
            Assert.Throws<ContactDoesNotExistException>(() => Contact.FromInternalId(new TcmUri(0, 999, ItemType.Contact)));

            // The parameter joins contact id and mailing id: "1.7" gives contact 1 and a mailing
            // URI with item 7.
            var fromMail = Contact.FromEmailQueryString("1.7");
            Assert.Equal("ann@example.org", fromMail.ExtendedDetails.EmailAddress);
            Assert.Equal("tcm:5-7-196609", fromMail.MailingUri.ToString());
        }

        [Fact]
        public void MissingMandatoryDetailIsReportedWithItsMessage()
        {
            var contact = new Contact();
            // A contact with no email fails at save, and the message names the missing detail.
            var ex = Assert.Throws<InvalidContactDataException>(() => contact.Save(null));
            Assert.Equal("The mandatory extended detail 'Email' has no value.", ex.Message);
        }

        [Fact]
        public void PublicationComesFromTheClaimStoreOrThePageAndMustBeMapped()
        {
            var claims = Tridion.ContentDelivery.AmbientData.AmbientDataContext.CurrentClaimStore;
            var publicationClaim = new Uri("taf:claim:publication:id");
            var urlClaim = new Uri("taf:request:full_url");
            // The claims are request-scoped; the finally block clears both, so later tests in the
            // same context see no publication.
            try
            {
                // An explicit publication claim is used first; publication 6 has no
                // synchronization target, so any call needing the service fails and names it.
                claims.Put(publicationClaim, "6", ClaimValueScope.Request);
                var ex = Assert.Throws<AudienceManagerException>(() => Digests.DigestPassword("x"));
                Assert.Contains("publication '6'", ex.Message);

                // With no publication claim, the publication comes from the page URL's published
                // item, and this page belongs to publication 6.
                claims.Put(publicationClaim, null, ClaimValueScope.Request);
                claims.Put(urlClaim, "http://127.0.0.1/six/index.html", ClaimValueScope.Request);
                Assert.Contains("publication '6'", Assert.Throws<AudienceManagerException>(() => Digests.DigestPassword("x")).Message);

                // This page is a publication 5 item, which maps to the Default target, so
                // digesting works.
                claims.Put(urlClaim, "http://127.0.0.1/offers/index.html", ClaimValueScope.Request);
                Assert.True(Digests.CheckPassword("x", Digests.DigestPassword("x")));
            }
            finally
            {
                claims.Put(publicationClaim, null, ClaimValueScope.Request);
                claims.Put(urlClaim, null, ClaimValueScope.Request);
            }
        }

        [Fact]
        public void SegmentsAreListedFoundAndGivenForAContact()
        {
            // Clearing first makes GetSegments read the server rather than a cache filled by
            // another test.
            Segment.ClearCache();
            var segments = Segment.GetSegments();
            Assert.Equal(2, segments.Count);
            var readers = Segment.FromId(new TcmUri("tcm:5-11-198656"));
            Assert.Equal("Readers", readers.Title);
            Assert.Equal("NAME", readers.ContactFilter.ExtendedDetailFilters.Single().FieldName);
            Assert.True(Segment.Exists(new TcmUri("tcm:5-12-198656")));
            Assert.False(Segment.Exists(new TcmUri("tcm:5-13-198656")));
            Assert.Throws<SegmentDoesNotExistException>(() => Segment.FromId(new TcmUri("tcm:5-13-198656")));
            // An id whose last part differs from the segment ids is rejected as an argument, not
            // reported as a missing segment.
            Assert.Throws<ArgumentException>(() => Segment.FromId(new TcmUri("tcm:5-11-64")));

            // Contact 1 matches only Readers, the segment whose filter is on NAME.
            var forAnn = Segment.GetSegmentsForContact(Contact.FromInternalId(new TcmUri(0, 1, ItemType.Contact)));
            Assert.Equal(new[] { "Readers" }, forAnn.Values.Select(s => s.Title));

            // The detail structure names EMAIL as both its only identification field and its
            // unique index.
            var structure = ExtendedDetails.GetExtendedDetailsFromCache();
            Assert.Equal(new[] { "EMAIL" }, structure.IdentificationFields.Select(d => d.FieldName));
            Assert.Equal("EMAIL", structure.UniqueIndexName);
        }

        [Fact]
        public void FilterWithoutOutboundEmailFilterIsCloned()
        {
            // Cloning must cope with a null outbound email filter and keep it null.
            var filter = new ContactFilter { ContactEnabled = ContactEnabled.Yes };
            var clone = filter.CloneFilter();
            Assert.Equal(ContactEnabled.Yes, clone.ContactEnabled);
            Assert.Null(clone.OutboundEmailFilter);
        }

        [Fact]
        public void PasswordIsDigestedAndChecked()
        {
            // Two digests of the same password differ, so CheckPassword cannot compare by
            // equality. It is case-sensitive and returns false for text that is not a digest.
            var digest = Digests.DigestPassword("s3cret");
            Assert.NotEqual(digest, Digests.DigestPassword("s3cret"));
            Assert.True(Digests.CheckPassword("s3cret", digest));
            Assert.False(Digests.CheckPassword("S3cret", digest));
            Assert.False(Digests.CheckPassword("s3cret", "not a digest"));
        }

        [Fact]
        public void TrackingRecordsTheActionAndGivesTheRedirect()
        {
            var server = AudienceManagerHost.Server;
            // The parameter is contact.mailing.link. Opens give an image path, link 1 gives an
            // external address, and link 2 and binary 4 give published item URLs.
            Assert.Equal("/images/open.gif", AmTracking.TrackOpen("1.7"));
            Assert.Equal("http://shop.example.org/offer", AmTracking.TrackLink("1.7.1"));
            Assert.Equal("/offers/index.html", AmTracking.TrackLink("1.7.2"));
            Assert.Equal("/media/brochure.pdf", AmTracking.TrackBinary("1.7.4"));
            // Locked while read, because the server adds to the list while it handles requests.
            // The asserts pair opens with action 0, links with 1 and binaries with 2.
            lock (server.TrackedActions)
            {
                Assert.Contains(server.TrackedActions, a => a.Action == 0 && a.ContactId == 1 && a.MailingId == 7);
                Assert.Contains(server.TrackedActions, a => a.Action == 1 && a.LinkId == 2);
                Assert.Contains(server.TrackedActions, a => a.Action == 2 && a.LinkId == 4);
            }
        }

        [Fact]
        public void TrackingFailuresRedirectToTheErrorPages()
        {
            // Link 3 cannot be resolved, so link and binary tracking send the user to their own
            // error pages, with the item id URL-escaped. An unknown link, or a parameter that
            // cannot be parsed, goes to the general tracking error page.
            Assert.Equal("/error/link.html?item=tcm%3a5-21-16", AmTracking.TrackLink("1.7.3"));
            Assert.Equal("/error/binary.html?item=tcm%3a5-21-16", AmTracking.TrackBinary("1.7.3"));
            Assert.Equal("/error/tracking.html", AmTracking.TrackLink("1.7.9"));
            Assert.Equal("/error/tracking.html", AmTracking.TrackOpen("no parameter"));
        }
    }
}
