/*
 * Plays a loot box's opening and its reward orbs. Setup binds a template and clears IsOpened;
 * OpenBox sets IsOpened, fires the animator's "Open" trigger and starts SendOrbs. Orbs go one at a
 * time: each waits m_OrbDelay and then flies for m_OrbTravelTime, so with the defaults three
 * rewards take about 3 × (0.3 + 0.5) = 2.4 seconds. The callback still runs once per rarity when
 * there is no orb prefab, no camera or no screen position.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The 3D loot box of the loot box screen. Opening it sends one orb per reward, coloured by the
/// reward's rarity (the orb animator's "Rarity"), from the box to the screen position of the
/// reward's slot; the callback runs as each orb lands, in reward order.
/// </summary>
public class LootBox : MonoBehaviour
{
    [SerializeField] private Animator m_Animator;
    [SerializeField] private GameObject m_OrbPrefab;
    [SerializeField] private float m_OrbDelay = 0.3f;
    [SerializeField] private float m_OrbTravelTime = 0.5f;
    /// <summary>
    /// Depth, in world units in front of the camera, at which a slot's screen position is turned
    /// into the orb's target.
    /// </summary>
    [SerializeField] private float m_OrbDistanceToCamera = 5f;

    public TLootBox Template { get; private set; }

    public bool IsOpened { get; private set; }

    public void Setup(TLootBox aLootBox)
    {
        Template = aLootBox;
        IsOpened = false;
        // While the animator is not initialized the rarity is not set, and nothing here sets it
        // again later.
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetInteger("Rarity", (int)aLootBox.Rarity);
        }
    }

    public void OpenBox(ERarity[] aRarities, Camera aCamera, Vector2[] aScreenPositions, Action aOnOrbPlaced)
    {
        IsOpened = true;
        if (m_Animator != null && m_Animator.isInitialized)
        {
            m_Animator.SetTrigger("Open");
        }
        StartCoroutine(SendOrbs(aRarities, aCamera, aScreenPositions, aOnOrbPlaced));
    }

    private IEnumerator SendOrbs(ERarity[] aRarities, Camera aCamera, Vector2[] aScreenPositions, Action aOnOrbPlaced)
    {
        // aRarities sets the orb count; if aScreenPositions is shorter, the extra orbs are
        // destroyed where they spawned without moving.
        for (int i = 0; i < aRarities.Length; i++)
        {
            yield return new WaitForSeconds(m_OrbDelay);

            GameObject orb = null;
            if (m_OrbPrefab != null)
            {
                orb = Instantiate(m_OrbPrefab, transform.position, Quaternion.identity);
                Animator orbAnimator = orb.GetComponent<Animator>();
                if (orbAnimator != null && orbAnimator.isInitialized)
                {
                    orbAnimator.SetInteger("Rarity", (int)aRarities[i]);
                }
            }

            if (orb != null && aCamera != null && i < aScreenPositions.Length)
            {
                Vector3 start = orb.transform.position;
                Vector3 target = aCamera.ScreenToWorldPoint(new Vector3(aScreenPositions[i].x, aScreenPositions[i].y, m_OrbDistanceToCamera));
                // Time adds up frame deltas, so the last step stops short of the target and the
                // assignment after the loop snaps the orb there. A travel time of 0 or less skips
                // the flight and places the orb at once.
                for (float time = 0f; time < m_OrbTravelTime; time += Time.deltaTime)
                {
                    orb.transform.position = Vector3.Lerp(start, target, time / m_OrbTravelTime);
                    yield return null;
                }
                orb.transform.position = target;
            }

            if (orb != null)
            {
                Destroy(orb);
            }
            if (aOnOrbPlaced != null)
            {
                aOnOrbPlaced();
            }
        }
    }
}
