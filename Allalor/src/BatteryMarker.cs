using System.Collections;
using UnityEngine;

/// <summary>
/// A battery floating on the space map. Collected, it flies to the shuttle at m_TravelSpeed units
/// per second (the recharge arrives when it gets there) and disappears; the failed collections
/// play their feedback through the animator.
/// </summary>
public class BatteryMarker : MonoBehaviour
{
    [SerializeField] private Animator m_Animator;
    [SerializeField] private float m_TravelSpeed = 10f;

    public Battery Battery { get; set; }

    /// <summary>
    /// Seconds the battery takes to reach aTargetPosition.
    /// </summary>
    public float GetRechargeDelay(Vector3 aTargetPosition)
    {
        return m_TravelSpeed > 0 ? Vector3.Distance(transform.position, aTargetPosition) / m_TravelSpeed : 0f;
    }

    public void DoCollectionEffect(Vector3 aTargetPosition)
    {
        SetTrigger("Collect");
        StartCoroutine(FlyTo(aTargetPosition, GetRechargeDelay(aTargetPosition)));
    }

    private IEnumerator FlyTo(Vector3 aTargetPosition, float aDuration)
    {
        Vector3 start = transform.position;
        for (float time = 0f; time < aDuration; time += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(start, aTargetPosition, time / aDuration);
            yield return null;
        }
        transform.position = aTargetPosition;
        Destroy(gameObject);
    }

    public void DoFullEnergyEffect()
    {
        SetTrigger("FullEnergy");
    }

    public void DoNoShuttleEffect()
    {
        SetTrigger("NoShuttle");
    }

    private void SetTrigger(string aName)
    {
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetTrigger(aName);
        }
    }
}
