/*
 * Test harness for character visuals. It creates a random character, changes its expression by
 * name, swaps in a character parsed from JSON, and saves a render camera's image as a PNG.
 * Generating a character and importing one both set the shared character and rebuild the visuals.
 * The export runs as a coroutine after the frame ends. It reads the render camera's target texture
 * and builds the file path from the optional path and name fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FullSerializer;
using TMPro;

public class UICharacterExpressionTesting : MonoBehaviour
{
    public UICharacterVisuals visuals;
    public TMP_InputField characterImportField;
    public TMP_InputField expressionInputField;

    public TMP_InputField exportFilePath;
    public TMP_InputField exportFileName;

    public CharacterAnimator animator;

    public Camera renderCamera;

    Character character;

    // Start is called before the first frame update
    void Start()
    {
        GenerateNewCharacter();
    }

    public void GenerateNewCharacter()
    {
        Gender sex;

        // The integer Random.Range excludes its upper bound, so this returns 0 or 1, an even
        // split.
        if (Random.Range(0, 2) == 0)
        {
            sex = Gender.Male;
        }
        else
        {
            sex = Gender.Female;
        }

        character = Character.Create();

        // These two random values are each in the range 0 to 9.
        character.NewSpecificCharacter((int)sex, Random.Range(0, 10), Random.Range(0, 10), 0, 1, false);

        character.Personality.RevealAll();

        // The character is registered with the game state as a temporary character.
        GameWorld.GameState.AddTemporaryCharacter(character);

        visuals.character = character;
        visuals.GenerateCharacter();
    }

    public void ChangeExpression()
    {
        animator.ChangeExpression(expressionInputField.text);
    }

    public void ImportCharacter()
    {
        string fsCharacterString = characterImportField.text;

        fsSerializer s = new fsSerializer();

        Character newCharacter;
        fsData data = fsJsonParser.Parse(fsCharacterString);

        // TryDeserialize fills an existing instance passed by ref. On failure the current
        // character stays as it was.
        newCharacter = new Character();

        if (s.TryDeserialize<Character>(data, ref newCharacter).Succeeded)
        {
            character = newCharacter;
            visuals.character = character;
            visuals.GenerateCharacter();
        }
    }

    IEnumerator ExportToPNG()
    {
        // The coroutine waits for the end of the frame before rendering and reading pixels.
        yield return new WaitForEndOfFrame();

        // ReadPixels reads from the active render texture, so the camera's target is made active
        // and the previous one is restored afterward.
        RenderTexture rendText = RenderTexture.active;
        RenderTexture.active = renderCamera.targetTexture;
        renderCamera.Render();

        // RGB24 holds no alpha channel, so transparency is not kept in the file.
        Texture2D cameraTexture = new Texture2D(renderCamera.targetTexture.width, renderCamera.targetTexture.height, TextureFormat.RGB24, false);
        cameraTexture.ReadPixels(new Rect(0, 0, renderCamera.targetTexture.width, renderCamera.targetTexture.height), 0, 0);
        cameraTexture.Apply();
        RenderTexture.active = rendText;

        byte[] bytes = cameraTexture.EncodeToPNG();
        // The encoded bytes are kept, so the temporary texture can be destroyed now.
        Destroy(cameraTexture);

        // These checks test the field references, not their text. The path and name are joined
        // with no separator, so "C:/out/" and "hero" give "C:/out/hero.png".
        if (exportFilePath != null)
        {
            if (exportFileName != null)
            {
                System.IO.File.WriteAllBytes(exportFilePath.text  + exportFileName.text + ".png", bytes);

                Debug.Log("Exported to: " + exportFilePath.text + exportFileName.text + ".png");
            }
            else
            {
                System.IO.File.WriteAllBytes(exportFilePath.text + "/character_render.png", bytes);

                Debug.Log("Exported to: " + exportFilePath.text + "/character_render.png");
            }
            
        }
        else
        {
            if (exportFileName != null)
            {
                System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + exportFileName.text + ".png", bytes);
               
                Debug.Log("Exported to: " + Application.persistentDataPath + "/" + exportFileName.text + ".png");
            }
            else
            {
                System.IO.File.WriteAllBytes(Application.persistentDataPath + "/character_render.png", bytes);

                Debug.Log("Exported to: " + Application.persistentDataPath + "/character_render.png");
            }
        }
    }

    public void ExportButtonPressed()
    {
        // A coroutine is needed because the export waits for the end of the frame.
        StartCoroutine(ExportToPNG());
    }

}
