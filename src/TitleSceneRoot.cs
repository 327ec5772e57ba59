/*
 * Runs the title scene: a landing prompt, then an animated intro with rays, hearts, kitty and
 * logo, while the local save and, where supported, the cloud save are loaded through a
 * TitleSceneSaveManager. Menu buttons appear only after the intro and any cloud load finish;
 * StartGame then continues the save, opens the save picker, or starts a new game.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class TitleSceneRoot : SceneRoot
{
    public Image mainRaysImage;
    public Image[] individualRayImages;
    public Image[] heartImages;
    public Image kitty;
    public Image logo;
    public GameObject[] buttons;
    public TextMeshProUGUI cloudSavesText;

    public GameObject titleContent;
    public GameObject landingContent;

    public TextMeshProUGUI tapText;

    public TextMeshProUGUI startGameText;

    public UITitleSceneSavePicker savePicker;

    private TitleSceneSaveManager saveManager = new TitleSceneSaveManager();

    /// <summary>
    /// Only the landing content shows at first; StartTitleScene swaps to the title content.
    /// </summary>
    public void Awake()
    {
        Top.Instance.kittyPauseButton.Hide();

        SceneToolbox.SetActive(titleContent, false);
        SceneToolbox.SetActive(landingContent, true);

        // The prompt pulses between normal and 1.1 scale every half second, looping.
        LeanTween.scale(tapText.gameObject, new Vector3(1.1f, 1.1f, 1f), 0.5f).setLoopPingPong();

        if (Application.isMobilePlatform)
        {
            tapText.text = GameText.Hardcoded("Tap to continue");
        }
        else
        {
            tapText.text = GameText.Hardcoded("Click to continue");
        }
    }

    public void Start()
    {
        Top.Instance.kittyPauseButton.Hide();
    }

    public override bool IsLoaded()
    {
        return true;
    }

    public override void SceneBegin()
    {
        base.SceneBegin();

        // Registered here, before StartTitleScene starts a cloud load, so the cloud result can
        // reveal the buttons.
        saveManager.onCloudSaveLoaded = OnCloudSaveLoaded;
    }
	
    public void StartTitleScene()
    {
        SceneToolbox.SetActive(titleContent, true);
        SceneToolbox.SetActive(landingContent, false);

        SetupRays();
        SetupHearts();

        SceneToolbox.SetActive(Top.Instance.kittyPauseButton.coinsObject.gameObject, false);
        SceneToolbox.SetActive(cloudSavesText.gameObject, false);

        kitty.transform.localScale = SceneToolbox.UIVec3Zero();
        logo.transform.localScale = SceneToolbox.UIVec3Zero();
        // The local save is read before the intro starts, so it is known when the buttons appear
        // and their label is set.
        saveManager.LoadSaveFile("GameA");

        // Buttons stay hidden until the intro or the cloud load calls ShowButtons.
        SetButtonsActive(false);
        StartCoroutine(IntroSequence());

        MasterAudio.PlaySound("title_music", 1f, null, 0f, null, false, false);
    }

    private IEnumerator IntroSequence()
    {
        // Kitty grows in after 0.25 s, the logo 0.3 s later; both use an overshooting ease.
        yield return new WaitForSeconds(0.25f);
        LeanTween.scale(kitty.rectTransform, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.3f);
        LeanTween.scale(logo.rectTransform, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);

        yield return new WaitForSeconds(0.5f);

        if (CloudSaves.Supported())
        {
            SceneToolbox.SetActive(cloudSavesText.gameObject, true);

            yield return new WaitForFixedUpdate();
            // Polls every 0.1 s until sign-in finishes, since the cloud load depends on it.
            while (SocialManager.Authenticating)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // Buttons are not shown here; they appear when the manager invokes OnCloudSaveLoaded.
            saveManager.LoadCloudSaveFile("GameA");
        }
        else
        {
            ShowButtons();
        }
    }

    public override void PreSceneChange()
    {
        base.PreSceneChange();

        // Restores the coin display hidden by the title screen and hides the pause button before
        // leaving.
        SceneToolbox.SetActive(Top.Instance.kittyPauseButton.coinsObject.gameObject, true);
        SceneToolbox.SetActive(Top.Instance.kittyPauseButton.gameObject, false);
    }

    public void StartGame()
    {
        bool gotoGameScene = true;

        // When a separate cloud save is held alongside the local one, the player picks between
        // them and the game does not start yet.
        if (saveManager.CloudSaveNeedsResolution())
        {
            savePicker.Populate(saveManager);
            gotoGameScene = false;
        }

        if (gotoGameScene)
        { 
            SetButtonsActive(false);

            MasterAudio.FadeOutAllOfSound("title_music", 2f);
            Top.Instance.innerFlow = -1;

            // An existing save is continued; otherwise a new game starts in the Kittyville scene.
            if (saveManager.mainSaveData != null)
            {
                Top.Instance.LoadSaveData(saveManager.mainSaveData, true);
            }
            else
            {
                Top.Instance.ChangeScene("Kittyville", true);
            }
        }
    }

    public void ShowCredits()
    {
        Top.Instance.ChangeScene("Credits", true);
    }

    private void ShowButtons()
    {
        SceneToolbox.SetActive(cloudSavesText.gameObject, false);
        SetButtonsActive(true);
        Top.Instance.kittyPauseButton.Show();

        // The label follows whichever save ended up as the main one after the cloud comparison.
        if (saveManager.mainSaveData != null)
        {
            startGameText.text = GameText.Hardcoded("Continue Game");
        }
        else
        { 
            startGameText.text = GameText.Hardcoded("Start Game");
        }
    }

    private void OnCloudSaveLoaded()
    {
        ShowButtons();
    }

    private void SetupRays()
    {
        mainRaysImage.color = new Color(mainRaysImage.color.r, mainRaysImage.color.g, mainRaysImage.color.b, 1f);
        LTDescr descr = LeanTween.alpha(mainRaysImage.rectTransform, 0.25f, 2f);
        descr.setLoopPingPong();

        SetupIndividualRayAlphaTweens();
    }


    private void SetupIndividualRayAlphaTweens()
    {
        for (int i = 0; i < individualRayImages.Length; i++)
        {
            // Even-indexed rays fade in from 0 and odd ones fade out from 1, each over 1 to 2
            // random seconds, so neighbouring rays alternate.
            float a = 1f;
            float desiredAlpha = 0f;

            if (((i % 2 == 0)))
            {
                a = 0f;
                desiredAlpha = 1f;
            }
            individualRayImages[i].color = new Color(individualRayImages[i].color.r, individualRayImages[i].color.g, individualRayImages[i].color.b, a);
            LTDescr descr = LeanTween.alpha(individualRayImages[i].rectTransform, desiredAlpha, 1f + Random.Range(0f, 1f));
            descr.setLoopPingPong();
        }
    }

    private void SetupHearts()
    {
        for (int i = 0; i < heartImages.Length; i++)
        {
            heartImages[i].rectTransform.localScale = new Vector3(0.75f, 0.75f, 1f);
            // Each heart loops from 0.75 to full scale, with later hearts slower: heart 0 takes
            // 1.2 s, heart 1 takes 2.2 s.
            LTDescr descr = LeanTween.scale(heartImages[i].gameObject, Vector3.one, 1f + (i + 0.2f));
            descr.setLoopPingPong();
        }
    }

    private void SetButtonsActive(bool active)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            SceneToolbox.SetActive(buttons[i].gameObject, active);
        }
    }
}
