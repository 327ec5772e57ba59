using UnityEngine;
using FullSerializer;

/// <summary>
/// Base for handling a TownInspectionController question topic question
/// </summary>
public abstract class TownInspectionControllerBaseHandler
{
    protected StoryContext storyContext;
    protected bool hardMode;     // Whether or not to give a harder set of answers
    protected bool lastQuestionCorrect;
    // These are the question topics, string()
    protected BetterList<string> topics = new BetterList<string>();
    // Need to store the correct answer since the real variable is being randomised
    protected string correctAnswer = string.Empty;

    /// <summary>
    /// Holds the result of the most recent question only; handlers must set it before "Round
    /// Correct" reads it.
    /// </summary>
    public bool Correct { get { return lastQuestionCorrect; } }

    /// <summary>
    /// Do any set up
    /// </summary>
    /// <param name="context"></param>
    public virtual void Init(StoryContext context)
    {
        storyContext = context;
    }

    /// <summary>
    /// Called after the controller story has ended
    /// </summary>
    public virtual void Cleanup()
    {
    }

    /// <summary>
    /// Return the topic of the next question
    /// </summary>
    /// <param name="useHardMode"></param>
    /// <returns></returns>
    public virtual string PickNextTopic(bool useHardMode)
    {
        // The mode is stored per pick, so handlers can read hardMode when building this question's
        // answers.
        hardMode = useHardMode;
        // Pop takes from the end of the list, so topics are asked in reverse order of adding; with
        // no topics left this pop fails.
        return topics.Pop();
    }

    /// <summary>
    /// Helper class
    /// </summary>
    public class StringIntPair
    {
        public string str;
        public int value;

        public StringIntPair(string s, int i)
        {
            str = s;
            value = i;
        }
    }
}
