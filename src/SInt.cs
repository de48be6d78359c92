/*
 * Uses the same scheme as SFloat for ints. Each write picks a new offset from -123456 to 123455,
 * and any wrap-around in the subtraction is undone by the addition.
 */
using UnityEngine;

public class SInt
{
    public SInt(int value = 0)
    {
        Value = value;
    }
    int _Value;
    private int offset;
    public int Value
    {
        get
        {
            return _Value + offset;
        }
        set
        {
            offset = Random.Range(-123456, 123456);
            _Value = value - offset;
        }
    }

    public override string ToString()
    {
        return string.Format("{0}", Value);
    }
}
