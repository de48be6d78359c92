/*
 * Stores a float as its difference from a random offset that changes on every write, so the stored
 * field never holds the actual value. Reading adds the offset back.
 */
using UnityEngine;

public class SFloat
{
    public SFloat(float value = 0)
    {
        Value = value;
    }
    double _Value;
    private int offset;
    public float Value
    {
        get
        {
            return (float)(_Value + offset);
        }
        set
        {
            offset = Random.Range(-123456, 123456);
            _Value = (double)value - offset;
        }
    }

    public override string ToString()
    {
        return string.Format("{0}", Value);
    }
}
