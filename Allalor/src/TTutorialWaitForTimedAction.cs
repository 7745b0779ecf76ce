/*
 * Template naming the timed action that a wait step refers to. CreateData builds the runtime step
 * around it.
 */
using System;
using Newtonsoft.Json;

/// Configuration for tutorial wait for timedaction step
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialWaitForTimedAction : TTutorialStep
{
    #region Fields

    /// <summary>
    /// Defaults to a new TemplateId, so it is not null when "timedaction" is missing.
    /// </summary>
    [JsonProperty("timedaction")]
    public TemplateId TimedAction = new TemplateId();

    #endregion

    #region TTemplate implementation

    public override ITutorialStep CreateData()
    {
        return new TutorialWaitForTimedAction(
            new DTutorialWaitForTimedAction(this));
    }

    #endregion
}
