// Stand-in for the Content Manager templating engine's API, Tridion.ContentManager.Templating and
// .Templating.Assembly (part of the Content Manager, a host program): the engine and the package it hands to a
// template building block, package items, the templating logger, the TCDL tag parser and the .NET template
// interface with its attributes. The engine holds the objects and publishing context the host (the template
// host example, the tests) sets; the TCDL parser does the real parsing and rewriting of the output.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Tridion.ContentManager.CommunicationManagement;

namespace Tridion.ContentManager.Templating
{
    /// <summary>The templating engine as a template sees it: the objects it renders and the publishing context.</summary>
    public class Engine
    {
        private readonly Dictionary<TcmUri, IdentifiableObject> _objects = new Dictionary<TcmUri, IdentifiableObject>();

        public Engine(PublishingContext publishingContext, IEnumerable<IdentifiableObject> objects)
        {
            PublishingContext = publishingContext;
            foreach (IdentifiableObject identifiableObject in objects)
            {
                _objects[identifiableObject.Id.GetVersionlessUri()] = identifiableObject;
            }
        }

        public PublishingContext PublishingContext { get; private set; }

        /// <summary>True when rendering a session preview with limited rights (no personalization).</summary>
        public bool IsInLimitedPreviewMode { get; set; }

        public IdentifiableObject GetObject(TcmUri uri)
        {
            IdentifiableObject result;
            return uri != null && _objects.TryGetValue(uri.GetVersionlessUri(), out result) ? result : null;
        }

        public IdentifiableObject GetObject(Item item)
        {
            return GetObject(item.TcmUri);
        }
    }

    /// <summary>The type of a package item.</summary>
    public class ContentType
    {
        public static readonly ContentType Text = new ContentType();
        public static readonly ContentType Html = new ContentType();
        public static readonly ContentType Page = new ContentType();
        public static readonly ContentType Component = new ContentType();
    }

    /// <summary>An item in the package: a string, or a Content Manager item given by its URI.</summary>
    public class Item
    {
        private string _content;

        internal Item(string content, TcmUri tcmUri)
        {
            _content = content;
            TcmUri = tcmUri;
        }

        internal TcmUri TcmUri { get; private set; }

        public string GetAsString()
        {
            return _content;
        }

        public void SetAsString(string content)
        {
            _content = content;
        }
    }

    /// <summary>The package of named items that the template building blocks of a template share.</summary>
    public class Package
    {
        public const string OutputName = "Output";

        private readonly List<KeyValuePair<string, Item>> _items = new List<KeyValuePair<string, Item>>();

        public Package(Engine engine)
        {
        }

        public Item CreateStringItem(ContentType contentType, string value)
        {
            return new Item(value, null);
        }

        public Item CreateTridionItem(ContentType contentType, IdentifiableObject identifiableObject)
        {
            return new Item(identifiableObject.Id.ToString(), identifiableObject.Id);
        }

        public void PushItem(string name, Item item)
        {
            _items.Add(new KeyValuePair<string, Item>(name, item));
        }

        /// <summary>The most recently pushed item of that name, or null.</summary>
        public Item GetByName(string name)
        {
            return _items.LastOrDefault(pair => pair.Key == name).Value;
        }

        /// <summary>The value of the named item (a template parameter), or null.</summary>
        public string GetValue(string name)
        {
            Item item = GetByName(name);
            return item == null ? null : item.GetAsString();
        }
    }

    /// <summary>Writes a template's log lines to the trace listeners.</summary>
    public class TemplatingLogger
    {
        private readonly string _name;

        private TemplatingLogger(string name)
        {
            _name = name;
        }

        public static TemplatingLogger GetLogger(Type type)
        {
            return new TemplatingLogger(type.Name);
        }

        public void Debug(string message)
        {
            Trace.WriteLine(_name + ": " + message, "Debug");
        }

        public void Warning(string message)
        {
            Trace.WriteLine(_name + ": " + message, "Warning");
        }
    }

    /// <summary>Helpers for qualified names in templates.</summary>
    public static class SourceUtilities
    {
        /// <summary>The first part of a dotted name ("metadata" of "metadata.author"), or null when it has no dot.</summary>
        public static string GetFirstQualifiedName(string qualifiedName)
        {
            int dot = qualifiedName.IndexOf('.');
            return dot < 0 ? null : qualifiedName.Substring(0, dot);
        }
    }

    /// <summary>A TCDL tag (&lt;tcdl:Name attributes&gt;inner text&lt;/tcdl:Name&gt;) found in an output.</summary>
    public interface ITcdlTag
    {
        string Name { get; }
        IDictionary<string, string> Attributes { get; }
        ITcdlTag Parent { get; }
        string InnerText { get; }

        /// <summary>The markup of the whole tag; setting it replaces the tag in the output.</summary>
        string Text { get; set; }

        TcmUri GetAttributeAsTcmUri(string name);
    }

    /// <summary>Finds the TCDL tags of an output item, hands the ones named in the filter to a handler (inner tags
    /// first) and writes the changed markup back into the item.</summary>
    public class TcdlParser
    {
        public static readonly string[] ComponentPresentationTagFilter = { "ComponentPresentation" };

        private static readonly Regex _tagRegex = new Regex(@"<(/)?tcdl:([\w.\-]+)((?:\s+[^\s=/>]+\s*=\s*(?:""[^""]*""|'[^']*'))*)\s*(/)?>", RegexOptions.IgnoreCase);
        private static readonly Regex _attributeRegex = new Regex(@"([^\s=/>]+)\s*=\s*(?:""([^""]*)""|'([^']*)')");

        private readonly string[] _tagFilter;

        public TcdlParser(string[] tagFilter)
        {
            _tagFilter = tagFilter;
        }

        public void Process(Item item, Action<ITcdlTag> tagHandler)
        {
            TcdlTag root = Parse(item.GetAsString());
            Visit(root, tagHandler);
            item.SetAsString(root.InnerText);
        }

        private void Visit(TcdlTag tag, Action<ITcdlTag> tagHandler)
        {
            foreach (TcdlTag child in tag.Children.OfType<TcdlTag>().ToList())
            {
                Visit(child, tagHandler);
                if (_tagFilter.Contains(child.Name))
                {
                    tagHandler(child);
                }
            }
        }

        private static TcdlTag Parse(string text)
        {
            TcdlTag root = new TcdlTag(null, null, null, false);
            Stack<TcdlTag> open = new Stack<TcdlTag>();
            open.Push(root);
            int position = 0;
            for (Match match = _tagRegex.Match(text); match.Success; match = match.NextMatch())
            {
                string name = match.Groups[2].Value;
                if (match.Groups[1].Success && !open.Any(tag => tag.Name == name))
                {
                    continue; // an end tag without a start tag stays text
                }
                if (match.Index > position)
                {
                    open.Peek().Children.Add(text.Substring(position, match.Index - position));
                }
                position = match.Index + match.Length;
                if (match.Groups[1].Success)
                {
                    while (open.Peek().Name != name)
                    {
                        open.Pop(); // unclosed tags keep what follows them as inner text
                    }
                    open.Pop().EndTag = match.Value;
                    continue;
                }
                TcdlTag tag = new TcdlTag(open.Peek() == root ? null : open.Peek(), name, match.Value, match.Groups[4].Success);
                foreach (Match attribute in _attributeRegex.Matches(match.Groups[3].Value))
                {
                    tag.Attributes[attribute.Groups[1].Value] = attribute.Groups[2].Success ? attribute.Groups[2].Value : attribute.Groups[3].Value;
                }
                tag.KeepOriginalAttributes();
                open.Peek().Children.Add(tag);
                if (!tag.SelfClosing)
                {
                    open.Push(tag);
                }
            }
            root.Children.Add(text.Substring(position));
            return root;
        }

        private class TcdlTag : ITcdlTag
        {
            private readonly string _startTag;
            private string _originalAttributes;
            private string _text;

            public TcdlTag(TcdlTag parent, string name, string startTag, bool selfClosing)
            {
                Parent = parent;
                Name = name;
                _startTag = startTag;
                SelfClosing = selfClosing;
                Attributes = new Dictionary<string, string>();
                Children = new List<object>();
            }

            public string Name { get; private set; }
            public IDictionary<string, string> Attributes { get; private set; }
            public ITcdlTag Parent { get; private set; }
            public bool SelfClosing { get; private set; }
            public string EndTag { get; set; }
            public List<object> Children { get; private set; }

            public string InnerText
            {
                get { return string.Concat(Children.Select(child => child is TcdlTag ? ((TcdlTag)child).Text : (string)child)); }
            }

            public string Text
            {
                get { return _text ?? StartTag + InnerText + EndTag; }
                set { _text = value; }
            }

            private string StartTag
            {
                get
                {
                    if (FormatAttributes() == _originalAttributes)
                    {
                        return _startTag;
                    }
                    return "<tcdl:" + Name + FormatAttributes() + (SelfClosing ? "/>" : ">");
                }
            }

            public void KeepOriginalAttributes()
            {
                _originalAttributes = FormatAttributes();
            }

            public TcmUri GetAttributeAsTcmUri(string name)
            {
                string value;
                return Attributes.TryGetValue(name, out value) && !string.IsNullOrEmpty(value) ? new TcmUri(value) : null;
            }

            private string FormatAttributes()
            {
                StringBuilder builder = new StringBuilder();
                foreach (KeyValuePair<string, string> attribute in Attributes)
                {
                    builder.Append(' ').Append(attribute.Key).Append("=\"").Append(attribute.Value).Append('"');
                }
                return builder.ToString();
            }
        }
    }
}

namespace Tridion.ContentManager.Templating.Assembly
{
    /// <summary>A .NET template building block: the engine calls Transform with the package.</summary>
    public interface ITemplate
    {
        void Transform(Engine engine, Package package);
    }

    /// <summary>The title under which a template building block is known in the Content Manager.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TcmTemplateTitleAttribute : Attribute
    {
        public TcmTemplateTitleAttribute(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }
    }

    /// <summary>The parameter schema (a resource) and help page of a template building block.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TcmTemplateParameterSchemaAttribute : Attribute
    {
        public TcmTemplateParameterSchemaAttribute(string parameterSchemaUri, string helpPage)
        {
        }
    }
}
