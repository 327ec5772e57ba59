/*
 * Builds a test scene that lists every clip in the animation collection and plays a chosen one on
 * a randomly generated character. Start sorts the clips by name and creates one list item per
 * clip, then builds the character, turns its idle animations off and loads the collection into its
 * CharacterAnimation. Each list item calls PlayAnimation with its clip, which depends on
 * characterAnim having been set by GenerateNewCharacter.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationTesting : MonoBehaviour
{
    public CharacterVisuals     characterVisuals;
    public AnimationCollection  animationCollection;
    public VocalTools           vocalTools;
    public AnimationTestingListItem listItemPrefab;
    public ScrollRect           scrollRect;
    public bool                 useAnimationPlayer;


    private Character           character;
    private CharacterAnimation  characterAnim;


    // Use this for initialization
    void Start()
    {
        this.SetupAnims();
        this.GenerateNewCharacter();
    }

    public void GenerateNewCharacter()
    {
        // Random.Range with ints excludes its upper bound, so this picks 0 or 1 with equal odds.
        int     randomCharID = (Random.Range(0,2) == 0) ? 0 : 1;

        this.character = Character.Create();
        // Each Random.Range(0, 10) yields a value from 0 to 9.
        this.character.NewSpecificCharacter(randomCharID, Random.Range(0, 10), Random.Range(0, 10), 0, 1, false);
        this.character.Personality.RevealAll();
        GameWorld.GameState.AddTemporaryCharacter(this.character);

        this.characterVisuals.character = this.character;
        this.characterVisuals.GenerateCharacter();

        CharacterAnimator   anim = this.characterVisuals.GetComponent<CharacterAnimator>();
        anim.SetAnimate(true);                      // Turn on animations
        anim.SetPlayIdleAnimations(false);          // Turn off idle animations
        anim.varyIdleAnimation = false;             // Don't want idle to randomly change to other loops

        // Setup CharacterAnimation to use the animation collection for the scene and trigger footsteps on events
        this.characterAnim = characterVisuals.GetComponentInChildren<CharacterAnimation>();
        this.characterAnim.AddAnimations(this.animationCollection.animationList);
        // Footsteps are optional; if no CharacterFootsteps exists in the scene, onFootstep is left
        // unchanged.
        CharacterFootsteps characterFootsteps = FindObjectOfType<CharacterFootsteps>();
        if(characterFootsteps != null)
        {
            this.characterAnim.onFootstep = characterFootsteps.OnFootstep;
        }
    }

    public void PlayAnimation(AnimationClip clip)
    {
        if(this.useAnimationPlayer)
        {
            // The clip is looked up by name, so it has to be among the clips added in
            // GenerateNewCharacter.
            this.characterAnim.Player.Play(clip.name, AnimationDirection.Forward);
        }
        else
        {
            // Stopping before swapping the clip makes Play start the new clip rather than carry on
            // the old state.
            this.characterAnim.Animation.Stop();
            this.characterAnim.Animation.clip = clip;
            this.characterAnim.Animation.Play();
        }

        // The voice line is chosen by the clip's name.
        this.vocalTools.PlayCharacterVoice(character, clip.name);
    }

    void SetupAnims()
    {
        // Alpha sort all the animations
        BetterList<AnimationClip>        listCopy = new BetterList<AnimationClip>();
        // Sorting this copy leaves the collection's own list in its original order.
        listCopy.AddRange(this.animationCollection.animationList);
        listCopy.Sort((AnimationClip a, AnimationClip b) =>
        {
            return a.name.CompareTo(b.name);
        });

        // The template is switched on only while cloning so the copies start active, then hidden
        // again afterwards.
        SceneToolbox.SetActive(listItemPrefab.gameObject, true);
        for (int i = 0; i < listCopy.size; i++)
        {
            // Create the list item
            GameObject newGO = Instantiate(this.listItemPrefab.gameObject);
            SceneToolbox.SetParent(newGO, this.scrollRect.content.gameObject, false);

            // Setup the gui components
            AnimationTestingListItem    listItem = newGO.GetComponent<AnimationTestingListItem>();
            listItem.Populate(listCopy[i]);
        }
        SceneToolbox.SetActive(listItemPrefab.gameObject, false);
    }
}
