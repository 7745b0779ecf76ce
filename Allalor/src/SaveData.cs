/*
 * Holds no data; its only member is an empty parameterless constructor.
 */
using UnityEngine;

public class SaveData {

	public SaveData()
	{
	
	}
}
