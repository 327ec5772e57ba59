/// <summary>
/// The advice a character is following. Lookups by index walk the advice of one category in
/// the order it was given, so callers can loop until a lookup fails.
/// </summary>
public class CharacterAdviceTracking
{
    public BetterList<Advice> currentAdviceList = new BetterList<Advice>();

    public CharacterAdviceTracking()
    {
    }

    public bool HasAdviceType(AdviceCategory category)
    {
        return GetAdviceByCategory(category) != null;
    }

    public bool HasAdviceTypeForCharacter(AdviceCategory category, int characterID)
    {
        return GetAdviceByCategoryAndCharacter(category, characterID) != null;
    }

    public Advice GetAdviceByCategory(AdviceCategory category)
    {
        for (int i = 0; i < currentAdviceList.size; i++)
        {
            if (currentAdviceList[i].Category == category)
            {
                return currentAdviceList[i];
            }
        }

        return null;
    }

    public Advice GetAdviceByCategoryAndCharacter(AdviceCategory category, int characterID)
    {
        for (int i = 0; i < currentAdviceList.size; i++)
        {
            if (currentAdviceList[i].Category == category && currentAdviceList[i].targetCharacterID == characterID)
            {
                return currentAdviceList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The index-th advice of the category (counting from 0), if there is one of type T.
    /// </summary>
    public bool TryGetAdviceForCategory<T>(AdviceCategory category, int index, out T advice) where T : Advice
    {
        return TryGetAdvice(category, false, 0, index, out advice);
    }

    /// <summary>
    /// The index-th advice of the category about the given character.
    /// </summary>
    public bool TryGetAdviceForCategoryAndCharacter<T>(AdviceCategory category, int characterID, int index, out T advice) where T : Advice
    {
        return TryGetAdvice(category, true, characterID, index, out advice);
    }

    /// <summary>
    /// Removes any advice equal to the given one (the same advice given again replaces the old).
    /// </summary>
    public void RemoveDuplicateAdvice(Advice advice)
    {
        for (int i = currentAdviceList.size - 1; i >= 0; i--)
        {
            if (advice.Equals(currentAdviceList[i]))
            {
                currentAdviceList.RemoveAt(i);
            }
        }
    }

    private bool TryGetAdvice<T>(AdviceCategory category, bool matchCharacter, int characterID, int index, out T advice) where T : Advice
    {
        int found = 0;
        for (int i = 0; i < currentAdviceList.size; i++)
        {
            Advice current = currentAdviceList[i];
            if (current.Category != category || (matchCharacter && current.targetCharacterID != characterID))
            {
                continue;
            }

            if (found == index)
            {
                advice = current as T;
                return advice != null;
            }

            found++;
        }

        advice = null;
        return false;
    }
}
