/*
 * Lists the selectable NBSC, NBTV and related signal standard variants, and a flags enum saying
 * whether a format plays back, records or does both.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace NBSCLib
{
    public enum NBSCStandard
    {
        NBSC_Club_Ynotch3IQ,
        NBSC_Club_Ynotch3CIQ,
        NBSC_Club,
        NBSC_Club_Unfiltered,
        NBSC_Club_IQFiltered,
        NBSC_Club_CIQFiltered,
        NBSC_Club_Ynotch,
        NBSC_Club_Ynotch2,
        NBSC_Club_Ynotch3CIQUnfiltered,
        NBSC64_Club_IQFiltered,
        NBSC64_Club_UnFiltered,
        NBSC64_Club_Ynotch3CIQUnfiltered,
        NBTV_Club,
        NBTV_Club48,
        NBTV_Club64,
        CCNC,
        XNBSC_Club_CIQFiltered,
        XNBSC_Club_Unfiltered,
    }
    [Flags]
    public enum NBSCFormatType
    {
        Playback=1,
        Record=2,
        /// <summary>
        /// Both is Playback | Record (1 | 2 = 3), so a flag test for either bit succeeds on it.
        /// </summary>
        Both=3,
    }
}
