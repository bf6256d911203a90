using System;
using System.Collections.Generic;

namespace AnalyseToolExtension.DataObjects
{
    /// <summary>
    /// Egység adatai: azonosító lánc, beépítések és tesztfutások
    /// </summary>
    public class UnitInfo
    {
        public string UnitId { get; set; }
        public string UnitIdType { get; set; }
        public string PreUnitId { get; set; }
        public string NextUnitId { get; set; }
        public List<BuildInfo> BuildInfos { get; set; } = new List<BuildInfo>();
        public List<EvaInfo> EvaInfo { get; set; } = new List<EvaInfo>();
    }

    /// <summary>
    /// Beépítés: IsPart esetén az egységbe épített alkatrész, egyébként az egység, amibe ez be van építve
    /// </summary>
    public class BuildInfo
    {
        public string UnitId { get; set; }
        public bool IsPart { get; set; }
        public DateTime? Removed { get; set; }
    }

    /// <summary>
    /// Tesztfutás (EVAPROD.PD_LFD_RUN)
    /// </summary>
    public class EvaInfo
    {
        public string Station { get; set; }
        public string KeyPrt { get; set; }
        public string SeqKey { get; set; }
    }
}
