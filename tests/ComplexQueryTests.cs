/*
 * Tests GetUnitInfo against MES tables seeded through MesSeed. The first test clears and reseeds
 * one unit with two links, three build rows and two test runs, then checks each part of the
 * result. The second queries ids with no rows at all.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AnalyseToolExtension.Query;
using Xunit;

namespace LabelReprinter.Tests
{
    public class ComplexQueryTests
    {
        [Fact]
        public async Task GetUnitInfo_ReadsUnitLinksBuildsAndRuns()
        {
            // The deletes run first so a rerun starts clean. :p1 is the earlier date, used both as
            // T-OLD's removal date and as the ICT run's capture date. :p2 is the later date.
            // T-HOUSING and T-OLD list T-UNIT as child, so they give IsPart false; T-PART is
            // T-UNIT's child, so it gives true.
            await MesSeed.Exec("DELETE FROM MES.UNIT WHERE UNIT_ID = :p0; " +
                               "DELETE FROM MES.UNIT_BUILD WHERE :p0 IN (PARENT_UNIT_ID, CHILD_UNIT_ID); " +
                               "DELETE FROM EVAPROD.PD_LFD_RUN WHERE RUN_UNIT_ID = :p0; " +
                               "INSERT INTO MES.UNIT VALUES (:p0, 'PCB', 'T-PRE', 'T-NEXT'); " +
                               "INSERT INTO MES.UNIT_BUILD VALUES ('T-HOUSING', :p0, NULL), ('T-OLD', :p0, :p1), (:p0, 'T-PART', NULL); " +
                               "INSERT INTO EVAPROD.PD_LFD_RUN VALUES ('K2', 'S2', :p0, 'CV_EOL1_L01S01', 1, :p2), ('K1', 'S1', :p0, 'ICT', 1, :p1)",
                "T-UNIT", new DateTime(2026, 1, 1), new DateTime(2026, 1, 2));

            var unitInfo = await new ComplexQuery().GetUnitInfo("T-UNIT");

            Assert.Equal(new[] { "T-UNIT", "PCB", "T-PRE", "T-NEXT" },
                new[] { unitInfo.UnitId, unitInfo.UnitIdType, unitInfo.PreUnitId, unitInfo.NextUnitId });
            // Sorted before comparing because UNION ALL without ORDER BY gives no fixed row order;
            // a dash stands for a null Removed.
            Assert.Equal(new[] { "T-HOUSING False -", "T-OLD False 2026-01-01", "T-PART True -" },
                unitInfo.BuildInfos.Select(bi => $"{bi.UnitId} {bi.IsPart} {bi.Removed?.ToString("yyyy-MM-dd") ?? "-"}").OrderBy(s => s));
            // Not sorted: the order must come from CAP_DATE.
            Assert.Equal(new[] { "ICT K1 S1", "CV_EOL1_L01S01 K2 S2" },
                unitInfo.EvaInfo.Select(ei => $"{ei.Station} {ei.KeyPrt} {ei.SeqKey}"));
        }

        [Fact]
        public async Task GetUnitInfo_UnknownIdGivesEmptyUnitInfo()
        {
            // A null id binds as DBNull, and comparing with NULL matches no rows, so that call
            // also gives an empty result.
            var unitInfo = await new ComplexQuery().GetUnitInfo("T-UNKNOWN");

            Assert.Equal("T-UNKNOWN", unitInfo.UnitId);
            Assert.Null(unitInfo.PreUnitId);
            Assert.Empty(unitInfo.BuildInfos);
            Assert.Empty(unitInfo.EvaInfo);
            // UnitSearch asks for a unit's predecessor even when it has none
            Assert.Null((await new ComplexQuery().GetUnitInfo(null)).UnitId);
        }
    }
}
