/*
 * Displays one production recipe for a race's cluster: cluster size against the required size, the
 * production timer, the output item and a button for each requirement. Setup stores the race,
 * cluster and requirement, resolves the production template and the cluster's production action,
 * and can raise the race's discovered resource level. It then runs three display passes: animator
 * state, output icon and requirement buttons. OnUpdate, registered in Awake, rewrites the timer
 * text on every normal update. A culture change re-localizes the locked message, and the
 * show-recipe handler opens the recipe popup with the same data passed to Setup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;
using allalor.localization.driver;

public class PanelClusterRecipe : MonoBehaviour
{   
    /// <summary>
    /// Cast to int for the Animator "Cluster" parameter, so the order is part of the animator
    /// contract: Insufficient is 0 and Sufficient is 1.
    /// </summary>
    public enum ECluster
    {
        Insufficient,
        Sufficient,
    }
    
    /// <summary>
    /// Cast to int for the Animator "State" parameter; Locked (2) replaces the producing state
    /// whenever the recipe is not yet discovered.
    /// </summary>
    public enum EState
    {
        NotProducing,
        Producing,
        Locked,
    }

    private static readonly string ANIM_PARAM_STATE = "State";
    private static readonly string ANIM_PARAM_CLUSTER = "Cluster";
    /// <summary>
    /// Keys in the general localization section: the text for a full production queue and the
    /// format string for the locked message.
    /// </summary>
    private static readonly string LOC_TIMER_FULL = "UI_SCREEN_RaceHabitat_ClusterProductionFull";
    private static readonly string LOC_CLUSTER_LOCKED = "UI_SCREEN_RaceHabitat_ClusterLocked";

    [SerializeField] private RectTransform                          m_PanelResourceContainer        = null;
    [SerializeField] private ButtonRace                             m_ButtonRacePrefab              = null;
    [SerializeField] private ButtonEnergyType                       m_ButtonEnergyPrefab            = null;
    [SerializeField] private Animator                               m_Animator                      = null;
    [SerializeField] private TextMeshProUGUI                        m_TxtLevelText                  = null;
    [SerializeField] private TextMeshProUGUI                        m_TxtTimeRemaining              = null;
    [SerializeField] private TextMeshProUGUI                        m_TxtLockedMessage              = null;
    [SerializeField] private Button                                 m_BtnShowRecipe                 = null;
    /// <summary>
    /// Applied as localScale to every requirement button after it is parented, because the prefab's
    /// own scale is not kept.
    /// </summary>
    [SerializeField] private Vector3                                m_ButtonScale                   = new Vector3();

    /// <summary>
    /// Pooled output icon, fetched lazily by the first UpdateResourceDisplay and reused by later
    /// Setup calls; OnDestroy returns it to the pool.
    /// </summary>
    private PanelResourceContent                                    m_PanelResourceContent          = null;
    /// <summary>
    /// Production running on this cluster for the requirement's production id; while it is null,
    /// OnUpdate shows an empty timer.
    /// </summary>
    private GridProductionAction                                    m_ProductionAction              = null;
    /// <summary>
    /// Buttons built by UpdateRequirementDisplay; every Setup destroys them and builds them again.
    /// </summary>
    private List<GameObject>                                        m_RequirementGameObjectList     = new List<GameObject>();
    private Race                                                    m_Race                          = null;
    private Cluster                                                 m_Cluster                       = null;
    private ProductionRequirement                                   m_ProductionRequirement         = null;
    private TGridProduction                                         m_ProductionTemplate            = null;

    public                                                          Transform PanelResourceContainer
    {
        get
        {
            return m_PanelResourceContainer;
        }
    }
 
    /// <summary>
    /// Returns the list field itself, so callers see the buttons added or removed by later Setup
    /// calls.
    /// </summary>
    public                                                          List<GameObject> RequirementObjects     
    {
        get
        {
            return m_RequirementGameObjectList;
        }
    }
 
    // Used for registering updates
    private void                                                    Awake()
    {
        // Registered before Setup runs; until then m_ProductionAction is null, so OnUpdate's first
        // check short-circuits and m_Cluster is never read.
        Manager.Update.Register( EUpdateType.Normal, OnUpdate );
        LocalizationDriver.Instance.OnCultureChanged += OnCultureChange;
    }

    private void                                                    OnDestroy()
    {
        m_PanelResourceContent.ReturnToPool();
        m_PanelResourceContent = null;
        Manager.Update.Unregister( EUpdateType.Normal, OnUpdate );

        // Unsubscribing is skipped when no localization driver instance exists.
        if(LocalizationDriver.Instance != null)
        {
            LocalizationDriver.Instance.OnCultureChanged -= OnCultureChange;
        }
    }
    
    private void                                                    OnUpdate()
    {
        // An empty cluster or a missing production shows no timer text at all.
        if ( m_ProductionAction == null || m_Cluster.Count == 0 )
        {
            m_TxtTimeRemaining.text = string.Empty;
            return;
        }
        
        TimeSpan    aTimeRemaining              = m_ProductionAction.GetTimeRemaining();
        int         numWaitingToBeGathered      = m_ProductionAction.WaitingToBeGatheredQty;
        // The gather limit grows with cluster size; for example, ProductionLimit 5 and 3 cluster
        // members give 15, so 15 or more waiting items show the "full" text instead of a
        // countdown.
        int         clusterProductionLimit      = m_ProductionAction.GridProdTemplate.ProductionLimit * m_Cluster.Count;
        if ( numWaitingToBeGathered >= clusterProductionLimit )
        {
            m_TxtTimeRemaining.text = LocalizationDriver.Instance.GetString(ELocSections.general, LOC_TIMER_FULL);
        }
        else
        {
            TimeSpan        aTime           = TimeSpan.FromTicks( aTimeRemaining.Ticks );
            m_TxtTimeRemaining.text         = FormatUtil.DisplayTimeFormat( aTime );
        }
    }

    /// <summary>
    /// Entry point that must run before the panel shows meaningful data; it can be called again to
    /// rebuild the display for other data.
    /// </summary>
    public void                                                     Setup( Race aRace, Cluster aCluster, ProductionRequirement aProductionRequirement )
    {
        m_Race                              = aRace;
        m_Cluster                           = aCluster;
        m_ProductionRequirement             = aProductionRequirement;
        TRace                               aTRace = TemplateConfig.GetRace(m_Race.Data.Id);
        // ProductionId serves both as an index into the race template's Productions list and as a
        // level that is compared with ResourceLevelDiscovered below.
        m_ProductionTemplate                = TemplateConfig.GetGridProduction( aTRace.Productions[aProductionRequirement.ProductionId].Id );
        m_ProductionAction                  = Manager.Cluster.GetGridProduction(aCluster, aProductionRequirement.ProductionId);

        // For example, a cluster of 4 against a RequiredClusterSize of 3 is sufficient; a cluster
        // of 2 is not.
        bool                                isClusterSizeSufficient = m_Cluster.Count >= m_ProductionTemplate.RequiredClusterSize;

        // update the race level I_DISCOVERED if you meet requirements
        if ( aProductionRequirement.ProductionId > m_Race.Data.ResourceLevelDiscovered )
        {
            // Discovery only moves forward, and only when the cluster is large enough; for
            // example, discovered level 2, ProductionId 3 and a sufficient cluster set the race
            // data to 3, which makes showRecipe true below. This writes to the race's data, so
            // Setup has a side effect beyond display.
            if ( isClusterSizeSufficient == true )
            {
                m_Race.Data.ResourceLevelDiscovered     = aProductionRequirement.ProductionId;
            }
        }

        // Production needs every recipe requirement fulfilled and a large enough cluster; either
        // alone is not enough.
        bool                                isProducing     = aProductionRequirement.IsAllRequirementFulfilled() && isClusterSizeSufficient;
        // Read after the discovery update above, so a recipe discovered during this call is shown
        // immediately.
        bool                                showRecipe      = ( m_Race.Data.ResourceLevelDiscovered >= aProductionRequirement.ProductionId );

        UpdatePanelDisplay( isProducing, isClusterSizeSufficient, showRecipe );
        UpdateResourceDisplay( isProducing, showRecipe );
        UpdateRequirementDisplay( showRecipe );
    }

    private void                                                    UpdatePanelDisplay( bool aIsProducing, bool aIsClusterSizeSufficient, bool aShowRecipe )
    {
        string                              aClusterAmountLocText   = LocalizationDriver.Instance.GetString(ELocSections.general, "UI_SCREEN_RaceHabitat_ClusterAmount" );
        // Fills the cluster amount format with the current cluster count and the requirement's
        // required cluster size.
        m_TxtLevelText.text                 = string.Format( aClusterAmountLocText, m_Cluster.Count, m_ProductionRequirement.RequiredClusterSize );
        m_TxtLockedMessage.text             = string.Format( LocalizationDriver.Instance.GetString(ELocSections.general, LOC_CLUSTER_LOCKED), m_ProductionRequirement.RequiredClusterSize );

        EState                              aProductionState = aIsProducing ? EState.Producing : EState.NotProducing;
        ECluster                            aClusterState = aIsClusterSizeSufficient ? ECluster.Sufficient : ECluster.Insufficient;

        // An undiscovered recipe always shows Locked, whether or not it is producing; the cluster
        // parameter is still set independently.
        m_Animator.SetInteger( ANIM_PARAM_STATE, aShowRecipe ? (int)aProductionState : (int)EState.Locked );
        m_Animator.SetInteger( ANIM_PARAM_CLUSTER, (int)aClusterState );

        // The popup can only be opened for a discovered recipe.
        m_BtnShowRecipe.interactable  = aShowRecipe;
    }

    private void                                                    UpdateResourceDisplay( bool aIsProducing, bool aShowRecipe )
    {
        if ( m_PanelResourceContent == null )
        {
            // Parented with worldPositionStays false so the pooled icon takes its layout from the
            // container.
            m_PanelResourceContent          = ( PanelResourceContent )Manager.Pool.GetFromPool(PoolObjectId.InventoryIcon, true, true);
            m_PanelResourceContent.transform.SetParent(m_PanelResourceContainer, false);
        }

        // Shows the output item of the template's recipe, whatever the producing state.
        m_PanelResourceContent.Setup( m_ProductionTemplate.GetRecipe().GetTItemOut() );
        PanelResourceContent.EState         aState = aIsProducing ? PanelResourceContent.EState.Producing : PanelResourceContent.EState.NotProducing;
        // Hidden recipes show the icon in the Unknown state, so the producing state is not
        // revealed.
        m_PanelResourceContent.SetState( aShowRecipe ? aState : PanelResourceContent.EState.Unknown);
    }

    private void                                                    UpdateRequirementDisplay( bool aShowRecipe )
    {
        // Destroy only takes effect at the end of the frame, but the entries leave the list at
        // once, so the list never holds buttons from an earlier Setup.
        while ( m_RequirementGameObjectList.Count > 0 )
        {
            Destroy( m_RequirementGameObjectList[0] );
            m_RequirementGameObjectList.RemoveAt(0);
        }

        // Undiscovered recipes show no requirement buttons; the old ones are already cleared
        // above.
        if ( aShowRecipe == false )
        {
            return;
        }

        for ( int index = 0; index < m_ProductionRequirement.RecipeRequirements.Count; index++ )
        {
            RecipeRequirement                       aRequirement = m_ProductionRequirement.RecipeRequirements[index];
            // Only Energy and Race categories get a button; a requirement of any other category is
            // skipped without a placeholder.
            if ( aRequirement.Template.Category == EItemCategory.Energy )
            {
                ButtonEnergyType                    aButtonEnergyType = Instantiate(m_ButtonEnergyPrefab);
                // Parented to this panel's own transform, not to the resource container, with
                // worldPositionStays false.
                aButtonEnergyType.transform.SetParent( transform, false );
                aButtonEnergyType.transform.localScale  = m_ButtonScale;
                ButtonEnergyType.EState             aButtonRaceState = aRequirement.IsFulfilled ? ButtonEnergyType.EState.NormalFilled : ButtonEnergyType.EState.NotFilled;
                aButtonEnergyType.Setup(((TEnergy)aRequirement.Template).EnergyType, aButtonRaceState);
                m_RequirementGameObjectList.Add( aButtonEnergyType.gameObject );
            }
            else if ( aRequirement.Template.Category == EItemCategory.Race )
            {
                ButtonRace                          aButtonRace = Instantiate(m_ButtonRacePrefab);
                aButtonRace.transform.SetParent( transform, false );
                aButtonRace.transform.localScale    = m_ButtonScale;
                // The template only carries a race id; the runtime Race is looked up so the button
                // shows live race data.
                Race                                aRace = Manager.Race.GetRace(((TRaceEnergy)aRequirement.Template).RaceId.Id);
                ButtonRace.EState                   aButtonRaceState = aRequirement.IsFulfilled ? ButtonRace.EState.Complete : ButtonRace.EState.Incomplete;
                aButtonRace.Setup(aRace, ButtonRace.EName.NoName, ButtonRace.EQty.NoQty, aButtonRaceState, ButtonRace.EIsReputation.No);
                m_RequirementGameObjectList.Add( aButtonRace.gameObject );
            }
        }
    }

    /// <summary>
    /// Builds the popup's init data from the race, cluster and requirement stored by Setup, so
    /// Setup must have run before a click.
    /// </summary>
    public void                                                     BtnShowRecipe_OnClick()
    {
        PopupRecipe.InitInfo                                aInitInfo   = new PopupRecipe.InitInfo( m_Race, m_Cluster, m_ProductionRequirement );
        Manager.CDCore.BroadcastCommand(CDDispatchId.SCREEN_OPEN, EScreen.PopupRecipe, aInitInfo );
    }

    /// <summary>
    /// Re-formats only the locked message in the new language; the timer text picks up the new
    /// language on the next OnUpdate.
    /// </summary>
    private void                                                    OnCultureChange( LanguageAndCulture aPreviousLanguage, LanguageAndCulture aNewLanguage )
    {
        m_TxtLockedMessage.text              = string.Format( LocalizationDriver.Instance.GetString(ELocSections.general, LOC_CLUSTER_LOCKED), m_ProductionRequirement.RequiredClusterSize );
    }
}
