using UnityEngine;

/// <summary>
/// One cooldown shared by every button that asks for it, so two quick taps on different buttons
/// do not both act. Measured on the engine's real-time clock.
/// </summary>
public static class GlobalCooldown
{
	private static float s_LastAcceptedTime = float.NegativeInfinity;

	/// <summary>
	/// True while less than aCooldown seconds have passed since the last accepted call. Otherwise
	/// the call is accepted, starts a new cooldown and returns false.
	/// </summary>
	public static bool IsOnCooldown(float aCooldown)
	{
		float now = Time.realtimeSinceStartup;
		if (now - s_LastAcceptedTime < aCooldown)
		{
			return true;
		}

		s_LastAcceptedTime = now;
		return false;
	}

	public static void Reset()
	{
		s_LastAcceptedTime = float.NegativeInfinity;
	}
}
