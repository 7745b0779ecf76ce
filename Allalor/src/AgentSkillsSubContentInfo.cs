/*
 * Keeps a skill-info state and mirrors it into the panel animator's "States" integer, and
 * re-applies it each time the component is enabled.
 */
using UnityEngine;

public class AgentSkillsSubContentInfo : MonoBehaviour
{
    [SerializeField] private Animator m_PanelSkillInfoAnimator;

    private ESkillInfoState m_SkillInfoState;
    public ESkillInfoState SkillInfoState { get { return m_SkillInfoState; } }

    void OnEnable()
    {
        // Re-applies the stored state on each enable. Before any call to SetSkillInfoState the
        // stored state is NoSkill, the enum default.
        SetSkillInfoState(m_SkillInfoState);
    }

    public void SetSkillInfoState(ESkillInfoState aSkillInfoState)
    {
        m_SkillInfoState = aSkillInfoState;
        m_PanelSkillInfoAnimator.SetInteger("States", (int)aSkillInfoState);
    }

    public enum ESkillInfoState
    {
        NoSkill,
        Skill,
        Training,
        SkillEquipment
    }
}
