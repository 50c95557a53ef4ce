/*
 * Lists item types as a flags enum. Publication through Keyword are single bits, while the larger
 * values combine high bits with low ones.
 */
namespace Tridion.OutboundEmail.ContentDelivery.Utilities
{
    using System;

    [Flags]
    public enum TcmItemType
    {
        None = 0,
        Publication = 1,
        Folder = 2,
        StructureGroup = 4,
        Schema = 8,
        Component = 16,
        ComponentTemplate = 32,
        Page = 64,
        PageTemplate = 128,
        TargetGroup = 256,
        Category = 512,
        Keyword = 1024,
        PublicationTarget = 0x10001,
        User = 0x10010,
        Group = 0x10020,
        MultipleOperations = 0x10200,
        OeItemBase = 0x30000,
        /// <summary>
        /// Bitwise tests overlap here. Mailing (0x30001) contains both Publication (1) and
        /// PublicationTarget (0x10001), so Mailing.HasFlag(Publication) returns true.
        /// </summary>
        Mailing = 0x30001,
        Email = 0x30002,
        StaticDistributionList = 0x30004,
        Contact = 0x30008,
        OeMultipleOperations = 0x30010,
        SecurityGroup = 0x30020,
        OeFolder = 0x30040,
        FunctionalGroup = 0x30080,
        DynamicDistributionList = 0x30100,
        EmailCampaign = 0x30200,
        SynchronizationTarget = 0x30400,
        Segment = 0x30800,
    }
}
