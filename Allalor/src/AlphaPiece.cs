/*
 * Serialized record of one visible piece of the alpha model: its index in the sector's piece
 * configs and its local Y rotation.
 */
using System.ComponentModel;
using Newtonsoft.Json;

[JsonObject( "alpha_part", MemberSerialization = MemberSerialization.OptIn )]
public class AlphaPiece
{
	[JsonProperty( "rotation_y" )]
	private float m_RotationY;

	/// <summary>
	/// Populate with a default of 0 makes JSON without "index" load as piece 0.
	/// </summary>
	[JsonProperty( "index", DefaultValueHandling = DefaultValueHandling.Populate, ObjectCreationHandling = ObjectCreationHandling.Replace ),
	 DefaultValue( 0 )]
	private int m_Index;

	[JsonProperty( "random_seed" ), DefaultValue( 0 )]
	private double m_RandomSeed;

	public AlphaPiece( int aIndex, float aRotationY )
	{
		m_RotationY = aRotationY;
		m_Index = aIndex;
	}

	public float RotationY
	{
		get
		{
			return m_RotationY;
		}
	}

	public int Index
	{
		get
		{
			return m_Index;
		}
	}
}
