/*
 * Handles entity updates for YouTube videos by fetching the current video, applying each changed
 * field to it and writing a text report of the result to a log file beside the assembly. The
 * returned task is already complete, because all work, including the API calls, runs
 * synchronously.
 */
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.Remoting.Contracts;
using System.Linq;
using System.IO;
using System;

namespace YouTubeEclProvider
{
	public class YouTubeUpdateVideoService : IUpdateEntityCapability
	{
		public Task<IEntity> UpdateEntity(IEntityIdentity identity, IDynamicValueObject updatedFields, IConnectorContext context = null)
		{
			YouTubeVideo entity = null;

			// Opened with append set to false, so each update replaces the previous report.
			using (var outputFile = new StreamWriter(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "YouTubeUpdateVideo.log"), false, Encoding.UTF8))
			{
				try
				{
					entity = YouTubeVideo.GetVideo(identity, context).GetAwaiter().GetResult().Cast<YouTubeVideo>();

					// Each field from updatedFields is assigned by name onto the fetched entity,
					// overriding the value YouTube returned.
					foreach (var fieldName in updatedFields.GetFieldNames())
					{
						var originalValue = updatedFields.GetField(fieldName);
						entity.SetPropertyValue(fieldName, originalValue);
					}

					outputFile.WriteLine($"Video Id: {identity.Id}");
					outputFile.WriteLine($"Video Title: {entity.Title}");
					outputFile.WriteLine($"Video Description: {entity.Description}");
					outputFile.WriteLine($"Video Upload DateTimeOffset: {entity.UploadDateTimeOffset}");
					outputFile.WriteLine($"Video Upload DateTime: {entity.UploadDateTime}");
					outputFile.WriteLine($"Video Duration (ms): {entity.Duration}");
					outputFile.WriteLine($"Video Statistics:");
					outputFile.WriteLine($"     Number of Likes: {entity.Statistics?.NumberOfLikes}");
					outputFile.WriteLine($"     Number of Plays: {entity.Statistics?.NumberOfPlays}");
					outputFile.WriteLine($"     Number of Comments: {entity.Statistics?.NumberOfComments}");
					outputFile.WriteLine($"Video Tags:");
					if (entity.Tags != null && entity.Tags.Any())
					{
						foreach (var tag in entity.Tags)
						{
							outputFile.WriteLine($"     " + tag);
						}
					}
				}
				catch (Exception ex)
				{
					// Failures are written to the report and then rethrown, so the caller still
					// sees the exception.
					outputFile.WriteLine("Error while saving youtube: " + ex.ToString());
					throw;
				}
				finally
				{
					// Flush runs on success and failure alike, before the using block disposes the
					// writer.
					outputFile.Flush();
				}
			}

			return Task.FromResult((IEntity)entity);
		}
	}
}
