// Stand-in for the mustache-sharp template engine (Mustache namespace), which no registry serves
// here: the members the program calls. Registered inline tags ({{#name 'argument'}}) are written
// by their definitions; the rest of the template is rendered by Stubble.Core, unescaped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Stubble.Core.Builders;
using Stubble.Core.Settings;

namespace Mustache
{
    public abstract class TagDefinition
    {
        protected TagDefinition(string tagName)
        {
            Name = tagName;
        }

        public string Name { get; }

        protected virtual IEnumerable<TagParameter> GetParameters()
        {
            return Enumerable.Empty<TagParameter>();
        }

        internal IEnumerable<TagParameter> Parameters => GetParameters();
    }

    /// <summary>A tag that stands alone (no closing tag) and writes its text in its place.</summary>
    public abstract class InlineTagDefinition : TagDefinition
    {
        protected InlineTagDefinition(string tagName) : base(tagName)
        {
        }

        public abstract void GetText(TextWriter writer, Dictionary<string, object> arguments, Scope context);
    }

    public class TagParameter
    {
        public TagParameter(string parameterName)
        {
            Name = parameterName;
        }

        public string Name { get; }
        public bool IsRequired { get; set; } = true;
        public object DefaultValue { get; set; }
    }

    /// <summary>The object a template is rendered against.</summary>
    public class Scope
    {
        public Scope(object source)
        {
            Source = source;
        }

        public object Source { get; }
    }

    public class FormatCompiler
    {
        readonly Dictionary<string, InlineTagDefinition> _tags = new Dictionary<string, InlineTagDefinition>();

        public void RegisterTag(TagDefinition definition, bool isTopLevel)
        {
            if (definition is InlineTagDefinition inline)
                _tags[inline.Name] = inline;
        }

        public Generator Compile(string format)
        {
            return new Generator(format ?? string.Empty, _tags);
        }
    }

    public class Generator
    {
        static readonly Regex TagPattern = new Regex(@"\{\{#([\w:]+)((?:\s+(?:'[^']*'|""[^""]*""))*)\s*\}\}");
        static readonly Regex ArgumentPattern = new Regex(@"'([^']*)'|""([^""]*)""");

        readonly string _format;
        readonly Dictionary<string, InlineTagDefinition> _tags;

        internal Generator(string format, Dictionary<string, InlineTagDefinition> tags)
        {
            _format = format;
            _tags = tags;
        }

        public string Render(object source)
        {
            var scope = new Scope(source);
            var written = new List<string>();
            // Each registered tag is written by its definition and kept out of Stubble's way behind
            // a marker that is put back after rendering.
            var template = TagPattern.Replace(_format, match =>
            {
                if (!_tags.TryGetValue(match.Groups[1].Value, out var tag))
                    return match.Value;
                var values = ArgumentPattern.Matches(match.Groups[2].Value).Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
                var arguments = new Dictionary<string, object>();
                int i = 0;
                foreach (var parameter in tag.Parameters)
                {
                    if (i < values.Count)
                        arguments[parameter.Name] = values[i++];
                    else if (parameter.IsRequired)
                        throw new FormatException("Missing argument " + parameter.Name + " of tag " + tag.Name);
                    else
                        arguments[parameter.Name] = parameter.DefaultValue;
                }
                var writer = new StringWriter();
                tag.GetText(writer, arguments, scope);
                written.Add(writer.ToString());
                return "\u0001" + (written.Count - 1) + "\u0002";
            });

            var stubble = new StubbleBuilder().Build();
            var result = stubble.Render(template, source ?? new object(), new RenderSettings { SkipHtmlEncoding = true });
            return Regex.Replace(result, "\u0001(\\d+)\u0002", m => written[int.Parse(m.Groups[1].Value)]);
        }
    }
}
