/*
 * Shows the finished character on an animated name badge as the last creation step. Populate makes
 * sure a character exists, creates the badge once, sets the character as the game-state player's
 * avatar and fills the badge. ScreenAnimation then pops the badge in, and only afterwards turns
 * the next button back on.
 */
using UnityEngine;
using System.Collections;

public class CreateScreenIDCard : MonoBehaviour {

    public CreateCharacterFlow createFlow;

    public NameBadge nameBadgePrefab;

    public GameObject nameBadgeParent;

    NameBadge namebadge;

    public void Populate()
    {
        if (createFlow.playerCharacter == null)
        {
            createFlow.playerCharacter = Character.Create();
            createFlow.playerCharacter.NewRandomCharacter(false);
        }

        // The badge is created on the first visit and reused on later ones.
        if (namebadge == null)
        {
            GameObject namebadgeGO = GameObject.Instantiate(nameBadgePrefab.gameObject) as GameObject;
            namebadge = namebadgeGO.GetComponent<NameBadge>();
            SceneToolbox.SetParent(namebadge.gameObject, nameBadgeParent, false);
            namebadgeGO.transform.localPosition = Vector3.zero;
        }

        // Next stays hidden until ScreenAnimation finishes, about 1.55 s later (0.75 + 0.3 + 0.5).
        SceneToolbox.SetActive(createFlow.nextButton.gameObject, false);
        SceneToolbox.SetActive(namebadge.gameObject, false);

        GameWorld.GameState.player.avatar = createFlow.playerCharacter;

        namebadge.Populate(GameWorld.GameState.player);

        StartCoroutine(ScreenAnimation());
    }

    IEnumerator ScreenAnimation ()
	{
        yield return new WaitForSeconds(0.75f);

        SceneToolbox.SetActive(namebadge.gameObject, true);
        namebadge.transform.localScale = SceneToolbox.UIVec3Zero();
        // Scales the badge from zero to full size over 0.3 s; easeOutBack overshoots slightly
        // before settling.
        LTDescr bounceInTween = LeanTween.scale(namebadge.gameObject, Vector3.one, 0.3f);
        bounceInTween.setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.3f);

        yield return new WaitForSeconds(0.5f);

        SceneToolbox.SetActive(createFlow.nextButton.gameObject, true);
    }
}
