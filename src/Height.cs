/// <summary>
/// Holds a height both as feet and inches and as centimetres, and recomputes centimetres from feet
/// and inches whenever either of them changes. The centimetre constructor rounds to whole inches:
/// 180 cm × 0.3937 = 70.87, which rounds to 71 in, or 5' 11"; its TotalHeight stays 180. The
/// default constructor gives 5' 0" (152.4 cm) marked Invalid, and the update methods leave that
/// flag unchanged.
/// </summary>
public class Height
{
    private bool _invalid;
    private int _feet;
    private int _inches;
    private double _height;

    private const double CM_TO_INCHES = 0.3937;
    private const double INCHES_TO_CM = 2.54;

    public Height()
    {
        _invalid = true;
        _feet    = 5;
        _height  = 5;

        UpdateHeight();
    }

    public Height(double cm)
    {
        _invalid = false;
        _height  = cm;
        _inches  = UnityEngine.Mathf.RoundToInt((float)(cm * CM_TO_INCHES));
        _feet    = _inches / 12;
        _inches  = _inches - (_feet * 12);
    }

    public void UpdateFeet(int feet)
    {
        _feet = feet;
        UpdateHeight();
    }

    public void UpdateInches(int inches)
    {
        _inches = inches;
        UpdateHeight();
    }

    public override string ToString ()
    {
        return _feet + "' " + _inches + "\"";
    }

    private void UpdateHeight()
    {
        _height = ((_feet * 12) + _inches) * INCHES_TO_CM;
    }

    public bool Invalid
    {
        get { return _invalid; }
    }

    public int Feet
    {
        get { return _feet; }
    }

    public int Inches
    {
        get { return _inches; }
    }

    public double TotalHeight
    {
        get { return _height; }
    }
}
