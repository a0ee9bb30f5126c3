// Stand-in for ICSharpCode.AvalonEdit.Highlighting: the manager hands out a definition per known
// syntax name, and by file extension; an unknown name or extension gives null.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
    }

    public class HighlightingManager
    {
        private sealed class Definition : IHighlightingDefinition
        {
            public Definition(string name, params string[] extensions) => (Name, Extensions) = (name, extensions);
            public string Name { get; }
            public string[] Extensions { get; }
            public override string ToString() => Name;
        }

        /// <summary>
        /// This stub knows only these four definitions, while AvalonEdit ships many more built-in
        /// syntaxes.
        /// </summary>
        private readonly List<Definition> _definitions = new()
        {
            new Definition("C#", ".cs"),
            new Definition("ASP/XHTML", ".html"),
            new Definition("Json", ".json"),
            new Definition("XmlDoc", ".xml"),
        };

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public IHighlightingDefinition GetDefinition(string name)
            => _definitions.FirstOrDefault(d => d.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

        public IHighlightingDefinition GetDefinitionByExtension(string extension)
            => _definitions.FirstOrDefault(d => d.Extensions.Contains(extension, StringComparer.OrdinalIgnoreCase));
    }
}
