using System;

/// <summary>
/// Tension thresholds set on the ConfigModule: from Warning the tension between two races is in
/// the Warning state, from Danger in the Danger state.
/// </summary>
[Serializable]
public class TensionLimit
{
    public float Warning;
    public float Danger;
}
