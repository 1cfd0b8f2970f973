namespace Evviria.Compatibility
{
    /// <summary>
    /// A recognition zone: its corners in the given unit (thousandths of an inch for Inch).
    /// </summary>
    public class RecZone
    {
        public string Name;
        public int Left, Top, Right, Bottom;
        public APIConstants.Unit Unit;

        public RecZone(string name, int left, int top, int right, int bottom, APIConstants.Unit unit)
        {
            Name = name;
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            Unit = unit;
        }
    }

    /// <summary>
    /// A barcode search profile; a null zone searches the whole page.
    /// </summary>
    public class BarcodeProfile
    {
        public string Name;
        public RecZone Zone;

        public BarcodeProfile(string name, RecZone zone)
        {
            Name = name;
            Zone = zone;
        }
    }
}
