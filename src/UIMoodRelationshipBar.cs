/*
 * Wraps an optional love meter for one character, passing setup, visibility, score updates and pip
 * lookups through to it. It also plays the pop animations for the character's problem pips. Both
 * animation methods end by raising onAnimateProblemPipComplete with this bar. They do so either
 * after the tween chain and its game-time delays finish, or at once when no pip is found, so a
 * listener can wait for each animation before starting the next.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class UIMoodRelationshipBar : MonoBehaviour
{
    /// <summary>
    /// Receives the bar itself, so one handler can serve several bars.
    /// </summary>
    public System.Action<UIMoodRelationshipBar> onAnimateProblemPipComplete = null;

    [SerializeField] private UILoveMeter loveMeter = null;

    private Character character;

    public void Init(Character character)
    {
        this.character = character;

        if(loveMeter != null)
        {
            loveMeter.Init(character);
        }
    }

    public void ShowLoveBar(bool show)
    {
        if(loveMeter != null)
        {
            SceneToolbox.SetActive(loveMeter.gameObject, show);
        }
    }

    public void UpdateLoveValue(float value)
    {
        if (loveMeter != null)
        {
            loveMeter.UpdateValue(character, value);
        }
    }

    public Vector3 GetLoveMeterIndicatorPosition()
    {
        if(loveMeter != null)
        {
            return loveMeter.GetIndicatorPosition();
        }

        // Without a meter, the bar's own position is returned as the indicator position.
        return this.transform.position;
    }

    //PROBLEMS ------------------------------------------------------------------------------------
    public Vector3 GetProblemPipPosition(int problemIndex)
    {
        return loveMeter.GetProblemPipPosition(problemIndex);
    }

    public void ShowProblemPips(bool show)
    {
        loveMeter.ShowProblemPips(show);
    }

    public GameObject GetProblemPip(CharacterProblem problem)
    {
        return loveMeter.GetProblemPip(problem);
    }

    /// <summary>
    /// Pulses the pip up to 1.5x and back over 0.2s each way, then shrinks it to zero over 0.4s
    /// with an ease-in-back overshoot. After waiting 0.35 game seconds it deactivates the pip and
    /// raises the callback.
    /// </summary>
    public void AnimateProblemPipRemoval(CharacterProblem problem)
    {
        GameObject problemPipObject = GetProblemPip(problem);
        if (problemPipObject != null)
        {
            MasterAudio.PlaySoundAndForget("rewards_heart_appear_positive");
            var scaleTween = LeanTween.scale(problemPipObject, new Vector3(1.5f, 1.5f, 1.0f), 0.2f);
            scaleTween.setLoopPingPong(1);
            scaleTween.setOnComplete(() =>
            {
                MasterAudio.PlaySoundAndForget("rewards_reward_bulge");
                scaleTween = LeanTween.scale(problemPipObject, new Vector3(0.0f, 0.0f, 0.0f), 0.4f);
                scaleTween.setEase(LeanTweenType.easeInBack);
                scaleTween.setOvershoot(1.5f);
                scaleTween.setOnComplete(() =>
                {
                    CoroutineUtils.AfterGameSecondsCoroutine(0.35f, () =>
                    {
                        SceneToolbox.SetActive(problemPipObject, false);
                        if(onAnimateProblemPipComplete != null)
                        {
                            onAnimateProblemPipComplete(this);
                        }
                    });
                });
            });
        }
        else if (onAnimateProblemPipComplete != null)
        {
            // A missing pip still raises the callback immediately, so a sequence waiting on it
            // keeps going.
            onAnimateProblemPipComplete(this);
        }
    }

    /// <summary>
    /// Pulses the pip to 1.25x and back, then swaps its look through UpdateProblemPip once it is
    /// back at normal size. It pulses again to 1.5x and back, and after 0.4 game seconds refreshes
    /// the meter from the character's current score, raising the callback 0.35 seconds after that.
    /// </summary>
    public void AnimateProblemPipChangeColour(CharacterProblem problem)
    {
        GameObject problemPipObject = GetProblemPip(problem);
        if (problemPipObject != null)
        {
            MasterAudio.PlaySoundAndForget("rewards_heart_appear_positive");
            var scaleTween = LeanTween.scale(problemPipObject, new Vector3(1.25f, 1.25f, 1.0f), 0.2f);
            scaleTween.setLoopPingPong(1);
            scaleTween.setOnComplete(() =>
            {
                MasterAudio.PlaySoundAndForget("rewards_reward_bulge");
                loveMeter.UpdateProblemPip(problemPipObject, problem);

                scaleTween = LeanTween.scale(problemPipObject, new Vector3(1.5f, 1.5f, 1.5f), 0.2f);
                scaleTween.setLoopPingPong(1);
                scaleTween.setOnComplete(() =>
                {
                    CoroutineUtils.AfterGameSecondsCoroutine(0.4f, () =>
                    {

                        // Reads loveScore at this moment, so the meter shows the score as it
                        // stands when this delay ends.
                        UpdateLoveValue(this.character.Relationships.loveScore);
                        CoroutineUtils.AfterGameSecondsCoroutine(0.35f, () =>
                        {
                            if (onAnimateProblemPipComplete != null)
                            {
                                onAnimateProblemPipComplete(this);
                            }
                        });
                    });
                });
            });
        }
        else if (onAnimateProblemPipComplete != null)
        {
            onAnimateProblemPipComplete(this);
        }
    }
}
