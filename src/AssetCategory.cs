/// <summary>
/// The character asset numbers that CharacterAppearance.GetSpreadsheetTableForCharacterAssets and
/// RandomiseCharacterAssets take. They are plain ints because the callers pass them straight to
/// int parameters; the same numbers are used as literals by the create screens and the photofit
/// game (0 eye colour, 2 skin colour, 8 hair colour, 9 hairstyle, 12 inner clothes, ...).
/// </summary>
public static class AssetCategory
{
    public const int EyeColor = 0;
    public const int SkinColour = 2;
    public const int Face = 3;
    public const int Body = 4;
    public const int Nose = 5;
    public const int Mouth = 6;
    public const int Eyes = 7;
    public const int HairColor = 8;
    public const int Hairstyle = 9;
    public const int FacialHair = 10;
    public const int Makeup = 11;
    public const int ClothingInner = 12;
    public const int ClothingOuter = 13;
    public const int AccessoryBody = 14;
    public const int AccessoryHair = 15;
    public const int Glasses = 16;
    public const int Earring = 17;
    public const int ClothingInnerColour = 19;
    public const int HeadwearColour = 21;
    // Not an appearance slot: the lip colour for each skin colour, read by the skin colour index.
    public const int LipsColour = 24;
}
