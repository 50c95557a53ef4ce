/*
 * Exercises the connector SDK's rules through small model types: Builder turns Product and its
 * nested Price value object into an entity schema from their SchemaField and constraint
 * attributes, and the validator built from that schema accepts a good Product while refusing each
 * spoiled one with a specific message. Further tests check the page arithmetic of
 * EntityPaginatedList, that ValueObjectUtils.Copy keeps an entity reference that already fits the
 * property type, and that ConnectorLogger passes on only messages at or above the host logger's
 * Level. Holder and RecordingLogger exist as inputs for the copy and logger tests.
 */
using System.Collections.Generic;
using System.Linq;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.ConnectorFramework.Connector.SDK.Connector;
using Tridion.ConnectorFramework.Connector.SDK.Schema.Builder;
using Tridion.ConnectorFramework.Connector.SDK.Utils;
using Tridion.ConnectorFramework.Contracts.Exception;
using Tridion.ConnectorFramework.Contracts.Logging;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;
using Tridion.Remoting.Contracts;
using Xunit;

namespace Backend.Tests.Sdk
{
    /// <summary>
    /// Nested value object: its Amount rules are checked through Product.Price, as the -1 case in
    /// the validation test shows.
    /// </summary>
    public class Price : IValueObject
    {
        [SchemaField(Required: true)]
        [MinValue(0)]
        public int Amount { get; set; }
    }

    [Schema("Product", "A product")]
    public class Product : EntityBase
    {
        [SchemaField(Required: true)]
        [Regex("^[A-Z][a-z]+$")]
        public string Name { get; set; }

        [SchemaField]
        [MinValue(1)]
        [MaxValue(10)]
        public int Count { get; set; } = 1;

        [SchemaField]
        [AllowedValues(new[] { "book", "disc" })]
        public string Kind { get; set; }

        [SchemaField]
        [RichText]
        public string Body { get; set; }

        [SchemaField]
        public Price Price { get; set; }

        /// <summary>
        /// Having no SchemaField attribute, this property is left out of the schema's field list.
        /// </summary>
        public string NotInSchema { get; set; } = "anything";
    }

    /// <summary>
    /// The property is typed EntityBase, so the copy test can hand it a RootEntity that already
    /// fits the type.
    /// </summary>
    public class Holder : IValueObject
    {
        public EntityBase Entity { get; set; }
    }

    public class SdkRulesTests
    {
        /// <summary>
        /// Builds a fresh schema and validator on every call and validates as a create mutation; a
        /// broken rule surfaces as a ValidationException.
        /// </summary>
        private static void Validate(Product product) =>
            Builder.NewEntityValidator(Builder.NewEntitySchema(typeof(Product)).Build()).ValidateEntity(product, EntityMutationType.CreateEntity);

        /// <summary>
        /// Every field meets its rule: Atlas is one capital followed by lowercase letters, 5 lies
        /// in 1 to 10, book is allowed, the rich text is well-formed and Amount 3 is not below 0.
        /// </summary>
        private static Product Good() => new Product { Name = "Atlas", Count = 5, Kind = "book", Body = "<p>text</p>", Price = new Price { Amount = 3 } };

        [Fact]
        public void SchemaIsBuiltFromAttributesWithNestedFieldsAndTypedConstraints()
        {
            var schema = Builder.NewEntitySchema(typeof(Product)).Build();

            Assert.Equal("Product", schema.Name);
            // The fields come out in declaration order, and NotInSchema is absent.
            Assert.Equal(new[] { "Name", "Count", "Kind", "Body", "Price" }, schema.Fields.Select(f => f.Name));
            Assert.True(schema.Fields.First(f => f.Name == "Name").Required);
            var count = schema.Fields.First(f => f.Name == "Count");
            // The constraints follow the attribute order, MinValue and then MaxValue, and are the
            // int forms because Count is an int.
            Assert.IsAssignableFrom<IMinIntValueConstraint>(count.FieldConstraints[0]);
            Assert.IsAssignableFrom<IMaxIntValueConstraint>(count.FieldConstraints[1]);
            var price = schema.Fields.First(f => f.Name == "Price");
            Assert.Equal(FieldType.Nested, price.Type);
            Assert.Equal("Amount", Assert.Single(price.NestedSchema.Fields).Name);
        }

        [Fact]
        public void AGoodEntityPassesAndEachConstraintRefusesABadValueWithItsMessage()
        {
            Validate(Good());

            // Each case breaks exactly one rule: atlas fails the capital-first pattern, 0 and 11
            // fall outside 1 to 10, toy is not an allowed value, an unclosed tag is not valid rich
            // text, and -1 breaks the nested Amount minimum, which shows that nested fields are
            // validated too.
            var cases = new (System.Action<Product> spoil, string message)[]
            {
                (p => p.Name = "atlas", "does not match constraint regular expression pattern"),
                (p => p.Count = 0, "should not be less than"),
                (p => p.Count = 11, "should not be greater than"),
                (p => p.Kind = "toy", "did not match one of the allowed Values"),
                (p => p.Body = "<p>unclosed", "Rich text value does not apply"),
                (p => p.Price.Amount = -1, "should not be less than"),
            };
            foreach (var (spoil, message) in cases)
            {
                // A fresh good product for every case means only the one spoiled field can cause
                // the error.
                var product = Good();
                spoil(product);
                var error = Assert.Throws<ValidationException>(() => Validate(product));
                Assert.Contains(message, error.Message);
            }
        }

        [Fact]
        public void PaginationCountsFromTheFirstPageUntilSet()
        {
            // With PageIndex unset, StartIndex is 0, and 25 items at 10 per page leave more to
            // come.
            var list = new EntityPaginatedList { PageSize = 10, TotalCount = 25 };
            Assert.Equal(0, list.StartIndex);
            Assert.True(list.HasMoreItems);

            // Page 2 starts at 2 × 10 = 20; items 20 to 24 are the last five of 25, so there are
            // no more.
            list.PageIndex = 2;
            Assert.Equal(20, list.StartIndex);
            Assert.False(list.HasMoreItems);

            // Setting StartIndex instead gives PageIndex 10 / 10 = 1, and 10 + 10 = 20 is still
            // below 25, so more items remain.
            var byIndex = new EntityPaginatedList { PageSize = 10, TotalCount = 25, StartIndex = 10 };
            Assert.Equal(1, byIndex.PageIndex);
            Assert.True(byIndex.HasMoreItems);
        }

        [Fact]
        public void CopyKeepsAValueThatAlreadyFitsThePropertyType()
        {
            var entity = new RootEntity("ns", "en");
            var copy = ValueObjectUtils.Copy<Holder>(new Holder { Entity = entity });
            // Assert.Same: the copy keeps the same reference instead of making a new entity.
            Assert.Same(entity, copy.Entity);
        }

        [Fact]
        public void LoggerPassesOnlyMessagesAtOrAboveTheHostsLevel()
        {
            // At host level Warning, the debug and info messages are dropped and the warning and
            // critical ones pass.
            var host = new RecordingLogger(ConnectorLogLevel.Warning);
            var logger = new ConnectorLogger(host);
            logger.LogDebug("debug");
            logger.LogInfo("info");
            logger.LogWarning("warning");
            logger.LogCritical("critical");
            Assert.Equal(new[] { "warning", "critical" }, host.Messages);
        }

        /// <summary>
        /// Records every message it is given; all filtering is left to ConnectorLogger, which reads
        /// Level.
        /// </summary>
        private class RecordingLogger : IConnectorLogger
        {
            public RecordingLogger(ConnectorLogLevel level) { Level = level; }
            public ConnectorLogLevel Level { get; }
            public List<string> Messages { get; } = new List<string>();
            public void LogTrace(string message) => Messages.Add(message);
            public void LogDebug(string message) => Messages.Add(message);
            public void LogInfo(string message) => Messages.Add(message);
            public void LogWarning(string message) => Messages.Add(message);
            public void LogError(string message) => Messages.Add(message);
            public void LogCritical(string message) => Messages.Add(message);
        }
    }
}
