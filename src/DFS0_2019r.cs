using System;
using System.IO;
using DHI.Generic.MikeZero;
using DHI.Generic.MikeZero.DFS;

namespace EvnoMex
{
    /// <summary>
    /// Writer of a dfs0 file through the DHI SDK
    /// </summary>
    public class DFS0_2019r
    {
        #region Variables
        public string FileName;
        public string FilePath;
        public int nT;
        public double T0;
        public DateTime[] T;
        public eumUnit TUnit;
        public double dT;
        public TimeAxisType TType;
        public int nI;
        public string[] NameI;
        public eumQuantity[] QuantityI;
        public DataValueType[] DataValueTypeI;
        public bool OkDouble;
        public bool OkValues;
        public float[,] Values;
        public float NoDataValue = 1e-35f;
        public IDfsFile Dfs0File;
        #endregion

        /// <summary>
        /// Create FilePath/FileName with the items NameI and an equidistant calendar time axis from T[0] + T0 with step dT
        /// </summary>
        /// <param name="okOverwrite">Replace an existing file; otherwise an existing file is left as it is</param>
        public bool CreateEmptyFile(string title, string appTitle, int appVersion, bool okOverwrite)
        {
            string path = Path.Combine(FilePath, FileName);
            if (!okOverwrite && File.Exists(path)) return false;
            var factory = new DfsFactory();
            var builder = DfsBuilder.Create(title, appTitle, appVersion);
            builder.DeleteValueFloat = NoDataValue;
            builder.SetGeographicalProjection(factory.CreateProjectionGeoOrigin("NON-UTM", 0, 0, 0));
            builder.SetTemporalAxis(factory.CreateTemporalEqCalendarAxis(TUnit, T[0], T0, dT));
            for (int i = 0; i < nI; i++)
            {
                var item = builder.CreateDynamicItemBuilder();
                item.Set(NameI[i], QuantityI[i]);
                item.SetValueType(DataValueTypeI[i]);
                item.SetAxis(factory.CreateAxisEqD0());
                builder.AddDynamicItem(item.GetDynamicItemInfo());
            }
            builder.CreateFile(path);
            Dfs0File = builder.GetFile();
            return true;
        }

        /// <summary>
        /// Write Values (nI items by nT steps) at every time step
        /// </summary>
        /// <param name="okFullFunctionality">Registered version; otherwise only the first nFree items get their values, the others NoDataValue</param>
        public bool WriteMatrix(bool okFullFunctionality, int nI, int nFree)
        {
            if (!OkValues) return false;
            for (int k = 0; k < nT; k++)
            {
                for (int i = 0; i < nI; i++)
                {
                    float value = (okFullFunctionality || i < nFree) ? Values[i, k] : NoDataValue;
                    Dfs0File.WriteItemTimeStepNext(k * dT, new[] { value });
                }
            }
            return true;
        }

        public void Close()
        {
            Dfs0File?.Close();
            Dfs0File = null;
        }
    }
}
