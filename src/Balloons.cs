/*
 * Gives each balloon sprite a color and an endless sway at Awake, so colors and motion differ
 * between balloons.
 */
using UnityEngine;

public class Balloons : MonoBehaviour
{
    public SpriteRenderer[] balloonSpriteArray;
    public Color[] potentialColorsArray;

    void Awake()
    {
        BetterList<Color> usedColors = new BetterList<Color>();

        for(int i = 0; i < balloonSpriteArray.Length; i++)
        {
            // The pool is refilled and reshuffled only when it is empty, so no color repeats until
            // all are used; with 5 balloons and 3 colors, the first three differ and the last two
            // come from a fresh shuffle.
            if(usedColors.Count == 0)
            {
                usedColors.AddRange(potentialColorsArray);
                ToolBox.Shuffle(usedColors);
            }

            balloonSpriteArray[i].color = usedColors.Pop();

            float currentAngle = balloonSpriteArray[i].transform.rotation.eulerAngles.z;
            {
                float distance = Random.Range(0.2f, 1f);
                // Starts at angle minus distance and tweens to angle plus distance, so a balloon
                // at 10 degrees with distance 0.5 swings between 9.5 and 10.5.
                balloonSpriteArray[i].transform.rotation = Quaternion.Euler(0, 0, currentAngle - distance);
                LTDescr tweenDescriptor = LeanTween.rotateZ(balloonSpriteArray[i].gameObject, currentAngle + distance, Random.Range(2.5f, 3.5f));
                tweenDescriptor.setLoopPingPong();
                // A random start point in the loop keeps the balloons out of step.
                tweenDescriptor.setPassed(Random.Range(0, 1f));
            }
        }
    }

}
