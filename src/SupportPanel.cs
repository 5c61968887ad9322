/*
 * Contact form. OnSendButton first checks the email pattern, then that the inquiry is not empty,
 * and shows a localized warning for the first check that fails. Otherwise it sends both through
 * NovelAPI and shows either a confirmation, whose OK closes the parent modal, or a network error
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;

using ralviRen;

using System.Text.RegularExpressions;

using LanmeTia.Networking;

public class SupportPanel : MonoBehaviour
{
	[SerializeField] InputField email;
	[SerializeField] InputField inquiry;

	public void OnSendButton()
	{
		if(!IsEmailAddress(email.text)) {
			new ralviRenDialogBuilder()
			.SetBody(Language.Current.LocalizedText("support_warning_email"))
			.AddCancelButton(Language.Current.LocalizedText("OK"))
			.Build();
		} else if(string.IsNullOrEmpty(inquiry.text)) {
			new ralviRenDialogBuilder()
			.SetBody(Language.Current.LocalizedText("support_waning_body"))
			.AddCancelButton(Language.Current.LocalizedText("OK"))
			.Build();
		} else {
			NovelAPI.SendContact(email.text, inquiry.text,
			(s) => {
				new ralviRenDialogBuilder()
				.SetBody(Language.Current.LocalizedText("support_send_complete"))
				.AddButton(Language.Current.LocalizedText("OK"), () => {
					// The ModalPanelBase is looked up on the parent, so this panel must sit
					// directly under the modal object.
					transform.parent.GetComponent<ModalPanelBase>().Close();
					return true;
				})
				.Build();
			},
			(e) => {
				new ralviRenDialogBuilder()
				.SetBody(Language.Current.LocalizedText("dialog_networkerror_body"))
				.AddCancelButton(Language.Current.LocalizedText("OK"))
				.Build();
			});
		}
	}
	
	bool IsEmailAddress(string rawText)
	{
		string pattern = @"^(?!\.)(""([^""\r\\]|\\[""\r\\])*""|([-a-z0-9!#$%&'*+/=?^_`{|}~]|(?<!\.)\.)*)(?<!\.)@[a-z0-9][\w\.-]*[a-z0-9]\.[a-z][a-z\.]*[a-z]$";
		Regex reg = new Regex(pattern, RegexOptions.IgnoreCase );
	
		return reg.IsMatch(rawText);
	}
}
