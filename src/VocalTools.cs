/*
 * Plays voice clips through MasterAudio for characters and for the kitty. A character voice starts
 * from an animation name. That name is reduced to a clip name through a lazily filled static table
 * and string rules, then given a gender suffix. Kitty voices are chosen from an expression name
 * instead. Every play goes through PlayVocalSFX, which keeps the latest PlaySoundResult for each
 * character ID in characterVocalDict, so each character has at most one tracked clip and the stop
 * and is-playing checks work from that table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DarkTonic.MasterAudio;

public class VocalTools : MonoBehaviour {
    /// <summary>
    /// Negative IDs used as characterVocalDict keys for voices that have no Character to supply an
    /// ID.
    /// </summary>
    public enum SpecialCharacterVocals {
        Player = -1,
        Kitty = -2
    }
    /// <summary>
    /// Static, so every instance shares the table; it is filled once, on the first
    /// PlayCharacterVoice call that finds it empty.
    /// </summary>
    private static Dictionary<string, string> animationToAudioClipNameDict = new Dictionary<string, string>();
    private Dictionary<int, PlaySoundResult> characterVocalDict = new Dictionary<int, PlaySoundResult>();
    private BetterList<string> kittyVOAlreadyPlayed = new BetterList<string>();

    public void PlayCharacterVoice(Character character, string animationName) {
        // Check if dict is setup
        if(animationToAudioClipNameDict.Count == 0) {
            SetupAnimationAudioClipNameDict();
        }

        // For example, characterAnim_hypno_thinking_speech becomes thinking, and a male character
        // then plays thinking_male.
        animationName = ConvertToVocalSFXName(animationName);

        // Male and female variants are expected for every clip, adding the _male or _female suffix here saves adding it to every name in the animation timings dict
        if (character.genderNumber == (int)Gender.Male) {
			animationName = animationName + "_male";
		} else {
			animationName = animationName + "_female";
        }

        // Uses the character's own speech pitch, while kitty clips are played at pitch 1.
        PlayVocalSFX(character.GetCharacterID(), animationName, character.speechPitch);
    }
    public void PlayKittyVoice(string expression, string key) {
        PlayKittyExpression(expression);
    }

    void PlayKittyVO(string key) {
        
        PlayVocalSFX((int)SpecialCharacterVocals.Kitty, key, 1f);

        StartCoroutine(FadeMusicVolumeDuringVO());
    }

    public void AllowKittyVOToBeReplayed(string key) {
        // Must remove # from text key in order to find the SQLite entry
        if(key[0] == '#') { key = key.Substring(1, key.Length - 1); }

        if(kittyVOAlreadyPlayed.Contains(key) == true) {
            kittyVOAlreadyPlayed.Remove(key);
        }
    }

    IEnumerator FadeMusicVolumeDuringVO() {
        // With a saved music volume of 0.8, the bus fades to 0.4 over half a second and returns to
        // 0.8 once the kitty stops. The check runs every half second, so the volume can come back
        // up to half a second late.
        float originalVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);
        MasterAudio.FadeBusToVolume("MusicBus", originalVolume / 2f, 0.5f);

        while(IsKittyPlaying()) { yield return new WaitForSeconds(0.5f); }

        MasterAudio.FadeBusToVolume("MusicBus", originalVolume, 0.5f);
    }

    void PlayKittyExpression(string kittyFaceName) {
        string vocalName = null;

        // Each face accepts its plain name or its 01 variant; neutral, ridiculous and any unknown
        // face all map to kitty_condescending.
        if (ToolBox.StringCompare(kittyFaceName, "neutral") || ToolBox.StringCompare(kittyFaceName, "neutral01")) {
            vocalName = "kitty_condescending";
        } else if (ToolBox.StringCompare(kittyFaceName, "positive") || ToolBox.StringCompare(kittyFaceName, "positive01")) {
            vocalName = "kitty_pleased";
		} else if (ToolBox.StringCompare(kittyFaceName, "superpositive") || ToolBox.StringCompare(kittyFaceName, "superpositive01")) {
            vocalName = "kitty_superpositive";
		} else if (ToolBox.StringCompare(kittyFaceName, "negative") || ToolBox.StringCompare(kittyFaceName, "negative01")) {
            vocalName = "kitty_negative_grade01";
		} else if (ToolBox.StringCompare(kittyFaceName, "supernegative") || ToolBox.StringCompare(kittyFaceName, "supernegative01")) {
            vocalName = "kitty_negative_grade02";
		} else if (ToolBox.StringCompare(kittyFaceName, "ridiculous") || ToolBox.StringCompare(kittyFaceName, "ridiculous01")) {
            vocalName = "kitty_condescending";
		} else {
            vocalName = "kitty_condescending";
        }

		if (!String.IsNullOrEmpty(vocalName)) {
            PlayVocalSFX((int)SpecialCharacterVocals.Kitty, vocalName, 1f);
        }
    }
    public void StopAll () {
        Dictionary<int, PlaySoundResult>.KeyCollection keyCollection = characterVocalDict.Keys;
        // StopSFXForCharacter stops clips without changing the dictionary, so iterating its keys
        // here is allowed.
        foreach(int characterID in keyCollection) {
            StopSFXForCharacter(characterID);
        }
    }
    public bool IsKittyPlaying () {
        if (characterVocalDict.ContainsKey((int)SpecialCharacterVocals.Kitty)) {
            PlaySoundResult kittyVocal = characterVocalDict[(int)SpecialCharacterVocals.Kitty];
            // Returns false when no kitty clip was recorded or when the recorded result is null.
            if (kittyVocal != null) {
                return kittyVocal.ActingVariation.IsPlaying;
            }
        }
        return false;
    }

    public void StopKittySFX () {
    }

    void PlayVocalSFX (int characterID, string vocalName, float pitch) {
        // Stopping the previous clip first keeps one voice per character; if the new play returns
        // null, the old, now stopped, result stays in the table.
        StopSFXForCharacter(characterID);

        PlaySoundResult result = MasterAudio.PlaySound(vocalName, 1f, pitch);
        if(result != null) {
            characterVocalDict[characterID] = result;

            result.ActingVariation.SetMixerGroup();
        }
    }

    void StopSFXForCharacter (int characterID) {
        if(characterVocalDict.ContainsKey(characterID)) {
            PlaySoundResult result = characterVocalDict[characterID];
            if(result != null && result.ActingVariation.IsPlaying) {
                result.ActingVariation.Stop();
            }
        }
    }

    string ConvertToVocalSFXName(string animation) {
            // If the character has specific animations for audio name lookup
            // check to see if it exists in the dict, and use the audio name match        
            animation = animation.Replace("characterAnim_", string.Empty);
			// The table lookup runs after characterAnim_ is stripped, so the table's keys leave
			// that prefix out.
			if (animationToAudioClipNameDict.ContainsKey(animation)) {
				animation = animationToAudioClipNameDict[animation];
            }

            // Animations lacking a naming convention are mapped to their audio names here, then the _speech and _speak suffixes are stripped
            if (animation.Contains("disappointed")) animation = "disappointed";
            else if (animation.Contains("questioningPlayer")) animation = "worried";
            else if (animation.Contains("awkward")) animation = "awkward";
            else if (animation.Contains("happyPlayer")) animation = animation.Replace("happyPlayer", "happy");
            else if (animation.Contains("rollEyes")) animation = "rolleyes";
            else if (animation.Contains("somethingInEye")) animation = "somethingineye";
            else if (animation.Contains("shocked")) animation = "shocked";
            else if (animation.Contains("selected")) animation = "selected_LOOP";
            else if (animation.Contains("poked")) animation = "poked";

            // Suffixes are stripped after the mapping rules above, and only the first matching
            // rule applies; for example, happyPlayer_speech becomes happy_speech through the rules
            // and happy here.
            animation = animation.Replace("_speech", string.Empty);
			animation = animation.Replace("_speak", string.Empty);
            animation = animation.Replace("_player", string.Empty);

			return animation;
    }

    void SetupAnimationAudioClipNameDict() {
		// Add throws on a repeated key, and this runs only while the table is empty; several
		// animations can share one clip, as both clenching variants do.
		animationToAudioClipNameDict.Add("agreeing01_crowd_speech", "agreeing01");
		animationToAudioClipNameDict.Add("agreeing02_crowd_speech", "agreeing02");
		animationToAudioClipNameDict.Add("clenching01", "clenching");
		animationToAudioClipNameDict.Add("clenching02", "clenching");
        animationToAudioClipNameDict.Add("flirty_blow_kiss", "RPS_rock");
        animationToAudioClipNameDict.Add("flirty_flutter_eyes", "RPS_scissors");
        animationToAudioClipNameDict.Add("flirty_wink", "RPS_paper");
        animationToAudioClipNameDict.Add("hypno_agreeing_speech", "agreeing01");
        animationToAudioClipNameDict.Add("hypno_distraught", "distraught");
        animationToAudioClipNameDict.Add("hypno_thinking_speech", "thinking");
        animationToAudioClipNameDict.Add("nervous_player", "worried");
	}
}
