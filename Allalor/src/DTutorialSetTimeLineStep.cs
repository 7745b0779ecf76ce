/*
 * Exposes a time line tutorial step's settings at runtime by reading them straight from its
 * TTutorialSetTimeLineStep template, so nothing is copied or stored here.
 */
using System;
using Allalor.Igloo.AssetBundleUtil;
using Newtonsoft.Json;
using UnityEngine;


/// Runtime data object used for configuring time line
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class DTutorialSetTimeLineStep : DTutorialStep
{
    #region Constructors

    /// Parameterless constructor used by Json.Net
    public DTutorialSetTimeLineStep()
    {
    }

    /// Default constructor
    public DTutorialSetTimeLineStep(TTutorialSetTimeLineStep aTemplate)
        : base(aTemplate)
    {
    }

    #endregion

    #region Interface

    /// <summary>
    /// Each getter casts Template to TTutorialSetTimeLineStep, so a template of any other type
    /// throws InvalidCastException on first read.
    /// </summary>
    public float Speed
    {
        get { return ((TTutorialSetTimeLineStep) Template).Speed; }
    }

    /// <summary>
    /// Year is a float both here and in the template, so fractional years pass through unchanged.
    /// </summary>
    public float Year
    {
        get { return ((TTutorialSetTimeLineStep)Template).Year; }
    }

    public bool ResetDefaultData
    {
        get { return ((TTutorialSetTimeLineStep)Template).ResetDefaultData; }
    }

    public bool OverrideUpToDateState
    {
        get { return ((TTutorialSetTimeLineStep)Template).OverrideUpToDateState; }
    }

    #endregion
}
