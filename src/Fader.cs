/*
 * Fades a UI panel's CanvasGroup alpha toward a target over time and hides the panel's GameObject
 * once it settles at zero. Fade sets the target and a constant speed, Update steps currentAlpha
 * toward it each frame, and SetAlpha/SetColor jump straight to a value. The blockDisable flag is
 * raised around the activations done by the enabled setter and by Fade, so that an Awake run by
 * that first activation does not switch the object straight back off. onFadeComplete is invoked
 * whenever a fade lands on its target and is never cleared.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class Fader : MonoBehaviour 
{
	private CanvasGroup group;
	private Image image;

	public Action onFadeComplete;

	/// <summary>
	/// Reads activeInHierarchy. Writes activate or deactivate the GameObject itself, with
	/// blockDisable set so a first activation is not undone by Awake.
	/// </summary>
	public bool enabled
    {
        get
        {
            return gameObject.activeInHierarchy;

        }
        set
        {
			blockDisable = true;
			gameObject.SetActive(value);
			blockDisable = false;
		}
    }

	private float targetAlpha;
	private float time;

	private float speed;
	float currentAlpha;
	private bool blockDisable;

	void Awake()
	{
		group = GetComponent<CanvasGroup>();
		image = GetComponent<Image>();
		// Unless activation came through the enabled setter or Fade, the fader starts hidden.
		if( !blockDisable )
			SceneToolbox.SetActive( gameObject, false );
	}

	public void SetColor( Color color )
	{
		// The image gets the colour's RGB with full alpha; the requested alpha goes to the
		// CanvasGroup instead.
		image.color = new Color(color.r, color.g, color.b);
		SetAlpha(color.a);
	}

	public void SetAlpha( float alpha )
	{
		// Setting both current and target stops Update from stepping, so the condition below
		// reduces to "alpha is about zero".
		currentAlpha = alpha;
		targetAlpha = alpha;
		group.alpha = alpha;

		if( Mathf.Approximately( currentAlpha, targetAlpha ) && Mathf.Approximately( targetAlpha, 0 ) )
		{
			SceneToolbox.SetActive( gameObject, false );
		}
	}

	public void Fade( float targetAlpha, float time )
	{
		blockDisable = true;
		SceneToolbox.SetActive( gameObject, true );
		blockDisable = false;
		this.targetAlpha = targetAlpha;
		this.time = time;

		float difference = this.targetAlpha - currentAlpha;
		// Speed in alpha per second, e.g. 0 to 1 over 0.5 s gives 2.
		speed = Mathf.Abs( difference / this.time );

		// Already at the target: Update will not step, so finish the fade here.
		if( Mathf.Approximately( currentAlpha, this.targetAlpha ) )
		{
			if( Mathf.Approximately( this.targetAlpha, 0 ) )
				SceneToolbox.SetActive( gameObject, false );
			if( onFadeComplete != null )
				onFadeComplete();
		}
	}

	void Update () 
	{
		if( !Mathf.Approximately( currentAlpha, targetAlpha ) )
		{
			// Update alpha;
			float difference = targetAlpha - currentAlpha;
			float signChange = Mathf.Sign( difference );
			float change = signChange * speed * Time.deltaTime;
			// Clamp the last step so it never overshoots: at 0.9 toward 1 with speed 2 and
			// deltaTime 0.1 the step of 0.2 becomes 0.1.
			if ( Mathf.Abs( difference ) < Mathf.Abs( change ) )
			{
				change = difference;
			}
			currentAlpha += change;

			// Snap the final tiny remainder so the Approximately checks below see the fade as
			// finished.
			if ( Mathf.Abs( currentAlpha - targetAlpha ) < 0.001f )
			{
				currentAlpha = targetAlpha;
			}

			if( Mathf.Approximately( currentAlpha, targetAlpha ) && Mathf.Approximately( targetAlpha, 0 ) )
			{
				SceneToolbox.SetActive( gameObject, false );
			}

			if( Mathf.Approximately( currentAlpha, targetAlpha ) && onFadeComplete != null )
			{
				onFadeComplete();
			}

			group.alpha = currentAlpha;
		}
	}
}
