/*
 * Runs the full-screen transition between scenes. It fades a cover in, loads an intermediate
 * "Empty" scene so the old scene's assets can be freed, loads the target scene, holds for at least
 * 3.5 seconds, then fades out. There are two looks: a plain background with a random tip from the
 * "kitty_tips" table, or a camera-style client dossier with staggered windows and console lines.
 * For the dossier look, ShowCharacterScreen must run before LoadScene, because it sets the static
 * doCharacterScreen flag that LoadScene reads and then clears. In the dossier look, the timed
 * LoadingSequence coroutine and the LoadNextLevel coroutine run side by side and meet through
 * completedSequence before the screen transitions out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    public CanvasGroup backgroundCanvasGroup;
    public CanvasGroup foregroundCanvasGroup;
    
    /// <summary>
    /// Set by ShowCharacterScreen and read by LoadScene and StartLoad to pick the dossier look.
    /// LoadScene clears it after StartLoad, so each dossier request covers only one load.
    /// </summary>
    public static bool doCharacterScreen;
    public UICharacterVisuals uiCharacterVisualsPrefab;
    public Transform characterParent;
    /// <summary>
    /// Created from the prefab on the first ShowCharacterScreen and reused on later calls;
    /// uiPartnerVisuals works the same way.
    /// </summary>
    private UICharacterVisuals uiCharacterVisuals;
    public Transform partnerParent;
    private UICharacterVisuals uiPartnerVisuals;

    public CanvasGroup cameraLoadingScreen;
    public Transform clientDetails;
    public Transform cameraImage;

    public GameObject clientDetailsScreen;
    public TextMeshProUGUI clientName;
    public TextMeshProUGUI partnerName;
    public UIFriendsList friendsList;

    /// <summary>
    /// The group the current load fades in and out: the background group for the plain look, the
    /// camera group for the dossier.
    /// </summary>
    private CanvasGroup parentGroup;
    /// <summary>
    /// The camera image's local position and size, captured on the first dossier transition out
    /// before the image is enlarged. ShowCharacterScreen restores them on later runs.
    /// </summary>
    private Vector3 startScreenPosition;
    private Rect startScreenSize;

    private Color alertStartColor;

    /// <summary>
    /// Used by fixed index: LoadingSequence and SetComplete need at least three console lines and
    /// six icons.
    /// </summary>
    public LoadingScreenConsoleLine[] consoleLines;
    public Image[] sequenceIcons;
    public GameObject[] progressHearts;

    public LoadingScreenWindow mainWindow;
    public LoadingScreenWindow[] windows;

    public TextMeshProUGUI locationText;
    public RawImage locationImage;
    /// <summary>
    /// Static texture shown in the dossier's location window. TransitionOutComplete releases it
    /// with RenderTexture.ReleaseTemporary after each load.
    /// </summary>
    public static RenderTexture locationTexture;

    public GameObject noFriendsAlert;

    public TextMeshProUGUI relationshipLevelText;
    public UIImage relationshipLevelImage;

    public LoadingScreenAudioGraph audioGraph;

    /// <summary>
    /// Becomes true once startScreenPosition and startScreenSize hold captured values.
    /// </summary>
    private bool inited;

    public Material dayHeartsMaterial;
    public Material nightHeartsMaterial;

    public GameObject daySceneObject;
    public GameObject nightSceneObject;

    public KittyMessage kittyMessage;
    
    /// <summary>
    /// The looping camera sound started by ShowCharacterScreen. It is stopped when a new loop
    /// starts and faded out at the end of LoadingSequence.
    /// </summary>
    private PlaySoundResult loadingSFX;

    public UIProfilePicture clientProfilePic;
    public UIProfilePicture partnerProfilePic;

    /// <summary>
    /// False while the dossier sequence is still animating, and LoadNextLevel waits on it before
    /// finishing. The plain look sets it true at once, so nothing waits.
    /// </summary>
    private bool completedSequence = true;

    /// <summary>
    /// Shuffled tip keys unlocked for the player level stored in tipsLevel. tipsPlaylistIndex walks
    /// through them and wraps, so the whole list plays once before the same order starts again.
    /// </summary>
    private BetterList<string> tipsPlaylist = new BetterList<string>();
    private int tipsPlaylistIndex;
    private int tipsLevel;
    private SpreadsheetTableRow tipsRow = new SpreadsheetTableRow();

    /// <summary>
    /// Briefly activates the screen and the camera group and builds the audio graph while they are
    /// active. After two fixed updates the whole screen is deactivated again.
    /// </summary>
    public void Init()
    {
        SceneToolbox.SetActive(this.gameObject, true);
        
        SceneToolbox.SetActive(cameraLoadingScreen.gameObject, true);
        audioGraph.Init();

        CoroutineUtils.WaitForFixedUpdatesCoroutine(2, () =>
        {
            SceneToolbox.SetActive(this.gameObject, false);
        });
    }

    /// <summary>
    /// Entry point for a scene change. With doFadeIn false, the groups keep their current alpha and
    /// StartLoad skips the fade-in tween.
    /// </summary>
    public void LoadScene(string sceneName, bool doFadeIn = true)
    {
        SceneToolbox.SetActive(this.gameObject, true);

        if (doFadeIn)
        {
            backgroundCanvasGroup.alpha = 0;
            cameraLoadingScreen.alpha = 0;
        }

        // In the plain look nothing else animates, so completedSequence is true at once. In the
        // dossier look, the sequence started by ShowCharacterScreen must finish first.
        if(doCharacterScreen == false)
        {
            completedSequence = true;
            parentGroup = backgroundCanvasGroup;
            SceneToolbox.SetActive(backgroundCanvasGroup.gameObject, true);
            SceneToolbox.SetActive(cameraLoadingScreen.gameObject, false);
        }
        else
        {
            completedSequence = false;
            parentGroup = cameraLoadingScreen;
            SceneToolbox.SetActive(backgroundCanvasGroup.gameObject, false);
            SceneToolbox.SetActive(cameraLoadingScreen.gameObject, true);
        }
        MasterAudio.PlaySoundAndForget("gui_transition_hearts_out");

        StartLoad(sceneName, doFadeIn);

        // Cleared only after StartLoad, because StartLoad still reads the flag.
        doCharacterScreen = false;
    }

    /// <summary>
    /// Builds the dossier for a character and its partner, then starts the timed LoadingSequence.
    /// LoadScene is expected to follow and do the actual load with the dossier look.
    /// </summary>
    public void ShowCharacterScreen(Character character)
    {
        if (uiCharacterVisuals == null)
        {
            uiCharacterVisuals = Instantiate(uiCharacterVisualsPrefab, characterParent);
            uiCharacterVisuals.transform.localPosition = Vector3.zero;
            uiCharacterVisuals.transform.localScale = Vector3.one;
        }
        clientProfilePic.Populate(character.GetCharacterID());

        if (uiPartnerVisuals == null)
        {
            uiPartnerVisuals = Instantiate(uiCharacterVisualsPrefab, partnerParent);
            uiPartnerVisuals.transform.localPosition = Vector3.zero;
            uiPartnerVisuals.transform.localScale = Vector3.one;
        }
 
        mainWindow.ShowWindow(false);
        for(int i = 0; i < windows.Length; i++)
        {
            windows[i].ShowWindow(false);
        }

        // LoadingSequence fills in the location later; until then the placeholder shows with no
        // image.
        locationText.text = "UNKNOWN";
        locationImage.texture = null;
        SceneToolbox.SetActive(locationImage.gameObject, false);

        uiCharacterVisuals.character = character;
        uiCharacterVisuals.GenerateCharacter();
        clientName.text = character.GetDisplayName();

        uiPartnerVisuals.character = GameWorld.GameState.GetCharacterByID(character.Relationships.partnerID);
        uiPartnerVisuals.GenerateCharacter();
        partnerName.text = uiPartnerVisuals.character.GetDisplayName();
        partnerProfilePic.Populate(character.Relationships.partnerID);

        CharacterRelationship partnerRelationship = character.Relationships.PartnerRelationship;
        // The level is zero-based, so level 0 is shown as "1".
        relationshipLevelText.text = (partnerRelationship.level + 1).ToString();

        string levelImageStr = "relationship_partner";
        // Levels 0, 1 and 2 map to the partner, engaged and married icons. Any other level keeps
        // the partner icon.
        switch (partnerRelationship.level)
        {
            case 0:
                levelImageStr = "relationship_partner";
                break;
            case 1:
                levelImageStr = "relationship_engaged";
                break;
            case 2:
                levelImageStr = "relationship_married";
                break;
        }
        relationshipLevelImage.ChangeSprite(levelImageStr);

        friendsList.Populate(character, 1, 2);
        friendsList.scrollRect.verticalNormalizedPosition = 1f;

        // Passing false also resets the graph to a flat line; LoadingSequence turns updates back
        // on later.
        audioGraph.SetUpdating(false);

        BetterList<CharacterRelationship> relationships = character.Relationships.GetListOfRelationships();
        bool foundFriend = false;
        // The alert shows only when no Friend relationship has a level above zero.
        for (int i = 0; i < relationships.size; i++)
        {
            if (relationships[i].relationshipType == CharacterRelationshipType.Friend && relationships[i].level > 0)
            {
                foundFriend = true;
            }
        }
        SceneToolbox.SetActive(noFriendsAlert, !foundFriend);

        uiCharacterVisuals.GetComponent<CharacterAnimator>().LookAtPlayer();

        SceneToolbox.SetActive(this.gameObject, true);

        SceneToolbox.SetActive(backgroundCanvasGroup.gameObject, false);
        SceneToolbox.SetActive(cameraLoadingScreen.gameObject, true);

        // DoTransitionOut enlarges the camera image to fill the screen. Once that first run has
        // recorded the original layout, the image is put back here before the next run.
        if (inited)
        {
            cameraImage.localPosition = startScreenPosition;
            var rectTransform = cameraImage.GetComponent<RectTransform>();
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, startScreenSize.width);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, startScreenSize.height);
        }

        parentGroup = cameraLoadingScreen;
        SceneToolbox.SetActive(clientDetailsScreen, true);

        doCharacterScreen = true;
        
        // Both start transparent, then fade to opaque over 0.25 seconds after a 0.1 second delay.
        cameraLoadingScreen.alpha = 0.0f;
        parentGroup.alpha = 0.0f;
        TweenHelper.TweenAlpha(parentGroup, 0.0f, 1.0f, 0.25f).setDelay(0.1f);

        // Stops a loop left running by a previous call before starting a new one.
        if (loadingSFX != null)
        {
            loadingSFX.ActingVariation.Stop(false, false);
        }
        loadingSFX = MasterAudio.PlaySound("event_cctv_transition_loop");

        StartCoroutine(LoadingSequence());
    }

    /// <summary>
    /// Shows only the chosen parent group, prepares the plain look's scene and tip, then fades in.
    /// The scene name is passed along as the tween's completion parameter.
    /// </summary>
    private void StartLoad(string sceneName, bool doFadeIn)
    {
        SceneToolbox.SetActive(backgroundCanvasGroup.gameObject, false);
        SceneToolbox.SetActive(cameraLoadingScreen.gameObject, false);

        SceneToolbox.SetActive(parentGroup.gameObject, true);

        if (!doCharacterScreen)
        {
            int hour = GameWorld.GameTime.CurrentHour;
            bool nighttime = LocationHelper.IsNightTime();
            SceneToolbox.SetActive(daySceneObject, !nighttime);
            SceneToolbox.SetActive(nightSceneObject, nighttime);

            dayHeartsMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0f));
            nightHeartsMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0f));

            SpreadsheetTable tipsTable = SpreadsheetDatabase.Instance.GetTable("kitty_tips");
            // The playlist is rebuilt when it is empty or when the player's level has changed
            // since the last build.
            if (tipsPlaylist.Count == 0 || tipsLevel != GameWorld.GameState.player.GetLevel())
            {
                tipsPlaylist.Clear();
                for (int i = 0; i < tipsTable.arrayData.Length; i++)
                {
                    // Column 4 holds either a numeric unlock level or the word "affairRevealed";
                    // column 0 holds the key used for the row lookup below. For example, a row
                    // with level "3" is included once the player reaches level 3.
                    string levelStr = tipsTable.arrayData[i][4];
                    int level;
                    if(int.TryParse(levelStr, out level))
                    {
                        if (GameWorld.GameState.player.GetLevel() >= level)
                        {
                            tipsPlaylist.Add(tipsTable.arrayData[i][0]);
                        }
                    }
                    else if (ToolBox.StringCompare(levelStr, "affairRevealed"))
                    {
                        if (GameWorld.GameState.player.progression.hadFirstAffair == true)
                        {
                            tipsPlaylist.Add(tipsTable.arrayData[i][0]);
                        }
                    }
                }
                ToolBox.Shuffle(tipsPlaylist);

                tipsPlaylistIndex = 0;
                tipsLevel = GameWorld.GameState.player.GetLevel();
            }

            // Takes the current tip and advances, wrapping after the last one; with three tips the
            // index runs 0, 1, 2, 0.
            string tipKey = tipsPlaylist[tipsPlaylistIndex++];
            if (tipsPlaylistIndex >= tipsPlaylist.Count)
            {
                tipsPlaylistIndex = 0;
            }

            if (tipsTable.TryGetRowByKey(tipKey, ref tipsRow))
            {
                string face = tipsRow.GetValueFromColumn("Face");
                string text = tipsRow.GetValueFromColumn("Text");
                text = KittyUIHelper.ReplaceClickTapStrings(text);
                kittyMessage.ShowSpeechAndTitle(text, string.Empty, face);
            }
        }

        // TransitionInComplete runs after the 0.25 second fade, or at once when there is no fade.
        if (doFadeIn)
        {
            parentGroup.alpha = 0.0f;

            var tween = TweenHelper.TweenAlpha(parentGroup, 0.0f, 1.0f, 0.25f);
            tween.setOnComplete(TransitionInComplete);
            tween.setOnCompleteParam(sceneName);
        }
        else
        {
            TransitionInComplete(sceneName);
        }
    }

    /// <summary>
    /// Takes an object because the tween passes its completion parameter that way. It shows the
    /// foreground, fades the heart tint alpha from 0 to 0.5 over 0.2 seconds, and then starts the
    /// load.
    /// </summary>
    private void TransitionInComplete(object sceneNameObj)
    {
        string sceneName = (string)sceneNameObj;

        SceneToolbox.SetActive(foregroundCanvasGroup.gameObject, true);

        dayHeartsMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0f));
        nightHeartsMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0f));
        LeanTween.value(this.gameObject, 0f, 0.5f, 0.2f).setOnUpdate((float f) =>
        {
            dayHeartsMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, f));
            nightHeartsMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, f));
        }).setOnComplete(() =>
        {
            StartCoroutine(LoadNextLevel(sceneName));
        });

    }

    /// <summary>
    /// Scripted dossier timeline. The first console line appears after 0.5 + 0.3 + 0.2 seconds plus
    /// 0.1 per window. The remaining steps add 1.0, 0.75 and 1.5 seconds before completedSequence
    /// turns true.
    /// </summary>
    private IEnumerator LoadingSequence()
    {
        completedSequence = false;

        // Stops heart loops left from the previous run, because AnimateHeart keeps rescheduling
        // itself.
        for(int i = 0; i< progressHearts.Length; i++)
        {
            LeanTween.cancel(progressHearts[i]);
        }

        for(int i = 0; i < sequenceIcons.Length; i++)
        {
            sequenceIcons[i].color = new Color(0.65f, 0.65f, 0.65f, 1f);
        }
        // All three lines start hidden in their spinner state and are revealed one by one below.
        consoleLines[0].Populate("locating client...", "FOUND");
        SceneToolbox.SetActive(consoleLines[0].gameObject, false);
        consoleLines[1].Populate("client earpiece initialising...", "ONLINE");
        SceneToolbox.SetActive(consoleLines[1].gameObject, false);
        consoleLines[2].Populate("remote camera initialising...", "ONLINE");
        SceneToolbox.SetActive(consoleLines[2].gameObject, false);

        yield return new WaitForSeconds(0.5f);
        
        mainWindow.ShowWindow(true);

        yield return new WaitForSeconds(0.3f);

        for (int i = 0; i < windows.Length; i++)
        {
            windows[i].ShowWindow(true);
            friendsList.scrollRect.verticalNormalizedPosition = 1f;
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.2f);

        for(int i = 0; i < progressHearts.Length; i++)
        {
            // Staggers the hearts: heart i starts 0.4 * i seconds later, so the third heart begins
            // at 0.8 seconds.
            AnimateHeart(progressHearts[i], i * 0.4f);
        }

        SceneToolbox.SetActive(consoleLines[0].gameObject, true);
        yield return new WaitForSeconds(1.0f);
        consoleLines[0].SetComplete(true);
        sequenceIcons[0].color = Color.white;
        sequenceIcons[1].color = Color.white;
        SceneToolbox.SetActive(consoleLines[1].gameObject, true);

        Building building = LocationHelper.GetLocationOfCharacter(GameWorld.GameState.client);
        if (building != null)
        {
            string locationStr = LocationHelper.GetLocationNameFromKey(building.townKey);
            locationText.text = locationStr;
        }
        else
        {
            Debug.Log("unable to get location for character: " + GameWorld.GameState.client.GetDisplayName());
        }
        // Read once into a local so the null check and the sizing use the same texture.
        Texture locationTex = locationTexture;
        locationImage.texture = locationTex;
        if (locationTex != null)
        {
           
            SceneToolbox.SetActive(locationImage.gameObject, true);
            // Rect is a struct, so editing parentRect changes only this copy, not the parent.
            // Portrait or square textures keep the parent's width and get a matching height: a
            // 256x512 texture in a 200-wide parent becomes 200x400. Landscape textures keep the
            // parent's height and widen instead.
            Rect parentRect = locationImage.transform.parent.GetComponent<RectTransform>().rect;
            if (locationTex.width <= locationTex.height)
            {
                float aspect = (float)locationTex.height / (float)locationTex.width;
                parentRect.height = parentRect.width * aspect;
            }
            else
            {
                float aspect = (float)locationTex.width / (float)locationTex.height;
                parentRect.width = parentRect.height * aspect;
            }
            var rectTransform = locationImage.GetComponent<RectTransform>();
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, parentRect.width);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, parentRect.height);
        }

        yield return new WaitForSeconds(0.75f);
        audioGraph.SetUpdating(true);
        consoleLines[1].SetComplete(true);
        sequenceIcons[2].color = Color.white;
        sequenceIcons[3].color = Color.white;
        SceneToolbox.SetActive(consoleLines[2].gameObject, true);
        yield return new WaitForSeconds(1.5f);
        loadingSFX.ActingVariation.FadeOutNow();
        MasterAudio.PlaySound("event_cctv_transition_end");
        // From here LoadNextLevel can end its wait and call SetComplete.
        completedSequence = true;
        yield return 0;
    }

    /// <summary>
    /// Shrinks the heart's width to zero and back over 0.6 seconds (two ping-pong legs of 0.3). It
    /// then calls itself with a 0.8 second delay, looping until LeanTween.cancel is called on the
    /// heart.
    /// </summary>
    private void AnimateHeart(GameObject heart, float delay)
    {
        heart.transform.localScale = new Vector3(1f, 1f, 1f);
        LeanTween.scaleX(heart, 0f, 0.3f).setLoopType(LeanTweenType.pingPong).setLoopCount(2).setDelay(delay).setOnComplete(()=>
        {
            AnimateHeart(heart, 0.8f);
        });
    }

    /// <summary>
    /// Final console step, called by LoadNextLevel only after LoadingSequence has finished. It
    /// completes the third line and lights icons 4 and 5.
    /// </summary>
    private void SetComplete()
    {
        consoleLines[2].SetComplete(true);
        sequenceIcons[4].color = Color.white;
        sequenceIcons[5].color = Color.white;
    }

    /// <summary>
    /// Loads the "Empty" scene first, then unloads unused assets and runs a garbage collection.
    /// Only after that does it load the target scene, so the old scene's assets can be freed before
    /// the new ones arrive.
    /// </summary>
    private IEnumerator LoadNextLevel(string sceneName)
    {
        yield return new WaitForSeconds(0.5f);

        // Real time is used, so the minimum display time does not depend on Time.timeScale.
        float startTime = Time.realtimeSinceStartup;

        bool turnOffSpriteMaker = false;
        // If the sprite maker is off, it is switched on for the Empty-scene load and switched off
        // again afterwards.
        if (!Top.Instance.spriteMaker.gameObject.activeSelf)
        {
            SceneToolbox.SetActive(Top.Instance.spriteMaker.gameObject, true);
            turnOffSpriteMaker = true;
        }

        AsyncOperation async = SceneManager.LoadSceneAsync("Empty", LoadSceneMode.Single);
        yield return async;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        if (turnOffSpriteMaker)
        {
            SceneToolbox.SetActive(Top.Instance.spriteMaker.gameObject, false);
        }

        async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
        yield return async;

        Top.Instance.fader.SetAlpha(0f);
        Top.Instance.NewSceneLoaded();
        // Polls every 0.2 seconds until the new scene root reports that it is loaded.
        while (!Top.Instance.sceneRoot.IsLoaded())
        {
            yield return new WaitForSeconds(0.2f);
        }
        // Only the dossier look has a sequence to wait for.
        if (cameraLoadingScreen.gameObject.activeSelf)
        {
            while (completedSequence == false)
            {
                yield return 0;
            }

            SetComplete();

            yield return new WaitForSeconds(0.2f);
        }

        float stopTime = Time.realtimeSinceStartup;
        float timeTakenToLoad = stopTime - startTime;

        // Keeps the screen up for at least 3.5 seconds counted from startTime; if loading took 1.2
        // seconds, it waits another 2.3.
        if(timeTakenToLoad < 3.5f)
        {
            yield return new WaitForSeconds(3.5f - timeTakenToLoad);
        }

        while (!Top.Instance.sceneRoot.IsLoaded())
        {
            yield return 0;
        }

        DoTransitionOut();
    }

    /// <summary>
    /// Dossier look: grows the camera image to 10 units beyond the camera group's size on each axis
    /// and moves it to the local origin over 0.5 seconds. It then hides the client details and
    /// fades out over 0.5 seconds. Plain look: fades out over the default 0.2 seconds.
    /// </summary>
    private void DoTransitionOut()
    {
        if (cameraLoadingScreen.gameObject.activeSelf)
        {
            RectTransform cameraRect = cameraImage.GetComponent<RectTransform>();
            RectTransform maxRect = cameraLoadingScreen.GetComponent<RectTransform>();

            // Records the unenlarged layout only once, so ShowCharacterScreen can restore it on
            // later runs.
            if (!inited)
            {
                startScreenPosition = cameraImage.localPosition;
                startScreenSize = cameraRect.rect;

                inited = true;
            }
            
            LeanTween.value(cameraImage.gameObject, cameraRect.rect.width, maxRect.rect.width + 10f, 0.5f).setOnUpdate((float f) =>
            {
                cameraRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, f);
            });

            // Only the height tween carries the completion callback; both tweens run 0.5 seconds,
            // so they end together.
            LeanTween.value(cameraImage.gameObject, cameraRect.rect.height, maxRect.rect.height + 10f, 0.5f).setOnUpdate((float f) =>
            {
                cameraRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, f);
            }).setOnComplete(()=>
            {
                SceneToolbox.SetActive(clientDetailsScreen, false);
                TransitionScreenOut(0.5f);
            });

            LeanTween.moveLocal(cameraImage.gameObject, new Vector3(0f, 0f, 0f), 0.5f);
        }
        else
        {
            TransitionScreenOut();
        }
        
        
    }

    /// <summary>
    /// The heart tint fades from 0.5 to 0 in half the screen fade time, for example 0.25 seconds
    /// for a 0.5 second fade.
    /// </summary>
    private void TransitionScreenOut(float time = 0.2f)
    {
        var tween = TweenHelper.TweenAlpha(parentGroup, 1.0f, 0f, time);
        tween.setOnComplete(TransitionOutComplete);
        LeanTween.value(this.gameObject, 0.5f, 0f, tween.time / 2f).setOnUpdate((float f) =>
        {
            dayHeartsMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, f));
            nightHeartsMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, f));
        });
    }

    /// <summary>
    /// Hands over to the new scene and hides the screen. It then restores the heart tint to 0.5,
    /// since the fade left it at 0.
    /// </summary>
    private void TransitionOutComplete()
    {
        Top.Instance.NewSceneStart();
        SceneToolbox.SetActive(this.gameObject, false);

        dayHeartsMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
        nightHeartsMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));

        // Set to null after release, so the next load does not release it a second time.
        if (locationTexture != null)
        {
            RenderTexture.ReleaseTemporary(locationTexture);
            locationTexture = null;
        }
    }
}
