/*
 * Value object describing an image drawn over a thumbnail: its position, its width and height, and
 * the image stream itself.
 */
namespace Garletor.Connectors.Tridion.DropboxConnector.Entities
{
	using System.IO;
	using global::Tridion.ConnectorFramework.Contracts.Content;
	using global::Tridion.Remoting.Contracts;

	public class DropboxThumbnailOverlay  : IThumbnailOverlay, IValueObject 
	{
		public virtual int X { get; set; }
		public virtual int Y { get; set; }
		public virtual int Width { get; set; }
		public virtual int Height { get; set; }
		public virtual Stream Image { get; set; }
	}
}
