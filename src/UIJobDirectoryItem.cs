/*
 * A directory row that, while ScheduleEventScreen.job is set, judges whether the character may
 * apply for that job. It then shows stars, a VIP label and a reason suffix, and enables the button
 * only when all checks pass. With no job set it instead shows what the character is doing this
 * hour and with whom. The three eligibility flags are computed in Populate and read afterwards by
 * FillJobInfo, so that order must hold.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIJobDirectoryItem : UIDirectoryItem
{
	public TextMeshProUGUI nameText;
	
	[SerializeField] private TextMeshProUGUI jobNameText;

	public Image[] jobStarImageArray;
	public TextMeshProUGUI vipText;

	public SpriteCollection commonUISpriteCollection;

	public Button button;

	private int differenceInJobLevels;
	private bool canApplyForJob = true;
	private bool canApplyForJobDueToGender = true;
	private bool hasAlreadyApplied = false;

	public GameObject starsParent;

	private Character character;

	public override void Populate( Character character )
	{
		base.Populate( character );

		this.character = character;

		nameText.text = character.GetDisplayName();

		Job jobToCheckAgainst = ScheduleEventScreen.job;
		if ( jobToCheckAgainst != null )
		{
			SceneToolbox.SetActive( starsParent, true );

			int levelOfChosenJob = InterestOccupationHelper.GetOccupationLevel( jobToCheckAgainst.occupationKey );

			// Job level minus the character's success level. Applying is allowed up to a gap of
			// one, e.g. job 3 and character 1 gives 2, which blocks.
			differenceInJobLevels = levelOfChosenJob - character.Occupation.successLevel;

			canApplyForJob = !(differenceInJobLevels > 1);

			canApplyForJobDueToGender = true;
			// genderNumber 0 is checked against canMalesApply, any other value against
			// canFemalesApply.
			if ( character.genderNumber == 0 )
			{
				if ( !jobToCheckAgainst.canMalesApply )
				{
					canApplyForJobDueToGender = false;
				}
			}
			else
			{
				if ( !jobToCheckAgainst.canFemalesApply )
				{
					canApplyForJobDueToGender = false;
				}
			}

			hasAlreadyApplied = jobToCheckAgainst.previousApplicants.Contains( character.GetCharacterID() );

			button.interactable = (canApplyForJob && canApplyForJobDueToGender && !hasAlreadyApplied);

			FillJobInfo( character );
		}
		else
		{
			ScheduleActivity currentActivity = character.schedule.Today.GetScheduleActivityForHour( GameWorld.GameTime.CurrentHour );
			SceneToolbox.SetActive( starsParent, false );
			UpdateCurrentActivity( currentActivity );
		}
	}

	private void UpdateCurrentActivity( ScheduleActivity activity )
	{
		if( jobNameText != null )
		{
			jobNameText.text = string.Empty;

			jobNameText.text = UICharacterActivity.GetActivityText( activity, this.character );

			// Sleep entries and solo entries get no companion. Otherwise the companion is the
			// owner when someone else owns the entry, or else the first listed participant other
			// than this character.
			if( activity.otherCharacterIDs.size > 0 && activity.scheduleType != ScheduleActivityType.Sleep )
			{
				Character otherCharacter = null;
				if( activity.eventOwnerID != this.character.GetCharacterID() )
				{
					otherCharacter = GameWorld.GameState.GetCharacterByID( activity.eventOwnerID );
				}
				else
				{
					for( int i = 0; i < activity.otherCharacterIDs.size; i++ )
					{
						if( activity.otherCharacterIDs[i] != this.character.GetCharacterID() )
						{
							otherCharacter = GameWorld.GameState.GetCharacterByID( activity.otherCharacterIDs[i] );
							break;
						}
					}
				}

				if( otherCharacter != null )
				{
					// Capitalised "With" when the activity text came back empty, so the line still
					// reads as a sentence.
					if( !string.IsNullOrEmpty( jobNameText.text ) )
					{
						jobNameText.text += " with " + otherCharacter.GetDisplayName();
					}
					else
					{
						jobNameText.text += "With " + otherCharacter.GetDisplayName();
					}
				}
			}
		}
	}

	private void FillJobInfo( Character character )
	{
		int starCount = character.Occupation.successLevel;
		// Three stars, filled for each index below the success level: level 2 shows filled,
		// filled, empty. Level 4 fills all three and also shows the VIP label.
		for( int starIndex = 0; starIndex < 3; starIndex++ )
		{
			if( starIndex + 1 <= starCount )
			{
				jobStarImageArray[starIndex].sprite = commonUISpriteCollection.GetSpriteByName( "star" );
			}
			else
			{
				jobStarImageArray[starIndex].sprite = commonUISpriteCollection.GetSpriteByName( "star_empty" );
			}
		}

		SceneToolbox.SetActive( vipText.gameObject, (starCount == 4) );

		jobNameText.text = InterestOccupationHelper.GetOccupationString( character.Occupation.occupationKey, false );

		// Only one suffix is added, in order: gender, job level, already applied.
		if ( !canApplyForJobDueToGender )
		{
			if ( character.genderNumber == 0 )
			{
				jobNameText.text += GameText.Hardcoded(" (men cannot apply)");
			}
			else
			{
				jobNameText.text += GameText.Hardcoded(" (women cannot apply)");
			}
		}
		else if ( !canApplyForJob )
		{
			if ( differenceInJobLevels > 1 )
			{
				jobNameText.text += GameText.Hardcoded(" (current job level too low)");
			}
			else
			{
				jobNameText.text += GameText.Hardcoded(" (current job level too high)");
			}
		}
		else if ( hasAlreadyApplied )
		{
			jobNameText.text += GameText.Hardcoded(" (has already applied)");
		}
	}
}
