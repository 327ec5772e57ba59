/*
 * Plain data for a job posting: place, occupation and shift, who posted it, which sexes may apply,
 * current and past applicants, and its timing and status flags.
 */
using System;
using UnityEngine;

public class Job {

	/// <summary>
	/// The id and both character ids start at -1 until assigned.
	/// </summary>
	public int id = -1;
	public string locationTownKey = string.Empty;
	public string locationSpreadsheetKey = string.Empty;
	public string occupationKey = string.Empty;
	public string shift = "day";
	public int postingCharacterId = -1;
	public bool canMalesApply = true;
	public bool canFemalesApply = true;
	public int currentApplicantId = -1;
	public BetterList<int> previousApplicants = new BetterList<int> ();
	public DateTime createdDate;
	public float activeTimeInDays = 0;	
	public bool activated = false;
	public bool isSpecificLocation = false;
	public bool taken = false;

}
