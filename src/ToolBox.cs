using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Globalization;
using Random = UnityEngine.Random;

public static class ToolBox
{
	/// <summary>
	/// Random.Range with floats can return both 0 and 1; this is true only when the roll lands
	/// above 0.5.
	/// </summary>
	public static bool RandomBool()
	{
		return (Random.Range(0.0f, 1.0f) > 0.5f);
	}

    /// <summary>
    /// The int overload of Random.Range excludes total, so rolls run 0 to total-1. Example: number
    /// 3, total 10 passes on 0, 1 or 2, a 30% chance. A number of total or more always passes.
    /// </summary>
    public static bool ProbabilityCheck(int number, int total = 100)
	{
        return Random.Range(0, total) < number;
	}

    #region Shuffle Arrays/Lists

    // Simple shuffling for a BetterList
    public static void Shuffle<T>(this BetterList<T> list)
    {
        // Shuffles in place; lists of zero or one element are left as they are.
        int n = list.size;
        while (n > 1)
        {
            n--;
            int k = Random.Range(0, list.size);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    // Shuffles a BetterList so elements of the same type are not too close together
    public static BetterList<T> ShuffleWithoutClumping<T>(BetterList<T> list)
    {
        // Create an info wrapper for each element that tracks how many of each type we have
        BetterList<ShuffleInfo<T>> infos = new BetterList<ShuffleInfo<T>>();
        // Counts each distinct item, grouped by Equals. Find returns null for an item not yet
        // seen, because ShuffleInfo is a class, and that null starts a new group.
        for (int i = 0; i < list.Count; i++)
        {
            T item = list[i];
            ShuffleInfo<T> info = infos.Find(findInfo => findInfo.item.Equals(item));
            if (info == null)
            {
                info = new ShuffleInfo<T>();
                info.item = item;
                infos.Add(info);
            }
            info.count++;
        }

        // With one distinct item, or an empty list, the input list itself is returned. Otherwise a
        // new list is built and the input is left unchanged.
        if (infos.Count <= 1)
        {
            // We can only have 1 or zero element types, which means we need not sort them any further
            return list;
        }

        BetterList<T> shuffledList = new BetterList<T>();
        
        // Sort infos by largest count to smallest count.
        // This way we will try to place as many of the largest element into our list first and then all of
        // the next and so on. The later elements we'll be placing at random places this way since there is not enough
        // room, but at least we won't flood it with the smallest elements first
        infos.Sort((a, b) => (b.count.CompareTo(a.count)));

        int maxCount= infos[0].count; // Track how many of the largest element we have

        // This is never zero here, since at least two item types exist.
        int totalElementsLeftToPlace = list.size - maxCount;

        int index = 0;
        // Example: A×4, B×2, C×2. A is appended as AAAA. maxCount / left is 4 / 4 = 1, so B is
        // inserted at 0 and 2, giving BABAAA. index carries over between types, so C goes in at 4
        // and 6, giving BABACACA.
        for (int i = 0; i < infos.Count; ++i)
        {
            ShuffleInfo<T> shuffleInfo = infos[i];
            // This is read once per type, so the whole first (largest) type is appended before any
            // insertion happens.
            int elementsInList = shuffledList.Count;

            // Set the alternate index value to use as we place elements. 
            // If we had just one single element we would use 1 as the order means
            // we put as many of the largest element into the list first then the others
            // Since we have more than 1 element type we need to adjust appropriately 
            // based on the relation of the largest element to the others (totalElementsLeftToPlace)

            int altIndex = maxCount / totalElementsLeftToPlace;
            // When the largest type is outnumbered by the rest, spacing comes from the current
            // list length over this type's count. Example: 4 placed and 2 to insert gives a gap of
            // 2.
            if (altIndex == 0)
            {
                // Max count is lower than total elements left, so we get the value by using
                // the ratio of our current element count to the one we are about to place
                altIndex = elementsInList / shuffleInfo.count;
            }
            
            // Since we alter our index as we insert values, we need to wrap
            // it around to the beginning of our shuffled list
            if (index > list.size)
            {
                index -= list.size;
            }

            for (int k = 0; k < shuffleInfo.count; ++k)
            {
                if (elementsInList == 0)
                {
                    shuffledList.Add(shuffleInfo.item);
                }
                else
                {
                    shuffledList.Insert(index, shuffleInfo.item);
                    index += altIndex + 1;
                }
            }
        }
        
        // Just to make things a little bit more evenly distributed, move every element up a random amount.
        // This way, if one element type has exactly 2 then they'll never be first and last or unevenly distributed
        int randomElementsFromStart = Random.Range(0, shuffledList.Count);
        MoveListElementsUp<T>(shuffledList, randomElementsFromStart);
        
        return shuffledList;
    }

    public class ShuffleInfo<T>
    {
        public T item;
        public int count = 0;
    }

    // Takes a list and rotates all elements up. So the last element would become the first, the first would become the second and so on.
    public static void MoveListElementsUp<T>(BetterList<T> list, int amount)
    {
        // Each pass rotates by one, so the cost is amount × Count. An amount of zero or less
        // changes nothing. Example: [a, b, c] with amount 1 becomes [c, a, b].
        if (list.Count > 1)
        {
            for (int i = 0; i < amount; ++i)
            {
                T last = list[list.size - 1];
                for (int j = 0; j < list.Count; ++j)
                {
                    T current = list[j];
                    list[j] = last;
                    last = current;
                }
            }
        }
    }

    // Simple Predicate find implementation for a BetterList
    public static T Find<T>(this BetterList<T> list, Predicate<T> match)
    {
        // Returns default(T) when nothing matches, which for classes is null and cannot be told
        // apart from a stored null.
        for (int i = 0; i < list.size; i++)
        {
            if (match(list[i]))
            {
                return list[i];
            }
        }

        return default(T);
    }

    // Shuffle for arrays
    public static void Shuffle<T>(T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            n--;
            int k = Random.Range(0, array.Length);
            T value = array[k];
            array[k] = array[n];
            array[n] = value;
        }
    }

    #endregion


    // Return true if any element in the array is the element passed
    // Use the IndexOf() function if you need a return value
    public static bool ArrayContains<T>(T[] array, T element)
    {
        bool found = false;

        // Null entries are skipped, so they never count as a match.
        for(int i = 0; i < array.Length; ++i)
        {
            if (array[i] != null)
            {
                if (array[i].Equals(element))
                {
                    found = true;
                    break;
                }
            }
        }

        return found;
    }

    public static bool IsOdd(int number)
    {
        // C# % keeps the sign of the dividend, so -3 % 2 is -1. Testing != 0 keeps negative odd
        // numbers correct.
        return (number % 2) != 0;
    }

    #region Color Utilities

    public static Color MakeColorRGB(int r, int g, int b)
    {
        return MakeColorRGBA(r, g, b, 255);
    }

    public static Color MakeColorRGBA(int r, int g, int b, int a)
    {
        return MakeColorRGBAf(r, g, b, (a / 255.0f));
    }

    // Creates a color given rgb values from 0-255 and a non normalized alpha from 0-1
    public static Color MakeColorRGBAf(int r, int g, int b, float a)
    {
        // Components are divided by 255 without clamping, so 128 gives about 0.502 and values over
        // 255 give more than 1.
        return new Color((r / 255.0f), (g / 255.0f), (b / 255.0f), a);
    }

    // Changes the color's alpha component to the value given
    public static Color ColorAlpha(this Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }

    #endregion


    /////////////////////////////////////// FILE IO ///////////////////////////////////////

    #region FileIO

    public static bool FileEquals(string path1, string path2)
    {
        // Both files are read whole into memory. A missing file throws from File.ReadAllBytes.
        byte[] file1 = File.ReadAllBytes(path1);
        byte[] file2 = File.ReadAllBytes(path2);
        return ByteArraysEqual(file1, file2);
    }

    public static bool ByteArraysEqual(byte[] array1, byte[] array2)
    {
        // Arrays of different lengths return false before any byte is compared.
        if (array1.Length == array2.Length)
        {
            for (int i = 0; i < array1.Length; i++)
            {
                if (array1[i] != array2[i])
                {
                    return false;
                }
            }
            return true;
        }

        return false;
    }

    #endregion


    /////////////////////////////////////// STRING MANIPULATION ///////////////////////////////////////

    #region String Manipulation

    public static string UpperCaseFirst(this string name)
    {
        // Needs at least one character, since an empty string throws on name[0]. The invariant
        // rules keep the result independent of the device language.
        return char.ToUpperInvariant(name[0]) + name.Substring(1);
    }

    public static string LowerCaseFirst(string name)
    {
        return char.ToLowerInvariant(name[0]) + name.Substring(1);
    }

    /// <summary>
    /// Capitalises the first letter, and the first letter or digit after each '.', '?' or '!'. The
    /// text must not be empty.
    /// </summary>
    public static string CheckSentences(this string text)
    {
        // Capitalize first letter of the whole string
        if (char.IsLetter(text[0]) && !char.IsUpper(text[0]))
        {
            char first = text[0];
            text = text.Remove(0, 1);
            text = text.Insert(0, char.ToUpper(first).ToString());
        }

        for (int i = 1; i < (text.Length); ++i)
        {
            if (IsCharEndOfSentence(text[i]))
            {
                // The scan starts two past the terminator, so the character right after it is
                // never examined. Example: "a. b" becomes "A. B".
                int j = (i + 2);
                if (j < text.Length)
                {
                    for (; j < text.Length; ++j)
                    {
                        bool isLetterOrDigit = char.IsLetterOrDigit(text[j]);
                        // A digit also ends the scan, and it is left unchanged.
                        if (isLetterOrDigit)
                        {
                            // If the preceeding character is a replacement symbol, skip replacing
                            // the capital letter using it as a part of a word or something.
                            if (ToolBox.IsCharReplaceSymbol(text[j - 1]))
                            {
                                break;
                            }

                            // If the preceeding character is an apostrophe, skip replacing the
                            // capital letter as it might be used as a part of a sentence
                            if (text[j-1] == '\'')
                            {
                                break;
                            }

                            char letter = text[j];
                            // If letter is lowercase, uppercase it :)
                            if (char.IsLower(letter))
                            {
                                text = text.Remove(j, 1);
                                text = text.Insert(j, char.ToUpper(letter).ToString());
                            }

                            // Finish the inner for() loop and set the outer for loop i
                            // This greatly improves speed
                            i = j;
                            break;
                        }
                    }
                }
            }
        }

        return text;
    }

	// Performs a check for any punctuation and capitalizes the next word after it accordingly
	public static void CheckSentences(StringBuilder sb)
	{	
		// Capitalize first letter of the whole string
		if(char.IsLetter(sb[0]) && !char.IsUpper(sb[0]))
		{
			char first = sb[0];
			sb[0] = char.ToUpper(first);
		}
		
		for(int i = 1; i < sb.Length; ++i)
		{
			if(IsCharEndOfSentence(sb[i]))
			{
				// Same rules as the string overload, but edits in place and has no apostrophe
				// check.
				int j = (i + 2);
				if(j < sb.Length)
				{
					for(; j < sb.Length; ++j)
					{
						bool isLetterOrDigit = char.IsLetterOrDigit(sb[j]);
						if(isLetterOrDigit)
						{
							// If the preceeding character is a replacement symbol, skip replacing
							// the capital letter using it as a part of a word or something.
							if(ToolBox.IsCharReplaceSymbol(sb[j-1]))
							{
								break;
							}
							
							char letter = sb[j];
							// If letter is lowercase, uppercase it :)
							if(char.IsLower(letter))
							{
								sb[j] = (char.ToUpper(letter));
							}
							
							// Finish the inner for() loop and set the outer for loop i
							// This greatly improves speed
							i = j;
							break;
						}
					}
				}
			}
		}
	}

	// Converts a number to its ordinal English name
	public static string GetNumberAsOrdinal(int num)
	{
		// num % 100 is the last two digits, so 11, 112 and 213 all get "th". 21 gives "21st", 122
		// gives "122nd".
		int lastTwoDigits = num % 100;
		if ((lastTwoDigits == 11) || (lastTwoDigits == 12) || (lastTwoDigits == 13)) 
		{
			return num + "th";
		}
		int lastDigit = num % 10;
		switch (lastDigit) 
		{
		default:
			return num + "th";
		case 1:
			return num + "st";
		case 2:
			return num + "nd";
		case 3:
			return num + "rd";
		}
	}

    public static string[] GetArrayFromCommaSeperatedString(string str)
    {
        // Empty fields are kept: "a,,b" gives "a", "" and "b", and an empty string gives one empty
        // entry.
        string[] results = str.Split(new char[] { ',' });
        for(int i = 0; i < results.Length; ++i)
        {
            results[i] = results[i].Trim();
        }

        return results;
    }

    public static bool StringCompare(this string a, string b)
    {
        // Unequal lengths return early. Nulls fall through to CompareOrdinal, where two nulls
        // compare equal. The comparison is case-sensitive.
        if ((a != null) && (b != null) && (a.Length != b.Length))
        {
            return false;
        }

        return (String.CompareOrdinal(a, b) == 0);
    }

    public static string GetStringWithoutIndefiniteArticle(string str)
    {
        // Only a lowercase "an " or "a ", including its space, is removed, and only once.
        if (str.StartsWith("an "))
        {
            return str.Substring(3, (str.Length - 3));
        }
        else if (str.StartsWith("a "))
        {
            return str.Substring(2, (str.Length - 2));
        }

        return str;
    }

    // Returns true if the delimited string contains the search value
    public static bool DelimitedStringContains(string delimitedString, string delimiter, string searchValue)
    {
        // A null or empty string or delimiter returns false. The delimiter is found ignoring case,
        // but tokens are compared case-sensitively. Example: "red,green" with "," finds "green".
        if ((!string.IsNullOrEmpty(delimitedString)) && (!string.IsNullOrEmpty(delimiter)))
        {
            int index = 0;
            int length = delimitedString.Length;
            while (index < length)
            {
                int delimiterLocation = delimitedString.IndexOf(delimiter, index, (length - index), StringComparison.OrdinalIgnoreCase);
                if (delimiterLocation > -1)
                {
                    // Compared over the token's length, so "home" also matches a house key such as
                    // "home12"; an empty token matches nothing.
                    if ((delimiterLocation > index) && String.CompareOrdinal(delimitedString, index, searchValue, 0, (delimiterLocation - index)) == 0)
                    {
                        return true;
                    }

                    index = delimiterLocation + delimiter.Length;
                }
                else
                {
                    // The last token has no delimiter after it, so it is compared up to the end of
                    // the string.
                    return String.CompareOrdinal(delimitedString, index, searchValue, 0, (length - index)) == 0;
                }
            }
        }

        return false;
    }

    public static bool IsCharVowel(char c)
    {
        // Only ASCII vowels count; 'y' and accented letters return false.
        return ((c == 'A' || c == 'a' || c == 'E' || c == 'e' || c == 'I' ||
                 c == 'i' || c == 'O' || c == 'o' || c == 'U' || c == 'u'));
    }

    public static bool IsCharEndOfSentence(char c)
    {
        return ((c == '.' || c == '?' || c == '!'));
    }

    public static bool IsCharReplaceSymbol(char c)
    {
        // '@' marks a placeholder, and CheckSentences leaves the letter after it alone.
        return (c == '@');
    }

    // Checks if the StringBuilder contains the string
    public static bool Contains(this StringBuilder sb, string text)
    {
        // text must not be empty, since text[0] throws otherwise. Matching is case-sensitive.
        for(int i = 0; i < sb.Length; ++i)
        {
            if(sb[i] == text[0])
            {
                int curTextIndex = 1;
                for(int k = 1; k < text.Length; ++k)
                {
                    int index = i + k;
                    if((index < sb.Length) && (sb[index] == text[k]))
                    {
                        curTextIndex++;
                    }
                    else
                    {
                        break;
                    }
                }
                if(curTextIndex == text.Length)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static void Clear(this StringBuilder sb)
    {
        // Setting Length to zero empties the builder; the .NET 3.5 profile has no
        // StringBuilder.Clear.
        sb.Length = 0;
    }

    // Thread Safe Float Parser. Slow, but only use this if you need thread safety
    public static bool TryParseFloat(string str, out float result)
    {
        // Invariant culture reads '.' as the decimal point on every device. NumberStyles.Any also
        // accepts thousands separators, so "1,234.5" parses as 1234.5 and "1,5" as 15.
        return float.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
    }

    // Thread safe float parser. Slow, but only use this if you need thread safety
    // Throws a format exception if the parse fails
    public static float ParseFloat(string str)
    {
        float result = 0.0f;
        if (TryParseFloat(str, out result)) return result;

        throw new FormatException("Trying to parse string as float failed.");
    }

    public static bool TryParseDouble(string str, out double result)
    {
        return Double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
    }

    public static double ParseDouble(string str)
    {
        double result = 0.0d;
        if (TryParseDouble(str, out result)) return result;

        throw new FormatException("Trying to parse string as double failed.");
    }

    #endregion // StringManipulation


    /////////////////////////////////////// Color Manipulation ///////////////////////////////////////
    // Some color functions

    #region Color Manipulation

    public static void RGBToHSV(float r, float g, float b, ref float hue, ref float saturation, ref float brightness)
    {
        // Inputs and outputs all lie in 0 to 1, with hue as a fraction of a full turn. Example:
        // (1, 0, 0) gives hue 0, and (0, 1, 0) gives 1/3.
        float min = Mathf.Min(Mathf.Min(r, g), b);
        float max = Mathf.Max(Mathf.Max(r, g), b);
        float delta = max - min;

        brightness = max;      // Brightness Calculations

        // Calculations for Saturation and Hue
        if (delta == 0)
        {
            hue = 0;
            saturation = 0;
        }
        else
        {
            // delta is nonzero here, so max is too, and no division below can be by zero.
            saturation = delta / max;

            float deltaR = (((max - r) / 6) + (delta / 2)) / delta;
            float deltaG = (((max - g) / 6) + (delta / 2)) / delta;
            float deltaB = (((max - b) / 6) + (delta / 2)) / delta;

            if (r == max) { hue = deltaB - deltaG; }
            else if (g == max) { hue = (1 / 3.0f) + deltaR - deltaB; }
            else if (b == max) { hue = (2 / 3.0f) + deltaG - deltaR; }

            // Wraps hue back into 0 to 1.
            if (hue < 0) { hue += 1; }
            if (hue > 1) { hue -= 1; }
        }
    }

    public static Color HSVToColor(float hue, float saturation, float brightness)
    {
        // Hue is expected in the range 0 to 1

        if (saturation == 0)
        {
            // Zero saturation gives grey. Every returned colour has alpha 1.
            return new Color(brightness, brightness, brightness);
        }
        else
        {
            // Each of the six sectors spans 1/6 of hue. Hue 1 is wrapped to 0 so it maps to red
            // rather than a seventh sector.
            hue *= 6;

			if(hue == 6)
			{
				hue = 0;
			}

            float i = (float)Mathf.Floor(hue);
            float f = hue - i;
            float aa = brightness * (1 - saturation);
            float bb = brightness * (1 - (saturation * f));
            float cc = brightness * (1 - (saturation * (1 - f)));

            // Example: hue 0.5, saturation 1, brightness 1 gives i 3, f 0, aa 0 and bb 1, so the
            // result is (0, 1, 1). Hue above 1 gives i of 6 or more and lands on the final return.
            if (i == 0)
                return new Color(brightness, cc, aa);

            if (i == 1)
                return new Color(bb, brightness, aa);

            if (i == 2)
                return new Color(aa, brightness, cc);

            if (i == 3)
                return new Color(aa, bb, brightness);

            if (i == 4)
                return new Color(cc, aa, brightness);

            return new Color(brightness, aa, bb);
        }
    }

    public static string ColorToHexNoAlpha(Color32 color)
    {
        // "X2" gives two uppercase hex digits per channel, with no '#'. Example: (255, 128, 0)
        // gives "FF8000".
        string hexColor = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");

        return hexColor;
    }

    #endregion
}
