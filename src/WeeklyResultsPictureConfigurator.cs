/*
 * Chooses and colours the backdrop for a results picture from the serialized configs array. The
 * config is picked with Unity's random generator seeded by the message text. Each image's tint is
 * picked with the generator reseeded by the character, so a repeated message or character
 * reproduces the same picture. The global random state is saved and restored around each seeding,
 * so other random draws are unaffected. Colour keys are looked up in the interior_colours table,
 * and their parsed lists are cached per sprite name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class WeeklyResultsPictureConfigurator : MonoBehaviour
{
    [Serializable]
    public class ImageConfigData
    {
        public string backgroundName = string.Empty;
        public string subImageName1 = string.Empty;
        public string subImageName2 = string.Empty;
        public string subImageName3 = string.Empty;

        /// <summary>
        /// Comma-separated colour keys into the interior_colours table; one is picked per
        /// character.
        /// </summary>
        public string backgroundColors = string.Empty;
        public string subImage1Colors = string.Empty;
        public string subImage2Colors = string.Empty;
        public string subImage3Colors = string.Empty;

        private bool isInterior;
    }

    public ImageConfigData[] configs;

    private Dictionary<string, string[]> cachedConfigColors = new Dictionary<string, string[]>();
    /// <summary>
    /// One reused row instance, filled by TryGetRowByKey on each lookup.
    /// </summary>
    private SpreadsheetTableRow spreadsheetRow = new SpreadsheetTableRow();
    public void SetupPictureWithRandomConfig(UIWeeklyResultsPicture picture, Character clientCharacter, string text)
    {
        Random.State originalState = Random.state;

        // init the seed with a value based on the text for the board item so the picture is the same for a character and text
        Random.InitState(MakeHashcodeForMessageText(text));
        // Integer Range excludes the top, so any index from 0 to Length-1 can come up; configs
        // must not be empty.
        ImageConfigData data = configs[Random.Range(0, configs.Length)];

        SetupImage(picture.pictureBackground, data.backgroundName, data.backgroundColors, clientCharacter);
        // Sub-images are resized to their sprite's native size, while the background keeps its
        // layout size.
        SetupImage(picture.pictureSubImage1, data.subImageName1, data.subImage1Colors, clientCharacter, true);
        SetupImage(picture.pictureSubImage2, data.subImageName2, data.subImage2Colors, clientCharacter, true);
        SetupImage(picture.pictureSubImage3, data.subImageName3, data.subImage3Colors, clientCharacter, true);
        
        Random.state = originalState;
    }

    private void SetupImage(UIImage image, string imageSpriteName, string imageColors, Character character, bool setNativeSize = false)
    {
        // An empty sprite name hides that image instead of leaving a previous sprite visible.
        if (!string.IsNullOrEmpty(imageSpriteName))
        {
            SceneToolbox.SetActive(image.gameObject, true);
            image.ChangeSprite(imageSpriteName);
            SetupImageColor(image, imageSpriteName, imageColors, character);
            if (setNativeSize)
                image.SetNativeSize();
        }
        else
        {
            SceneToolbox.SetActive(image.gameObject, false);
        }
    }

    private void SetupImageColor(UIImage image, string colorKey, string colorStr, Character character)
    {
        if (!string.IsNullOrEmpty(colorStr))
        {
            Random.State originalState = Random.state;
            Random.InitState(MakeHashcodeForCharacter(character));

            string[] colors = null;
            // The cache is keyed by sprite name, so the colour list parsed first for a sprite is
            // reused for later calls with that name.
            if (cachedConfigColors.ContainsKey(colorKey))
            {
                colors = cachedConfigColors[colorKey];
            }
            else
            {
                colors = ToolBox.GetArrayFromCommaSeperatedString(colorStr);
                cachedConfigColors.Add(colorKey, colors);
            }

            int colorIndex = Random.Range(0, colors.Length);
            SpreadsheetTable colorTable = SpreadsheetDatabase.Instance.GetTable("interior_colours");
            if (colorTable.TryGetRowByKey(colors[colorIndex], ref spreadsheetRow))
            {
                // Column 1 holds slash-separated channels, so "120/80/200" gives MakeColorRGB(120,
                // 80, 200).
                string[] rgb = spreadsheetRow.GetValueFromColumnIndex(1).Split('/');
                image.color = ToolBox.MakeColorRGB(int.Parse(rgb[0]), int.Parse(rgb[1]), int.Parse(rgb[2]));
            }
            else
            {
                Debug.LogError("Picture config - could not find color " + colors[colorIndex]);
            }

            Random.state = originalState;
        }
        else
        {
            // With no colour list the image gets a plain gray tint.
            image.color = Color.gray;
        }
    }

    private int MakeHashcodeForMessageText(string text)
    {
        return text.GetHashCode();
    }

    private int MakeHashcodeForCharacter(Character character)
    {
        // use the name in the hashcode as people can have the same name out of a crowd, and the same picture will appear for different people
        string uniqueName = character.firstName[0] + character.lastName;
        // A char plus a string concatenates, so an initial A and last name Baker hash the string
        // "ABaker".
        return uniqueName.GetHashCode();
    }
}
