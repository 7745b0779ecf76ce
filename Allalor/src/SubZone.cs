using UnityEngine;

/// <summary>
/// A subzone of the space map scene, bound by its id to its DSubZone: its centre, where shuttles
/// stop, and its marker points, where missions, probes, merchants and batteries show.
/// </summary>
public class SubZone : MonoBehaviour
{
	private static readonly string ANIM_TRIGGER_NEW_UNLOCKED = "NewUnlocked";
	private static readonly string ANIM_BOOL_LOCKED = "IsLocked";

	[SerializeField]
	private string m_Id;

	[SerializeField]
	private Transform m_Center;

	[SerializeField]
	private Transform[] m_MarkerPoints;

	[SerializeField]
	private Animator m_Animator;

	private DSubZone m_Data;

	public string Id
	{
		get { return m_Id; }
	}

	/// <summary>
	/// The subzone's own transform when no centre is set.
	/// </summary>
	public Transform Center
	{
		get { return m_Center != null ? m_Center : transform; }
	}

	public Transform[] MarkerPoints
	{
		get { return m_MarkerPoints; }
	}

	public DSubZone Data
	{
		get { return m_Data; }
	}

	public void SetData(DSubZone aData)
	{
		m_Data = aData;
		if (m_Animator != null)
		{
			m_Animator.SetBool(ANIM_BOOL_LOCKED, aData.IsLocked);
		}
	}

	public void PlayNewUnlockedAnim()
	{
		if (m_Data != null)
		{
			m_Data.IsNew = false;
		}
		if (m_Animator != null)
		{
			m_Animator.SetBool(ANIM_BOOL_LOCKED, false);
			m_Animator.SetTrigger(ANIM_TRIGGER_NEW_UNLOCKED);
		}
	}
}
