/*
 * Turns saved slot information into display values: the screenshot, the date in the localized
 * dateformat, and the body text.
 */
using UnityEngine;
using NovelData;

public class IndividualSaveInfoTranslator
{
	public Texture2D Image;
	public string 	 Date = string.Empty;
	public string 	 Body = string.Empty;
	
	public IndividualSaveInfoTranslator(NovelData.SaveStructure.IndividualSaveInformation information)
	{
		// A null entry leaves the image null and both strings empty, as for an empty slot.
		if(information == null) return;

		Image	= information.screenShot;
		Date	= information.savedDate.ToString(Language.Current.LocalizedText("dateformat"));
		Body	= information.BodyText;
	}
}
