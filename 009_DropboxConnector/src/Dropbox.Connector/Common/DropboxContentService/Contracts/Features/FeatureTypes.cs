/*
 * Three feature values with implicit values 0, 1 and 2.
 */
using Garletor.Connectors.ContentService.Contract;

namespace Garletor.Connectors.DropboxContentService.Contracts.Features
{
	public enum FeatureTypes
	{
		SrvNavigation,
		SrvUpload,
		SrvDownload
	}
}
