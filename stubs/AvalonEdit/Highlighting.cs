// Stand-in for the outside library AvalonEdit (namespaces ICSharpCode.AvalonEdit.Highlighting and
// .Highlighting.Xshd), called members only: HighlightingManager.Instance and
// HighlightingLoader.Load(XmlReader, IHighlightingDefinitionReferenceResolver).
// Load reads the whole .xshd document; it throws on a reader that is not a SyntaxDefinition, as the
// real loader does on bad input. No colouring rules are kept.

using System;
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
    }

    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        public static HighlightingManager Instance { get; } = new HighlightingManager();
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));
            var document = new XmlDocument();
            document.Load(reader);
            XmlElement root = document.DocumentElement;
            if (root == null || root.LocalName != "SyntaxDefinition")
                throw new XmlException("The highlighting definition has no SyntaxDefinition root element.");
            return new XshdDefinition();
        }

        private sealed class XshdDefinition : IHighlightingDefinition
        {
        }
    }
}
