/*
 * Shows the client and their partner in a home picture frame, either as a single portrait or as a
 * dual portrait. Both activation methods find the partner by scanning the couples, then look for
 * stored picture data under the client's id and then under the partner's id. When none is found,
 * they create data with a random zoom and both appearances, store it under the id of the couple's
 * first character, and draw from it, so later visits show the same picture. SetupCharacter renders
 * each figure from a temporary appearance, and SetScale sizes both portraits from the home's
 * affluence level.
 */
using FullSerializer;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Snapshot of a couple portrait. The 1 fields belong to the couple's first character, because the
/// controller stores each picture under that character's id; zoomLevel scales the figures and
/// flipped mirrors the second figure in the single portrait.
/// </summary>
public class HomeCouplePictureData {
	public string expression1;
	public string expression2;
	public CharacterAppearance appearance1;
	public CharacterAppearance appearance2;
	public float zoomLevel;
	public bool flipped;

	public HomeCouplePictureData(string expression1, string expression2, CharacterAppearance appearance1, CharacterAppearance appearance2, float zoomLevel, bool flipped) {
		this.expression1 = expression1;
		this.expression2 = expression2;
		this.appearance1 = appearance1;
		this.appearance2 = appearance2;
		this.zoomLevel = zoomLevel;
		this.flipped = flipped;
	}
}
public class HomePictureFrameController : MonoBehaviour {
	public GameObject client;
	public GameObject partner;
	public GameObject client2;
	public GameObject partner2;
	public GameObject clientZoom;
	public GameObject partnerZoom;
	public GameObject zoomParent;
	public GameObject singlePortrait;
	public RectTransform singlePortraitScaleRT;
	public GameObject dualPortrait;
	public RectTransform dualPortraitScaleRT;
	public Image dualPortraitFrameImage;

	/// <summary>
	/// Per-size portrait scales chosen in SetScale; sizes that are not listed use 1.
	/// </summary>
	public float assetScaleMedium = 1.0f;
	public float assetScaleLarge = 1.0f;
	public float assetScaleMansion = 1.0f;

	public void ActivateSinglePortrait() {
		SceneToolbox.SetActive(singlePortrait, true);
		Character partnerCharacter = null;
		var clientIsCharacter1 = true;
		// Scans every couple with no break, so the last match wins; partnerCharacter stays null
		// when the client is in no couple.
		for (int i = 0; i < GameWorld.GameState.couples.size; i++) {
			if (GameWorld.GameState.couples[i].character1 == GameWorld.GameState.client) {
				partnerCharacter = GameWorld.GameState.couples[i].character2;
			}
			else if (GameWorld.GameState.couples[i].character2 == GameWorld.GameState.client) {
				partnerCharacter = GameWorld.GameState.couples[i].character1;
				clientIsCharacter1 = false;
			}
		}

		HomeCouplePictureData pictureData = null;
		var hasClientPicture = GameWorld.GameState.couplePictures.TryGetValue(GameWorld.GameState.client.GetCharacterID(), out pictureData);
		if (hasClientPicture) {
			// Data found under the client's id means the client is the first character, so the
			// client takes the 1 fields.
			SetupCharacter(GameWorld.GameState.client, client, pictureData.expression1, pictureData.appearance1, false);
			SetupCharacter(partnerCharacter, partner, pictureData.expression2, pictureData.appearance2, pictureData.flipped);
			zoomParent.transform.localScale = new Vector3(pictureData.zoomLevel, pictureData.zoomLevel, 1);
		}
		else if (GameWorld.GameState.couplePictures.TryGetValue(partnerCharacter.GetCharacterID(), out pictureData)) {
			// Data found under the partner's id means the partner is the first character, so the
			// partner takes the 1 fields and the left slot, keeping the stored layout.
			SetupCharacter(partnerCharacter, client, pictureData.expression1, pictureData.appearance1, false);
			SetupCharacter(GameWorld.GameState.client, partner, pictureData.expression2, pictureData.appearance2, pictureData.flipped);
			zoomParent.transform.localScale = new Vector3(pictureData.zoomLevel, pictureData.zoomLevel, 1);
		}
		else {
			// Zoom falls between 1.0 and 1.4. The integer roll gives 0 to 9, so 7, 8 and 9 flip
			// the picture, a 3 in 10 chance.
			var zoomLevel = UnityEngine.Random.Range(1.0f, 1.4f);
			var flipped = false;
			var flipRoll = UnityEngine.Random.Range(0, 10);
			if (flipRoll >= 7) {
				flipped = true;
			}
			var characterID = 0;
			CharacterAppearance appearance1, appearance2;
			if (clientIsCharacter1) {
				appearance1 = (CharacterAppearance)Cloner.DeepCopy(GameWorld.GameState.client.Appearance);
				appearance2 = (CharacterAppearance)Cloner.DeepCopy(partnerCharacter.Appearance);
				characterID = GameWorld.GameState.client.GetCharacterID();
			}
			else {
				appearance2 = (CharacterAppearance)Cloner.DeepCopy(GameWorld.GameState.client.Appearance);
				appearance1 = (CharacterAppearance)Cloner.DeepCopy(partnerCharacter.Appearance);
				characterID = partnerCharacter.GetCharacterID();
			}
			// New pictures always use the same expression for both figures.
			var newPictureData = new HomeCouplePictureData("ecstatic player", "ecstatic player", appearance1, appearance2, zoomLevel, flipped);
			// Keyed by the first character's id, which is what the two lookups above check.
			GameWorld.GameState.couplePictures.Add(characterID, newPictureData);
			if (clientIsCharacter1) {
				SetupCharacter(GameWorld.GameState.client, client, newPictureData.expression1, newPictureData.appearance1, false);
				SetupCharacter(partnerCharacter, partner, newPictureData.expression2, newPictureData.appearance2, newPictureData.flipped);
			}
			else {
				SetupCharacter(partnerCharacter, client, newPictureData.expression1, newPictureData.appearance1, false);
				SetupCharacter(GameWorld.GameState.client, partner, newPictureData.expression2, newPictureData.appearance2, newPictureData.flipped);
			}
			zoomParent.transform.localScale = new Vector3(newPictureData.zoomLevel, newPictureData.zoomLevel, 1);
		}
		var houseBuilding = GameWorld.GameState.currentBuilding;
		SetScale(houseBuilding);
	}

	public void ActivateDualPortrait() {
		SceneToolbox.SetActive(dualPortrait, true);
		Character partner = null;
		var clientIsCharacter1 = true;
		for (int i = 0; i < GameWorld.GameState.couples.size; i++) {
			if (GameWorld.GameState.couples[i].character1 == GameWorld.GameState.client) {
				partner = GameWorld.GameState.couples[i].character2;
			}
			else if (GameWorld.GameState.couples[i].character2 == GameWorld.GameState.client) {
				partner = GameWorld.GameState.couples[i].character1;
				clientIsCharacter1 = false;
			}
		}

		HomeCouplePictureData pictureData = null;
		var hasClientPicture = GameWorld.GameState.couplePictures.TryGetValue(GameWorld.GameState.client.GetCharacterID(), out pictureData);
		if (hasClientPicture) {
			SetupCharacter(GameWorld.GameState.client, client2, pictureData.expression1, pictureData.appearance1, false);
			SetupCharacter(partner, partner2, pictureData.expression2, pictureData.appearance2, false);
			clientZoom.transform.localScale = new Vector3(pictureData.zoomLevel, pictureData.zoomLevel, 1);
			partnerZoom.transform.localScale = new Vector3(pictureData.zoomLevel, pictureData.zoomLevel, 1);
		}
		else if (GameWorld.GameState.couplePictures.TryGetValue(partner.GetCharacterID(), out pictureData)) {
			SetupCharacter(partner, client2, pictureData.expression1, pictureData.appearance1, false);
			SetupCharacter(GameWorld.GameState.client, partner2, pictureData.expression2, pictureData.appearance2, false);
			clientZoom.transform.localScale = new Vector3(pictureData.zoomLevel, pictureData.zoomLevel, 1);
			partnerZoom.transform.localScale = new Vector3(pictureData.zoomLevel, pictureData.zoomLevel, 1);
		}
		else {
			// The dual portrait never flips, so the flipped field is stored as false and ignored
			// when read.
			var zoomLevel = UnityEngine.Random.Range(1.0f, 1.4f);
			CharacterAppearance appearance1, appearance2;
			var characterID = 0;
			if (clientIsCharacter1) {
				appearance1 = (CharacterAppearance)Cloner.DeepCopy(GameWorld.GameState.client.Appearance);
				appearance2 = (CharacterAppearance)Cloner.DeepCopy(partner.Appearance);
				characterID = GameWorld.GameState.client.GetCharacterID();
			}
			else {
				appearance2 = (CharacterAppearance)Cloner.DeepCopy(GameWorld.GameState.client.Appearance);
				appearance1 = (CharacterAppearance)Cloner.DeepCopy(partner.Appearance);
				characterID = partner.GetCharacterID();
			}
			var newPictureData = new HomeCouplePictureData("ecstatic player", "ecstatic player", appearance1, appearance2, zoomLevel, false);
			GameWorld.GameState.couplePictures.Add(characterID, newPictureData);
			if (clientIsCharacter1) {
				SetupCharacter(GameWorld.GameState.client, client2, newPictureData.expression1, newPictureData.appearance1, false);
				SetupCharacter(partner, partner2, newPictureData.expression2, newPictureData.appearance2, false);
			}
			else {
				SetupCharacter(partner, client2, newPictureData.expression1, newPictureData.appearance1, false);
				SetupCharacter(GameWorld.GameState.client, partner2, newPictureData.expression2, newPictureData.appearance2, false);
			}
			clientZoom.transform.localScale = new Vector3(newPictureData.zoomLevel, newPictureData.zoomLevel, 1);
			partnerZoom.transform.localScale = new Vector3(newPictureData.zoomLevel, newPictureData.zoomLevel, 1);
		}

		var houseBuilding = GameWorld.GameState.currentBuilding;
		// Falls back to a generated interior built from both characters' outer types when no
		// current building or stored interior exists.
		var houseInterior = houseBuilding == null ? null : GameWorld.GameState.GetHouseInterior(houseBuilding.townKey);
		if (houseInterior == null) {
			if (GameWorld.GameState.client != null) {
				houseInterior = HouseInteriorCreator.CreateInterior(string.Empty, (StereoType)GameWorld.GameState.client.outerTypeNumber, (StereoType)GameWorld.GameState.otherCharacter.outerTypeNumber);
			}
			else {
				houseInterior = HouseInteriorCreator.CreateInterior(string.Empty, StereoType.Edgy, StereoType.Edgy);
			}
		}

		var houseInteriorColoursTable = SpreadsheetDatabase.Instance.GetTable("interior_colours");
		var colorPlaceholder = Color.gray;
		// The last definition named "wall" sets the frame tint; gray is used when there is none.
		for (int i = 0; i < houseInterior.definitionList.Count; i++) {
			if (ToolBox.StringCompare(houseInterior.definitionList[i].identifier, "wall")) {
				colorPlaceholder = GetColorForHouseAssetSprite(houseInterior.definitionList[i].colorNumber1, houseInteriorColoursTable);
			}
		}

		dualPortraitFrameImage.color = colorPlaceholder;
		SetScale(houseBuilding);
	}

	public void SetupCharacter(Character character, GameObject UICharacter, string expression, CharacterAppearance appearance, bool flip) {
		// The current appearance is switched to "picture" only while visuals are generated, then
		// the previous one is restored and "picture" is removed. This leaves the character's own
		// appearances as they were, and the order matters because GenerateCharacter must run while
		// "picture" is current.
		string previousAppearanceName = character.Appearances.CurrentName;
		character.Appearances.AddAppearance("picture", appearance);
		character.Appearances.SetCurrentAppearance("picture");
		UICharacter.GetComponent<UICharacterVisuals>().character = character;
		UICharacter.GetComponent<UICharacterVisuals>().GenerateCharacter();
		character.Appearances.SetCurrentAppearance(previousAppearanceName);
		character.Appearances.RemoveAppearance("picture");
		UICharacter.GetComponent<CharacterAnimator>().ChangeExpression(expression);
		if (flip) {
			// Mirrors the x scale and places the figure at x = 11. A second call mirrors it back
			// but leaves the position at 11.
			UICharacter.transform.localScale = new Vector3(-UICharacter.transform.localScale.x, UICharacter.transform.localScale.y, UICharacter.transform.localScale.z);
			UICharacter.transform.localPosition = new Vector3(11, UICharacter.transform.localPosition.y, UICharacter.transform.localPosition.z);
		}
	}

	private void SetScale(Building houseBuilding) {
		// Affluence levels start at 1 while the enum starts at 0, hence the minus one. With no
		// building the level is taken as 1, giving enum value 0.
		var livingArea = houseBuilding == null ? 1 : LocationHelper.GetLocationAffluenceLevel(houseBuilding.townKey);
		var assetSize = (HomeSceneSize)(livingArea - 1);
		float scale = 1.0f;
		switch (assetSize) {
			case HomeSceneSize.Medium:
				scale = assetScaleMedium;
				break;
			case HomeSceneSize.Large:
				scale = assetScaleLarge;
				break;
			case HomeSceneSize.Mansion:
				scale = assetScaleMansion;
				break;
		}
		singlePortraitScaleRT.localScale = new Vector3(scale, scale, 1);
		dualPortraitScaleRT.localScale = new Vector3(scale, scale, 1);
	}

	private Color GetColorForHouseAssetSprite(int colorNumber, SpreadsheetTable houseInteriorColoursTable) {
		// Column 1 of the row picked by colorNumber holds slash-separated red, green and blue
		// values; for example, "200/180/150" becomes 200, 180 and 150.
		var table = houseInteriorColoursTable.arrayData;
		var colorNumbers = table[colorNumber][1].Split('/');
		return ToolBox.MakeColorRGB(int.Parse(colorNumbers[0]), int.Parse(colorNumbers[1]), int.Parse(colorNumbers[2]));
	}
}
