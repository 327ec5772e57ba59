/*
 * Remembers the opinion a case-file row stands for and, when pressed, hands it to the nearest
 * UICaseFile above it through ProblemSelected.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICaseFileProblemItemButton : MonoBehaviour
{
    public UIImage backingImage;

    private Button button;
    private CharacterOpinion opinion;

    public void Populate(CharacterOpinion opinion)
    {
        if (button == null)
        {
            button = GetComponent<Button>();
        }
        this.opinion = opinion;
    }

    public void Pressed()
    {
        UICaseFile caseFile = GetComponentInParent<UICaseFile>();
        caseFile.ProblemSelected(opinion);
    }
}
