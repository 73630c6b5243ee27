using System;
using System.Linq;
using Xunit;

namespace NBSCLib.Tests
{
    public class FormatTests
    {
        [Fact]
        public void CatalogueKeepsFormatsByFlag()
        {
            int all = Enum.GetValues(typeof(NBSCStandard)).Length;
            Assert.Equal(all, NBSCFormat.GetAllStandardFormats(NBSCFormatType.Both).Length);
            Assert.Empty(NBSCFormat.GetAllStandardFormats(0));

            string[] playback = NBSCFormat.GetAllStandardFormats(NBSCFormatType.Playback).Select(f => f.FormatString).ToArray();
            string[] record = NBSCFormat.GetAllStandardFormats(NBSCFormatType.Record).Select(f => f.FormatString).ToArray();
            Assert.Contains("NBTV-CCNC", playback);
            Assert.DoesNotContain("NBTV-CCNC", record);
            Assert.Contains("NBSC-32x48-12.5-c15000-Unfiltered", record);
            Assert.DoesNotContain("NBSC-32x48-12.5-c15000-Unfiltered", playback);
            Assert.Contains("NBTVA", playback);
            Assert.Contains("NBTVA", record);
        }

        [Fact]
        public void TimingIsDerivedFromLinesAndSubcarrier()
        {
            NBSCFormat mono = NBSCFormat.CreateStandard(NBSCStandard.NBTV_Club);
            Assert.Equal("NBTVA Standard [NBTVA]", mono.ToString());
            Assert.Equal(400, mono.FreqLineRate);
            Assert.Equal(1.0 / 7500, mono.TLineSync, 12);
            Assert.Equal(400.0 / 7500, mono.SyncRatio, 12);
            Assert.False(mono.BColour);

            // The subcarrier period is doubled until it reaches 100 microseconds.
            NBSCFormat colour = NBSCFormat.CreateStandard(NBSCStandard.NBSC64_Club_IQFiltered);
            Assert.Equal(800, colour.FreqLineRate);
            Assert.Equal(2.0 / 15600, colour.TLineSync, 12);
            Assert.Equal(800 * 2.0 / 15600, colour.SyncRatio, 12);
            Assert.True(NBSCFormat.CreateStandard(NBSCStandard.CCNC).BCCNC);
        }
    }
}
