/*
 * A private message from the kitty whose text is looked up from its stored key on each GetText
 * call, with no caching.
 */
using System.Text;
using FullSerializer;

public class KittyPrivateMessage : PrivateMessage {
    [fsProperty]
    private string key;

    public KittyPrivateMessage(string key) {
        senderCharacterID = GameWorld.GameState.kitty.GetCharacterID();
        this.key = key;
    }

    public override string GetText() {
        return GameText.GetString(key);
    }
}
