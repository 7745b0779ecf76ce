/*
 * Drives the 3D alpha model. It builds the visible pieces of each sector either from the sectors
 * saved in AlphaManager or at random, and it spins the rigidbody from drag reports. It answers
 * ALPHA_SIZE commands by setting the animator's size and showing district labels only at Small
 * size. Awake registers the controller with AlphaManager and builds the model; Start subscribes to
 * dispatches. OnDestroy stores the layout when none is saved yet, so a random layout is kept for
 * later rebuilds.
 */
using System.Collections.Generic;
using Allalor.Igloo;
using Allalor.Igloo.ExtensionMethods.Dotnet;
using allalor.common.patterns;
using allalor.localization.driver;
using UnityEngine;

public class AlphaController : MonoBehaviour, ICDCommandListener, ICDReportListener
{
	public enum EAlphaSize
	{
		Small = 1,
		Medium = 2,
		Big = 3
	}

	private const string ANIM_INT_SIZE = "size";

	[SerializeField]
	private GameObject m_AlphaObject;

	[SerializeField]
	private Animator m_AlphaAnimator;

	[SerializeField]
	private Camera m_AlphaCamera;

	[SerializeField]
	private Rigidbody m_AlphaBody;

	[SerializeField]
	private float m_MaxAngularVelocity;

	[SerializeField]
	private float m_SwipeSpeed;

	[SerializeField]
	private AutoRotate m_AutoAlphaRotation;

	[Header( "Scale config" )]

	[SerializeField]
	private Vector3 m_DistrictLabelsScale;
	[SerializeField]
	private Vector2 m_LinesWidth;

	[Header( "Random config" )]

	[SerializeField]
	private AlphaSectorConfig[] m_SectorConfigs;

	[SerializeField]
	private DistrictLabel3D[] m_DistrictLabels;

	/// <summary>
	/// Starts at 0, which matches no named size, so the first ALPHA_SIZE command always applies.
	/// </summary>
	private EAlphaSize m_AlphaSize;

	private bool m_CanRotate;

	public bool CanRotate
	{
		get
		{
			return m_CanRotate;
		}
		set
		{
			m_CanRotate = value;
		}
	}

	private void Awake()
	{
		InitDistrictLabels();

		Manager.AlphaManager.AlphaController = this;

		List<AlphaSector> savedSectors = Manager.AlphaManager.SavedSectors;
		Build( savedSectors );

		// Caps how fast drag torque can spin the body.
		m_AlphaBody.maxAngularVelocity = m_MaxAngularVelocity;

		Singleton<LocalizationDriver>.Instance.OnCultureChanged += OnCultureChanged;
	}

	private void InitDistrictLabels()
	{
		Transform alphaTransform = transform;

		for( int i = 0; i < m_DistrictLabels.Length; i++ )
		{
			m_DistrictLabels[i].SetScale( m_DistrictLabelsScale );
			m_DistrictLabels[i].SetLinesWidth( m_LinesWidth );
			m_DistrictLabels[i].SetAlphaCenter( alphaTransform );
			m_DistrictLabels[i].SetCamera( m_AlphaCamera );
		}
	}

	private void Start()
	{
		RegisterListener();
	}

	/// <summary>
	/// Turns the auto-rotation the same way as the body's current spin. Unity's Mathf.Sign returns
	/// 1 for 0, so a body at rest makes the auto-rotation positive.
	/// </summary>
	private void Update()
	{
		var speed = m_AlphaBody.angularVelocity.y;

		if( Mathf.Sign( speed ) != Mathf.Sign( m_AutoAlphaRotation.Speed.y ) )
		{
			Vector3 autoRotateSpeed = m_AutoAlphaRotation.Speed;
			autoRotateSpeed.y = -autoRotateSpeed.y;
			m_AutoAlphaRotation.Speed = autoRotateSpeed;
		}
	}

	public void Build( List<AlphaSector> aSavedSectors = null )
	{
		if( aSavedSectors != null )
		{
			BuildFromSave( aSavedSectors );
		}
		else
		{
			Randomize();
		}
		DisplayAlphaLabels( false );
	}

	/// <summary>
	/// Saved sector i maps to m_SectorConfigs[i]. Every piece is hidden first, then saved pieces
	/// are shown at their absolute Y rotation. A negative index becomes 0, and an index past the
	/// configs stops the rest of that sector.
	/// </summary>
	private void BuildFromSave( List<AlphaSector> aSavedSectors )
	{
		for( int i = 0; i < aSavedSectors.Count; i++ )
		{
			AlphaPiece[] pieces = aSavedSectors[i].Pieces;
			AlphaSectorConfig.PieceConfig[] pieceConfigs = m_SectorConfigs[i].PieceConfigs;

			for( int j = 0; j < pieceConfigs.Length; j++ )
			{
				pieceConfigs[j].pieceObject.SetActive( false );
			}

			for( int k = 0; k < pieces.Length; k++ )
			{
				int index = Mathf.Max( pieces[k].Index, 0 );

				if( index >= pieceConfigs.Length )
				{
					break;
				}

				pieceConfigs[index].pieceObject.SetActive( true );
				pieceConfigs[index].pieceObject.transform.localEulerAngles = new Vector3( 0f, pieces[k].RotationY, 0f );
			}
		}
	}

	private void Randomize()
	{
		for( int i = 0; i < m_SectorConfigs.Length; i++ )
		{
			Randomize( m_SectorConfigs[i] );
		}
	}

	private void Randomize( AlphaSectorConfig aSectorConfigs )
	{
		// The shuffle works on a clone, so the order of m_PieceConfigs, which gives the piece
		// index that is saved, stays the same.
		AlphaSectorConfig.PieceConfig[] pieceConfigs = (AlphaSectorConfig.PieceConfig[])aSectorConfigs.PieceConfigs.Clone();
		AlphaSectorConfig.PieceConfig[] shuffledPieceConfigs = ShuffleUtil.ShuffleArray( pieceConfigs );
		// With 5 pieces and NbRandomPieces set to 3, the first 3 shuffled pieces are shown and 2
		// are hidden; a value of 8 is clamped to 5.
		int nbRandomPieces = Mathf.Clamp( aSectorConfigs.NbRandomPieces, 0, shuffledPieceConfigs.Length );

		for( int i = 0; i < shuffledPieceConfigs.Length; i++ )
		{
			bool isActive = i < nbRandomPieces;
			var config = shuffledPieceConfigs[i];
			config.pieceObject.SetActive( isActive );

			var minRotAngle = config.minMaxRotAngle.x;
			var maxRotAngle = config.minMaxRotAngle.y;

			// A random angle is added only when both bounds are nonzero. Rotate is relative, so
			// the angle adds to the piece's current rotation.
			if( isActive && minRotAngle != 0 && maxRotAngle != 0 )
			{
				config
						.pieceObject
						.transform
						.Rotate( Vector3.up, Random.Range( minRotAngle, maxRotAngle ) );
			}
		}
	}

	#region ICDCommandListener Members

	void ICDCommandListener.OnCommand( CDDispatch aCDDispatch )
	{
		switch( aCDDispatch.m_DispatchID )
		{
			case CDDispatchId.ALPHA_SIZE:
				SetAlphaSize( (EAlphaSize)aCDDispatch.m_Params[0] );
				break;
			default:
				break;
		}
	}

	private void RegisterListener()
	{
		Manager.CDCore.Register( (ICDCommandListener)this );
		Manager.CDCore.Register( (ICDReportListener)this );
	}

	private void UnregisterListener()
	{
		Manager.CDCore.Unregister( (ICDCommandListener)this );
		Manager.CDCore.Unregister( (ICDReportListener)this );
	}

	#endregion

	#region ICDReportListener Members

	void ICDReportListener.OnReport( CDDispatch aCDDispatch )
	{
		switch( aCDDispatch.m_DispatchID )
		{
			case CDDispatchId.INPUT_DRAG_UPDATE:
				if( m_CanRotate )
				{
					TouchExt inputParam = (TouchExt)aCDDispatch.m_Params[0];
					Vector3 torque = Vector3.zero;
					// Horizontal drag becomes yaw torque: a delta of 10 with a speed of 50 and a
					// frame time of 0.02 gives -10.
					torque.y = -inputParam.DeltaPosition.x * m_SwipeSpeed * Time.deltaTime;
					m_AlphaBody.AddRelativeTorque( torque, ForceMode.Force );
				}
				break;
			default:
				break;
		}
	}

	#endregion

	/// <summary>
	/// The labels show only at Small size; other sizes hide them all.
	/// </summary>
	private void SetAlphaSize( EAlphaSize aAlphaSize )
	{
		if( m_AlphaSize == aAlphaSize )
		{
			return;
		}

		m_AlphaSize = aAlphaSize;
		m_AlphaAnimator.SetInteger( ANIM_INT_SIZE, (int)aAlphaSize );

		DisplayAlphaLabels( m_AlphaSize == EAlphaSize.Small );
	}

	private void OnCultureChanged( LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage )
	{
		DisplayAlphaLabels( m_AlphaSize == EAlphaSize.Small );
	}

	/// <summary>
	/// Shows one label for each unlocked grid, or none when aDisplay is false. A label is switched
	/// on while unshown grids remain, but it gets text, a grid id and a lock state only when its
	/// parent is active. Only then does the grid index advance, so the next label takes that grid.
	/// The lock state comes from the unlocked list, while the name key comes from the grid
	/// manager's indexer.
	/// </summary>
	private void DisplayAlphaLabels( bool aDisplay )
	{
		GridManager grid = Manager.Grid;
		List<Grid> unlockGridList = grid.GetUnlockedGridList();

		int amountToDisplay = aDisplay ? unlockGridList.Count : 0;

		int indexDistrict = 0;

		for( int i = 0; i < m_DistrictLabels.Length; i++ )
		{
			var shouldDisplayLockedDistrict = indexDistrict < amountToDisplay;

			m_DistrictLabels[i].gameObject.SetActive( shouldDisplayLockedDistrict );

			if( !shouldDisplayLockedDistrict )
			{
				continue;
			}

			var districtBought = unlockGridList[indexDistrict].State == Grid.EState.Bought;

			if( m_DistrictLabels[i].transform.parent.gameObject.activeInHierarchy )
			{
				m_DistrictLabels[i].Text3D.text = Singleton<LocalizationDriver>.Instance.GetString( ELocSections.content,
						grid[indexDistrict].Name );

				m_DistrictLabels[i].GridId = indexDistrict;
				m_DistrictLabels[i].SetLocked( !districtBought );

				indexDistrict++;
			}
		}
	}

	/// <summary>
	/// The inverse of BuildFromSave: for each sector it records the config index and local Y angle
	/// of every active piece.
	/// </summary>
	public List<AlphaSector> GetSectorsForSave()
	{
		var result = new List<AlphaSector>();
		foreach( var sectorConfig in m_SectorConfigs )
		{
			var activePieces = new List<AlphaPiece>();
			var pieceConfigs = sectorConfig.PieceConfigs;
			for( int i = 0; i < pieceConfigs.Length; i++ )
			{
				if( !pieceConfigs[i].pieceObject.activeSelf )
				{
					continue;
				}

				var rotation = pieceConfigs[i].pieceObject.transform.localEulerAngles.y;
				activePieces.Add( new AlphaPiece( i, rotation ) );
			}
			result.Add( new AlphaSector( activePieces.ToArray() ) );
		}

		return result;
	}

	private void OnDestroy()
	{
		// Only the first layout is stored, so later rebuilds restore it rather than randomizing
		// again.
		if( Manager.AlphaManager.SavedSectors == null )
		{
			Manager.AlphaManager.SavedSectors = GetSectorsForSave();
		}

		// The dispatcher may already be gone while shutting down, so unregistering is skipped
		// then.
		if( Manager.CDCore.IsNotNullExt() )
		{
			UnregisterListener();
		}

		Singleton<LocalizationDriver>.Instance.OnCultureChanged -= OnCultureChanged;
	}
}
