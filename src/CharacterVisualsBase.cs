/*
 * Builds a character's look from spreadsheet tables and hands the resulting sprites and colours to
 * abstract hooks that a subclass implements. GenerateCharacter stores character.Appearance in
 * currentAppearance, runs the hair, eyes, skin, clothes and headwear steps in that order, and
 * finally sets up a CharacterAnimator if one is attached. Each step uses appearance indices as row
 * numbers into tables from CharacterAppearance.GetSpreadsheetTableForCharacterAssets. It turns
 * slash-separated number cells into colours and name cells into sprites, where the text "null"
 * means no sprite. The skin step also stores the blusher and eyeshadow colours, and SetNaked reads
 * currentAppearance, so both expect GenerateCharacter to have run first.
 */
using UnityEngine;

public abstract class CharacterVisualsBase : MonoBehaviour
{
    /// <summary>
    /// Supplies Appearance, genderNumber and outerTypeNumber. genderNumber 0 selects the male
    /// clothing collection and skips makeup.
    /// </summary>
    public Character character;

    /// <summary>
    /// Used for hair, facial hair, face, body, nose, mouth, eyebrows, glasses, earrings, and hats
    /// numbered above 21.
    /// </summary>
    public SpriteCollection baseSpriteCollection;
    /// <summary>
    /// Clothing sprites come from one of these two collections, chosen by genderNumber.
    /// </summary>
    public SpriteCollection maleSpriteCollection;
    public SpriteCollection femaleSpriteCollection;
    public SpriteCollection eyesCollection;
    public SpriteCollection hatsCollection;

    /// <summary>
    /// Forces the alien variants even when Top.Instance is absent or its useAlienMode is off.
    /// </summary>
    public bool testAlienMode;

    /// <summary>
    /// Set at the start of GenerateCharacter. Every Make step and SetNaked index their tables with
    /// its fields.
    /// </summary>
    protected CharacterAppearance currentAppearance;

    /// <summary>
    /// NonSerialized keeps Unity from saving this, so it holds a value only after MakeEyes has run.
    /// </summary>
    [System.NonSerialized]
    public string defaultEyes;

    /// <summary>
    /// The two-digit number at the end of defaultEyes.
    /// </summary>
    [System.NonSerialized]
    public int defaultEyesNumber;

    /// <summary>
    /// defaultEyebrows and defaultMouth are stored without the "_01" suffix that the Make steps
    /// append when first showing them.
    /// </summary>
    [System.NonSerialized]
    public string defaultEyebrows;

    [System.NonSerialized]
    public string defaultMouth;
    /// <summary>
    /// Set only for characters whose genderNumber is not 0. SetAlpha in CharacterVisuals scales
    /// these to fade makeup.
    /// </summary>
    protected Color blusherColor;
    protected Color eyeshadowColor;

    /// <summary>
    /// Each hook is called once by its Make step and receives sprites that are null wherever the
    /// table said "null".
    /// </summary>
    protected abstract void SetHairAssets(Sprite hairShort, Sprite hairLong, Sprite facialHair, Color hairColor);
    protected abstract void SetEyeAssets(Sprite eyes, Color eyeColor);
    protected abstract void SetSkinAssets(Sprite body, Sprite face, Sprite mouth, Sprite nose, Color color);
    protected abstract void SetMakeupAssets(bool blusher, bool eyeshadow, Color blusherColor, Color eyeshadowColor, Color lipsColor);
    protected abstract void DisableMakeup();
    protected abstract void SetClothesAssets(Sprite innerClothes, Sprite outerClothes, Sprite clothesAccessory, Color innerClothesColor, Color outerClothesColor, Color accessoryColor, string accessoryDepth);
    protected abstract void SetHeadWearAssets(Sprite glasses, Sprite earring, Sprite hairAccessory, Color glassesColor, Color earringColor, Color accessoryColor);

    /// <summary>
    /// Swaps sprites by name. The Make steps call these with the default names plus "_01", and as
    /// public methods they can take other names too.
    /// </summary>
    public abstract void ChangeMouth(string spriteName);
    public abstract void ChangeEyebrows(string spriteName);
    public abstract void ChangeEyes(string spriteName, bool showPupils);

    public void GenerateCharacter()
    {
        // Every step below indexes its tables through this field.
        currentAppearance = character.Appearance;

        MakeHair();
        MakeEyes();
        MakeSkin();
        MakeClothes();
        MakeHeadWear();

        // The animator is set up only after every slot has its sprite, and the component is
        // optional.
        CharacterAnimator anim = GetComponent<CharacterAnimator>();
        if (anim != null)
        {
            anim.Setup();
        }
    }

    private void MakeHair()
    {
        //load assets' data
        SpreadsheetTable eyebrowsTable = SpreadsheetDatabase.Instance.GetTable("eyebrows");
        // Column 1 of the chosen eyebrows row holds the base name, and the "_01" variant is shown
        // first.
        defaultEyebrows = eyebrowsTable.arrayData[currentAppearance.eyebrows][1];

        //MAKE EYEBROWS
        ChangeEyebrows(defaultEyebrows + "_01");

        string hairShortSpriteName, hairLongSpriteName, facialHairSpriteName;

        // Hairstyle rows give the short-hair sprite in column 1 and the long-hair sprite in column
        // 2. Either may be "null", and that slot is then hidden.
        SpreadsheetTable hairstyleTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.Hairstyle, character);
        hairShortSpriteName = hairstyleTable.arrayData[currentAppearance.hairstyle][1];
        hairLongSpriteName = hairstyleTable.arrayData[currentAppearance.hairstyle][2];

        SpreadsheetTable facialHairTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.FacialHair, character);
        facialHairSpriteName = facialHairTable.arrayData[currentAppearance.facial_hair][1];

        string[] color;
        SpreadsheetTable hairColorTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.HairColor, character);
        // A cell such as "120/80/40" splits into three parts that are parsed as integers for
        // MakeColorRGB. A cell with fewer parts or non-numeric text throws.
        color = hairColorTable.arrayData[currentAppearance.colour_hair][1].Split('/');
        Color hairColor = ToolBox.MakeColorRGB(int.Parse(color[0]), int.Parse(color[1]), int.Parse(color[2]));

        // Hair and facial hair both come from baseSpriteCollection.
        Sprite hairShortSprite = GetSprite(baseSpriteCollection, hairShortSpriteName);
        Sprite hairLongSprite = GetSprite(baseSpriteCollection, hairLongSpriteName);



        Sprite facialHairSprite = GetSprite(baseSpriteCollection, facialHairSpriteName);

        SetHairAssets(hairShortSprite, hairLongSprite, facialHairSprite, hairColor);
    }

    /// <summary>
    /// The table value "null", as matched by ToolBox.StringCompare, yields a null sprite, which the
    /// hooks treat as hide. Any other name is looked up in the given collection.
    /// </summary>
    protected Sprite GetSprite(SpriteCollection collection, string spriteName)
    {
        if (ToolBox.StringCompare(spriteName, "null"))
        {
            return null;
        }
        else
        {
            return collection.GetSpriteByName(spriteName);
        }
    }


    private void MakeEyes()
    {
        //load assets' data
        SpreadsheetTable eyesTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.Eyes, character);

        // Alien mode ignores the eyes index and uses fixed row 19 for genderNumber 0 and row 20
        // for any other value.
        bool isalien = (testAlienMode || (Top.Instance != null && Top.Instance.useAlienMode));
        if (isalien)
        {
            int alienIndex;
            if(character.genderNumber == 0){
                alienIndex = 19;
            }
            else{
                alienIndex = 20;
            }
            defaultEyes = eyesTable.arrayData[alienIndex][1];
        }
        else{
            defaultEyes = eyesTable.arrayData[currentAppearance.eyes][1];
        }
        // The last two characters of the eyes name must be digits: a name ending in "07" gives 7,
        // and shorter names or other endings throw.
        defaultEyesNumber = int.Parse(defaultEyes.Substring(defaultEyes.Length - 2, 2));

        //MAKE EYES

        ChangeEyes(defaultEyes, true);
        SpreadsheetTable eyesColorTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.EyeColor, character);

        string[] color;
        color = eyesColorTable.arrayData[currentAppearance.colour_eyes][1].Split('/');
        Color eyeColor = ToolBox.MakeColorRGB(int.Parse(color[0]), int.Parse(color[1]), int.Parse(color[2]));

        // The same eyes sprite that ChangeEyes already set is passed again, and SetEyeAssets then
        // applies the pupils and eye colour.
        Sprite eyesSprite = GetSprite(eyesCollection, defaultEyes);

        SetEyeAssets(eyesSprite, eyeColor);
    }


    private void MakeSkin()
    {
        //load assets' data
        SpreadsheetTable faceTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.Face, character);
        string faceSpriteName = faceTable.arrayData[currentAppearance.face][1];

        SpreadsheetTable bodyTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.Body, character);
        string bodySpriteName = bodyTable.arrayData[currentAppearance.body][1];

        SpreadsheetTable noseTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.Nose, character);
        string noseSpriteName = noseTable.arrayData[currentAppearance.nose][1];

        // Alien mode replaces the nose with fixed row 11 and later shifts the skin colour row by
        // 6, so colour_skin 2 reads row 8.
        bool isalien = (testAlienMode || (Top.Instance != null && Top.Instance.useAlienMode));
        if (isalien)
        {
            int alienIndex = 11;
            noseSpriteName = noseTable.arrayData[alienIndex][1];
        }

        SpreadsheetTable mouthTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.Mouth, character);
        // Kept without a suffix; the mouth is first shown as the "_01" variant both through
        // ChangeMouth and through SetSkinAssets below.
        defaultMouth = mouthTable.arrayData[currentAppearance.mouth][1];

        //MAKE MOUTH
        ChangeMouth(defaultMouth + "_01");

        int skinIndex = currentAppearance.colour_skin;

        if (isalien)
        {
            skinIndex += 6;
        }

        string[] color;
        SpreadsheetTable skinColorTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.SkinColour, character);
        color = skinColorTable.arrayData[skinIndex][1].Split('/');
        Color skinColor = ToolBox.MakeColorRGB(int.Parse(color[0]), int.Parse(color[1]), int.Parse(color[2]));

        Sprite bodySprite = GetSprite(baseSpriteCollection, bodySpriteName);
        Sprite faceSprite = GetSprite(baseSpriteCollection, faceSpriteName);
        Sprite mouthSprite = GetSprite(baseSpriteCollection, defaultMouth + "_01");
        Sprite noseSprite = GetSprite(baseSpriteCollection, noseSpriteName);

        SetSkinAssets(bodySprite, faceSprite, mouthSprite, noseSprite, skinColor);

        // genderNumber 0 gets no makeup and leaves blusherColor and eyeshadowColor untouched. Any
        // other value reads makeup columns 2 to 4.
        if (character.genderNumber == 0)
        {
            DisableMakeup();
        }
        else 
        {

            //load assets' data
            string blusherColorName, eyeshadowColorName;

            string lipsColorName;

            SpreadsheetTable makeupTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.Makeup, character);
            blusherColorName = makeupTable.arrayData[currentAppearance.make_up][2];
            eyeshadowColorName = makeupTable.arrayData[currentAppearance.make_up][3];
            lipsColorName = makeupTable.arrayData[currentAppearance.make_up][4];

            // Makeup colour cells carry four parts, red/green/blue/alpha. "null" gives a fully
            // transparent black and also turns the matching slot off in SetMakeupAssets.
            if (eyeshadowColorName == "null")
            {
                eyeshadowColor = ToolBox.MakeColorRGBA(0, 0, 0, 0);
            }
            else
            {
                string[] color2;
                color2 = eyeshadowColorName.Split('/');
                eyeshadowColor = ToolBox.MakeColorRGBA(int.Parse(color2[0]), int.Parse(color2[1]), int.Parse(color2[2]), int.Parse(color2[3]));
            }

            if (blusherColorName == "null")
            {
                blusherColor = ToolBox.MakeColorRGBA(0, 0, 0, 0);
            }
            else
            {
                string[] color2;
                color2 = blusherColorName.Split('/');
                blusherColor = ToolBox.MakeColorRGBA(int.Parse(color2[0]), int.Parse(color2[1]), int.Parse(color2[2]), int.Parse(color2[3]));
            }

            Color lipsColor = Color.white;


            // Without a lips colour, the lips use the lips colour table row for colour_skin,
            // without the alien offset given to the skin row, and alpha is fixed at 1.
            if (lipsColorName == "null")
            {
                string[] color2;
                SpreadsheetTable lipsColorTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.LipsColour, character);
                color2 = lipsColorTable.arrayData[currentAppearance.colour_skin][1].Split('/');
                lipsColor = ToolBox.MakeColorRGBAf(int.Parse(color2[0]), int.Parse(color2[1]), int.Parse(color2[2]), 1f);
            }
            else
            {
                string[] color2;
                color2 = lipsColorName.Split('/');
                lipsColor = ToolBox.MakeColorRGBA(int.Parse(color2[0]), int.Parse(color2[1]), int.Parse(color2[2]), int.Parse(color2[3]));
            }

            //MAKE MAKEUP
            SetMakeupAssets(!ToolBox.StringCompare(blusherColorName, "null"), !ToolBox.StringCompare(eyeshadowColorName, "null"), blusherColor, eyeshadowColor, lipsColor);
        }
    }


    private void MakeClothes()
    {
        // genderNumber 0 takes clothing from maleSpriteCollection and every other value from
        // femaleSpriteCollection.
        SpriteCollection clothingCollection = (character.genderNumber == 0 ? maleSpriteCollection : femaleSpriteCollection);

        //load assets' data
        SpreadsheetTable clothingInnerTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.ClothingInner, character);
        string clothingInnerSpriteName = clothingInnerTable.arrayData[currentAppearance.clothing_inner][1];
        SpreadsheetTable clothesInnerColorTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.ClothingInnerColour, character);
        string clothingInnerColorName = clothesInnerColorTable.arrayData[currentAppearance.colour_clothes_inner][1];

        string[] color;
        color = clothingInnerColorName.Split('/');
        Color clothingInnerColor = ToolBox.MakeColorRGB(int.Parse(color[0]), int.Parse(color[1]), int.Parse(color[2]));

        SpreadsheetTable clothingOuterTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.ClothingOuter, character);
        string clothingOuterSpriteName = clothingOuterTable.arrayData[currentAppearance.clothing_outer][1];
        Color clothingOuterColor = Color.white;

        string clothingOuterColorName;
        string[] color1;
        // Outer and accessory colours are parsed only when their sprite name is not "null". Both
        // read rows of the inner colour table, by colour_clothes_outer and
        // colour_clothes_accessory, and otherwise stay white.
        if (clothingOuterSpriteName != "null")
        {
            clothingOuterColorName = clothesInnerColorTable.arrayData[currentAppearance.colour_clothes_outer][1];
            color1 = clothingOuterColorName.Split('/');
            clothingOuterColor = ToolBox.MakeColorRGB(int.Parse(color1[0]), int.Parse(color1[1]), int.Parse(color1[2]));
        }


        string accessoryBodySpriteName, accessoryBodyDepth;
        // -1 means no body accessory: the name becomes "null" and no depth is read from the table.
        if (currentAppearance.accessories_body == -1)
        {
            accessoryBodySpriteName = "null";
            accessoryBodyDepth = string.Empty;
        }
        else
        {
            //load assets' data
            SpreadsheetTable accessoryBodyTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.AccessoryBody, character);
            accessoryBodySpriteName = accessoryBodyTable.arrayData[currentAppearance.accessories_body][1];
            // Column 2 is the depth keyword that SetClothesAssets matches against "skin" and
            // "inner".
            accessoryBodyDepth = accessoryBodyTable.arrayData[currentAppearance.accessories_body][2];
        }

        Color accessoryBodyColor = Color.white;

        string accessoryColorName;
        string[] color2;
        if (accessoryBodySpriteName != "null")
        {
            accessoryColorName = clothesInnerColorTable.arrayData[currentAppearance.colour_clothes_accessory][1];
            color2 = accessoryColorName.Split('/');
            accessoryBodyColor = ToolBox.MakeColorRGB(int.Parse(color2[0]), int.Parse(color2[1]), int.Parse(color2[2]));
        }

        //MAKE CLOTHES
        Sprite clothingInnerSprite = GetSprite(clothingCollection, clothingInnerSpriteName);
        Sprite clothingOuterSprite = GetSprite(clothingCollection, clothingOuterSpriteName);

        Sprite accessoryBodySprite = GetSprite(clothingCollection, accessoryBodySpriteName);

        // When neither clothing layer has a sprite and genderNumber is exactly 1, the fixed female
        // inner sprite is used. Its colour is replaced by the inner colour row with the highest
        // probability for character.outerTypeNumber.
        if(clothingInnerSprite == null && clothingOuterSprite == null && character.genderNumber == 1){
            clothingInnerSprite = GetSprite(femaleSpriteCollection, "clothing_inner_female28");
            CharacterAssetProbabilityReader innerClothesTable = new CharacterAssetProbabilityReader(clothesInnerColorTable);
            int probability = 0;
            int chosenIndex = 0;
            // The scan starts at row 1, and only a strictly higher probability wins, so ties keep
            // the earlier row; with probabilities 5, 9, 9 for rows 1 to 3, row 2 is chosen. If no
            // row scores above 0, the index stays 0.
            for(int i = 1; i < clothesInnerColorTable.arrayData.Length; i ++){
                int currentProb = innerClothesTable.GetProbability(i, character.outerTypeNumber);
                if(currentProb > probability){
                    chosenIndex = i;
                    probability = currentProb;
                }
            }
            string clothingInnerColorNameNew = clothesInnerColorTable.arrayData[chosenIndex][1];

            string[] color3;
            color3 = clothingInnerColorNameNew.Split('/');
            clothingInnerColor = ToolBox.MakeColorRGB(int.Parse(color3[0]), int.Parse(color3[1]), int.Parse(color3[2]));
        }
        SetClothesAssets(clothingInnerSprite, clothingOuterSprite, accessoryBodySprite, clothingInnerColor, clothingOuterColor, accessoryBodyColor, accessoryBodyDepth);
    }


    private void MakeHeadWear()
    {
        // One headwear colour table serves glasses, hair accessory and earring, each through its
        // own appearance index.
        SpreadsheetTable accessoriesColorTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.HeadwearColour, character);

        //load assets' data
        SpreadsheetTable glassesTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.Glasses, character);
        string glassesSpriteName = glassesTable.arrayData[currentAppearance.glasses][1];

        Color glassesColor = Color.white;

        string glassesColorName;
        string[] color;
        // Colours are parsed only for present items. Absent ones stay white and are hidden by
        // SetHeadWearAssets anyway.
        if (glassesSpriteName != "null")
        {
            glassesColorName = accessoriesColorTable.arrayData[currentAppearance.colour_glasses][1];
            color = glassesColorName.Split('/');
            glassesColor = ToolBox.MakeColorRGB(int.Parse(color[0]), int.Parse(color[1]), int.Parse(color[2]));
        }

        string accessoryHairSpriteName;
        SpriteCollection hatsSpriteCollection = hatsCollection;
        // -1 means no hair accessory.
        if (currentAppearance.accessories_hair == -1)
        {
            accessoryHairSpriteName = "null";
        }
        else
        {
            SpreadsheetTable accessoriesTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.AccessoryHair, character);
            accessoryHairSpriteName = accessoriesTable.arrayData[currentAppearance.accessories_hair][1];

            // Any name containing "hat" must end in two digits. Numbers above 21, such as 23, come
            // from baseSpriteCollection instead of hatsCollection.
            if (accessoryHairSpriteName.Contains("hat"))
            {
                int hatNumber = int.Parse(accessoryHairSpriteName.Substring(accessoryHairSpriteName.Length - 2, 2));
                if (hatNumber > 21)
                {
                    hatsSpriteCollection = baseSpriteCollection;
                }
            }
        }

        Color accessoryHairColor = Color.white;
        string accessoryHairColorName;
        string[] color2;

        if (accessoryHairSpriteName != "null")
        {
            accessoryHairColorName = accessoriesColorTable.arrayData[currentAppearance.colour_hair_accessory][1];
            color2 = accessoryHairColorName.Split('/');
            accessoryHairColor = ToolBox.MakeColorRGB(int.Parse(color2[0]), int.Parse(color2[1]), int.Parse(color2[2]));
        }

        SpreadsheetTable earringsTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.Earring, character);
        string earringSpriteName = earringsTable.arrayData[currentAppearance.earring][1];

        Color earringColor = Color.white;

        if (earringSpriteName != "null")
        {
            string earringColorName;
            string[] color3;
            earringColorName = accessoriesColorTable.arrayData[currentAppearance.colour_earring][1];
            color3 = earringColorName.Split('/');
            earringColor = ToolBox.MakeColorRGB(int.Parse(color3[0]), int.Parse(color3[1]), int.Parse(color3[2]));
        }

        //MAKE ACCESSORIES
        Sprite glassesSprite = GetSprite(baseSpriteCollection, glassesSpriteName);
        // Only the hair accessory uses the possibly switched collection; glasses and earrings
        // always come from baseSpriteCollection.
        Sprite hairAccessorySprite = GetSprite(hatsSpriteCollection, accessoryHairSpriteName);
        Sprite earringSprite = GetSprite(baseSpriteCollection, earringSpriteName);

        SetHeadWearAssets(glassesSprite, earringSprite, hairAccessorySprite, glassesColor, earringColor, accessoryHairColor);
    }

    /// <summary>
    /// Removes outer clothes, the body accessory and all headwear while keeping the inner colour
    /// from the appearance. genderNumber 1 keeps the fixed female inner sprite, and any other value
    /// gets a null inner sprite, which CharacterVisuals leaves active but empty. The "skin" depth
    /// has no effect because no accessory is passed.
    /// </summary>
    public void SetNaked()
    {

        SpreadsheetTable clothesInnerColorTable = CharacterAppearance.GetSpreadsheetTableForCharacterAssets(AssetCategory.ClothingInnerColour, character);
        string clothingInnerColorName = clothesInnerColorTable.arrayData[currentAppearance.colour_clothes_inner][1];

        string[] color;
        color = clothingInnerColorName.Split('/');
        Color clothingInnerColor = ToolBox.MakeColorRGB(int.Parse(color[0]), int.Parse(color[1]), int.Parse(color[2]));

        if(character.genderNumber == 1){
            SetClothesAssets(GetSprite(femaleSpriteCollection, "clothing_inner_female28"), null, null, clothingInnerColor, Color.white, Color.white, "skin");
        }
        else{
            SetClothesAssets(null, null, null, clothingInnerColor, Color.white, Color.white, "skin");
        }

        // Passing null for all three hides every headwear slot.
        SetHeadWearAssets(null, null, null, Color.white, Color.white, Color.white);
    }
}
