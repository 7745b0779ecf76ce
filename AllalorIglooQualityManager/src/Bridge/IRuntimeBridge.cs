/*
 * Exposes one settable Unity ILogger through which the package's log output is routed.
 */
using UnityEngine;

namespace Allalor.Igloo.QualityManager.Bridge
{
	public interface IRuntimeBridge
	{
		ILogger Logger { get; set; }
	}
}
