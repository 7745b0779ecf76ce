/*
 * Template holding a string list. GetRandomString returns one entry chosen uniformly, because the
 * int Range excludes its maximum. It returns an empty string when the list is empty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class TRandomString : TBase
{
	#region Variables

	[JsonProperty("Strings")]
	public List<string> Strings = new List<string>();

	#endregion

	#region Functions

	public string GetRandomString()
	{
		if(Strings.Count == 0)
		{
			return string.Empty;
		}
		return Strings[UnityEngine.Random.Range(0, Strings.Count)];
	}

	#endregion
}
