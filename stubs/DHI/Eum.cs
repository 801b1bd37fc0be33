// Stand-in for the EUM types of the DHI MIKE SDK (DHI.Generic.MikeZero), which NuGet does not
// serve here: only the items and units that the project and its stand-in files use.
namespace DHI.Generic.MikeZero
{
    public enum eumItem { eumIItemUndefined, eumIWaterLevel, eumIRainfall, eumITemperature }

    public enum eumUnit { eumUUnitUndefined, eumUmeter, eumUmillimeter, eumUdegreeCelsius, eumUsec }

    public class eumQuantity
    {
        public eumQuantity(eumItem item, eumUnit unit)
        {
            Item = item;
            Unit = unit;
        }

        public eumItem Item { get; }
        public eumUnit Unit { get; }
    }
}
