/// <summary>
/// Conjunctions and linking words for joining dialogue phrases, And at zero.
/// </summary>
public enum DialogueGrammar {
    And,
    But,
    Although,
    EvenThough,
    Though,
    Either,
    Too,
    AsWell
}
