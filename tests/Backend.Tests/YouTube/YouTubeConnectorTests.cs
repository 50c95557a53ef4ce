/*
 * Starts the YouTube connector through ConnectorTestHost, with a config pointing at a local
 * YouTubeServer fed from YouTube/videos.json, then calls its get and update capabilities for the
 * YouTubeVideo type. xUnit builds a new instance for every test, so each test gets its own server
 * and host from the constructor, and Dispose stops them afterwards. The update tests read the log
 * file the connector writes next to its own assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Backend.Tests.Connectors;
using Servers;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Exception;
using Xunit;
using YouTubeEclProvider;

namespace Backend.Tests.YouTube
{
    // The YouTube connector started as the Connector Framework host starts it, against the YouTube Data API stand-in.
    public class YouTubeConnectorTests : IDisposable
    {
        /// <summary>
        /// Listed in both Channels and UpdatableChannels, so its videos report CanUpdate true;
        /// shortclip01 belongs to another channel and reports false.
        /// </summary>
        private const string Channel = "UCuAXFkgsw1L7xaCfnd5JJOw";
        private readonly YouTubeServer server;
        private readonly ConnectorTestHost host;

        public YouTubeConnectorTests()
        {
            // The key passed to the server must equal the ApiKey given to the connector.
            server = YouTubeServer.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "YouTube", "videos.json"), "test-key");
            var config = new Dictionary<string, object> { ["ApiKey"] = "test-key", ["BaseUrl"] = server.BaseUrl, ["Channels"] = new[] { Channel }, ["UpdatableChannels"] = new[] { Channel } };
            // .Result blocks until the host has started the connector.
            host = ConnectorTestHost.StartAsync<YouTubeEclProvider.YouTube>(config).Result;
        }

        public void Dispose()
        {
            // The host is stopped before the server it calls.
            host.Dispose();
            server.Stop();
        }

        private T Capability<T>() where T : class, IConnectorCapability
        {
            // Capabilities are looked up for the YouTubeVideo entity type and awaited
            // synchronously.
            return host.Capability<T>("YouTubeVideo").Result;
        }

        private static IEntityIdentity Video(string id)
        {
            // Videos are addressed as file-structured entities of that type.
            return ConnectorTestHost.Identity("YouTubeVideo", id, StructureType.File);
        }

        [Fact]
        public void GetEntity_ReturnsTheVideoUnderItsChannel()
        {
            var video = (YouTubeVideo)Capability<IGetEntityCapability>().GetEntity(Video("dQw4w9WgXcQ")).Result;

            Assert.Equal("Harbour lights at dusk", video.Title);
            Assert.Equal("A walk along the harbour as the lights come on.", video.Description);
            // The parent is the video's channel, typed YouTubeUser in the host's namespace.
            Assert.Equal(Channel, video.ParentIdentity.Id);
            Assert.Equal("YouTubeUser", video.ParentIdentity.Type);
            Assert.Equal(ConnectorTestHost.NamespaceId, video.ParentIdentity.NamespaceId);
            Assert.Equal(new[] { "harbour", "evening", "walk" }, video.Tags);
            Assert.Equal(18000, video.Statistics.NumberOfLikes);
            Assert.Equal(1500000, video.Statistics.NumberOfPlays);
            Assert.Equal(2300, video.Statistics.NumberOfComments);
            Assert.Equal(253000, video.Duration); // PT4M13S in ms, as the update log labels it
            Assert.Equal(480, video.Width);
            Assert.Equal("Harbour Channel", video.CreatedBy);
            Assert.Equal(new DateTimeOffset(2009, 10, 25, 6, 57, 33, TimeSpan.Zero), video.CreatedAt);
            Assert.Equal("http://127.0.0.1/vi/dQw4w9WgXcQ/mqdefault.jpg", video.Thumbnail.Id);
            Assert.True(video.CanUpdate);
        }

        [Fact]
        public void UpdateEntity_AppliesTheChangedFieldsAndWritesTheLog()
        {
            var fields = new NestedObject();
            fields.SetField("Title", "Rain, slowed down");
            fields.SetField("Description", "Now with a description.");
            fields.SetField("Tags", new List<string> { "rain", "slow" });

            // The update is applied and returned even though the video's channel is not updatable.
            var video = (YouTubeVideo)Capability<IUpdateEntityCapability>().UpdateEntity(Video("shortclip01"), fields).Result;

            Assert.Equal("Rain, slowed down", video.Title);
            Assert.Equal("Now with a description.", video.Description);
            Assert.Equal(new[] { "rain", "slow" }, video.Tags);
            Assert.Equal("UCotherchannel0000000000", video.ParentIdentity.Id);
            Assert.False(video.CanUpdate);
            // Assert.Contains over the line array needs each expected line whole, including the
            // five-space indent on statistics and tags.
            var log = File.ReadAllLines(LogFile());
            Assert.Contains("Video Id: shortclip01", log);
            Assert.Contains("Video Title: Rain, slowed down", log);
            Assert.Contains("Video Duration (ms): 45000", log); // PT45S, not 0 whole minutes
            Assert.Contains("     Number of Plays: 42", log);
            Assert.Contains("     slow", log);
        }

        [Fact]
        public void UnknownVideo_GetThrowsEntityNotFound_UpdateLogsTheError()
        {
            // Wait wraps the failure in an AggregateException, whose inner exception carries the
            // connector's type.
            var error = Assert.Throws<AggregateException>(() => Capability<IGetEntityCapability>().GetEntity(Video("nosuchvideo")).Wait());
            Assert.IsType<EntityNotFoundException>(error.InnerException);

            // ThrowsAsync is awaited synchronously through GetAwaiter().GetResult(), so a failed
            // assertion is raised in this test.
            Assert.ThrowsAsync<EntityNotFoundException>(() => Capability<IUpdateEntityCapability>().UpdateEntity(Video("nosuchvideo"), new NestedObject())).GetAwaiter().GetResult();
            Assert.Contains("Video 'nosuchvideo' not found in YouTube.", File.ReadAllText(LogFile()));
        }

        private static string LogFile()
        {
            // The log sits in the folder of the YouTubeEclProvider assembly.
            return Path.Combine(Path.GetDirectoryName(typeof(YouTubeVideo).Assembly.Location), "YouTubeUpdateVideo.log");
        }
    }
}
