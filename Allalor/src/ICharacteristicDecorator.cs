/// <summary>
/// A read view of one stat bonus (type, raw value, percent flag, caps) that decorators can wrap.
/// </summary>
public interface ICharacteristicDecorator
{
	ECharacteristic Type { get; }

	float Value { get; }

	bool IsPercent { get; }

	bool IsCapped { get; }

	float GetValue();

	string GetValueFormattedString();

	BaseCharacteristicDecorator CreateDecorator();
}
