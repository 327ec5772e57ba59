/*
 * Keeps one active timeline filter chosen by four toggle buttons. Pressing a button selects its
 * filter, or clears to None if that filter was already active. Every change updates the label
 * text, repaints the button backgrounds so only the active one is green, and passes the new filter
 * to filterChangedDelegate. Populate resets everything to None and notifies in the same way. The
 * job adverts button is optional and null-checked wherever used.
 */
using UnityEngine;
using TMPro;

public class UIFilterChanger : MonoBehaviour
{
	public delegate void FilterChangedHandler(TimelineFilterType filterType);
	/// <summary>
	/// May be unset; every call site checks for null before invoking it.
	/// </summary>
	public FilterChangedHandler filterChangedDelegate;
	private TimelineFilterType filterType;
	public UIImage goodPostsImage;
	public UIImage neutralPostsImage;
	public UIImage badPostsImage;
	public UIImage jobAdvertsImage;
	public TextMeshProUGUI filterNameText;

	/// <summary>
	/// Listeners are told None before the label text is set.
	/// </summary>
	public void Populate()
	{
		filterType = TimelineFilterType.None;
		UpdateFilterType();
		if(filterChangedDelegate != null)
			filterChangedDelegate(filterType);

		filterNameText.text = "No Filter";
	}

	/// <summary>
	/// Pressing this twice gives GoodPosts and then None; pressing it while another filter is
	/// active switches straight to GoodPosts.
	/// </summary>
	public void OnGoodPostsButtonPressed()
	{
		if(filterType != TimelineFilterType.GoodPosts)
		{
			filterType = TimelineFilterType.GoodPosts;
			filterNameText.text = "Filter: Good Posts";
		}
		else
		{
			filterType = TimelineFilterType.None;
			filterNameText.text = "No Filter";
		}
		UpdateFilterType();
		if(filterChangedDelegate != null)
			filterChangedDelegate(filterType);
	}

	public void OnNeutralPostsButtonPressed()
	{
		if(filterType != TimelineFilterType.NeutralPosts)
		{
			filterType = TimelineFilterType.NeutralPosts;
			filterNameText.text = "Filter: Neutral Posts";
		}
		else
		{
			filterType = TimelineFilterType.None;
			filterNameText.text = "No Filter";
		}
		UpdateFilterType();
		if(filterChangedDelegate != null)
			filterChangedDelegate(filterType);
	}

	public void OnBadPostsButtonPressed()
	{
		if(filterType != TimelineFilterType.BadPosts)
		{
			filterType = TimelineFilterType.BadPosts;
			filterNameText.text = "Filter: Bad Posts";
		}
		else
		{
			filterType = TimelineFilterType.None;
			filterNameText.text = "No Filter";
		}
		UpdateFilterType();
		if(filterChangedDelegate != null)
			filterChangedDelegate(filterType);
	}

	public void OnJobAdvertsButtonPressed()
	{
		if(filterType != TimelineFilterType.JobAdverts)
		{
			filterType = TimelineFilterType.JobAdverts;
			filterNameText.text = "Filter: Job Adverts";
		}
		else
		{
			filterType = TimelineFilterType.None;
			filterNameText.text = "No Filter";
		}
		UpdateFilterType();
		if(filterChangedDelegate != null)
			filterChangedDelegate(filterType);
	}

	/// <summary>
	/// Every background is reset first so the previous selection loses its green; with None, all
	/// stay plain.
	/// </summary>
	private void UpdateFilterType()
	{
		goodPostsImage.ChangeSprite("background");
		neutralPostsImage.ChangeSprite("background");
		badPostsImage.ChangeSprite("background");
		// The job adverts image may be absent, so it is skipped here and in the JobAdverts case.
		if(jobAdvertsImage != null)
		{
			jobAdvertsImage.ChangeSprite("background");
		}

		switch(filterType)
		{
		case TimelineFilterType.GoodPosts:
			goodPostsImage.ChangeSprite("background_green");
			break;
		
		case TimelineFilterType.NeutralPosts:
			neutralPostsImage.ChangeSprite("background_green");
			break;
		
		case TimelineFilterType.BadPosts:
			badPostsImage.ChangeSprite("background_green");
			break;

		case TimelineFilterType.JobAdverts:
			if(jobAdvertsImage != null)
			{
				jobAdvertsImage.ChangeSprite("background_green");
			}
			break;
		}
	}
}
