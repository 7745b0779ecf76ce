/*
 * Stackable currency data whose confirmation trigger value and conversion rate are read from its
 * TCurrency template rather than stored.
 */
using Newtonsoft.Json;

[JsonObject( MemberSerialization.OptIn )]
[Beebyte.Obfuscator.Skip]
public class DCurrency : DStackable
{
	public DCurrency() : base()
	{
	}
	
	
	public DCurrency( TCurrency aTemplate ) : base( aTemplate )
	{
	}
	
	
	public int ConfirmationTrigerValue
	{
		get { return ((TCurrency) this.Template).ConfirmationTrigerValue; }
	}


	public float ConvertionRate
	{
		get { return ((TCurrency) this.Template).ConvertionRate; }
	}
}
