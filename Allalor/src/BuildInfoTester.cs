/*
 * Draws an immediate-mode debug panel whose buttons reload the build info held by a
 * BuildInfoManager, write its fields into a UI Text, or log each field to the console. OnGUI lays
 * the buttons out on every GUI event. It first resets a shared cursor with ResetButton, then each
 * GuiButton call draws at the cursor and moves it down, and NextLineButton starts a new column.
 * The cursor is state kept between calls, so it has to be reset at the start of each OnGUI pass.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class BuildInfoTester : MonoBehaviour
{
    [SerializeField] private BuildInfoManager m_BuildInfoManager;
    [SerializeField] private Text             m_TextInfo;

    private Vector2                           m_ButtonPosition;
    /// <summary>
    /// Width and height of every button; GuiButton adds 10 units of spacing after each one.
    /// </summary>
    private readonly Vector2                  BUTTON_SIZE = new Vector2(100.0f, 60.0f);

    private void OnGUI()
    {
        // Without this reset the cursor would keep drifting down across GUI events, since OnGUI
        // can run several times per frame.
        ResetButton();
        if (GuiButton("Empty Display"))
        {
            if (m_TextInfo != null)
                m_TextInfo.text = String.Empty;
        }

        if (GuiButton("Reload Config"))
        {
            // Reloads first so that DisplayInfo reads the fresh values.
            m_BuildInfoManager.ForceReloadInfoData();
            DisplayInfo();
        }


        // Puts the log buttons into a second column: with x starting at 10, the new column begins
        // at 10 + 100 + 10 = 120.
        NextLineButton();

        if (GuiButton("Log BuildNumber"))
        {
            Debug.Log("BuildNumber = " + m_BuildInfoManager.BuildNumber);
        }

        if (GuiButton("Log NextMilestone"))
        {
            Debug.Log("NextMilestone = " + m_BuildInfoManager.NextMilestone);
        }

        if (GuiButton("Log SvnRevision"))
        {
            Debug.Log("SvnRevision = " + m_BuildInfoManager.SvnRevision);
        }

        if (GuiButton("Log Timestamp"))
        {
            Debug.Log("Timestamp = " + m_BuildInfoManager.Timestamp);
        }

        if (GuiButton("Log Version"))
        {
            Debug.Log("Version = " + m_BuildInfoManager.Version);
        }

    }

    /// <summary>
    /// Builds one line per build field plus the manager's ToString in quotes, and shows the text
    /// only when a Text target is assigned.
    /// </summary>
    private void DisplayInfo()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("BuildNumber = " + m_BuildInfoManager.BuildNumber);
        sb.AppendLine("NextMilestone = " + m_BuildInfoManager.NextMilestone);
        sb.AppendLine("SvnRevision = " + m_BuildInfoManager.SvnRevision);
        sb.AppendLine("Timestamp = " + m_BuildInfoManager.Timestamp);
        sb.AppendLine("Version = " + m_BuildInfoManager.Version);

        sb.AppendLine("ToString = '" + m_BuildInfoManager.ToString() + "'");

        if (m_TextInfo != null)
            m_TextInfo.text = sb.ToString();
    }

    private void ResetButton()
    {
        m_ButtonPosition = new Vector2(10, 10);
    }

    private void NextLineButton()
    {
        // Moves one button width plus a 10-unit gap to the right and sets y to 0, so the new
        // column starts at the top edge rather than at the initial 10.
        m_ButtonPosition = new Vector2(m_ButtonPosition.x + BUTTON_SIZE.x + 10.0f, 0.0f);
    }

    private bool GuiButton(string aText)
    {
        // Wraps to a new column once the cursor passes 600; the check runs before drawing, so a
        // button may start at up to 600 and reach down to 660.
        if (m_ButtonPosition.y > 600.0f)
        {
            NextLineButton();
        }


        bool isOn = GUI.Button(new Rect(m_ButtonPosition.x, m_ButtonPosition.y, BUTTON_SIZE.x, BUTTON_SIZE.y), aText);
        // Advances by the button height plus a 10-unit gap: a button at y 10 puts the next one at
        // y 80.
        m_ButtonPosition = new Vector2(m_ButtonPosition.x, m_ButtonPosition.y + BUTTON_SIZE.y + 10.0f);

        return isOn;
    }
}
