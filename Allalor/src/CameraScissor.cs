/*
 * Restricts a camera's output to a sub-rectangle of the screen while keeping the full-screen
 * framing, so the scene is cut off rather than squeezed. Viewport updates arrive through the
 * dispatch core, which it joins in Start and leaves in OnDestroy.
 */
using UnityEngine;

public class CameraScissor : MonoBehaviour, ICDCommandListener {
    private Camera m_Camera;

    private void Awake() {
        m_Camera = GetComponent<Camera>();
    }

    void Start() {
        Manager.CDCore.Register(this);
    }

    void OnDestroy() {
        if (Manager.CDCore != null) {
            Manager.CDCore.Unregister(this);
        }
    }

    public void OnCommand(CDDispatch aCDDispatch) {
        switch (aCDDispatch.m_DispatchID) {
           
            case CDDispatchId.CAMERA_VIEWPORT_UPDATE:
                // Parameters are unboxed as floats in x, y, width, height order.
                float x = (float) aCDDispatch.m_Params[0];
                float y = (float) aCDDispatch.m_Params[1];
                float w = (float) aCDDispatch.m_Params[2];
                float h = (float) aCDDispatch.m_Params[3];
                SetScissorRect(new Rect(x, y, w, h));
                break;
        }
    }

    public void SetScissorRect(Rect aRect) {
        // Ensure valid rect dimensions
        // In this case we just move the rect to a valid position
        if (aRect.x < 0.0f) {
            aRect.width += aRect.x;
            aRect.x = 0.0f;
        }

        if (aRect.y < 0.0f) {
            aRect.height += aRect.y;
            aRect.y = 0.0f;
        }

        // Trim rect dimensions
        // This should never happen, but better safe than sorry
        aRect.width = Mathf.Min(1.0f - aRect.x, aRect.width);
        aRect.height = Mathf.Min(1.0f - aRect.y, aRect.height);


        // Resetting to the full viewport first makes oldMatrix the full-screen projection, so
        // repeated calls don't compound.
        m_Camera.rect = new Rect(0, 0, 1, 1);
        m_Camera.ResetProjectionMatrix();
        Matrix4x4 oldMatrix = m_Camera.projectionMatrix;

        m_Camera.rect = aRect;
        Matrix4x4 inverseScaleMatrix = Matrix4x4.TRS(new Vector3(1.0f / aRect.width - 1.0f, 1.0f / aRect.height - 1.0f, 0.0f), Quaternion.identity,
         new Vector3(1.0f / aRect.width, 1.0f / aRect.height, 1.0f));
        // Together these give x' = x/w + (1/w - 1) - 2·rx/w; with rx = 0.5, w = 0.5 the screen
        // centre maps to the sub-rect's left edge.
        Matrix4x4 offsetMatrix = Matrix4x4.TRS(new Vector3(-aRect.x * 2.0f / aRect.width, -aRect.y * 2.0f / aRect.height, 0.0f), Quaternion.identity,
           Vector3.one);

        m_Camera.projectionMatrix = offsetMatrix * inverseScaleMatrix * oldMatrix;
    }
}
