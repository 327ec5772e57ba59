// Stand-in for TextMeshPro (TMPro): TMP_TextUtilities, finding the link under a point of a text.
// With no glyph geometry the rule is plain: the shown characters are taken as one line spread evenly
// across the text's rect, each as tall as the rect. The point (a screen point, seen through camera as
// RectTransformUtility does) picks the character under it, and the answer is the index in
// textInfo.linkInfo of the link holding that character, or -1 (outside the rect, or no link there).
namespace TMPro
{
    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, UnityEngine.Vector3 position, UnityEngine.Camera camera)
        {
            TMP_TextInfo info = text.textInfo;
            if (info.characterCount == 0 || info.linkInfo.Length == 0)
            {
                return -1;
            }
            UnityEngine.RectTransform rectTransform = text.rectTransform;
            UnityEngine.Vector2 local;
            if (!UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, position, camera, out local))
            {
                return -1;
            }
            UnityEngine.Rect rect = rectTransform.rect;
            if (!rect.Contains(local) || rect.width <= 0f)
            {
                return -1;
            }
            int character = UnityEngine.Mathf.Min(info.characterCount - 1, (int)((local.x - rect.xMin) / rect.width * info.characterCount));
            for (int i = 0; i < info.linkInfo.Length; i++)
            {
                TMP_LinkInfo link = info.linkInfo[i];
                if (character >= link.linkTextfirstCharacterIndex && character < link.linkTextfirstCharacterIndex + link.linkTextLength)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
