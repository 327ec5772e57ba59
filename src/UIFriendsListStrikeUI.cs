/*
 * Draws a row of strike images from the friend's relationship toward the character, opaque for
 * each strike reached and faint otherwise, and can pulse the next strike slot. Populate must run
 * before StartFlash, since it sets strikeToFlash, which starts at -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFriendsListStrikeUI : MonoBehaviour
{
    public Image[] strikes;
    private LTDescr flashTween;
    private int strikeToFlash = -1;

    public void Populate(Character character, Character friend)
    {
        CharacterRelationship relationshipWithCharacter = friend.Relationships.GetRelationshipWithCharacter(character.GetCharacterID());
        // With at least three images, strikeToFlash ends as the strike count capped at 2: 0
        // strikes gives 0, 1 gives 1, and 3 or more gives 2.
        for (int i = 0; i < strikes.Length; i++)
        {
            if (i < relationshipWithCharacter.strike)
            {
                strikes[i].color = new Color(1f, 1f, 1f, 1f);
                if (i < 2)
                {
                    strikeToFlash = i + 1;
                }
            }
            else
            {
                strikes[i].color = new Color(1f, 1f, 1f, 0.2f);
                if (i == 0)
                {
                    strikeToFlash = 0;
                }
            }
        }
    }

    public void StartFlash()
    {
        // Copied into a local so the tween callback keeps targeting this index even if
        // strikeToFlash changes later.
        int flashingStrike = strikeToFlash;
        flashTween = LeanTween.value(strikes[flashingStrike].gameObject, strikes[flashingStrike].color, new Color(1f, 1f, 1f, 1f), 0.75f).setOnUpdate(delegate(Color val)
        {
            strikes[flashingStrike].color = val;
        });
        flashTween.setLoopPingPong();
    }

    public void StopFlash()
    {
        if (flashTween != null)
        {
            LeanTween.cancel(flashTween.uniqueId);
            flashTween = null;
        }
    }
}
