using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class MoveInScreen : KittyvilleScreenBase
{
    public Action<CharacterCouple> onMoveInComplete = null;

    public UICharacterVisuals character1 = null;
    public UICharacterVisuals character2 = null;
    public Text titleText = null;
    public Button cancelMoveInButton = null;

    private WebInterface webInterface = null;
    private KittyMessageUI kittyMessageUI = null;
    private bool isCharacterTextureGenerating = false;
    private bool isOnlineCoupleValid = true;

    public void Populate()
    {
        this.SceneRoot.kittyvilleInput.cameraInput.GetComponent<CameraEffectController>().StopPauseEffect();

        SceneToolbox.SetActive(this.gameObject, true);

        if (this.kittyMessageUI == null)
        {
            this.kittyMessageUI = KittyMessageUI.MakeDefault();
            this.kittyMessageUI.position = KittyMessageScreenPosition.MiddleCenter;
        }

        CharacterCouple couple = GameWorld.GameState.movingCouple;
        this.character1.character = couple.character1;
        this.character1.GenerateCharacter();
        this.character2.character = couple.character2;
        this.character2.GenerateCharacter();

        Building currentBuilding = GameWorld.GameState.currentBuilding;
        if (currentBuilding == null)
        {
            SceneToolbox.SetActive(this.cancelMoveInButton.gameObject, true);
            this.titleText.text = GameText.GetString("#moveIn01");

            this.SceneRoot.SetKittyvilleInput(true);
            this.SceneRoot.kittyvilleInput.ResetSelectionHandlers();
            this.SceneRoot.kittyvilleInput.BuildingSelected = this.OnKittyvilleBuildingSelected;
            this.SceneRoot.kittyvilleController.ShowHouseIndicators();
            this.SceneRoot.mapOverlay.ShowEmptyHouseIndicators();


            //Find the closest available player house to the current camera position
            Building selectedHouse = null;
            BetterList<Building> buildingsList = GameWorld.GameState.kittyvilleBuildings;
            Vector3 currentCameraPosition = this.SceneRoot.kittyvilleController.GetCameraPosition();
            Vector3 bestCameraPosition = currentCameraPosition;
            float bestDistance = float.PositiveInfinity;
            for (int i = 0; i < buildingsList.size; i++)
            {
                if ((buildingsList[i].couple == null) && (buildingsList[i].buildingType == BuildingType.House))
                {
                    selectedHouse = buildingsList[i];
                    Vector3 currentPosition = this.SceneRoot.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(selectedHouse).transform.position;
                    if (this.SceneRoot.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(selectedHouse).uiTransform != null)
                    {
                        currentPosition = this.SceneRoot.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(selectedHouse).uiTransform.position;
                    }
                    currentPosition.z = currentCameraPosition.z;
                    float distance = Vector3.Distance(currentPosition, currentCameraPosition);
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        bestCameraPosition = currentPosition;
                    }
                }
            }


            this.SceneRoot.kittyvilleController.MoveCameraToPosition(bestCameraPosition);
        }
        else
        {
            KittyvilleBuilding kittyvilleBuilding = this.SceneRoot.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(currentBuilding);
            if (kittyvilleBuilding != null)
            {
                this.OnKittyvilleBuildingSelected(kittyvilleBuilding.gameObject);
            }
        }
    }

    public void CancelMoveInPressed()
    {
        GameWorld.GameState.movingCouple = null;
        this.SceneRoot.mapOverlay.HideEmptyHouseIndicators();
        this.SceneRoot.MoveFlowBack();
    }

    private void OnKittyvilleBuildingSelected(GameObject selectedGO)
    {
        KittyvilleBuilding kittyvilleBuilding = selectedGO.GetComponent<KittyvilleBuilding>();
        Building building = kittyvilleBuilding.building;

        if(building.buildingType == BuildingType.House)
        {
            if(building.couple == null)
            {
                CharacterCouple couple = GameWorld.GameState.movingCouple;
                StartCoroutine(CoupleMoveInCoroutine(couple, kittyvilleBuilding));
            }
            else
            {
                string kittyMessageKey = "#kittyMoveHouse003";
                Top.Instance.Kitty.ShowMessage(kittyMessageKey, GameText.GetString(kittyMessageKey), KittyUIHelper.GetKittyFaceForMessageKey(kittyMessageKey), this.kittyMessageUI);
            }
        }
    }

    private void MoveCoupleIntoHouse(CharacterCouple couple, KittyvilleBuilding kittyvilleBuilding)
    {
        Building building = kittyvilleBuilding.building;

        bool isMovedInCharacter = GameWorld.GameState.couples.Contains(couple);

        if (isMovedInCharacter == true)
        {
            //Need to remove the character from it's current house

            //Update the original Building
            Building originalBuilding = LocationHelper.GetHouseBuildingForCharacter(couple.character1);
            originalBuilding.couple = null;

            // Turn off lights on original building
            KittyvilleBuilding originalKVBuilding = SceneRoot.kittyvilleBuilder.FindKittyvilleBuildingForBuilding(originalBuilding);
            originalKVBuilding.SetNightLightsOn(false);

            // Set the night lights correctly on the new building
            SceneRoot.kittyvilleController.dayNightManager.SetBuildingNightTime(kittyvilleBuilding, GameWorld.GameTime.CurrentHour);

            //Update their schedule from "Home sweet Home" to the new house
            couple.character1.schedule.ChangeOneLocationInScheduleForAnother(originalBuilding.townKey, building.townKey);
            couple.character2.schedule.ChangeOneLocationInScheduleForAnother(originalBuilding.townKey, building.townKey);

            for (int i = 0; i < GameWorld.GameState.plannedEvents.size; i++)
            {
                if (ToolBox.StringCompare(GameWorld.GameState.plannedEvents[i].locationKey, originalBuilding.townKey))
                {
                    GameWorld.GameState.plannedEvents[i].locationKey = building.townKey;
                }
            }

            for (int i = 0; i < GameWorld.GameState.gameSimulation.playerEventList.size; i++)
            {
                if (ToolBox.StringCompare(GameWorld.GameState.gameSimulation.playerEventList[i].location, originalBuilding.townKey))
                {
                    GameWorld.GameState.gameSimulation.playerEventList[i].location = building.townKey;
                }
            }
        }
        else
        {
            GameWorld.GameState.pendingCouples.Remove(couple);

            GameWorld.GameState.letterInbox.RemoveApplicationLetter(couple.character1.GetCharacterID());

            if (Top.Instance.matchmakerCoupleInfo != null && ReferenceEquals(Top.Instance.matchmakerCoupleInfo.couple, couple))
            {
                Top.Instance.matchmakerCoupleInfo.SetupForGame(GameWorld.GameState);
                GameWorld.GameState.stats.UpdateStat(StatStrings.couplesImportedFromMM, null);
            }
            else if (couple.character1.characterType == CharacterType.OnlineFriend || couple.character2.characterType == CharacterType.OnlineFriend)
            {
                CreateCharacters characterCreator = new CreateCharacters();
                characterCreator.SetupCoupleForMoveIn(GameWorld.GameState, couple);
            }
        }

        //Now add the couple to the building
        GameWorld.GameState.MoveCoupleIntoBuilding(couple, building);

        if (onMoveInComplete != null)
        {
            onMoveInComplete(couple);
        }
    }

    private IEnumerator CoupleMoveInCoroutine(CharacterCouple couple, KittyvilleBuilding kittyvilleBuilding)
    {
        Building building = kittyvilleBuilding.building;

        this.SceneRoot.SetKittyvilleInput(false);
        this.SceneRoot.kittyvilleInput.ResetSelectionHandlers();
        this.SceneRoot.mapOverlay.HideEmptyHouseIndicators();

        SceneToolbox.SetActive(this.cancelMoveInButton.gameObject, false);
        this.titleText.text = GameText.GetString("#moveIn02");

        //For checking online matchmaker couples
        bool canCoupleMoveIn = true;

        if (Top.Instance.matchmakerCoupleInfo != null && ReferenceEquals(Top.Instance.matchmakerCoupleInfo.couple, couple))
        {
            //Set to validate matchmaker couple
            this.isOnlineCoupleValid = true;

            if (this.webInterface == null)
            {
                //Add the web interface objects if we have not already
                this.webInterface = base.gameObject.AddComponent<WebInterface>();
            }
            string postJson = this.webInterface.GetCloudantPOSTDeleteJson(Top.Instance.matchmakerCoupleInfo.id, Top.Instance.matchmakerCoupleInfo.revision);

            yield return this.webInterface.Post(URL.matchmakerImportDB, postJson, WebInterface.DataType.Json, WebInterface.Authentication.Matchmaker, OnDeleteOnlineCoupleDataComplete);

            if (!this.isOnlineCoupleValid)
            {
                canCoupleMoveIn = false;
                string kittyMessageKey = "#kittyOnlineCoupleMoveInFail";
                Top.Instance.Kitty.ShowMessage(kittyMessageKey, GameText.GetString(kittyMessageKey), KittyUIHelper.GetKittyFaceForMessageKey(kittyMessageKey), this.kittyMessageUI, OnlineCoupleFailedMessageFinished);
            }
        }

        if (canCoupleMoveIn)
        {
            this.MoveCoupleIntoHouse(couple, kittyvilleBuilding);

            Top.Instance.matchmakerCoupleInfo = null;
            SaveHelper.SaveGame("GameA", true);

            // Generate new textures for the new couple
            this.isCharacterTextureGenerating = true;
            Top.Instance.characterPictureMaker.MakeCharacterUIPortraits();
            Top.Instance.spriteMaker.SpritesAddedEvent += this.OnCharacterTextureSpritesAdded;

            yield return new WaitWhile(() => this.isCharacterTextureGenerating);

            Top.Instance.spriteMaker.SpritesAddedEvent -= this.OnCharacterTextureSpritesAdded;

            // Force a GC here to remove the game objects for the character presets spawned in the new texture run
            GC.Collect();

            yield return new WaitForSeconds(0.5f);

            this.SceneRoot.kittyvilleController.ShowCharacterMovingBetweenBuildings(couple.character1, GameWorld.GameState.GetBuilding(LocationHelper.outOfTownLocationKey), building);
            this.SceneRoot.kittyvilleController.ShowCharacterMovingBetweenBuildings(couple.character2, GameWorld.GameState.GetBuilding(LocationHelper.outOfTownLocationKey), building);
            this.SceneRoot.kittyvilleController.ShowHouseIndicators();
            this.SceneRoot.mapOverlay.ShowMoveInEffect(building, kittyvilleBuilding.GetComponent<Collider2D>().bounds.center);
            MasterAudio.PlaySoundAndForget("map_couple_move_in");

            yield return new WaitForSeconds(1.5f);

            GameWorld.GameState.movingCouple = null;
            this.SceneRoot.Flow(KittyvilleSceneFlow.Progression);
        }
    }

    private void OnCharacterTextureSpritesAdded()
    {
        this.isCharacterTextureGenerating = false;
    }

    private void OnDeleteOnlineCoupleDataComplete(WebInterface webInterface)
    {
        isOnlineCoupleValid = !webInterface.IsError;
    }

    private void OnlineCoupleFailedMessageFinished()
    {
        CancelMoveInPressed();
    }

    private void MakeRelatedCharactersForCouple(CharacterCouple couple)
    {
        CharacterRelation relation_1 = CharacterRelation.Create();
        relation_1.MakeRelatedCharacter(couple.character1, CharacterRelationType.Dad);
        GameWorld.GameState.AddRelatedCharacter(relation_1);

        CharacterRelation relation_2 = CharacterRelation.Create();
        relation_2.MakeRelatedCharacter(couple.character1, CharacterRelationType.Mum);
        GameWorld.GameState.AddRelatedCharacter(relation_2);

        CharacterRelation relation_3 = CharacterRelation.Create();
        relation_3.MakeRelatedCharacter(couple.character2, CharacterRelationType.Dad);
        GameWorld.GameState.AddRelatedCharacter(relation_3);

        CharacterRelation relation_4 = CharacterRelation.Create();
        relation_4.MakeRelatedCharacter(couple.character2, CharacterRelationType.Mum);
        GameWorld.GameState.AddRelatedCharacter(relation_4);

        // Save the characters to game data base so they will always be accessible
        relation_1.SetDatabaseID(GameWorld.GameState.AddCharacterToGameDatabase(relation_1.GetCharacterID()));
        relation_2.SetDatabaseID(GameWorld.GameState.AddCharacterToGameDatabase(relation_2.GetCharacterID()));
        relation_3.SetDatabaseID(GameWorld.GameState.AddCharacterToGameDatabase(relation_3.GetCharacterID()));
        relation_4.SetDatabaseID(GameWorld.GameState.AddCharacterToGameDatabase(relation_4.GetCharacterID()));
    }
}
