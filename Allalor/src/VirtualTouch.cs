using UnityEngine;

/// <summary>
/// A touch that no finger made: the tutorial sends it to play a tap or a drag at a screen position.
/// </summary>
public class VirtualTouch : TouchExt
{
    public VirtualTouch(int aFingerId, Vector2 aPosition, bool aByPassUi) : base(aFingerId, aPosition)
    {
        ByPassUi = aByPassUi;
    }
}
