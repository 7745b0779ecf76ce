/*
 * Bundle data that only binds its TBundle template through the base class.
 */
using Newtonsoft.Json;

[JsonObject( MemberSerialization.OptIn )]
public class DBundle : DBase
{
    public DBundle()
    { 
        
    }


    public DBundle(TBundle aTemplate) 
        : base(aTemplate)
    {

    }
}
