/*
 * Fills one cluster requirement row: a race button, an animator state telling whether the cluster
 * count reaches the production level, and a localized instruction formatted with that level.
 */
using UnityEngine;
using TMPro;
using allalor.localization.driver;

public class PanelRecipeItemCluster : MonoBehaviour
{
    public enum EState
    {
        Sufficient,
        Insufficient,
    }

    private static readonly string INSTRUCTION_CLUSTER_LOC      = "RECIPERACE_Instruction_Cluster";
    [SerializeField] private Animator m_Animator                = null;
    [SerializeField] private ButtonRace m_ButtonRacePrefab      = null;
    [SerializeField] private RectTransform m_ButtonRaceContainer= null;
    [SerializeField] private TextMeshProUGUI m_TxtInfo          = null;

    public void Setup( Race aRace, int aProductionLevel, int aClusterCount )
    {
        ButtonRace                              aButtonRace = Instantiate(m_ButtonRacePrefab);
        aButtonRace.transform.SetParent( m_ButtonRaceContainer, false );
        aButtonRace.Setup(aRace, ButtonRace.EName.NoName, ButtonRace.EQty.NoQty, ButtonRace.EState.Normal, ButtonRace.EIsReputation.No);
        // A level above the cluster count is Insufficient; for example, level 4 with 3 members
        // sets 1, and 3 with 3 sets Sufficient (0). The order here differs from ECluster in the
        // cluster panel.
        m_Animator.SetInteger( "State", aProductionLevel > aClusterCount ? (int)EState.Insufficient : (int)EState.Sufficient );

        // The raw production level is passed to the animator's "Cluster" parameter.
        m_Animator.SetInteger( "Cluster", aProductionLevel );
        string                                  aInstructionText    = LocalizationDriver.Instance.GetString(ELocSections.content, INSTRUCTION_CLUSTER_LOC );
        m_TxtInfo.text                          = string.Format( aInstructionText, aProductionLevel );
    }
}
