using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UnreadApplicationsElement : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;


    private void OnEnable()
	{
        GameWorld.GameState.letterInbox.onUnreadLettersChanged += OnUnreadLettersChanged;

        Refresh(true);
	}

    private void OnDisable()
    {
        GameWorld.GameState.letterInbox.onUnreadLettersChanged -= OnUnreadLettersChanged;
    }

    private void OnUnreadLettersChanged(int i)
    {
        Refresh();
    }

    private void Refresh(bool instant = false)
    {
        text.text = GameWorld.GameState.letterInbox.UnreadLetters + "";

        Vector3 targetScale = Vector3.one;
        if (GameWorld.GameState.letterInbox.UnreadLetters == 0)
        {
            targetScale = SceneToolbox.UIVec3Zero();
        }

        if (instant)
        {
            transform.localScale = targetScale;
        }
        else
        {
            if (GameWorld.GameState.letterInbox.UnreadLetters == 0)
            {
                transform.localScale = Vector3.one;
            }
            else
            {
                transform.localScale = SceneToolbox.UIVec3Zero();
            }

            LeanTween.scale(gameObject, targetScale, 0.3f).setEase(LeanTweenType.easeOutBack);
        }
    }
}
