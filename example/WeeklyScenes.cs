// The host's part for the "Credits" and "Weekly Update" scenes: the scene data that their scene files would hold
// and that the filler can't guess (EngineHost.RegisterScene).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public static class WeeklyScenes
{
    public static void Register()
    {
        EngineHost.RegisterScene("Credits", scene =>
        {
            CreditsSceneRoot root = EngineHost.CreateSceneObject<CreditsSceneRoot>(typeof(CreditsSceneRoot).Name);
            EngineHost.CreateSceneObject<VocalTools>("VocalTools").transform.SetParent(root.transform, false);
            // The credit blocks: a scroll item (still until told to scroll) holding text lines; the logo strip waits too.
            CreditsController credits = root.controller;
            credits.scrollItemPrefab.AddComponent<RectTransform>();
            credits.scrollItemPrefab.AddComponent<CreditsScrollItem>().enabled = false;
            credits.logosScrollItem.enabled = false;
            // The blocks scroll across the screen's width, from right to left.
            credits.startPositionX = 1000f;
            credits.endPositionX = -1000f;
            credits.textScrollSpeedRegular = credits.textScrollSpeedEndOfGame = 200f;
            foreach (GameObject line in new[] { credits.namePrefab, credits.sectionHeaderPrefab, credits.sectionHeaderSmallPrefab, credits.personExtraInfoPrefab })
            {
                line.AddComponent<TMPro.TextMeshProUGUI>();
            }
            // The tap to continue, shown once the credits end, goes on from them: an image the screen's size over them, so a tap anywhere.
            Program.ScreenCover(root.tapToContinue.gameObject);
            root.tapToContinue.SetAsLastSibling();
            root.tapToContinue.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(root.ContinuePressed);
            // The figure that steps in beside the credits: a character's rig, its animator and animation.
            GameObject figure = EngineHost.CreateSceneObject("Credits Character", typeof(CharacterVisuals), typeof(CharacterAnimator), typeof(CharacterAnimation));
            figure.transform.SetParent(credits.transform, false);
            LocationScenes.Rig(figure.GetComponent<CharacterVisuals>());
            credits.characterVisualsArray = new[] { figure.GetComponent<CharacterVisuals>() };
            // The end of the game's backdrop: its two scrolling layers each recycle two chunks of scenery.
            foreach (CreditsBackgroundScrollLayer layer in new[] { root.creditsBackground.foregroundScrollLayer, root.creditsBackground.backgroundScrollLayer })
            {
                layer.chunks = Enumerable.Range(1, 2).Select(i => new GameObject("Chunk " + i)).ToArray();
                foreach (GameObject chunk in layer.chunks)
                {
                    chunk.transform.SetParent(layer.transform, false);
                }
            }
            EngineHost.CreateSceneObject<EventSystem>("EventSystem");
        });
        EngineHost.RegisterScene("Weekly Update", scene =>
        {
            WeeklyUpdateSceneRoot root = EngineHost.CreateSceneObject<WeeklyUpdateSceneRoot>(typeof(WeeklyUpdateSceneRoot).Name);
            EngineHost.CreateSceneObject<VocalTools>("VocalTools").transform.SetParent(root.transform, false);
            WeeklyResultsScreen results = root.weeklyResultsScreen;
            Badge(results.nameBadge);
            // The badge animates the reputation and the XP that the week brings.
            results.nameBadge.gameObject.AddComponent<NameBadgeAnimation>().nameBadge = results.nameBadge;
            // The week's pictures: three frames that fade in, each with its two figures, its backdrop (one plain look) and kitty's line.
            results.picturesParentRT.gameObject.AddComponent<WeeklyResultsPictureConfigurator>().configs = new[] { new WeeklyResultsPictureConfigurator.ImageConfigData() };
            results.picturesArray = Program.Items<UIWeeklyResultsPicture>(results.picturesParentRT, "Picture", 3, picture =>
            {
                picture.gameObject.AddComponent<CanvasGroup>();
                picture.leftCharacterVisuals = LocationScenes.AnimatedFigure(picture.leftCharacterVisuals);
                picture.rightCharacterVisuals = LocationScenes.AnimatedFigure(picture.rightCharacterVisuals);
                Program.Icons(Program.Moods, picture.iconImage);
            });
            // The gift unlock's sponsor: a figure whose expression changes.
            WeeklyResultsGiftUnlock giftUnlock = results.GetComponent<WeeklyResultsGiftUnlock>();
            giftUnlock.sponsorCharacter = LocationScenes.AnimatedFigure(giftUnlock.sponsorCharacter);
            // Its sponsor's place and kitty's faces are pictures of their own (they had the gift's picture).
            giftUnlock.sponsorLocationImage = Program.Own(giftUnlock.sponsorLocationImage, giftUnlock, "sponsorLocationImage");
            Program.Icons(Program.Locations, giftUnlock.sponsorLocationImage);
            foreach (KittyMessage message in root.GetComponentsInChildren<KittyMessage>(true))
            {
                Program.Face(message.kittyFace);
            }
            // and its gift's box, as a gift found at a place, drawn over the results.
            LocationScenes.GiftUnlockPrefab(giftUnlock.giftUnlock.gameObject);
            giftUnlock.giftUnlock.transform.SetAsLastSibling();
            results.resultsBoard.itemPrefab.gameObject.AddComponent<RectTransform>();
            // The board's figures (coins, rep, xp) each show their value.
            foreach (GameObject info in new[] { results.resultsBoard.coinsInfoPrefab, results.resultsBoard.repInfoPrefab, results.resultsBoard.xpInfoPrefab })
            {
                info.AddComponent<TMPro.TextMeshProUGUI>();
            }
            // The totals count up from the zero that their labels show, and fade as one group.
            results.resultsTotals.gameObject.AddComponent<CanvasGroup>();
            foreach (TMPro.TextMeshProUGUI total in new[] { results.resultsTotals.coinTotalText, results.resultsTotals.goodRepTotalText, results.resultsTotals.badRepTotalText })
            {
                total.text = "0";
            }
            KittyArt(results.fullKitty);
            // The panels that come and go are animated: the totals, the board and the badge.
            Clips(results.resultsTotals, "resultsTotalsAnimateIn", "resultsTotalsAnimateAboveCard");
            Clips(results.resultsBoard, "resultsBoardAnimateIn", "resultsBoardAnimateOut");
            Clips(results.nameBadge, "namebadgeAnimateIn");
            // Its continue button, and the tap that reads kitty's messages on (the screen's size, so a tap anywhere).
            results.continueButton.onClick.AddListener(results.ContinueButtonPressed);
            results.tapToContinueButton.onClick.AddListener(results.TapToContinueButtonPressed);
            Program.Stretch(results.tapToContinueButton.transform);
            EngineHost.CreateSceneObject<EventSystem>("EventSystem");
        });
    }

    // An animation player on the object, with its clips (half a second each; nothing is drawn).
    static void Clips(Component owner, params string[] names)
    {
        owner.gameObject.AddComponent<AnimationPlayer>();
        Animation animation = owner.GetComponent<Animation>();
        foreach (string name in names)
        {
            animation.AddClip(new AnimationClip { name = name, length = 0.5f }, name);
        }
    }

    // The kitty's art, blank and named as the code asks for it: heads by expression (neutral 1-3, the others 1-4) and
    // bodies (default, phone, tea 1-3, clipboard 1-5).
    public static void KittyArt(FullKitty kitty)
    {
        List<string> names = new List<string> { "body_default", "body_Phone" };
        names.AddRange(Enumerable.Range(1, 3).Select(i => "body_Tea" + i));
        names.AddRange(Enumerable.Range(1, 5).Select(i => "body_clipboard" + i));
        names.AddRange(Enumerable.Range(1, 3).Select(i => "neutral_" + i));
        foreach (string face in new[] { "positive_", "super_positive_", "negative_", "super_negative_" })
        {
            names.AddRange(Enumerable.Range(1, 4).Select(i => face + i));
        }
        kitty.fullKittySpriteCollection.sprites = names.Select(name => new Sprite { name = name }).ToArray();
        kitty.bodySR.sprite = kitty.fullKittySpriteCollection.sprites[0];
        kitty.headSR.sprite = kitty.fullKittySpriteCollection.sprites.First(sprite => sprite.name == "neutral_1");
    }

    // A name badge: its figure's image layers, and a colour for each of the five reputation levels.
    public static void Badge(NameBadge badge)
    {
        Program.Figure(badge.characterVisualsPrefab);
        badge.levelColour = new[] { Color.grey, Color.yellow, Color.green, Color.cyan, Color.magenta };
    }
}
