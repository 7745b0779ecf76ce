using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps list of string ids. Used in editor tutorial element creation buttons
/// </summary>
public class TutorialElementIds : ScriptableObject
{
    [SerializeField]
    List<string> m_Ids;
    /// <summary>
    /// The setter stores the given list itself, not a copy.
    /// </summary>
    public List<string> Ids { get { return m_Ids; } set { m_Ids = value; } }

}
