/*
 * Picks the IContext implementation named by the "Context" feature entry, creating it by
 * reflection, and falls back to the default Context.
 */
using Garletor.Connectors.Common.Contract.Feature;
using Garletor.Connectors.DropboxContentService.Contracts.Context;

namespace Garletor.Connectors.DropboxContentService.Context
{
	public static class ContextFactory
	{
		public static IContext Create(Common.Contract.Authorization.AuthenticationEntity authenticationEntity, System.Collections.Generic.List<Common.Contract.Feature.ConfigurationFeatureItem> featureTypeList = null)
		{
			try
			{
				// A missing list, a missing entry, an unknown type or a failing constructor all
				// throw here, so each of them ends in the fallback.
				return (IContext)(System.Activator.CreateInstance(System.Type.GetType(featureTypeList?.GetValueByName("Context", true)), new object[] { authenticationEntity, featureTypeList }));
			}
			catch(System.Exception)
			{
				return new Context(authenticationEntity);
			}
			
		}
	}
}
