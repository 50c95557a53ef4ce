/*
 * Holds optional string keys that locate a content item. Its extension methods render all six
 * fields as one bracketed text line and check whether an identity carries any locating key.
 */
using System;
namespace Garletor.Connectors.ContentService.Contract;

[CLSCompliant(true)]
public class ContentIdentity
{
    public string? Id { get; set; }
    public string? Path { get; set; }
    public string? ParentId { get; set; }
    public string? Context { get; set; }
    public string? ParentContext { get; set; }
    public string? Metadata { get; set; }
}

public static class ContentIdentityExtension
{
    public static string Info(this ContentIdentity identity)
    {
        return "[ContentIdentity id=" + identity.Id + " path=" + identity.Path +
               " parentId=" + identity.ParentId + " context=" + identity.Context +
               " parentContext=" + identity.ParentContext + " metadata=" + identity.Metadata +
               "]";
    }

    public static bool IsValid(this ContentIdentity identity)
    {
        if (identity == null)
        {
            return false;
        }
        // One non-blank Id, Path, ParentId or Context is enough. ParentContext and Metadata are
        // ignored, so an identity with only Metadata set is invalid.
        return !string.IsNullOrWhiteSpace(identity.Id) || !string.IsNullOrWhiteSpace(identity.Path) ||
               !string.IsNullOrWhiteSpace(identity.ParentId) || !string.IsNullOrWhiteSpace(identity.Context);
    }

}
