/*
 * Holds a set of distinct, non-empty tag strings and tests it against a spreadsheet Criteria cell,
 * which is a comma-separated tag list. A cell matches only when it names as many tags as the set
 * holds and contains each of them, so the tag order in the cell does not matter.
 */
using System;

public class SocialMediaPostingCriteria
{
  BetterList<string> criteriaList = new BetterList<string>();

  public SocialMediaPostingCriteria()
  {
  }

  public void Add(string criteria)
  {
    // Skipping empty and duplicate tags keeps the count comparable with the cell's tag count.
    if (!string.IsNullOrEmpty(criteria) && !criteriaList.Contains(criteria))
    {
      criteriaList.Add(criteria);
    }
  }

  public void Clear()
  {
    criteriaList.Clear();
  }

  public bool MatchesString(string criteriaString)
  {
    if (string.IsNullOrEmpty(criteriaString))
    {
      return criteriaList.Count == 0;
    }

    int commaCount = 0;
    for(int i=0; i<criteriaString.Length; i++)
    {
      if(criteriaString[i] == ',')
      {
        commaCount++;
      }
    }
    // For example, "inTown,happy" has one comma, so 2 tags.
    int numTags = commaCount + 1;

    // Check Number of Tags == Size
    if(numTags != criteriaList.Count)
    {
      return false;
    }

    int matchCount = 0;
    for(int iCriteria=0; iCriteria<criteriaList.size; iCriteria++)
    {
      // Search for Criteria In ERow
      if(ToolBox.DelimitedStringContains(criteriaString, ",", criteriaList[iCriteria]))
      {
        matchCount++;
      }
    }

    return matchCount == criteriaList.Count;
  }

  public override string ToString()
  {
    string criteriaString = string.Empty;
    for(int iCriteria=0; iCriteria < criteriaList.size; iCriteria++)
    {
      // Each tag is followed by a comma, so {a,b} gives "a,b,".
      criteriaString = criteriaString + criteriaList[iCriteria] + ",";
    }
    return criteriaString;
  }
}
