/*
 * MonoBehaviour whose Start and Update are empty, so it adds no behavior.
 */
using UnityEngine;

public class BundleItemBig : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
