/*
 * Template naming the task that a wait step refers to, stored under the JSON key "task".
 */
using System;
using Newtonsoft.Json;

/// Configuration for tutorial wait for task completed step
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class TTutorialWaitForTaskCompleted : TTutorialStep
{
    #region Fields

    [JsonProperty("task")]
    public TemplateId Task = new TemplateId();

    #endregion

    #region TTemplate implementation

    /// <summary>
    /// Builds a new runtime step wrapping this template on each call.
    /// </summary>
    public override ITutorialStep CreateData()
    {
        return new TutorialWaitForTaskCompleted(
            new DTutorialWaitForTaskCompleted(this));
    }

    #endregion
}
