/*
 * Shows a marker over a building with the number of characters there: up to five pips, or four
 * pips and a plus sign above five. It also pulses an alert when a planned or player event is ready
 * at that building. Populate places and shows the marker, then UpdateUI rebuilds it from game
 * state. UpdateUI gathers the characters, adds kitty for her own planned events here, drops anyone
 * still travelling, lays out the pips, and picks eventLevel for SetupAlert and PlayAlertSFX.
 * Planned events due later in the current hour start UpdateUIAtTime, which reruns UpdateUI once
 * that time is reached.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

public class UILocationIndicator : MonoBehaviour
{
    /// <summary>
    /// Shared by every indicator. UpdateUI looks it up on first use, and it runs the delayed
    /// refresh coroutine for indicators that are inactive.
    /// </summary>
    public static KittyvilleBuilder builder;
    [System.NonSerialized] 
    public Building building;
    private KittyvilleBuilding kittyvilleBuilding;
    [System.NonSerialized]
    public int eventLevel;
    
    private const float tweenFadeTime = 0.3f;
    public RectTransform indicatorRT, bubbleRT, eventIconRT, majorEventIconRT, minorEventIconRT;
    public Image minorEventImage;
    public Image minorEventPressedImage;
    public TextMeshProUGUI peopleCountText;
    public Image indicatorImage;
    public Image[] pipImageArray;
    public Image pipPlusImage;
    public Vector2[] oddNumberPositions;
    public Vector2[] evenNumberPositions;
    public Color startingColor;
    public Color minorEventColor, majorEventColor;
    public SpriteCollection uiSpriteCollection;

    private bool showMajorAlert, showMinorAlert;
    private Coroutine builderRefresh;
    /// <summary>
    /// Number of characters found travelling at the previous UpdateUI. If the current number is
    /// lower, someone has arrived: for example 3 last time and 2 now triggers the bounce and enter
    /// sound.
    /// </summary>
    private int numberOfCharactersTravellingOnMap;

    public void Populate(Building building, Vector3 spawnPosition) 
    {
        SceneToolbox.SetActive(gameObject, true);
        transform.position = spawnPosition;
        this.building = building;
        // Cancels refreshes scheduled for the previous building, so that only the new building's
        // planned events can schedule a refresh.
        StopAllCoroutines();
        StopBuilderRefresh();
        UpdateUI(building);
    }

    public void PopInIndicator() 
    {
        indicatorRT.localScale = Vector3.zero;
        // Grows from zero to full size over 0.4 s, with an elastic overshoot.
        LeanTween.scale(indicatorRT.gameObject, new Vector3(1f, 1f, 1f), 0.4f).setEase(LeanTweenType.easeOutElastic);
    }

    public void OpenBuildingEvents() 
    {
        // Set before the scene flow starts so the flow can read which building was chosen. Kitty
        // Towers uses its own flow with no camera pan.
        GameWorld.GameState.currentBuilding = building;
        var sceneRoot = Top.Instance.sceneRoot as KittyvilleSceneRoot;
        
        if(building.townKey == LocationHelper.kittyTowers) 
        {
            sceneRoot.Flow(KittyvilleSceneFlow.SetupForKittyTowers);    
        }
        else 
        {
            // kittyvilleBuilding is the value UpdateUI last found for this building.
            sceneRoot.kittyvilleController.PanCameraToLocation(kittyvilleBuilding, false);
            sceneRoot.Flow(KittyvilleSceneFlow.HelpCharacter);    
        }
    }

    private void UpdateUI(Building building) 
    {
        showMajorAlert = false;
        showMinorAlert = false;
        
        // SetupAlert leaves looping ping-pong tweens running, so every tween is cancelled and each
        // scale and colour is restored before rebuilding. UpdateColors passes the reset colour on
        // to the pips and text.
        HideAllUI();
        eventLevel = 0;
        LeanTween.cancel(indicatorRT.gameObject);
        LeanTween.cancel(indicatorImage.gameObject);
        LeanTween.cancel(bubbleRT.gameObject);
        LeanTween.cancel(eventIconRT.gameObject);
        indicatorRT.localScale = SceneToolbox.UIVec3One();
        bubbleRT.localScale = SceneToolbox.UIVec3One();
        eventIconRT.localScale = SceneToolbox.UIVec3One();
        indicatorImage.color = startingColor;
        UpdateColors(indicatorImage.color);

        var charactersAtLocation = LocationHelper.GetCharactersAtLocation(building, true);
        CheckIfKittyAtLocation(charactersAtLocation);

        int charTrafficCount = 0;
        var traffic = (Top.Instance.sceneRoot as KittyvilleSceneRoot).kittyvilleController.traffic;
        if(traffic.areCarsMoving) 
        {
            // Walks backwards because RemoveAt shifts later elements down; a forward loop would
            // skip the element after each removal.
            for(int i = charactersAtLocation.size-1; i >= 0; i--)
            {
                
                if (traffic.IsCharacterTravelling(charactersAtLocation[i])) 
                {
                   charTrafficCount++;
                   charactersAtLocation.RemoveAt(i);
                }
            }
        }

        var count = charactersAtLocation.size;
        
        if(builder == null) 
        {
            builder = FindObjectOfType<KittyvilleBuilder>();
        }
        
        kittyvilleBuilding = builder.FindKittyvilleBuildingForBuilding(building);

        // A positive tweenId means a building pulse started by SetupAlert is still running. It is
        // stopped, the scale is restored, and -999 marks that no pulse is active.
        if(kittyvilleBuilding != null && kittyvilleBuilding.tweenId > 0) 
        {
            LeanTween.cancel(kittyvilleBuilding.gameObject, kittyvilleBuilding.tweenId, false);
            kittyvilleBuilding.transform.localScale = Vector3.one;
            kittyvilleBuilding.tweenId = -999;
        }

        if(count > 0) 
        {
            // Runs only when characters are present and fewer are travelling than last time. The
            // marker bounces to 1.2 and back twice, and the building bounces to 1.1 with a 0.05 s
            // delay and plays the enter sound.
            if(charTrafficCount < numberOfCharactersTravellingOnMap) 
            {
                var uiObj = indicatorRT.parent.gameObject;
                LeanTween.cancel(uiObj);
                uiObj.transform.localScale = new Vector3(1f,1f,1f);
                LTDescr descr = LeanTween.scale(uiObj, new Vector3(1.2f,1.2f,1f), 0.15f);
                descr.setLoopPingPong();
                descr.setRepeat(2);

                if(kittyvilleBuilding != null) 
                {
                    LeanTween.cancel(kittyvilleBuilding.gameObject);
                    kittyvilleBuilding.transform.localScale = Vector3.one;

                    var bldgDescr = LeanTween.scale(kittyvilleBuilding.gameObject, new Vector3(1.1f,1.1f,1f), 0.15f);
                    bldgDescr.setLoopPingPong();
                    bldgDescr.setRepeat(2);
                    bldgDescr.setDelay(0.05f);
                    MasterAudio.PlaySoundAndForget("ui_character_enter_building");
                }
            }

            SceneToolbox.SetActive(indicatorRT.gameObject, true);
            peopleCountText.text = count.ToString();

            // Odd counts and counts of five or more use oddNumberPositions: 3 or 6 take the odd
            // layout, 4 the even one. Both arrays and pipImageArray need at least five entries,
            // because the loop reads index 4.
            Vector2[] posArr = (count >= 5 || count % 2 != 0) ? oddNumberPositions : evenNumberPositions;

            for(int i = 0; i < 5; i++) 
            {
                if(i < count) 
                {
                    SceneToolbox.SetActive(pipImageArray[i].gameObject, true);
                    pipImageArray[i].transform.localPosition = posArr[i];
                }
                else 
                {
                    SceneToolbox.SetActive(pipImageArray[i].gameObject, false);
                }
            }

            // Above five, pip 0 is hidden and the plus is shown. For example, 7 shows pips 1 to 4,
            // the plus, and the text "7".
            if(count > 5) 
            {
                SceneToolbox.SetActive(pipImageArray[0].gameObject, false);
                SceneToolbox.SetActive(pipPlusImage.gameObject, true);
            }
            else 
            {
                SceneToolbox.SetActive(pipPlusImage.gameObject, false);    
            }
        } 
        else 
        {
            // An empty building hides the marker. Kitty Towers still goes on to check events, and
            // SetupAlert shows the marker again if an alert is needed.
            SceneToolbox.SetActive(gameObject, false);
        }

        if(count > 0 || ToolBox.StringCompare(building.townKey, LocationHelper.kittyTowers)) 
        {
            PlannedEvent plannedEvent;
            
            // Sets showMajorAlert as a side effect and may schedule a refresh. Any major alert
            // takes priority over a minor one below.
            CheckIfLocationHasPlannedEvents(building, charactersAtLocation, out plannedEvent);

            eventLevel = 0;
            PlayerEvent playerEvent;
            showMinorAlert = CheckIfLocationHasPlayerEvents(building, charactersAtLocation, out playerEvent);

            if(showMajorAlert) 
            {
                eventLevel = 2;
            }
            else if(showMinorAlert) 
            {
                eventLevel = 1;
                UpdateMinorEventImages(building);
            }

            if(showMinorAlert || showMajorAlert) 
            {
                SetupAlert(eventLevel);
                PlayAlertSFX(eventLevel == 2, plannedEvent, playerEvent);
            }
        }

        // Saved only after every check, so the next UpdateUI can compare against it.
        numberOfCharactersTravellingOnMap = charTrafficCount;
    }

    /// <summary>
    /// Returns the first listed player event whose client is present, if the other character is
    /// also present or the event is an NPCLocationChat. A SalesmanVisit whose client is absent also
    /// counts.
    /// </summary>
    private bool CheckIfLocationHasPlayerEvents(Building building, BetterList<Character> charactersAtLocation, out PlayerEvent pe) 
    {
        pe = null;

        BetterList<PlayerEvent> playerEventList = LocationHelper.PlayerEventsForCharacterAtLocation(null, building.townKey);
        for(int i = 0; i < playerEventList.size; i++)
        {
            var playerEvent = playerEventList[i];

            var clientCharacter = ToolBox.Find(charactersAtLocation, (Character c) => c.GetCharacterID() == playerEvent.clientCharacterID);

            if(clientCharacter != null) 
            {
                var otherCharacter = ToolBox.Find(charactersAtLocation, (Character c) => c.GetCharacterID() == playerEvent.otherCharacterID);
                if(otherCharacter != null || playerEvent.eventType == PlayerEventType.NPCLocationChat) 
                {
                    pe = playerEvent;
                    return true;
                }
            }
            else if(playerEvent.eventType == PlayerEventType.SalesmanVisit) 
            {
                pe = playerEvent;
                return true;
            }  
        }
        return false;
    }

    private void CheckIfKittyAtLocation(BetterList<Character> charactersAtLocations) 
    { 
        // Reads the building field, which Populate sets before UpdateUI runs. The break keeps
        // kitty from being added twice when several of her events are here.
        for (int i = 0; i < GameWorld.GameState.plannedEvents.size; i++)
        {
            var plannedEvent = GameWorld.GameState.plannedEvents[i];

            if (ToolBox.StringCompare(plannedEvent.locationKey, building.townKey)
                && plannedEvent.clientCharacterID == GameWorld.GameState.kitty.GetCharacterID())
            {
                charactersAtLocations.Add(GameWorld.GameState.kitty);
                break;
            }
        }  
    }
    
    
    private void CheckIfLocationHasPlannedEvents(Building building, BetterList<Character> charactersAtLocation, out PlannedEvent pe) 
    {
        pe = null;
        // Only events on the current date and in the current hour count. At 10:20, an event at
        // 10:10 is checked now, one at 10:45 schedules a refresh, and one at 11:05 is ignored
        // until a later UpdateUI. The loop keeps scanning after scheduling, so several refreshes
        // can start.
        for(int i = 0; i < GameWorld.GameState.plannedEvents.size; i++)
        {
            var plannedEvent = GameWorld.GameState.plannedEvents[i];

            if(ToolBox.StringCompare(plannedEvent.locationKey, building.townKey)) 
            {
                //**  if the event happens in a future hour don't show yet
                if (plannedEvent.specificDate.Date == GameWorld.GameTime.CurrentDateTime.Date && plannedEvent.specificDate.Hour == GameWorld.GameTime.CurrentHour)
                {
                    if (GameWorld.GameTime.CurrentDateTime.Minute >= plannedEvent.specificDate.Minute)
                    {

                        var clientCharacter = ToolBox.Find(charactersAtLocation, (Character c) => c.GetCharacterID() == plannedEvent.clientCharacterID);
                        if (clientCharacter != null)
                        {
                            var otherCharacter = ToolBox.Find(charactersAtLocation, (Character c) => c.GetCharacterID() == plannedEvent.otherCharacterID);
                            if (otherCharacter != null || plannedEvent.isValidSingleCharacterEvent)
                            {
                                showMajorAlert = true;
                                pe = plannedEvent;
                                break;
                            }
                        }

                        // These types raise a major alert even when their client is not among the
                        // characters present. An office appointment does so only when kitty is the
                        // client.
                        if (plannedEvent.eventType == PlannedEventType.SalesmanVisit ||
                            plannedEvent.eventType == PlannedEventType.TownInspection ||
                            (plannedEvent.eventType == PlannedEventType.OfficeAppointment && plannedEvent.clientCharacterID == GameWorld.GameState.kitty.GetCharacterID()))
                        {
                            showMajorAlert = true;
                            pe = plannedEvent;
                            break;
                        }
                    }
                    else 
                    {
                        //**  event happens later this hour - fire a Coroutine to update when it starts
                        if (gameObject.activeInHierarchy)
                        {
                            StartCoroutine(UpdateUIAtTime(plannedEvent.specificDate));
                        }
                        else
                        {
                            // A hidden indicator cannot run coroutines, so the builder waits for it.
                            StopBuilderRefresh();
                            // Each scheduling on this path stops the previous one, so the builder
                            // keeps only the most recent refresh.
                            builderRefresh = builder.StartCoroutine(UpdateUIAtTime(plannedEvent.specificDate));
                        }
                    }
                }
            }
        }   
    }
    
    private void SetupAlert(int eventLevel) 
    {
        // A major alert flashes linearly over 0.3 s and pulses the bubble between 0.9 and 1.025. A
        // minor alert eases out over 0.5 s and pulses between 0.9 and UIVec3One.
        bool majorEvent = eventLevel == 2;
        //  activate the LocationIndicator
        SceneToolbox.SetActive(gameObject, true);
        
        //  setup the flashing (animation) color depending on event level
        var flashColor = !majorEvent ? minorEventColor : majorEventColor;
        float flashTime = !majorEvent ? 0.5f : tweenFadeTime;
        var tweenType = !majorEvent ? LeanTweenType.easeOutExpo : LeanTweenType.linear;
        var pulseVec3 = !majorEvent ? SceneToolbox.UIVec3One() : new Vector3(1.025f, 1.025f, 1f);

        if(eventLevel > 0) 
        {
            LTDescr descr = LeanTween.color(indicatorImage.rectTransform, flashColor, flashTime);
            // UpdateColors runs on every frame of the colour tween, so the pips, plus and text
            // follow the flashing indicator colour.
            descr.setOnUpdate(UpdateColors);
            descr.setLoopPingPong();
        }

        //  pulse the bubbleRT GO
        bubbleRT.localScale = new Vector3(0.9f, 0.9f, 1f);
        LTDescr pulseDescr = LeanTween.scale(bubbleRT.gameObject, pulseVec3, flashTime);
        pulseDescr.setEase(tweenType);
        pulseDescr.setLoopPingPong();

        //  setup the eventLevel icon GO
        SceneToolbox.SetActive(majorEventIconRT.gameObject, eventLevel == 2);
        SceneToolbox.SetActive(minorEventIconRT.gameObject, eventLevel == 1);
        
        //  pulse the builidng
        if(kittyvilleBuilding != null) 
        {
            LTDescr buildingDescr = LeanTween.scale(kittyvilleBuilding.gameObject, new Vector3(1.01f, 1.02f, 1f), 0.15f);
            buildingDescr.setLoopPingPong();
            // Stored so that the next UpdateUI can cancel exactly this looping pulse.
            kittyvilleBuilding.tweenId = buildingDescr.id;
        }

        //  pulse the eventIconRT
        eventIconRT.localScale = pulseVec3;
        // The event icon ping-pongs from the pulse scale down to 0.8 and back.
        pulseDescr = LeanTween.scale(eventIconRT.gameObject, new Vector3(0.8f, 0.8f, 1f), flashTime);
        pulseDescr.setEase(tweenType);
        pulseDescr.setLoopPingPong();
    }
    
    private void PlayAlertSFX(bool majorEvent, PlannedEvent plannedEvent, PlayerEvent playerEvent) 
    {
        var root = FindObjectOfType<KittyvilleSceneRoot>();

        // A major alert sounds only when a planned event was found, and passes that event's time.
        // A minor alert passes the start of the current hour.
        if(majorEvent) 
        {
            if(plannedEvent != null) 
            {
                root.kittyvilleController.PlayEventAlertSFX(true, plannedEvent.specificDate);
            }
        }
        else 
        {
            if(playerEvent != null) 
            {
                root.kittyvilleController.PlayEventAlertSFX(false, GameWorld.GameTime.CurrentDateTime.Date.AddHours(GameWorld.GameTime.CurrentHour));
            }
        }
    }

    private void UpdateColors(Color color) 
    {
        for(int i = 0; i < pipImageArray.Length; i++) 
        {
            pipImageArray[i].color = color;
        }
        pipPlusImage.color = color;
        // The text is 40% of the way toward black, so white becomes (0.6, 0.6, 0.6).
        Color textColor = Color.Lerp(color, Color.black, 0.4f);
        peopleCountText.color = textColor;
    }

    private void UpdateMinorEventImages(Building building) 
    {
        BetterList<PlayerEvent> playerEventList = LocationHelper.PlayerEventsForCharacterAtLocation(null, building.townKey);
        // Only changes the pressed sprite and shows the minor image when this building has player
        // events; otherwise both are left as they are.
        if(playerEventList.Count > 0) 
        {
            minorEventPressedImage.sprite = uiSpriteCollection.GetSpriteByName("panic_button_icon_2");
            SceneToolbox.SetActive(minorEventImage.gameObject, true);
        }
    }

    IEnumerator UpdateUIAtTime(System.DateTime dateTime) 
    {
        // Checks game time every 0.25 s. At the end it reads the building field, so it refreshes
        // whichever building is assigned at that moment.
        while(GameWorld.GameTime.CurrentDateTime < dateTime) 
        {
            yield return new WaitForSeconds(0.25f);
        }
        UpdateUI(building);
    }
    
    /// <summary>
    /// Stops the refresh that the builder runs for a hidden indicator, when the indicator is
    /// reused or returned to the pool.
    /// </summary>
    public void StopBuilderRefresh()
    {
        if (builderRefresh != null)
        {
            // Stopped on the static builder, because that object started the coroutine.
            builder.StopCoroutine(builderRefresh);
            builderRefresh = null;
        }
    }

    /// <summary>
    /// Hides only the two event icons. The pips and the marker are shown or hidden separately in
    /// UpdateUI.
    /// </summary>
    private void HideAllUI() 
    {
        SceneToolbox.SetActive(majorEventIconRT.gameObject, false);
        SceneToolbox.SetActive(minorEventIconRT.gameObject, false);
    }
}
