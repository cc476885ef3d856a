/*
 * Shortens over-long lines in an AvalonEdit view: on a line longer than 2000 characters, the
 * generator claims one offset before the limit and replaces text from there with a single
 * formatted element.
 */
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

public class TruncatingElementGenerator : VisualLineElementGenerator
{
    private const int MAX_LINE = 2000;
    private const string ELIPSES = "...";
    private const int MAX_TEXT_LENGTH = 100;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override int GetFirstInterestedOffset(int startOffset)
    {
        while (CurrentContext.VisualLine.LastDocumentLine.Length > MAX_LINE)
        {
            // The cut point is 2000 − 100 − 3 = 1897 characters into the line; past it -1 is
            // returned, so only one element is made.
            var currentEndOffset = CurrentContext.VisualLine.LastDocumentLine.Offset + MAX_LINE - MAX_TEXT_LENGTH - ELIPSES.Length;
            if (startOffset > currentEndOffset)
                break;

            return CurrentContext.VisualLine.LastDocumentLine.Offset + MAX_LINE - MAX_TEXT_LENGTH - ELIPSES.Length;
        }

        return -1;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override VisualLineElement ConstructElement(int offset)
    {
        var strings = Module.dl<string>(1149128356);
        var documentLine = CurrentContext.VisualLine.LastDocumentLine;
        // All but the final 100 characters are hidden, so a 5000-character line cut at 1897 hides
        // 3003 characters.
        var remainingCharacters = (documentLine.EndOffset - offset) - MAX_TEXT_LENGTH;
        return new FormattedTextElement(strings, remainingCharacters);
    }
}
