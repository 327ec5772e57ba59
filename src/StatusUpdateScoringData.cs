/// <summary>
/// Holds one scoring result. Reset clears the flag, score, subject and key, but leaves
/// scoringSubjectType unchanged.
/// </summary>
public class StatusUpdateScoringData
{
  public StatusUpdateScoringSubject scoringSubjectType;

  public bool useData;
  public int score;
  public string subject = string.Empty;
  public string associatedKey;

  public StatusUpdateScoringData()
  {
  }

  public void Reset()
  {
    useData = false;
    score = 0;
    subject = string.Empty;
    associatedKey = string.Empty;
  }
}
