// Does a content delivery web application's part for the Audience Manager library: creates a contact, reads it
// back, lists the segments, digests and checks a password and tracks an open. The Discovery Service address comes
// from the appSetting "discovery-service-uri" (App.config) or the environment variable DISCOVERY_SERVICE_URI.
//   AudienceManagerClient.exe [email] [tracking parameter]
using System;
using Garletor.AudienceManager.ContentDelivery.Profile;
using Garletor.AudienceManager.ContentDelivery.Segmentation;
using AmTracking = Garletor.AudienceManager.ContentDelivery.Tracking.Tracking;

namespace AudienceManagerClient
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var email = args.Length > 0 ? args[0] : "visitor-" + DateTime.UtcNow.Ticks + "@example.org";

            var contact = new Contact();
            contact.ExtendedDetails.EmailAddress = email;
            contact.Save(null);
            Console.WriteLine("Created contact " + contact.InternalId + " for " + email);

            var read = Contact.FromInternalId(contact.InternalId);
            Console.WriteLine("Read back " + read.InternalId + ": " + read.ExtendedDetails.EmailAddress + ", created " + read.CreationDate);

            foreach (var segment in Segment.GetSegments().Values)
            {
                Console.WriteLine("Segment " + segment.Id + ": " + segment.Title);
            }

            var digest = Digests.DigestPassword("secret");
            Console.WriteLine("Digest of 'secret': " + digest);
            Console.WriteLine("Check 'secret': " + Digests.CheckPassword("secret", digest) + ", check 'wrong': " + Digests.CheckPassword("wrong", digest));

            Console.WriteLine("Tracked an open, redirect to " + AmTracking.TrackOpen(args.Length > 1 ? args[1] : "1.7"));
        }
    }
}
