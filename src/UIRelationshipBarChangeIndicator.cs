/*
 * Shows a relationship change as a coloured indicator plus an icon chosen from the level. It
 * activates itself, colours the indicator from the sign of the level, then picks the sprite from
 * one of two mappings: one for partners and one for everyone else.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIRelationshipBarChangeIndicator : MonoBehaviour {
    
	public UIImage iconImage;
	public Image indicatorImage;

	public Color positiveColor;
	public Color negativeColor;

    public void Populate(int level, bool partners)
	{
        // HANDLE LEVELS:
        // 		(lvl -4 = HATES)
        // 		lvl -3 = ARCH ENEMY
        // 		lvl -2 = SWORN ENEMY
        // 		lvl -1 = ENEMY
        // 		lvl 0 = ACQUAINTANCE
        // 		lvl 1 = FRIEND
        // 		lvl 2 = CLOSE FRIEND
        //      lvl 3 = BEST FRIEND
        // 		(lvl 4 = CLOSE BFF 4EVER)

        SceneToolbox.SetActive(gameObject, true);

		// Level 0 counts as positive, so an acquaintance or plain partner gets positiveColor.
		if(level >= 0) 
		{
			indicatorImage.color = positiveColor;
		}
		else 
		{
			indicatorImage.color = negativeColor;
		}

        if (partners)
        {
            // Partner mapping: 2 and 3 share married, 1 is engaged, 0 is partner, and every other
            // level, including 4 and all negatives, shows heart_broken.
            switch (level)
            {
                case 2:
                case 3:
                    iconImage.ChangeSprite("relationship_married");
                    break;
                case 1:
                    iconImage.ChangeSprite("relationship_engaged");
                    break;
                case 0:
                    iconImage.ChangeSprite("relationship_partner");
                    break;
                default:
                    iconImage.ChangeSprite("heart_broken");
                    break;
            }
        }
        else
        {
            // Non-partner mapping: 3 and 4 share best friend, and -3 and -4 share arch enemy. A
            // level outside -4..4 hits default and keeps the previous sprite, although the colour
            // has already been changed.
            switch (level)
            {
                case 3:
                case 4:
                    iconImage.ChangeSprite("relationship_best_friend");
                    return;

                case 2:
                    iconImage.ChangeSprite("relationship_close_friend");
                    return;

                case 1:
                    iconImage.ChangeSprite("relationship_friend");
                    return;

                case 0:
                    iconImage.ChangeSprite("relationship_acquaintance");
                    return;

                case -1:
                    iconImage.ChangeSprite("relationship_enemy");
                    return;

                case -2:
                    iconImage.ChangeSprite("relationship_sworn_enemy");
                    return;
                    
                case -3:
                case -4:
                    iconImage.ChangeSprite("relationship_arch_enemy");
                    return;

                default:
                    return;
            }
        }
    }
}
