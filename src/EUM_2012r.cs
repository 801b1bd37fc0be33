using System;
using DHI.Generic.MikeZero;

namespace EvnoMex
{
    /// <summary>
    /// EUM item and unit tables of the DHI SDK
    /// </summary>
    public class EUM_2012r
    {
        public bool okRead;

        public EUM_2012r()
        {
            string[] items = Enum.GetNames(typeof(eumItem));
            string[] units = Enum.GetNames(typeof(eumUnit));
            okRead = items.Length > 0 && units.Length > 0;
        }
    }
}
