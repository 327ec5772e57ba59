// The host's part for the "Salon" scene (loaded additively over the salon's conversation): the scene data that its
// scene file would hold and that the filler can't guess (EngineHost.RegisterScene). Its camera; the client in the
// chair and the mannequin, each a character's rig; the partner's bio in its layout; the styles screen's three looks with
// their prices and info labels and its ten type buttons; the colourist's colour buttons; the confirm screen's figure; the
// screens' buttons (the stylists' unlocks with kitty's question, the stylists and their hints, the colourist, the exit,
// the types and the current type's, the looks, the colours, the confirms).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class SalonScene
{
    public static void Register()
    {
        EngineHost.RegisterScene("Salon", scene =>
        {
            SalonSceneRoot root = EngineHost.CreateSceneObject<SalonSceneRoot>(typeof(SalonSceneRoot).Name);
            EngineHost.CreateSceneObject<VocalTools>("VocalTools").transform.SetParent(root.transform, false);
            GameObject camera = EngineHost.CreateSceneObject("Salon Camera", typeof(Camera), typeof(AudioListener));
            camera.transform.SetParent(root.transform, false);
            SalonScreenController salon = root.salonScreenController;
            salon.clientVisuals = Rig(salon, salon.clientVisuals);
            salon.mannequinVisuals = Rig(salon, salon.mannequinVisuals);
            Program.Figure(salon.bioPartnerVisuals);
            OfficeScene.LoveMeter(salon.bioRelationshipBar);
            // The partner's bio holds its tabs.
            GameObject bio = Under(salon, salon.bioPartnerBio.name, typeof(UIBio), typeof(UIBioTabs));
            UnityEngine.Object.DestroyImmediate(salon.bioPartnerBio.gameObject);
            salon.bioPartnerBio = bio.GetComponent<UIBio>();
            Program.Bio(salon.bioPartnerBio);
            // The salon's type reveal is the partner bio's (the filler gave it the bio's that was replaced above).
            salon.bioTypeReveal = salon.bioPartnerBio.bioTypeReveal;
            UIBioTabs tabs = bio.GetComponent<UIBioTabs>();
            tabs.tabControl.buttons = Enumerable.Range(1, 5).Select(i => Under(tabs.tabControl, "Tab " + i, typeof(Button)).GetComponent<Button>()).ToArray();
            // The partner's figure, love meter and bio lie in the bio layout, which the home screen shows and the others hide.
            foreach (Component part in new Component[] { salon.bioPartnerVisuals, salon.bioRelationshipBar, salon.bioPartnerBio })
                part.transform.SetParent(salon.bioLayout.transform, false);
            // The home screen's stylist unlocks (each with its price) ask kitty's question, whose Unlock and Cancel buy the
            // stylist or go back; its exit leaves the salon.
            TownScene.Wire(salon.hairStyleButton.unlockButton, salon.UnlockHairstyleFunction);
            TownScene.Wire(salon.facialButton.unlockButton, salon.UnlockFacialFunction);
            TownScene.Wire(salon.outfitButton.unlockButton, salon.UnlockOutfitFunction);
            TownScene.Wire(Under(salon.questionBox, "Confirm Question"), salon.questionBox.ConfirmButtonClicked);
            TownScene.Wire(Under(salon.questionBox, "Cancel Question"), salon.questionBox.CancelButtonClicked);
            TownScene.Wire(salon.exitButton, salon.ExitButtonPressed);
            // The stylists' buttons are the home screen's (hidden with it while a style is chosen), each unlock holding its
            // price (hidden with it once hired); a hired stylist's button opens its styles.
            foreach (SalonItemButton stylist in new[] { salon.hairStyleButton, salon.facialButton, salon.outfitButton })
            {
                stylist.transform.SetParent(salon.homeScreenRT, false);
                stylist.unlockCostText.transform.SetParent(stylist.unlockButton.transform, false);
            }
            salon.hairStyleButton.button.onClick.AddListener(salon.ShowHairstyleOptions);
            salon.facialButton.button.onClick.AddListener(salon.ShowFacialStyleOptions);
            // The facial stylist's button holds its label and its picture (the salon's facial image), which name facial hair or
            // make-up by the client.
            salon.facialButtonTextArray = Labels(salon.facialButton.button.transform, "Facial Label", 1);
            salon.facialImage.transform.SetParent(salon.facialButton.button.transform, false);
            salon.facialButtonImageArray = new[] { salon.facialImage };
            Program.Icons(new[] { "facialhair_icon", "makeup_icon" }, salon.facialImage);
            salon.outfitButton.button.onClick.AddListener(salon.ShowClothesStyleOptions);
            // A hired stylist's hint asks kitty which types its style suits.
            TownScene.Wire(salon.hairStyleButton.hintButton, salon.HairstyleAdvice);
            TownScene.Wire(salon.facialButton.hintButton, salon.FacialStyleAdvice);
            TownScene.Wire(salon.outfitButton.hintButton, salon.ClothesStyleAdvice);
            // The colourist has no unlock: its button on the home screen opens its colours.
            TownScene.Wire(Under(salon.homeScreenRT, "Colourist"), salon.ShowHairColourOptions);

            SalonStylesScreen styles = salon.stylesScreen;
            // The screen's two pages (the looks, the type grid) are its children, not the screen itself.
            styles.mainRT = (RectTransform)Under(styles, "Looks").transform;
            styles.stereotypeGridRT = (RectTransform)Under(styles, "Type Grid").transform;
            styles.confirmButton.transform.SetParent(styles.stereotypeGridRT, false);
            Program.Icons(Program.Types, styles.currentStereotypeImage);
            // The current type's button (its type's picture, or a question mark until one is confirmed) opens the type grid again.
            GameObject typeButton = Under(styles, "Type Button");
            styles.currentStereotypeImage.transform.SetParent(typeButton.transform, false);
            styles.currentStereotypeQuestionImage.transform.SetParent(typeButton.transform, false);
            TownScene.Wire(typeButton, styles.ShowChangeStereotypeUI);
            styles.characterVisualsArray = Enumerable.Range(1, 3).Select(i =>
            {
                UICharacterVisuals look = Under(styles.mainRT, "Look " + i, typeof(UICharacterVisuals), typeof(CharacterAnimator), typeof(CharacterAnimation)).GetComponent<UICharacterVisuals>();
                Program.Figure(look);
                TownScene.Wire(look.gameObject, () => styles.Choice(i - 1));
                return look;
            }).ToArray();
            styles.costTextArray = Labels(styles.mainRT, "Cost", 3);
            styles.infoTextArray = Enumerable.Range(1, 3).Select(i => Labels(Under(styles.mainRT, "Info " + i).transform, "Info Text", 1)[0]).ToArray();
            // The type grid's confirm shows the chosen type's three looks, each a button that picks it; the screen's back and
            // skip buttons. The type grid's ten buttons, each naming its type, choose the type.
            styles.confirmButton.onClick.AddListener(styles.ConfirmButtonPressed);
            styles.backButton.onClick.AddListener(styles.BackButtonPressed);
            styles.skipButton.onClick.AddListener(styles.Skip);
            styles.salonStereotypeButtons = Enumerable.Range(0, 10).Select(type =>
            {
                SalonStereotypeButton button = (SalonStereotypeButton)EngineHost.CreateSceneObject(typeof(SalonStereotypeButton), "Type " + type);
                button.transform.SetParent(styles.stereotypeGridRT, false);
                button.stereotypeKey = "#stereo0" + type;
                Program.Icons(new[] { "button_green", "button_pink" }, button.backgroundSprite);
                TownScene.Wire(button.gameObject, () => styles.ChangeStereotype(type));
                return button;
            }).ToArray();

            SalonColouristScreen colourist = salon.colouristScreen;
            colourist.characterVisuals = Rig(colourist, colourist.characterVisuals);
            colourist.hairColourButtons = Enumerable.Range(1, 3).Select(i =>
            {
                SalonHairColourButton button = (SalonHairColourButton)EngineHost.CreateSceneObject(typeof(SalonHairColourButton), "Colour " + i);
                button.transform.SetParent(colourist.transform, false);
                Program.Icons(new[] { "button_green", "button_pink" }, button.backgroundImage);
                TownScene.Wire(button.gameObject, button.ButtonPressed);
                return button;
            }).ToArray();
            // Its confirm takes the chosen colour to the confirm screen; its back returns to the home screen, its skip goes on
            // unchanged.
            TownScene.Wire(Under(colourist, "Confirm Colour"), colourist.ConfirmSelection);
            colourist.backButton.onClick.AddListener(salon.GoToHomeScreen);
            colourist.skipButton.onClick.AddListener(colourist.Skip);
            salon.confirmScreen.characterVisuals = Rig(salon.confirmScreen, salon.confirmScreen.characterVisuals);
            // The chosen look's confirm screen: pay for it (or, planning, go on), or back to the looks.
            salon.confirmScreen.confirmButton.onClick.AddListener(salon.confirmScreen.Confirm);
            salon.confirmScreen.continueButton.onClick.AddListener(salon.confirmScreen.Continue);
            TownScene.Wire(Under(salon.confirmScreen, "Cancel Style"), salon.confirmScreen.Cancel);
            EngineHost.CreateSceneObject<EventSystem>("EventSystem");
        });
    }

    // A character in the salon, in place of the filled one: its rig, animator, animation and conversation figure.
    static CharacterVisuals Rig(Component parent, CharacterVisuals filled)
    {
        string name = filled.name;
        UnityEngine.Object.DestroyImmediate(filled.gameObject);
        GameObject go = EngineHost.CreateSceneObject(name, typeof(ConversationCharacter), typeof(CharacterVisuals), typeof(CharacterAnimator), typeof(CharacterAnimation));
        go.transform.SetParent(parent.transform, false);
        LocationScenes.Rig(go.GetComponent<CharacterVisuals>());
        return go.GetComponent<CharacterVisuals>();
    }

    static TMPro.TextMeshProUGUI[] Labels(Transform parent, string name, int count)
    {
        return Enumerable.Range(1, count).Select(i => Under(parent, name + " " + i, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>()).ToArray();
    }

    // A scene object holding those components, filled, under a parent.
    static GameObject Under(Component parent, string name, params Type[] components)
    {
        GameObject go = EngineHost.CreateSceneObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
