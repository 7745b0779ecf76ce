/*
 * Identifies one localized string by its section name and guid; the RemoteClass alias lets AMF
 * deserialization map it to this type.
 */
namespace allalor.localization.driver.messaging
{
	using System;

	using allalor.common.typeregistry;

	/// <summary>
	/// Localization resource id.
	/// </summary>
	[Serializable, RemoteClass ( alias = "com.garrarel.snowstorm.localization.messaging.LocalizationId" )]
	public class LocalizationId
	{
		public string sectionName;

		public string stringGuid;
	}
}
