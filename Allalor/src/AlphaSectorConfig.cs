/*
 * Scene data for one alpha sector: its piece objects with their random rotation bounds, and how
 * many pieces a random build shows.
 */
using UnityEngine;

public class AlphaSectorConfig : MonoBehaviour
{
	[System.Serializable]
	public struct PieceConfig
	{
		public GameObject pieceObject;
		/// <summary>
		/// x is the minimum and y the maximum random Y rotation in degrees; a zero in either turns
		/// the rotation off.
		/// </summary>
		public Vector2 minMaxRotAngle;
	}

	[SerializeField]
	private PieceConfig[] m_PieceConfigs;
	[SerializeField]
	private int m_NbRandomPieces;

	public PieceConfig[] PieceConfigs
	{
		get
		{
			return m_PieceConfigs;
		}
	}

	public int NbRandomPieces
	{
		get
		{
			return m_NbRandomPieces;
		}
	}
}
