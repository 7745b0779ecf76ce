using UnityEngine;

/// <summary>
/// A finger on the screen as the input reports carry it: where it is, how far it moved this
/// frame, and whether it is over the UI. Built from the current device state for a finger id (the
/// mouse stands for finger 0 when no finger touches).
/// </summary>
public class TouchExt
{
    protected int m_FingerId;
    protected Vector2 m_Position;
    protected Vector2 m_DeltaPosition;
    protected bool m_IsFirstPointOverUI;
    private bool m_HasPosition;

    public TouchExt(int aFingerId)
    {
        m_FingerId = aFingerId;
        Refresh();
        m_IsFirstPointOverUI = ScreenManager.IsOverUI(aFingerId);
    }

    protected TouchExt(int aFingerId, Vector2 aPosition)
    {
        m_FingerId = aFingerId;
        m_Position = aPosition;
    }

    public int FingerId
    {
        get { return m_FingerId; }
    }

    public Vector2 Position
    {
        get { return m_Position; }
    }

    /// <summary>
    /// Movement since the previous frame, in screen pixels.
    /// </summary>
    public Vector2 DeltaPosition
    {
        get { return m_DeltaPosition; }
    }

    /// <summary>
    /// Whether the finger was over the UI when it touched down.
    /// </summary>
    public bool IsFirstPointOverUI
    {
        get { return m_IsFirstPointOverUI; }
    }

    /// <summary>
    /// Set for touches made on purpose (tutorial): they never count as over the UI.
    /// </summary>
    public bool ByPassUi { get; set; }

    public bool IsOverUI()
    {
        return !ByPassUi && ScreenManager.IsOverUI(m_FingerId);
    }

    /// <summary>
    /// Reads the finger's current position from the device.
    /// </summary>
    public void Refresh()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch l_Touch = Input.GetTouch(i);
            if (l_Touch.fingerId == m_FingerId)
            {
                m_DeltaPosition = l_Touch.deltaPosition;
                m_Position = l_Touch.position;
                m_HasPosition = true;
                return;
            }
        }

        if (Input.touchCount == 0 && m_FingerId == 0)
        {
            Vector2 l_MousePosition = Input.mousePosition;
            m_DeltaPosition = m_HasPosition ? l_MousePosition - m_Position : Vector2.zero;
            m_Position = l_MousePosition;
            m_HasPosition = true;
        }
    }
}
