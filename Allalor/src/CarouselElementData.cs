/*
 * Sort and id data holder whose CompareTo orders ascending by SortIndex through subtraction.
 */
using System;

public class CarouselElementData : IComparable<CarouselElementData>
{
    public int SortIndex;
    public string Id;

    public virtual string GetDataId()
    {
        return string.Empty;
    }

    public int CompareTo(CarouselElementData aOther)
    {
        return SortIndex - aOther.SortIndex;
    }
}
