/*
 * Carries the settings a popup is opened with: title, text and button strings, a close callback
 * receiving the screen response, and flags for enabling each button and for closing on confirm.
 * All three flags start as true.
 */
using UnityEngine;

public class PopupConfig
{
	private bool m_IsConfirmButtonEnable = true;
	private bool m_IsCancelButtonEnable = true;
	private bool m_CloseOnConfirm = true;
	public string TitleLocKey { get; set; }
	public string TextLocKey { get; set; }
	public string ConfirmButtonLocKey { get; set; }
	public string CancelButtonLocKey { get; set; }

	public bool IsConfirmButtonEnable
	{
		get
		{
			return m_IsConfirmButtonEnable;
		}
		set
		{
			m_IsConfirmButtonEnable = value;
		}
	}

	public bool IsCancelButtonEnable
	{
		get
		{
			return m_IsCancelButtonEnable;
		}
		set
		{
			m_IsCancelButtonEnable = value;
		}
	}

	public bool CloseOnConfirm
	{
		get
		{
			return m_CloseOnConfirm;
		}
		set
		{
			m_CloseOnConfirm = value;
		}
	}

	public System.Action<EScreenResponse> OnClose { get; set; }

	public PopupConfig()
	{
	}

	/// <summary>
	/// The strings are stored unchanged in the LocKey properties; CloseOnConfirm is not a
	/// parameter, so it stays true.
	/// </summary>
	public PopupConfig(string aTitle,
	                   string aText,
	                   string aConfirmText,
	                   string aCancelText,
		               System.Action<EScreenResponse> aOnClose,
	                   bool aIsConfirmButtonEnable = true,
	                   bool aIsCancelButtonEnable = true)
	{
		TitleLocKey = aTitle;
		TextLocKey = aText;
		ConfirmButtonLocKey = aConfirmText;
		CancelButtonLocKey = aCancelText;
		OnClose = aOnClose;
		IsConfirmButtonEnable = aIsConfirmButtonEnable;
		IsCancelButtonEnable = aIsCancelButtonEnable;
	}
}
