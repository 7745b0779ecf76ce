using UnityEngine;

/// <summary>
/// A zone of the space map scene, bound by its id to its DZone.
/// </summary>
public class Zone : MonoBehaviour
{
	[SerializeField]
	private string m_Id;

	private DZone m_Data;

	public string Id
	{
		get { return m_Id; }
	}

	public DZone Data
	{
		get { return m_Data; }
	}

	public void SetData(DZone aData)
	{
		m_Data = aData;
	}
}
