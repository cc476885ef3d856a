// Stand-in for the outside library AvalonEdit (namespaces ICSharpCode.AvalonEdit.Rendering and
// .Document), called members only: what TruncatingElementGenerator uses, that is
// VisualLineElementGenerator (CurrentContext, GetFirstInterestedOffset, ConstructElement),
// CurrentContext.VisualLine.LastDocumentLine.{Offset, Length, EndOffset}, VisualLineElement and
// FormattedTextElement(string, int). The TextBox-based TextEditor draws no visual lines, so nothing
// here runs a generator. These types use no WPF type.

using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>A line of the document: its start offset and its length without the line break.</summary>
    public sealed class DocumentLine
    {
        public DocumentLine(int offset, int length)
        {
            Offset = offset;
            Length = length;
        }

        public int Offset { get; }

        public int Length { get; }

        public int EndOffset => Offset + Length;
    }
}

namespace ICSharpCode.AvalonEdit.Rendering
{
    public interface ITextRunConstructionContext
    {
        VisualLine VisualLine { get; }
    }

    /// <summary>A line as displayed; LastDocumentLine is the last document line it shows.</summary>
    public sealed class VisualLine
    {
        public VisualLine(DocumentLine lastDocumentLine)
        {
            LastDocumentLine = lastDocumentLine;
        }

        public DocumentLine LastDocumentLine { get; }
    }

    /// <summary>A piece of a visual line.</summary>
    public abstract class VisualLineElement
    {
    }

    /// <summary>An element that shows a text in place of documentLength characters of the document.</summary>
    public class FormattedTextElement : VisualLineElement
    {
        public FormattedTextElement(string text, int documentLength)
        {
        }
    }

    public abstract class VisualLineElementGenerator
    {
        protected ITextRunConstructionContext CurrentContext { get; }

        /// <summary>The first offset at or after startOffset where this generator makes an element, or -1.</summary>
        public abstract int GetFirstInterestedOffset(int startOffset);

        public abstract VisualLineElement ConstructElement(int offset);
    }
}
