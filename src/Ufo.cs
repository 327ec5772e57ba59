/*
 * Plays a note for each trigger index from 1 to 5, and when ufoTriggerOrder is entered in
 * sequence, each step within five seconds of the last, the UFO flies left across the scene with
 * bobbing motion, a pulsing beam, chasing lamps and a looping sound until it reaches targetPos.
 * ActivateAlienMode fades the screen, sets Top's alien mode, regenerates characters and portraits,
 * routes the vocal bus through the alien mixer, and fades back once SpriteMaker reports new
 * sprites.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class Ufo : MonoBehaviour {
    
    public float verticalSpeed = 10f; 
    public float verticalAmplitude = 0.1f;
    public float horizontalSpeed = 1f;

    private Vector3 startingPos;
    public GameObject beam;
    public float beamSpeed;
    public float beamAmplitude;
    public float heightOffset;

    public Vector3 targetPos;

    public bool flying = false;

    public Canvas buttonCanvas;

    private bool lampAnimating = false;
    public GameObject[] lamps;

    public int[] ufoTriggerOrder;
    /// <summary>
    /// Index of the next expected entry in ufoTriggerOrder.
    /// </summary>
    private int currentTriggerNumber = 0;

    private IEnumerator timeoutCoroutine;

    private PlaySoundResult flyingSound;

    void Start () {
        startingPos = this.transform.localPosition;
        SceneToolbox.SetActive(buttonCanvas.gameObject, false);
    }
    
    /// <summary>
    /// While flying, x drops by horizontalSpeed units per second, y swings around heightOffset
    /// (with speed 10 and amplitude 0.1, by plus or minus 0.1 every 0.63 seconds) and the beam's x
    /// scale drifts by a sine each frame; reaching targetPos.x ends the flight.
    /// </summary>
    void Update () {
        if (flying)
        {
            if(!lampAnimating)
            {
                lampAnimating = true;
                StartCoroutine(Lamps());
            }

            Vector3 pos = transform.localPosition;
            pos.x -= horizontalSpeed * Time.deltaTime;
            pos.y = Mathf.Sin(Time.time * verticalSpeed) * verticalAmplitude + heightOffset;
            pos.z = 2f;

            Vector3 vBeam = beam.transform.localScale;
            vBeam.x += Mathf.Sin(Time.time * beamSpeed) * beamAmplitude;
            beam.transform.localScale = vBeam;

            transform.localPosition = pos;

            if (pos.x <= targetPos.x)
            {
                StopFlying();
            }
        }
    }

    /// <summary>
    /// Indices outside 1 to 5 play nothing but are still checked. In alien mode the sequence is
    /// ignored. With order 3,1,4: pressing 3 then 1 within five seconds advances and restarts the
    /// timer, and 4 then flies and resets the counter. A wrong press resets to the start and is not
    /// counted as a first step.
    /// </summary>
    public void UFOTrigger(int index)
    {
        // Play Tones
        switch (index)
        {
            case 1:
                MasterAudio.PlaySoundAndForget("ufo_notes_01");
                break;
            case 2:
                MasterAudio.PlaySoundAndForget("ufo_notes_02");
                break;
            case 3:
                MasterAudio.PlaySoundAndForget("ufo_notes_03");
                break;
            case 4:
                MasterAudio.PlaySoundAndForget("ufo_notes_04");
                break;
            case 5:
                MasterAudio.PlaySoundAndForget("ufo_notes_05");
                break;
        }

        if (Top.Instance.useAlienMode == false) 
		{
			// Get Order Correct
			if (ufoTriggerOrder[currentTriggerNumber] == index)
			{
				if(currentTriggerNumber == ufoTriggerOrder.Length - 1)
				{
					Fly();
					
					// Stop Timeout before reset
					if(timeoutCoroutine != null)
						StopCoroutine(timeoutCoroutine);
					currentTriggerNumber = 0;
				}
				else
				{
					// Reset Timeout
					if(timeoutCoroutine != null)
						StopCoroutine(timeoutCoroutine);
					timeoutCoroutine = TriggerTimeDelay();
					StartCoroutine(timeoutCoroutine);
					
					// Increment by 1.
					currentTriggerNumber++;
				}
			}
			else
			{
				// Reset if order is incorrect.
				// Stop Timeout before reset
				if(timeoutCoroutine != null)
					StopCoroutine(timeoutCoroutine);
				currentTriggerNumber = 0;
				
				Debug.Log("Out of Sequence");
			}
		}
    }

    /// <summary>
    /// Restarted on every correct non-final step and stopped on completion or a wrong press, so
    /// only a five-second gap resets the sequence.
    /// </summary>
    IEnumerator TriggerTimeDelay()
    {
        // Reset order if user unable to to trigger in time (5 seconds).
        yield return new WaitForSeconds(5);

        currentTriggerNumber = 0;
    }

    public void ActivateAlienMode()
    {
        MasterAudio.PlaySoundAndForget("ufo_activate");

        Top.Instance.fader.SetColor(new Color(255, 255, 255, 0));
        Top.Instance.fader.Fade(1, 0.25f);

        // Alien mode is applied only once the screen is fully faded, and the UFO object is
        // deactivated, which also stops its update and lamp coroutine.
        Top.Instance.fader.onFadeComplete = () =>
        {
            Top.Instance.useAlienMode = true;
            CharacterVisuals[] cv = FindObjectsOfType<CharacterVisuals>();
            for (int i = 0; i < cv.Length; i++)
            {
                cv[i].GenerateCharacter();
            }

            var audioBus = MasterAudio.GrabBusByName("VocalBus");
            audioBus.mixerChannel = Top.Instance.alienAudioMixer;

            Top.Instance.characterPictureMaker.MakeCharacterUIPortraits();

            Top.Instance.spriteMaker.SpritesAddedEvent += OnSpritesUpdatedForAlienMode;

            SceneToolbox.SetActive(gameObject, false);

            if (flyingSound != null)
            {
                flyingSound.ActingVariation.Stop();
            }

            Debug.Log("Alien Mode Activated");
        };
    }

    /// <summary>
    /// Unhooks itself so it runs once, and clears onFadeComplete so the alien-mode setup does not
    /// run again when the fade back finishes.
    /// </summary>
    void OnSpritesUpdatedForAlienMode()
    {
        Top.Instance.spriteMaker.SpritesAddedEvent -= OnSpritesUpdatedForAlienMode;
        GameWorld.GameState.player.achievements.UnlockAchievement("#achievement26");
        Top.Instance.fader.Fade(0, 0.25f);
        Top.Instance.fader.onFadeComplete = null;
    }

    public void Fly()
    {
        flying = true;

        SceneToolbox.SetActive(buttonCanvas.gameObject, true);

        flyingSound = MasterAudio.PlaySound("ufo_loop");
    }

    /// <summary>
    /// Returns the UFO to the position recorded in Start; the lamp coroutine exits at its next loop
    /// check.
    /// </summary>
    public void StopFlying()
    {
        if (flying == true)
        {
            flying = false;

            SceneToolbox.SetActive(buttonCanvas.gameObject, false);

            transform.localPosition = startingPos;

            if (flyingSound != null)
            {
                flyingSound.ActingVariation.Stop();
            }
        }
    }

    /// <summary>
    /// Cycles three lamps every 0.15 seconds (0, then 1, then 2), a full cycle taking 0.45 seconds,
    /// and needs at least three entries. Clearing lampAnimating lets the next flight restart the
    /// cycle.
    /// </summary>
    IEnumerator Lamps()
    {
        while(flying)
        {
            SceneToolbox.SetActive(lamps[0], true);  
            SceneToolbox.SetActive(lamps[2], false);
            yield return new WaitForSeconds(0.15f);

            SceneToolbox.SetActive(lamps[1], true);  
            SceneToolbox.SetActive(lamps[0], false);
            yield return new WaitForSeconds(0.15f);
            
            SceneToolbox.SetActive(lamps[2], true);  
            SceneToolbox.SetActive(lamps[1], false);
            yield return new WaitForSeconds(0.15f);
        }

        lampAnimating = false;
    }
}
