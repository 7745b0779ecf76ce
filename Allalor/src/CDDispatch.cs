/// <summary>
/// One command or report going through CDCore: its id, its parameters and its kind. The
/// parameters are never null (an empty array when none were given), so handlers may test
/// m_Params.Length.
/// </summary>
public class CDDispatch
{
    public CDDispatchId m_DispatchID;
    public object[] m_Params;
    public CDDispatchType m_DispatchType;

    public CDDispatch(CDDispatchType aDispatchType, CDDispatchId aDispatchId, object[] aParams)
    {
        m_DispatchType = aDispatchType;
        m_DispatchID = aDispatchId;
        m_Params = aParams ?? new object[0];
    }

    public override string ToString()
    {
        return m_DispatchType + " " + m_DispatchID;
    }
}
