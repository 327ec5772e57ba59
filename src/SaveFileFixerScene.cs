/*
 * Reads a save file from a typed path and writes it back out as compact JSON or binary, optionally
 * through the string store conversion. Import tries binary parsing first and text JSON second,
 * keeping the parsed data in currentData, which both export methods need. Exports go to a path
 * built from the export field, falling back to the import file's directory.
 */
using UnityEngine;
using TMPro;
using System.IO;

public class SaveFileFixerScene : MonoBehaviour
{
    public TextMeshProUGUI importedText;
    public TextMeshProUGUI exportedText;

    public TMP_InputField importField;
    public TMP_InputField exportField;

    private FullSerializer.fsData currentData;

    void Start()
    {
        importedText.text = string.Empty;
        exportedText.text = string.Empty;
    }

    public void Import()
    {
        if (File.Exists(importField.text))
        {
            try
            {
                byte[] bytes = File.ReadAllBytes(importField.text);
                // If the binary parse or the conversion throws, the data is cleared so the text
                // attempt below runs.
                currentData = FullSerializer.fsBinaryParser.Parse(bytes);

                // A non-null conversion result replaces the parsed data; a null result leaves the
                // parsed data as it was.
                FullSerializer.fsData newData = fsDataStringStore.ConvertFromStringStore(currentData);

                if (!newData.IsNull)
                {
                    // Successfully converted and data now exists in a separate object
                    currentData = newData;
                }

                importedText.text = "Imported as binary";
            }
            catch
            {
                currentData = null;
            }

            // Only a failed binary attempt reaches this text parse.
            if (currentData == null)
            {
                try
                {
                    string jsonBlob = File.ReadAllText(importField.text);
                    currentData = FullSerializer.fsJsonParser.Parse(jsonBlob);

                    FullSerializer.fsData newData = fsDataStringStore.ConvertFromStringStore(currentData);

                    if (!newData.IsNull)
                    {
                        // Successfully converted and data now exists in a separate object
                        currentData = newData;
                    }

                    importedText.text = "Imported as text";
                }
                catch
                {
                    currentData = null;
                }
            }
            
            if(currentData == null)
            {
                // Both attempts threw. A missing file skips all of this and leaves the label and
                // data unchanged.
                importedText.text = "Import failed";
            }
        }
    }

    public void Load()
    {
    }

    public void ExportText(bool useStringStore)
    {
        string path = GetExportPath();

        if (currentData != null && !string.IsNullOrEmpty(path))
        {
            FullSerializer.fsData data = currentData;

            if (useStringStore)
            {
                // The result goes into the local variable only; currentData is not reassigned, so
                // later exports start from the imported form.
                data = fsDataStringStore.ConvertToStringStore(data);
            }

            string jsonBlob = FullSerializer.fsJsonPrinter.CompressedJson(data);

            File.WriteAllText(path, jsonBlob);
            exportedText.text = "Exported as text to " + path;

            if (useStringStore)
            {
                exportedText.text += " with string store";
            }
        }
        else
        {
            exportedText.text = "No export";
        }
    }

    public void ExportBinary(bool useStringStore)
    {
        string path = GetExportPath();

        if (currentData != null && !string.IsNullOrEmpty(path))
        {
            FullSerializer.fsData data = currentData;

            if (useStringStore)
            {
                data = fsDataStringStore.ConvertToStringStore(data);
            }

            byte[] bytes = FullSerializer.fsBinaryPrinter.ToBinary(data);
            File.WriteAllBytes(path, bytes);

            exportedText.text = "Exported as binary to " + path;

            if (useStringStore)
            {
                exportedText.text += " with string store";
            }
        }
        else
        {
            exportedText.text = "No export";
        }
    }

    /// <summary>
    /// If the export field holds a path whose directory exists, it is used as is. Otherwise the
    /// field is treated as a name inside the import file's directory: with import saves/a.dat and
    /// export fixed, the result is fixed.txt in saves. A bare name has an empty directory and
    /// always takes the fallback. Either way .txt is appended, and null means no export.
    /// </summary>
    private string GetExportPath()
    {
        string directory = Path.GetDirectoryName(exportField.text);

        if (Directory.Exists(directory))
        {
            return exportField.text + ".txt";
        }
        else
        {
            directory = Path.GetDirectoryName(importField.text);

            if (Directory.Exists(directory))
            {
                return Path.Combine(directory, exportField.text + ".txt");
            }
        }

        return null;
    }
}
