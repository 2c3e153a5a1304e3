/*
 * Turns a mask definition (a list of text elements) into a row of editable slots and fixed literal
 * elements, then fits typed or pasted input into those slots. ParseMask builds the elements from
 * the rule and formatter tables and reads case-group, escape and prompt-separator symbols.
 * InsertText is transactional: every element enters edit mode, the input is written in overwrite
 * or shift-insert mode, and the edits are then committed or rolled back together. GetText and
 * IsComplete read the committed or pending slot values back out, and changing Culture rebuilds the
 * culture-dependent literals while keeping the typed values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using C1.WPF;

internal class MaskEngine
{
    #region Fields
    /// <summary>
    /// Prompt shown in empty slots when no other prompt has been set, or when an empty one is
    /// assigned.
    /// </summary>
    private const string DefaultPrompt = "_";
    /// <summary>
    /// Stays null until Culture is assigned, so the getter falls back to the current thread
    /// culture.
    /// </summary>
    private CultureInfo _culture;
    /// <summary>
    /// Maps each mask symbol to its validator and whether the slot must be filled for IsComplete;
    /// each validator tests only the first character of its argument. For example "0" needs a digit
    /// and is required, "9" also allows a space but is optional, and "&amp;" and "C" accept
    /// anything, with only "&amp;" required.
    /// </summary>
    private readonly RuleTable _maskSymbolsDescription = new RuleTable
    {
        {"0", new CharacterRule(ch => Char.IsDigit(ch, 0), true)},
        {"9", new CharacterRule(ch => Char.IsDigit(ch, 0) || ch == " ", false)},
        {"#", new CharacterRule(ch => Char.IsDigit(ch, 0)|| ch == " " || ch == "+" || ch == "-", false)},
        {"L", new CharacterRule(ch => Char.IsLetter(ch, 0), true)},
        {"?", new CharacterRule(ch => Char.IsLetter(ch, 0) || ch == " ", false)},
        {"A", new CharacterRule(ch => Char.IsLetterOrDigit(ch, 0), true)},
        {"a", new CharacterRule(ch => Char.IsLetterOrDigit(ch, 0) || ch == " ", false)},
        {"&", new CharacterRule(ch => true, true)},
        {"C", new CharacterRule(ch => true, false)},
    };
    /// <summary>
    /// Formatter symbols that ParseMask replaces with strings from the current Culture at parse
    /// time, so a culture change needs a re-parse to update them.
    /// </summary>
    private readonly FormatterTable _customChars = new FormatterTable
    {
        {".", (s, m) => m.Culture.NumberFormat.CurrencyDecimalSeparator},
        {",", (s, m) => m.Culture.NumberFormat.CurrencyGroupSeparator},
        {":", (s, m) => m.Culture.DateTimeFormat.TimeSeparator},
        {"/", (s, m) => m.Culture.DateTimeFormat.DateSeparator},
        {"$", (s, m) => m.Culture.NumberFormat.CurrencySymbol}
    };
    /// <summary>
    /// Parsed elements in display order; ParseMask clears and refills this list, and
    /// RefreshUserInputWithNewCulture relies on the same editable order across parses.
    /// </summary>
    private readonly ElementList _maskItems = new ElementList();
    private string _prompt = DefaultPrompt;
    /// <summary>
    /// Kept so that a culture change can parse the same definition again.
    /// </summary>
    private IList<string> _maskDefinition = new List<string>();
    #endregion

    #region ctor

    #endregion

    #region Properties
    /// <summary>
    /// Assigning a different culture re-parses the mask so literals such as separators and currency
    /// symbols follow it; assigning the same instance does nothing.
    /// </summary>
    public CultureInfo Culture
    {
        get { return _culture ?? CultureInfo.CurrentCulture; }
        set
        {
            if (_culture != value)
            {
                _culture = value;
                RefreshUserInputWithNewCulture();
            }
        }
    }
    public ElementList Elements
    {
        get { return _maskItems; }
    }
    public string PromptPresenter
    {
        get { return _prompt; }
        set
        {
            // Only the first text element is kept, so "**" gives "*" and a surrogate pair or
            // combining sequence stays whole.
            _prompt = String.IsNullOrEmpty(value) ? DefaultPrompt : TextDiffHelper.SplitTextElements(value)[0];
        }
    }
    public bool IsEmpty
    {
        get { return Elements.Count == 0; }
    }
    #endregion

    #region Public methods
    public bool IsRuleKey(string value)
    {
        return _maskSymbolsDescription.ContainsKey(value);
    }
    public bool IsRequiredKey(string value)
    {
        // Uses the dictionary indexer, so a key that is not in the rule table throws
        // KeyNotFoundException.
        return _maskSymbolsDescription[value].IsRequired;
    }
    public bool HasFormatter(string value)
    {
        return _customChars.ContainsKey(value);
    }
    public string ApplyFormatter(string value)
    {
        Func<string, MaskEngine, string> getter;
        // Symbols without a formatter come back unchanged.
        return _customChars.TryGetValue(value, out getter) ? getter(value, this) : value;
    }
    public bool IsGroupSymbol(string value)
    {
        // "<" lowercases, ">" uppercases and "|" turns case conversion off for the editable slots
        // that follow (see ParseMask and EditableElement.Value).
        if (value == ">" || value == "<" || value == "|")
        {
            return true;
        }
        return false;
    }
    public bool IsSeparator(string value)
    {
        return value == ";";
    }
    public bool IsPromptChar(string value)
    {
        return value == PromptPresenter;
    }
    /// <summary>
    /// Rebuilds Elements from the definition: rule keys become editable slots with the current case
    /// mode, group symbols only change that mode, and everything else becomes literal elements.
    /// With keepLastValue the old non-literal input is read before clearing and typed back in from
    /// position 0, so for example "12-34" under "00-00" is re-entered as "1","2","3","4".
    /// </summary>
    public void ParseMask(IList<string> maskDefinition, bool keepLastValue)
    {
        _maskDefinition = maskDefinition;
        IList<string> userInputToApply = null;
        if (keepLastValue)
        {
            // Must be read before Elements.Clear below, since it comes from the old elements.
            userInputToApply = GetText(MaskFormat.ExcludePromptAndLiterals);
        }
        Elements.Clear();
        // Null means no case conversion until a group symbol sets it.
        bool? isCaseSensitive = null;
        bool isEscaped = false;
        for (int partIndex = 0; partIndex < maskDefinition.Count; partIndex++)
        {
            string maskPart = maskDefinition[partIndex];
            bool canAddMaskPart = true;
            // An escaped part skips the rule, group and separator checks and always ends up as a
            // single unformatted literal.
            if (!isEscaped)
            {
                if (IsRuleKey(maskPart))
                {
                    EditableElement maskItem = new EditableElement(this, maskPart, isCaseSensitive);
                    _maskItems.Add(maskItem);
                    canAddMaskPart = false;
                }
                else if (IsGroupSymbol(maskPart))
                {
                    switch (maskPart)
                    {
                        case "<":
                            isCaseSensitive = false;
                            break;
                        case ">":
                            isCaseSensitive = true;
                            break;
                        default:
                            isCaseSensitive = null;
                            break;
                    }
                    canAddMaskPart = false;
                }
                else if (IsSeparator(maskPart) && partIndex == maskDefinition.Count - 2)
                {
                    PromptPresenter = maskDefinition[partIndex + 1];
                    break;
                }
            }
            if (canAddMaskPart)
            {
                // The backslash itself adds no element; it only marks the following part as
                // escaped.
                if (!isEscaped && maskPart == "\\")
                {
                    isEscaped = true;
                }
                else
                {
                    // A formatter can return several characters; each text element becomes its own
                    // literal so every element shows exactly one element of text.
                    var parts = TextDiffHelper.SplitTextElements(isEscaped ? maskPart : ApplyFormatter(maskPart));
                    for (int i = 0; i < parts.Count; ++i)
                    {
                        LiteralElement maskItem = new LiteralElement(this, parts[i]);
                        _maskItems.Add(maskItem);
                    }

                    isEscaped = false;
                }
            }
        }
        if (keepLastValue)
        {
            int newMaskStart;
            // No redo values and no overwrite range are given, so the saved values are placed from
            // the first slot in shift-insert mode.
            InsertText(0, null, userInputToApply, 0, false, out newMaskStart);
        }
    }
    /// <summary>
    /// Writes redoUserInput followed by newUserInput into the mask from element index start and
    /// returns whether the edit was kept. Overwrite ("free input") mode applies while redo values
    /// are given or preserveVisualPosition is set, until the cursor passes redo count plus
    /// overwriteMaximum elements; after that, and from the start otherwise, non-empty slots are
    /// shifted right to make room. On success maskStart is the text position after the last
    /// processed element; on failure all elements roll back and maskStart is -1.
    /// </summary>
    public bool InsertText(int start, IList<string> redoUserInput, IList<string> newUserInput, int overwriteMaximum, bool preserveVisualPosition,
                              out int maskStart)
    {
        maskStart = -1;
        int newUserInputCount = newUserInput != null ? newUserInput.Count : 0;
        int redoUserInputCount = redoUserInput != null ? redoUserInput.Count : 0;
        int maskLength = Elements.Count;
        bool stopInput = false;

        // Redo values come first, so they are applied before the new input.
        IList<string> userInput = new List<string>(redoUserInputCount + newUserInputCount);
        if (redoUserInputCount > 0)
        {
            ((List<string>)userInput).AddRange(redoUserInput);
        }
        if (newUserInputCount > 0)
        {
            ((List<string>)userInput).AddRange(newUserInput);
        }
        int userInputCount = userInput.Count;
        bool saveVisualPositionOnEnd = preserveVisualPosition;

        BeginUpdateMaskItems();
        try
        {
            int currentMaskIndex = start;
            int userInputIndex = 0;
            // Number of elements from start that may be overwritten; e.g. two redo values and
            // overwriteMaximum 3 give a scope of 5.
            int userInputScope = redoUserInputCount + overwriteMaximum;
            bool lastProcessedValueIsRedoValue = false;
            bool needRetypeInput = false;

            if (userInputCount > 0)
            {
                // Null means overwrite in place; true means shift-insert until the first shift has
                // been done, after which it is false.
                bool? shiftInsertPlaceholders = (redoUserInputCount > 0) || saveVisualPositionOnEnd ? new bool?() : true;
                while (userInputIndex < userInput.Count && !stopInput && currentMaskIndex < maskLength)
                {
                    string userInputPart = userInput[userInputIndex];
                    MaskElement maskItem = Elements[currentMaskIndex];
                    int nextCompatibleMaskIndex;
                    // When the current element is a non-matching literal, this tests the next
                    // editable slot instead and reports its index.
                    EditAction compatibility = CheckSymbolCompatibility(userInputPart, currentMaskIndex,
                                                                                    out nextCompatibleMaskIndex);
                    switch (compatibility)
                    {
                        case EditAction.SkipLiteral:
                            currentMaskIndex++;
                            break;
                        case EditAction.Reject:
                            currentMaskIndex = nextCompatibleMaskIndex;
                            // Holds for the latest rejection: the edit fails if nothing had yet
                            // been written when it happened. The rejected input is dropped and the
                            // cursor moves to the slot that was tested.
                            needRetypeInput = !lastProcessedValueIsRedoValue;
                            userInputIndex++;
                            break;
                        case EditAction.Accept:
                            // A match found beyond a literal first moves the cursor there; the
                            // next pass then writes the value directly.
                            if (shiftInsertPlaceholders == null) // Free input.
                            {
                                if (nextCompatibleMaskIndex != currentMaskIndex)
                                {
                                    currentMaskIndex = nextCompatibleMaskIndex;
                                }
                                else // Input directly over.
                                {
                                    ((EditableElement)maskItem).Value = userInputPart;
                                    lastProcessedValueIsRedoValue = true;

                                    currentMaskIndex++;
                                    userInputIndex++;
                                }
                            }
                            else // Shift and insert.
                            {
                                var userInputMaskItem = (EditableElement)Elements[nextCompatibleMaskIndex];
                                // The shift is done only once: the first time the target slot is
                                // occupied, the rest of the input is trimmed to what fits, and
                                // existing values move right by that many slots.
                                if (!userInputMaskItem.IsEmpty && shiftInsertPlaceholders.Value)
                                {
                                    shiftInsertPlaceholders = false;

                                    // Empty editable slots after the target; this caps how many
                                    // remaining inputs can be accepted.
                                    int lastIndex = CalculateMaskIndexOffsetForStart(nextCompatibleMaskIndex + 1);
                                    userInput = GetUserInputPartFromMask(userInput, userInputIndex,
                                                                         nextCompatibleMaskIndex, lastIndex);
                                    userInputIndex = 0;

                                    // The input list is replaced and re-indexed from zero; its
                                    // first entry is the value being written here, so the
                                    // increment below skips it.
                                    stopInput = lastIndex == 0 || !ShiftRight(nextCompatibleMaskIndex,
                                                                                    userInput.Count);
                                }
                                userInputMaskItem.Value = userInputPart;
                                lastProcessedValueIsRedoValue = true;
                                userInputIndex++;
                                currentMaskIndex = nextCompatibleMaskIndex + 1;
                            }
                            break;
                        case EditAction.AcceptLiteral:
                            userInputIndex++;
                            currentMaskIndex++;
                            break;
                    }
                    // Once the cursor has moved at least the scope from start, overwrite mode
                    // switches to shift-insert for the rest of the input.
                    if (!saveVisualPositionOnEnd && (currentMaskIndex - start) >= userInputScope && shiftInsertPlaceholders == null)
                    {
                        shiftInsertPlaceholders = true;
                    }
                }
            }

            // Despite its name, lastProcessedValueIsRedoValue becomes true as soon as any slot
            // value is written in the loop.
            if (!stopInput || lastProcessedValueIsRedoValue)
            {
                // Converted from element index to text position, since literals can span several
                // characters.
                maskStart = GetMaskStart(currentMaskIndex);

                // Part of the overwrite range the input did not reach, e.g. a selection of 4
                // elements replaced by one character leaves 3.
                int remainingScopeCount = userInputScope - (currentMaskIndex - start);
                // With no redo values the tail is handled even if nothing was written, as when
                // deleting a selection with empty input.
                lastProcessedValueIsRedoValue |= redoUserInputCount == 0;
                if (remainingScopeCount > 0 && lastProcessedValueIsRedoValue)
                {
                    int stopIndex = Math.Min(currentMaskIndex + remainingScopeCount, maskLength);
                    // Preserving position clears the unreached slots; otherwise literals are
                    // discounted and later values are pulled left into the gap.
                    if (preserveVisualPosition)
                    {
                        for (int i = currentMaskIndex; i < stopIndex; ++i)
                        {
                            if (!Elements[i].IsLiteral)
                            {
                                ((EditableElement)Elements[i]).Clear();
                            }
                        }
                    }
                    else
                    {
                        for (int i = currentMaskIndex; i < stopIndex; ++i)
                        {
                            if (Elements[i].IsLiteral)
                            {
                                remainingScopeCount--;
                            }
                        }
                        // A negative count makes ShiftRight move values toward the start.
                        stopInput = !ShiftRight(currentMaskIndex, -remainingScopeCount);
                    }
                }
            }

            // A rejection before any accepted value, or redo input that wrote nothing, fails the
            // whole edit.
            stopInput |= needRetypeInput;
            stopInput |= !lastProcessedValueIsRedoValue;
        }
        finally
        {
            if (stopInput)
            {
                maskStart = -1;
                // CancelEdit drops each pending value, so every slot keeps its value from before
                // this call.
                RollbackMaskItems();
            }
            else
            {
                ConfirmMaskItems();
            }
        }
        return !stopInput;
    }
    public IList<string> GetText()
    {
        return GetText(MaskFormat.IncludePromptAndLiterals);
    }
    /// <summary>
    /// Defaults to non-editing output, where empty slots show the prompt.
    /// </summary>
    public IList<string> GetText(MaskFormat applyFlags)
    {
        return GetText(applyFlags, false);
    }

    public IList<string> GetText(MaskFormat applyFlags, bool editingMode)
    {
        // Flags are compared by equality, so only the listed combined values enable both parts.
        bool includePrompt = applyFlags == MaskFormat.IncludePrompt || applyFlags == MaskFormat.IncludePromptAndLiterals;
        bool includeLiteral = applyFlags == MaskFormat.IncludeLiterals || applyFlags == MaskFormat.IncludePromptAndLiterals;

        var buffer = new List<string>(_maskItems.Count);
        for (int maskIndex = 0; maskIndex < _maskItems.Count; maskIndex++)
        {
            bool isValue;
            bool isPrompt = false;
            MaskElement maskItem = _maskItems[maskIndex];
            if (maskItem.IsLiteral)
            {
                isValue = includeLiteral;
            }
            else
            {
                var userInput = (EditableElement)maskItem;
                isPrompt = userInput.IsEmpty;
                // Filled slots are always included; empty ones only when prompts are requested.
                isValue = !isPrompt | includePrompt;
            }

            if (isValue)
                buffer.Add(isPrompt && editingMode ? " " : maskItem.DisplayText);
        }

        return buffer;
    }
    /// <summary>
    /// True unless a slot whose rule is marked required ("0", "L", "A" or "&amp;") is empty;
    /// optional slots may stay empty.
    /// </summary>
    public bool IsComplete()
    {
        for (int i = 0; i < _maskItems.Count; i++)
        {
            var userInputItem = _maskItems[i] as EditableElement;
            if (userInputItem != null)
            {
                if (userInputItem.IsEmpty && IsRequiredKey(userInputItem.Text))
                {
                    return false;
                }
            }
        }
        return true;
    }
    #endregion

    #region Internal methods
    /// <summary>
    /// Throws for keys not in the rule table; the editable slots are built only from keys that
    /// IsRuleKey accepted.
    /// </summary>
    internal Func<string, bool> GetValidator(string key)
    {
        return _maskSymbolsDescription[key].Validator;
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Starts a pending copy of every slot so that InsertText can keep or discard all of its writes
    /// together.
    /// </summary>
    private void BeginUpdateMaskItems()
    {
        foreach (var maskItem in _maskItems)
        {
            maskItem.BeginEdit();
        }
    }
    private void ConfirmMaskItems()
    {
        foreach (var maskItem in _maskItems)
        {
            maskItem.EndEdit();
        }
    }
    private void RollbackMaskItems()
    {
        foreach (var maskItem in _maskItems)
        {
            maskItem.CancelEdit();
        }
    }

    /// <summary>
    /// A matching element accepts the symbol; a non-matching literal can be skipped, while a
    /// non-matching editable slot rejects it.
    /// </summary>
    private EditAction GetCompatibility(string userInputPart, MaskElement maskItem)
    {
        if (maskItem.MatchSymbol(userInputPart))
        {
            return maskItem.IsLiteral ? EditAction.AcceptLiteral : EditAction.Accept;
        }
        return maskItem.IsLiteral ? EditAction.SkipLiteral : EditAction.Reject;
    }
    /// <summary>
    /// Moves slot values by scopeInput editable positions: toward the end when positive, toward
    /// startIndex when negative. It returns false if there are too few slots, too few empty slots
    /// at the end, or a value fails the rule of its new slot. For example, with "000-000" holding
    /// "12" in slots 0 and 1, ShiftRight(0, 2) needs slots 5 and 6 empty, then copies slot 1 into
    /// slot 4 across the literal and slot 0 into slot 2.
    /// </summary>
    private bool ShiftRight(int startIndex, int scopeInput)
    {
        if (scopeInput == 0) return true;

        if (scopeInput > 0)
        {
            int lastMaskIndex = _maskItems.Count - 1;
            int nextMaskIndex = lastMaskIndex + 1;
            // Walks back from the end over scopeInput + 1 editable slots: the last scopeInput must
            // be empty and at or after startIndex, and the one before them is the first source to
            // move.
            for (int i = 0; i <= scopeInput; i++)
            {
                nextMaskIndex = FindMaskIndex(nextMaskIndex, false);
                if (nextMaskIndex < 0)
                {
                    return false;
                }
                if (i == 0)
                {
                    lastMaskIndex = nextMaskIndex;
                }
                EditableElement maskItem = (EditableElement)_maskItems[nextMaskIndex];
                if (i != scopeInput)
                {
                    if (!maskItem.IsEmpty || nextMaskIndex < startIndex)
                    {
                        return false;
                    }
                }
            }
            // Copies backward pairwise, so each source is read before it can be overwritten.
            int index = nextMaskIndex;
            int fromIndex = lastMaskIndex;
            while (index >= startIndex)
            {
                var destinationItem = (EditableElement)_maskItems[fromIndex];
                var sourceItem = (EditableElement)_maskItems[index];
                if (sourceItem.IsEmpty)
                {
                    destinationItem.Clear();
                }
                else
                {
                    string value = sourceItem.Value;
                    if (GetCompatibility(value, destinationItem) == EditAction.Accept)
                    {
                        destinationItem.Value = value;
                    }
                    else
                    {
                        return false;
                    }
                }
                index = FindMaskIndex(index, false);
                fromIndex = FindMaskIndex(fromIndex, false);
            }
        }
        else
        {
            // Pulling left: the first slot at or after startIndex is the first destination, and
            // the slot scopeInput editable positions further on is the first source.
            scopeInput = -scopeInput;
            int firstMaskIndex = startIndex;
            int nextMaskIndex = firstMaskIndex - 1;

            for (int i = 0; i < scopeInput; i++)
            {
                nextMaskIndex = FindMaskIndex(nextMaskIndex, true);
                if (nextMaskIndex < 0)
                {
                    return false;
                }
                if (i == 0)
                {
                    firstMaskIndex = nextMaskIndex;
                }
                _ = (EditableElement)_maskItems[nextMaskIndex];
            }
            nextMaskIndex = FindMaskIndex(nextMaskIndex, true);
            int fromMaskIndex = nextMaskIndex;

            // Once the sources run out, the remaining slots up to the end are cleared.
            for (int index = firstMaskIndex; index >= 0; index = FindMaskIndex(index, true))
            {
                var destinationItem = (EditableElement)_maskItems[index];
                if (fromMaskIndex >= 0)
                {
                    var sourceItem = (EditableElement)_maskItems[fromMaskIndex];
                    if (sourceItem.IsEmpty)
                    {
                        destinationItem.Clear();
                    }
                    else
                    {
                        string value = sourceItem.Value;
                        if (GetCompatibility(value, destinationItem) == EditAction.Accept)
                        {
                            destinationItem.Value = value;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    fromMaskIndex = FindMaskIndex(fromMaskIndex, true);
                }
                else
                {
                    destinationItem.Clear();
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Returns the nearest editable index strictly beyond startIndex, or -1 if there is none. Here
    /// reverse true scans toward higher indexes and false toward lower ones; startIndex is first
    /// clamped to -1..Count so that -1 or Count can start a scan from either end.
    /// </summary>
    private int FindMaskIndex(int startIndex, bool reverse)
    {
        int count = _maskItems.Count;
        if (startIndex < -1)
        {
            startIndex = -1;
        }
        else if (startIndex > count)
        {
            startIndex = count;
        }
        int incrementOrDecrementValue;
        int stopIndexValue;
        int startIndexWithIncrementIndex;
        if (reverse)
        {
            incrementOrDecrementValue = 1;
            startIndexWithIncrementIndex = startIndex + 1;
            stopIndexValue = count;
        }
        else
        {
            incrementOrDecrementValue = -1;
            startIndexWithIncrementIndex = startIndex - 1;
            stopIndexValue = -1;
        }
        for (int index = startIndexWithIncrementIndex; index != stopIndexValue; index += incrementOrDecrementValue)
        {
            if (!_maskItems[index].IsLiteral)
            {
                return index;
            }
        }
        return -1;
    }
    /// <summary>
    /// Only a non-matching literal triggers a look-ahead, and only to the nearest following
    /// editable slot; with none left, SkipLiteral is returned.
    /// </summary>
    private EditAction CheckSymbolCompatibility(string symbol, int currentMaskIndex, out int foundMaskIndex)
    {
        MaskElement maskItem = Elements[currentMaskIndex];
        EditAction compatibility = GetCompatibility(symbol, maskItem);
        foundMaskIndex = currentMaskIndex;
        if (compatibility == EditAction.SkipLiteral)
        {
            int nextIndex = FindMaskIndex(currentMaskIndex, true);
            if (nextIndex >= 0)
            {
                compatibility = GetCompatibility(symbol, _maskItems[nextIndex]);
                foundMaskIndex = nextIndex;
            }
        }
        return compatibility;
    }
    /// <summary>
    /// Keeps the input values that fit when typed from currentMaskIndex, dropping rejected ones
    /// without moving along the mask. It stops after overwriteLastIndex editable values, or when
    /// the input or the mask runs out.
    /// </summary>
    private IList<string> GetUserInputPartFromMask(IList<string> input, int inputStartIndex, int currentMaskIndex, int overwriteLastIndex)
    {
        var retypeValues = new List<string>(input.Count);
        for (int inputIndex = inputStartIndex, currentUserInputMaskIndex = currentMaskIndex; inputIndex < input.Count && currentUserInputMaskIndex < Elements.Count && overwriteLastIndex > 0; inputIndex++)
        {
            string value = input[inputIndex];
            int foundMaskIndex;
            EditAction compatibility = CheckSymbolCompatibility(value, currentUserInputMaskIndex, out foundMaskIndex);
            bool allowToProcess = true;
            switch (compatibility)
            {
                case EditAction.Accept:
                    overwriteLastIndex--;
                    break;
                case EditAction.AcceptLiteral:
                    break;
                default:
                    allowToProcess = false;
                    break;
            }
            if (allowToProcess)
            {
                retypeValues.Add(value);
                currentUserInputMaskIndex = foundMaskIndex + 1;
            }
        }
        return retypeValues;
    }
    /// <summary>
    /// Counts empty editable slots from startIndex to the end; a negative start counts from 0.
    /// </summary>
    private int CalculateMaskIndexOffsetForStart(int startIndex)
    {
        int indexOffset = 0;
        for (int valueIndex = Math.Max(startIndex, 0), pc = Elements.Count - 1; pc >= valueIndex; pc--)
        {
            var maskItem = Elements[pc] as EditableElement;
            if (maskItem != null && maskItem.IsEmpty)
            {
                indexOffset++;
            }
        }
        return indexOffset;
    }
    /// <summary>
    /// Sums the display lengths of the elements before the index, e.g. "(", "1", "2" before index 3
    /// give position 3.
    /// </summary>
    private int GetMaskStart(int currentMaskIndex)
    {
        int maskStart = 0;
        for (int i = 0; i < currentMaskIndex; i++)
        {
            maskStart += _maskItems[i].DisplayText.Length;
        }
        return maskStart;
    }

    /// <summary>
    /// Re-parses so that formatter literals use the new culture, then copies the old slot values
    /// back by their order among editable slots.
    /// </summary>
    private void RefreshUserInputWithNewCulture()
    {
        if (IsEmpty) return;

        var inputItems = new List<EditableElement>(Elements.Count);
        for (int index = 0; index < Elements.Count; index++)
        {
            var inputItem = Elements[index] as EditableElement;
            if (inputItem != null) inputItems.Add(inputItem);
        }
        // A mask of editable slots only has no culture-dependent literals to rebuild.
        if (inputItems.Count == Elements.Count) return;

        // The old editable elements held in inputItems stay readable after Elements is refilled
        // with new ones.
        ParseMask(_maskDefinition, false);
        for (int oldUserInputItemIndex = 0, newUserInputItemIndex = 0; oldUserInputItemIndex < Elements.Count && newUserInputItemIndex < inputItems.Count; oldUserInputItemIndex++)
        {
            var inputItem = Elements[oldUserInputItemIndex] as EditableElement;
            if (inputItem != null)
            {
                var oldInputItem = inputItems[newUserInputItemIndex];
                // Empty old slots are skipped, so their new counterparts stay cleared.
                if (!oldInputItem.IsEmpty)
                {
                    inputItem.Value = oldInputItem.Value;
                }
                newUserInputItemIndex++;
            }
        }
    }
    #endregion

    #region Nested classes
    /// <summary>
    /// Pairs a symbol validator with whether the slot is required for IsComplete.
    /// </summary>
    private class CharacterRule
    {
        private readonly Func<string, bool> _checker;
        private readonly bool _isRequired;

        public CharacterRule(Func<string, bool> checker, bool isRequired)
        {
            _checker = checker;
            _isRequired = isRequired;
        }

        public Func<string, bool> Validator
        {
            get { return _checker; }
        }

        public bool IsRequired
        {
            get { return _isRequired; }
        }
    }
    private class RuleTable : Dictionary<string, CharacterRule>
    {
    }
    private class FormatterTable : Dictionary<string, Func<string, MaskEngine, string>>
    {
    }
    /// <summary>
    /// Outcome of testing one input value against one element, as used by InsertText and
    /// ShiftRight.
    /// </summary>
    private enum EditAction
    {
        Accept = 0,
        AcceptLiteral = 1,
        Reject = 2,
        SkipLiteral = 3,
    }
    #endregion
}
/// <summary>
/// Base of all mask elements; it keeps the owner, the mask text it was created from and the
/// edit-session state that EditableElement uses to hold pending values.
/// </summary>
internal abstract class MaskElement
{
    private readonly string _mask;
    private readonly MaskEngine _editor;
    /// <summary>
    /// Stays at 0 or 1, since BeginEdit does nothing while an edit is open.
    /// </summary>
    private int _updatingCount;

    public MaskElement(MaskEngine editor, string mask)
    {
        _editor = editor;
        _mask = mask;
    }
    public MaskEngine Owner
    {
        get { return _editor; }
    }
    public string Text
    {
        get { return _mask; }
    }

    public abstract bool IsLiteral
    {
        get;
    }
    public abstract bool MatchSymbol(string symbol);
    public abstract string DisplayText
    {
        get;
    }

    protected CultureInfo Culture
    {
        get { return Owner.Culture; }
    }

    protected const int NonUpdating = 0;

    internal void BeginEdit()
    {
        if (_updatingCount == NonUpdating)
        {
            _updatingCount++;
            OnBeginEdit();
        }
    }
    internal void EndEdit()
    {
        if (_updatingCount > NonUpdating)
        {
            _updatingCount--;
            if (_updatingCount == NonUpdating)
            {
                OnEndEdit();
            }
        }
    }
    /// <summary>
    /// Cancel closes the session at once and tells the subclass to discard pending data.
    /// </summary>
    internal void CancelEdit()
    {
        if (_updatingCount > NonUpdating)
        {
            _updatingCount = NonUpdating;
            OnCancelEdit();
        }
    }

    internal bool IsEditing
    {
        get { return _updatingCount > NonUpdating; }
    }
    protected virtual void OnBeginEdit()
    {
    }
    protected virtual void OnEndEdit()
    {
    }
    protected virtual void OnCancelEdit()
    {
    }
}
/// <summary>
/// An input slot holding a committed value and, during an edit session, a separate pending value;
/// reads and writes use the pending value while editing.
/// </summary>
internal class EditableElement : MaskElement
{
    /// <summary>
    /// Committed value; null or empty means the slot is empty.
    /// </summary>
    private string _normal;
    private bool? _case;
    private readonly Func<string, bool> _maskChecker;
    /// <summary>
    /// Pending value during an edit session; it starts as a copy of the committed value.
    /// </summary>
    private string _temp;

    public EditableElement(MaskEngine editor, string mask, bool? caseSensitive)
        : base(editor, mask)
    {
        _case = caseSensitive;
        _maskChecker = editor.GetValidator(mask);
    }

    public override bool IsLiteral
    {
        get { return false; }
    }
    public string Value
    {
        get
        {
            string result = IsEditing ? _temp : _normal;
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            // Empty slots report the owner's prompt, so Value is never empty for display.
            return Owner.PromptPresenter;
        }
        set
        {
            // Writing the prompt character empties the slot; a non-null value is upper- or
            // lowercased with the owner culture by the case mode from the mask.
            string newValue = Owner.IsPromptChar(value) ? null : value;
            bool? changeCase = CaseMode;
            if ((newValue != null) && (changeCase != null))
            {
                newValue = changeCase.Value ? newValue.ToUpper(Culture) : newValue.ToLower(Culture);
            }
            if (IsEditing)
            {
                _temp = newValue;
            }
            else
            {
                _normal = newValue;
            }
        }
    }
    public override string DisplayText
    {
        get { return Value; }
    }
    public bool? CaseMode
    {
        get { return _case; }
    }
    public bool IsEmpty
    {
        get { return string.IsNullOrEmpty(IsEditing ? _temp : _normal); }
    }
    protected Func<string, bool> Validator
    {
        get { return _maskChecker; }
    }
    protected string EditingValue
    {
        get { return _temp; }
    }

    public void Clear()
    {
        Value = null;
    }
    public override bool MatchSymbol(string symbol)
    {
        // The prompt character is accepted so that it can be typed to clear a slot.
        return Owner.IsPromptChar(symbol) || Validator(symbol);
    }

    /// <summary>
    /// Copies the committed value so the session starts from it; OnEndEdit commits it and
    /// OnCancelEdit discards it.
    /// </summary>
    protected override void OnBeginEdit()
    {
        base.OnBeginEdit();
        _temp = _normal;
    }
    protected override void OnEndEdit()
    {
        base.OnEndEdit();
        _normal = _temp;
    }
    protected override void OnCancelEdit()
    {
        base.OnCancelEdit();
        _temp = null;
    }
}
/// <summary>
/// Fixed mask text that is shown as is and accepts input only when it is exactly that text.
/// </summary>
internal class LiteralElement : MaskElement
{
    public LiteralElement(MaskEngine editor, string mask)
        : base(editor, mask)
    {
    }

    public override bool IsLiteral
    {
        get { return true; }
    }

    public override string DisplayText
    {
        get { return Text; }
    }
    public override bool MatchSymbol(string symbol)
    {
        return symbol == DisplayText;
    }
}
internal class ElementList : List<MaskElement>
{
}
