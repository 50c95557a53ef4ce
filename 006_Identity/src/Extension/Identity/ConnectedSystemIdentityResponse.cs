/*
 * Pairs a decoded identity with a flag saying whether it passed validation.
 */
using System;

namespace Garletor.Connectors.Common.Extension.Identity
{
    [Serializable]
    public class ConnectedSystemIdentityResponse
    {
        public ConnectedSystemIdentity SystemIdentity { get; set; }
        public bool IsValid { get; set; }
    }
}
