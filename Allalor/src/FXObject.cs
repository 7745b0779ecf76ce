using System.Collections;
using UnityEngine;

/// <summary>
/// A pooled visual effect: Play puts it on a target and shows it, FadeAndDestroy lets it run out for
/// a while and then gives it back to its pool.
/// </summary>
public class FXObject : PoolObject
{
    private Coroutine m_FadeCoroutine;

    public bool IsFadeCoroutineRunning
    {
        get { return m_FadeCoroutine != null; }
    }

    public void Play(Transform aTarget)
    {
        transform.SetParent(aTarget, false);
        transform.localPosition = Vector3.zero;
        gameObject.SetActive(true);
    }

    public void FadeAndDestroy(float aDuration)
    {
        StopFadeAndDestroyCoroutine();
        m_FadeCoroutine = StartCoroutine(FadeAndDestroyRoutine(aDuration));
    }

    public void StopFadeAndDestroyCoroutine()
    {
        if (m_FadeCoroutine != null)
        {
            StopCoroutine(m_FadeCoroutine);
            m_FadeCoroutine = null;
        }
    }

    private IEnumerator FadeAndDestroyRoutine(float aDuration)
    {
        yield return new WaitForSeconds(aDuration);

        m_FadeCoroutine = null;
        ReturnToPool();
    }
}
