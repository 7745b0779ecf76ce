/*
 * Serialized list of the visible pieces of one alpha sector, as written by GetSectorsForSave and
 * read back by BuildFromSave.
 */
using Newtonsoft.Json;

[JsonObject( "alpha_sector", MemberSerialization = MemberSerialization.OptIn )]
public class AlphaSector
{
	[JsonProperty( "active_pieces" )]
	private AlphaPiece[] m_AlphaPieces;

	private AlphaSector()
	{

	}

	public AlphaSector( AlphaPiece[] aAlphaPieces )
	{
		m_AlphaPieces = aAlphaPieces;
	}

	/// <summary>
	/// Returns the stored array itself, not a copy.
	/// </summary>
	public AlphaPiece[] Pieces
	{
		get
		{
			return m_AlphaPieces;
		}
	}
}
