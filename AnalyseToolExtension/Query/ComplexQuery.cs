/*
 * Builds a UnitInfo for one unit id by running three single-parameter reads through MesQuery.Read,
 * one after another, each awaited before the next so that they never overlap on the shared MES
 * connection. The first read fills the unit's type and its previous and next ids. The second
 * collects build links in both directions with a UNION ALL that binds the one :id name twice. The
 * third collects test runs in capture-date order. An id with no rows still gives a UnitInfo with
 * only UnitId set and both lists empty.
 */
using System;
using System.Threading.Tasks;
using AnalyseToolExtension.DataObjects;

namespace AnalyseToolExtension.Query
{
    /// <summary>
    /// Összetett MES lekérdezések
    /// </summary>
    public class ComplexQuery
    {
        /// <summary>
        /// Egység adatainak lekérdezése; ismeretlen azonosítónál üres adatokkal tér vissza
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public async Task<UnitInfo> GetUnitInfo(string unitId)
        {
            UnitInfo unitInfo = new UnitInfo { UnitId = unitId };
            // With no matching row the callback never runs, so the three fields stay null; with
            // several rows the last one read wins.
            await MesQuery.Read("SELECT UNIT_ID_TYPE, PRE_UNIT_ID, NEXT_UNIT_ID FROM MES.UNIT WHERE UNIT_ID = :id", "id", unitId,
                reader =>
                {
                    // The as-cast turns a database NULL (DBNull) into null instead of throwing.
                    unitInfo.UnitIdType = reader["UNIT_ID_TYPE"] as string;
                    unitInfo.PreUnitId = reader["PRE_UNIT_ID"] as string;
                    unitInfo.NextUnitId = reader["NEXT_UNIT_ID"] as string;
                });
            // A beépítési kapcsolat mindkét irányból: ahová ez be van építve, és ami ebbe van beépítve
            await MesQuery.Read("SELECT PARENT_UNIT_ID AS UNIT_ID, 0 AS IS_PART, REMOVE_DATE FROM MES.UNIT_BUILD WHERE CHILD_UNIT_ID = :id " +
                                "UNION ALL SELECT CHILD_UNIT_ID, 1, REMOVE_DATE FROM MES.UNIT_BUILD WHERE PARENT_UNIT_ID = :id", "id", unitId,
                reader => unitInfo.BuildInfos.Add(new BuildInfo
                {
                    UnitId = reader["UNIT_ID"] as string,
                    IsPart = (int)reader["IS_PART"] == 1,
                    Removed = reader["REMOVE_DATE"] as DateTime?
                }));
            // ORDER BY CAP_DATE makes EvaInfo chronological, whatever the insert order: the test's
            // ICT run is inserted second but dated earlier, so it comes first.
            await MesQuery.Read("SELECT RUN_STATION, RUN_KEY_PRT, RUN_SEQ_KEY FROM EVAPROD.PD_LFD_RUN WHERE RUN_UNIT_ID = :id ORDER BY CAP_DATE", "id", unitId,
                reader => unitInfo.EvaInfo.Add(new EvaInfo
                {
                    Station = reader["RUN_STATION"] as string,
                    KeyPrt = reader["RUN_KEY_PRT"] as string,
                    SeqKey = reader["RUN_SEQ_KEY"] as string
                }));
            return unitInfo;
        }
    }
}
