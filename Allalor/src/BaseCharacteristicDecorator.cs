/// <summary>
/// Decorator over a stat bonus: forwards everything to the wrapped characteristic. Subclasses
/// override the members they change.
/// </summary>
public class BaseCharacteristicDecorator : ICharacteristicDecorator
{
	protected readonly ICharacteristicDecorator m_Decorated;

	public BaseCharacteristicDecorator(ICharacteristicDecorator aDecorated)
	{
		m_Decorated = aDecorated;
	}

	public virtual ECharacteristic Type
	{
		get { return m_Decorated.Type; }
	}

	public virtual float Value
	{
		get { return m_Decorated.Value; }
	}

	public virtual bool IsPercent
	{
		get { return m_Decorated.IsPercent; }
	}

	public virtual bool IsCapped
	{
		get { return m_Decorated.IsCapped; }
	}

	public virtual float GetValue()
	{
		return m_Decorated.GetValue();
	}

	public virtual string GetValueFormattedString()
	{
		return m_Decorated.GetValueFormattedString();
	}

	public BaseCharacteristicDecorator CreateDecorator()
	{
		return new BaseCharacteristicDecorator(this);
	}
}
