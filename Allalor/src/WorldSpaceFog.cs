/*
 * Sets the scene's fog start and end distances every frame from the camera's distance to two
 * marker transforms. When the start marker is farther than maxDist, the excess is subtracted from
 * the start distance. The same excess is also taken from the end distance when
 * maxDistAffectsOnlyStart is false.
 */
using UnityEngine;

public class WorldSpaceFog : MonoBehaviour
{

    public Camera cam;
    public Transform fogStart;
    public Transform fogEnd;
    public float maxDist;

    private float fogSubtract;

    public bool maxDistAffectsOnlyStart = true;

    public bool hideGizmos;
    public float gizmoRadius = 10.0f;

    void Update()
    {
        // The excess beyond maxDist, never negative: a camera 50 from the start marker with
        // maxDist 30 gives 20, so the start distance becomes 30.
        fogSubtract = Mathf.Max(0, Vector3.Distance(cam.transform.position, fogStart.position) - maxDist);
        RenderSettings.fogStartDistance = Vector3.Distance(cam.transform.position, fogStart.position) - fogSubtract;

        if (maxDistAffectsOnlyStart)
        {
            RenderSettings.fogEndDistance = Vector3.Distance(cam.transform.position, fogEnd.position);
        }
        else
        {
            RenderSettings.fogEndDistance = Vector3.Distance(cam.transform.position, fogEnd.position) - fogSubtract;
        }
    }

    void OnDrawGizmos()
    {
        // Draws the spheres only when all three references are set, so an incomplete setup is
        // skipped in the editor.
        if (!hideGizmos && cam != null && fogStart != null && fogEnd != null)
        {

            Gizmos.color = new Color(0, 1, 0, 0.25f);
            Gizmos.DrawSphere(fogStart.position, gizmoRadius);

            Gizmos.color = new Color(1, 0, 0, 0.25f);
            Gizmos.DrawSphere(fogEnd.position, gizmoRadius);

        }
    }
}
