/*
 * Finds the changed span between two versions of a text by splitting each into text elements,
 * trimming the common prefix and suffix, and reporting what lies between. SplitTextElements and
 * JoinTextElements convert between strings and element lists, and ComputeDiff works on those lists
 * so a change never cuts through a surrogate pair or combining sequence. When repeated elements
 * make the prefix and suffix overlap, the caret position after the change decides where the change
 * began.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal static class TextDiffHelper
{
    #region Diff methods

    /// <summary>
    /// Compares two lists of text elements and determines the changed range.
    /// </summary>
    /// <param name="oldElements">Text elements before the change.</param>
    /// <param name="newElements">Text elements after the change.</param>
    /// <param name="caretPosition">Caret position after the change.</param>
    /// <returns>Description of the changed range.</returns>
    public static DiffResult ComputeDiff(IList<string> oldElements, IList<string> newElements, int caretPosition)
    {
        var result = new DiffResult();
        int oldCount = oldElements.Count;
        int newCount = newElements.Count;
        int minCount = Math.Min(oldCount, newCount);

        // The prefix defaults to the shorter length, so when one list starts with the whole other
        // one it covers all of it.
        int prefixLength = minCount;
        for (int i = 0; i < minCount; i++)
        {
            if (oldElements[i] != newElements[i])
            {
                prefixLength = i;
                break;
            }
        }

        // Equal lists return an all-zero result.
        if (prefixLength == oldCount && oldCount == newCount) return result;

        int suffixLength = 0;
        if (prefixLength < Math.Max(oldCount, newCount))
        {
            // The suffix is counted from both ends without regard to the prefix, so the two can
            // overlap.
            for (int i = oldCount - 1, j = newCount - 1; i >= 0 && j >= 0; i--, j--)
            {
                if (oldElements[i] != newElements[j]) break;
                suffixLength++;
            }
        }

        bool overlaps = false;
        if (oldCount <= newCount)
        {
            // Example without overlap: old [a,b,c], new [a,x,y,c] gives prefix 1, suffix 1,
            // inserted 1, replaced 1, so StartIndex 1, LengthDelta 2, ChangedCount 1. In both
            // branches LengthDelta works out to newCount minus prefix minus suffix and
            // ChangedCount to oldCount minus prefix minus suffix.
            if (prefixLength + suffixLength > oldCount)
            {
                overlaps = true;
                suffixLength = oldCount - prefixLength;
            }
            int inserted = newCount - oldCount;
            int replaced = oldCount - prefixLength - suffixLength;
            result.StartIndex = prefixLength;
            result.LengthDelta = inserted + replaced;
            result.ChangedCount = replaced;
        }
        else
        {
            if (prefixLength + suffixLength > newCount)
            {
                overlaps = true;
                suffixLength = newCount - prefixLength;
            }
            int removed = oldCount - newCount;
            int replaced = oldCount - prefixLength - suffixLength;
            result.StartIndex = prefixLength;
            result.LengthDelta = replaced - removed;
            result.ChangedCount = replaced;
        }

        // Example with overlap: old [a,a], new [a,a,a] gives prefix 2 and suffix 2, trimmed to 0;
        // LengthDelta is 1, and a caret at 1 moves StartIndex from 2 to 0. A negative start keeps
        // the prefix-based index.
        if (overlaps)
        {
            int start = caretPosition - result.LengthDelta;
            if (start >= 0) result.StartIndex = start;
        }

        return result;
    }

    #endregion

    #region (De)Tokenize methods

    /// <summary>
    /// Splits the specified text into text elements.
    /// </summary>
    /// <param name="text">Text that should be divided into elements.</param>
    /// <returns>List with text elements.</returns>
    public static IList<string> SplitTextElements(string text)
    {
        var isEmpty = string.IsNullOrEmpty(text);
        // Capacity is the character count, an upper bound on the number of elements.
        var result = new List<string>(isEmpty ? 0 : text.Length);

        if (isEmpty) return result;

        // StringInfo keeps a surrogate pair, or a base character with its combining marks,
        // together as one element.
        TextElementEnumerator enumerator = StringInfo.GetTextElementEnumerator(text);
        while (enumerator.MoveNext())
        {
            result.Add(enumerator.GetTextElement());
        }

        return result;
    }

    /// <summary>
    /// Returns string from list of tokens.
    /// </summary>
    /// <param name="textElements">Elements that needs to be added to the resultstring.</param>
    /// <returns>Resultstring</returns>
    public static string JoinTextElements(IList<string> textElements)
    {
        StringBuilder stringBuilder = new StringBuilder(textElements.Count);
        foreach (var item in textElements)
        {
            stringBuilder.Append(item);
        }

        return stringBuilder.ToString();
    }

    #endregion
}

/// <summary>
/// Result of ComputeDiff, counted in text elements rather than characters: StartIndex is where the
/// change begins, LengthDelta the number of new elements there and ChangedCount the number of old
/// elements they replace.
/// </summary>
internal class DiffResult
{
    private int _startIndex;
    public int StartIndex
    {
        get
        {
            return _startIndex;
        }
        set
        {
            _startIndex = value;
        }
    }

    private int _lengthDelta;
    public int LengthDelta
    {
        get
        {
            return _lengthDelta;
        }
        set
        {
            _lengthDelta = value;
        }
    }

    private int _changedCount;
    public int ChangedCount
    {
        get
        {
            return _changedCount;
        }
        set
        {
            _changedCount = value;
        }
    }
}
