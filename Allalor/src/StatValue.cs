/// <summary>
/// A stat total kept as a flat part and a percent part (0.1 = +10%). Total applies the percent to
/// the flat part: 20 with 0.5 gives 30.
/// </summary>
public class StatValue
{
	public float m_Value;
	public float m_Percent;

	public StatValue()
	{
	}

	public StatValue(float aValue, float aPercent)
	{
		m_Value = aValue;
		m_Percent = aPercent;
	}

	public float Total
	{
		get { return m_Value * (1f + m_Percent); }
	}

	public static StatValue operator +(StatValue aLeft, StatValue aRight)
	{
		return new StatValue(aLeft.m_Value + aRight.m_Value, aLeft.m_Percent + aRight.m_Percent);
	}

	public override string ToString()
	{
		return Total.ToString();
	}
}
