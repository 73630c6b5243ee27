using System;
using System.Collections.Generic;
using FIR;

namespace NBSCLib
{
	/// <summary>
	/// Describes the vertical and horizontal structure of a signal, together with filtering
	/// options.
	/// 
	/// NBSC uses a unified signal format for playback and recording.
	/// 
	/// The video signal parameters are flexible, allowing hardware to be both simplified and
	/// specific playback and record configurations.  The aim is to allow flexible trade-offs between
	/// different specifications.
	/// 
	/// The basic structure uses a high-bandwith colour signal, with fine vertical
	/// information in the luminance.  This is then systematically reduced,
	/// providing options for less luminance information (which uses less bandwidth
	/// or higher fine detail frame rates); lower chrominance information (uses less bandwidth)
	/// and possibly interpolation of luminance and chrominance between lines (for simpler
	/// playback hardware).
	/// 
	/// Standard configurations are available from the static method <see cref="CreateStandard(NBSCStandard)"/>.
	/// Additional standards can be added by creating an NBSCFormat instance and overriding special
	/// methods described under 'derived classes' below.
	/// 
	/// The class can be extended to support new standards by either creating a new NBSCFormat and supplying specified
	/// parameters to the protected constructor, or by deriving a new class to support
	/// different parameters and provide filter kernels.
	/// 
	/// Derived classes should provide:
	/// 
	/// <list type="bullet">
	/// <item>a static factory method to create NBSCFormat instances from NBSCStandard types</item>
	/// <item>the static method <see cref="CreateStandard(NBSCStandard)"/> should also be
	/// changed to recognise the new standard name</item>
	/// <item>a name string - something short for display</item>
	/// <item>a format string - something that gives the basic parameters of the format, 
	/// should be constructed using the <tt>NBSCFormat</tt> name encoding scheme</item>
	/// <item>a description string - a full description, describing implementation details, advantages over other formats and so on</item>
	/// </list>
	/// 
	/// </summary>
	public class NBSCFormat
	{

		#region Constant parameters

		const double iMax = 0.5957;
		/// <summary>
		/// Peak Q amplitude of the YIQ colour space, used in the same way as iMax.
		/// </summary>
		const double qMax = 0.5226;

		#endregion


		/// <summary>
		/// Retrieves a basic description string provided in the constructor, suitable
		/// for display.
		/// </summary>
		public string Description { get { return description; } }

		/// <summary>
		/// Flags saying whether the format serves recording, playback or both.
		/// GetAllStandardFormats selects on these bits.
		/// </summary>
		public NBSCFormatType Type { get { return type; } }

		/// <summary>
		/// Access to the FIR filters used.
		/// </summary>		
		public FIRdef FirQ { get { return firQ; } }
		/// <summary>
		/// Access to the FIR filters used.
		/// </summary>		
		public FIRdef FirI { get { return firI; } }
		/// <summary>
		/// Access to the FIR filters used.
		/// </summary>		
		public FIRdef FirY { get { return firY; } }
		/// <summary>
		/// Access to the FIR filters used.
		/// </summary>		
		public FIRdef FirC { get { return firC; } }

		/// <summary>
		/// The number of lines in the format.
		/// </summary>
		public int Lines { get { return lines; } }
		/// <summary>
		/// The number of columns in a line.
		/// </summary>
		public int Columns { get { return columns; } }
		/// <summary>
		/// The number of frames per second.
		/// </summary>
		public double FreqFrameRate { get { return freqFrameRate; } }
		/// <summary>
		/// The frequency of the colour subcarrier.
		/// </summary>
		public double FreqColourSubcarrier { get { return freqColourSubCarrier; } }
		/// <summary>
		/// The number of lines per second.
		/// </summary>
		public double FreqLineRate { get { return freqLineRate; } }
		/// <summary>
		/// The timing ratio allocated to each line.
		/// </summary>
		public double SyncRatio { get { return syncRatio; } }

		/// <summary>
		/// True for colour standards
		/// </summary>
		public bool BColour { get { return bColour; } }
		/// <summary>
		/// True for CCNC standards
		/// </summary>
		public bool BCCNC { get { return bCCNC; } }

		/// <summary>
		/// Defines the 'default' amplitude scaling used when scaling colour, used for compatibility
		/// with CCNC for example.
		/// </summary>
		public double IMax { get { return iMax; } }
		/// <summary>
		/// Defines the 'default' amplitude scaling used when scaling colour, used for compatibility
		/// with CCNC for example.
		/// </summary>
		public double QMax { get { return qMax; } }

		/// <summary>
		/// This timing reference should have a constant 50% duty cycle, as if it was showing black,
		/// and be modulated with an AM colour subcarrier.
		/// 
		/// This defines the time constant of the colour subcarrier, used to recover the phase of the AM colour signal.
		/// </summary>
		public double TLineSync { get { return tLineSync; } }

		/// <summary>
		/// Full name of format
		/// </summary>
		public string Name { get { return name; } }

		/// <summary>
		/// Retrieves a string representation of the format, 'NBSC-32x48-12.5-c15000' for example
		/// </summary>
		public string FormatString { get { return formatString; } }

		// The parameters

		double tLineSync;		// Time reference used as track 1, equivalent of A4.43 subcarrier
		// Defines phase reference: white reference or modulated AM colour subcarrier.

		NBSCFormatType type;

		/// <summary>
		/// These identity strings are stored exactly as given. FormatString is not parsed back, so
		/// nothing checks that it agrees with the numeric fields.
		/// </summary>
		string name;
		string formatString;
		string description;

		/// <summary>
		/// Lines times the frame rate gives freqLineRate. Columns are stored but not used in any
		/// derived value here.
		/// </summary>
		int lines;
		int columns;
		double freqFrameRate;

		/// <summary>
		/// bColour is false only through the monochrome constructor. In that case the subcarrier is
		/// 0 and the I, Q and C filters are null.
		/// </summary>
		bool bColour;
		/// <summary>
		/// Set only for CCNC. It takes no part in the timing calculation.
		/// </summary>
		bool bCCNC;

		/// <summary>
		/// Zero for monochrome formats. For colour formats it must be positive, because the
		/// constructor derives the sync period from it.
		/// </summary>
		double freqColourSubCarrier;	// Only if colour

		/// <summary>
		/// A null filter is passed wherever a standard's description calls that channel unfiltered.
		/// Consumers must accept null for any of the four filters.
		/// </summary>
		FIRdef firY;
		FIRdef firI;
		FIRdef firQ;
		FIRdef firC;

		// Some internally calculated values

		double freqLineRate;

		/// <summary>
		/// Fraction of one line period taken up by the timing reference. For 32 lines at 12.5 fps
		/// this is 133.3e-6 × 400 = 0.0533.
		/// </summary>
		double syncRatio;

		/// <summary>
		/// Colour constructor. bColour is always true here, and the subcarrier is placed after the
		/// frame rate to match the full constructor's order.
		/// </summary>
		protected NBSCFormat(NBSCFormatType type, string formatString, string name, string description, int lines, int columns, double freqFrameRate, double freqColourSubCarrier, FIRdef firY, FIRdef firI, FIRdef firQ, FIRdef firC, bool bCCNC)
			: this(type, formatString, name, description, lines, columns, freqFrameRate, true, bCCNC, freqColourSubCarrier, firY, firI, firQ, firC)
		{
		}

		/// <summary>
		/// Monochrome constructor. Only a Y filter is accepted, and no subcarrier is set.
		/// </summary>
		protected NBSCFormat(NBSCFormatType type, string formatString, string name, string description, int lines, int columns, double freqFrameRate, FIRdef firY)
			: this(type, formatString, name, description, lines, columns, freqFrameRate, false, false, 0.0, firY, null, null, null)
		{
		}

		/// <summary>
		/// Full constructor. All other constructors chain to it, and the derived rates are computed
		/// at the end. They depend on lines, freqFrameRate and freqColourSubCarrier, so those
		/// fields must be assigned first.
		/// </summary>
		protected NBSCFormat(NBSCFormatType type, string formatString, string name, string description, int lines, int columns, double freqFrameRate, bool bColour, bool bCCNC, double freqColourSubCarrier, FIRdef firY, FIRdef firI, FIRdef firQ, FIRdef firC)
		{
			this.type = type;
			this.formatString = formatString;
			this.name = name;
			this.description = description;

			this.bColour = bColour;
			this.bCCNC = bCCNC;
			this.freqColourSubCarrier = freqColourSubCarrier;

			this.lines = lines;
			this.columns = columns;
			this.freqFrameRate = freqFrameRate;

			this.firY = firY;
			this.firI = firI;
			this.firQ = firQ;
			this.firC = firC;

			// Lines per second. For example, 32 × 12.5 = 400 and 64 × 12.5 = 800.
			freqLineRate = lines * freqFrameRate;

			// Colour frequency is used to generate the same timing pattern as would be generated by a colour subcarrier, therefore the constant
			// phase signal (which causes the timing pattern) consists of consecutive cycles of this frequency.

			// When decoded, it makes a 50% duty cycle.
			if (bColour)
			{
				// The subcarrier frequency must be positive. A negative value never reaches the
				// 1e-4 bound.
				// One subcarrier period. At 15000 Hz it is 66.7 µs.
				tLineSync = 1.0 / freqColourSubCarrier;
				// The period is doubled until it reaches 100 µs, so the reference spans a whole
				// power-of-two number of subcarrier cycles. At 15000 Hz, 66.7 µs becomes 133.3 µs
				// (2 cycles). At 15600 Hz, 64.1 µs becomes 128.2 µs.
				while (tLineSync < 1e-4)
				{
					tLineSync += tLineSync;
				}
			}
			else
			{	// One cycle of 7.5kHz
				// 133.3 µs, the same length the 15000 Hz colour formats end up with.
				tLineSync = 1.0 / 7500;
			}

			// Uses the property getters. This is correct only because both backing fields have
			// already been assigned above.
			syncRatio = TLineSync*FreqLineRate;
		}


		/// <summary>
		/// Constructs an NBSC format from a numerically defined standard.  See <see cref="NBSCStandard"/> for a list
		/// of available standards.
		/// </summary>
		/// <param name="standard"></param>
		/// <returns></returns>
		public static NBSCFormat CreateStandard(NBSCStandard standard)
		{
			// Each call builds a new instance with new filter arrays, so formats are never shared
			// between callers.
			switch (standard)
			{
				case NBSCStandard.NBSC_Club_Unfiltered:
					// Record-only. All four filters are null.
					return new NBSCFormat(NBSCFormatType.Record, "NBSC-32x48-12.5-c15000-Unfiltered", "NBSC Unfiltered", "No channels are filtered, improved definition, cross-colour worst", 32, 48, 12.5, 15000.0, null, null, null, null, false);
				case NBSCStandard.XNBSC_Club_Unfiltered:
					// 15006.25 Hz is 15000 plus half the 12.5 Hz frame rate, which gives the
					// half-frame subcarrier offset named in the description.
					return new NBSCFormat(NBSCFormatType.Record, "X-NBSC-32x48-12.5-c15000-Unfiltered", "X-NBSC Unfiltered", "No channels are filtered, improved colour definition but cross-colour is unaffected, half frame subcarrier offset", 32, 48, 12.5, 15006.25, null, null, null, null, false);
				case NBSCStandard.NBSC_Club_IQFiltered:
					return new NBSCFormat(NBSCFormatType.Both, "NBSC-32x48-12.5-c15000-IQFiltered", "NBSC IQ Filtered", "I/Q (U/V) channels filtered (1500Hz,500Hz), reasonable colour definition, cross colour unaffected", 32, 48, 12.5, 15000.0, null,
							  // I 1000hz
							  new FIRdef(new double[] { 0.001330051, -0.0108258, -0.0149496, -0.02147223, -0.02658644, -0.027898, -0.02334645, -0.01158104, 0.007564428, 0.03284321, 0.06157538, 0.09010616, 0.1143604, 0.130637, 0.1363702 }, true, true),
							  // Q 500hz
							  new FIRdef(new double[] { 0.005836491, -0.003007716, -0.00553973, -0.009410952, -0.01402245, -0.01860692, -0.02224787, -0.02394415, -0.02275826, -0.0179473, -0.009125926, 0.003648185, 0.01979324, 0.03824467, 0.05751361, 0.07588688, 0.09159245, 0.1030792, 0.1091321 }, true, false),
							  null, false);
				// 64-line, 96-column layout at the same 12.5 fps, so the line rate is 800 per
				// second. The subcarrier is 15600 Hz.
				case NBSCStandard.NBSC64_Club_Ynotch3CIQUnfiltered:
					return new NBSCFormat(NBSCFormatType.Record, "NBSC64-32x48-12.5-c15000-YN3-Unfiltered", "NBSC 64, YNotch3, CIQ unfiltered", "64-line, Colour is unfiltered for improved definition, luminance is 12db notch filtered to reduce cross colour (record) and dot-structure (playback)", 64, 96, 12.5, 15600.0,
							new FIRdef(new double[] {0.02987714, 0.007683938, -0.01639237, 0.007650913, -0.04359293, 0.08809279, 0.0220134, -0.2384305, 0.2347047, 0.02656979, 0.7636463}, true, true), null, null, null, false);
				case NBSCStandard.NBSC64_Club_UnFiltered:
					return new NBSCFormat(NBSCFormatType.Record, "NBSC64-32x48-12.5-c15000-UnFiltered", "NBSC 64 Unfiltered", "64-line, no filtering, colour has more definition with worst cross-colour", 64, 96, 12.5, 15600.0, null, null, null, null, false);
				case NBSCStandard.NBSC64_Club_IQFiltered:
					return new NBSCFormat(NBSCFormatType.Both, "NBSC64-32x48-12.5-c15000-IQ-filtered", "NBSC 64, IQ Filtered", "64-line, I/Q (U/V) filtered (3000Hz, 1500Hz), reasonable colour definition, cross colour unaffected", 64, 96, 12.5, 15600.0, null,
							// I 3000hz
							new FIRdef(new double[] { -0.01114054, -0.01301361, -0.01718264, -0.01871726, -0.01578446, -0.006880868, 0.008609982, 0.03014422, 0.05588995, 0.0829277, 0.1077019, 0.126656, 0.1369297 }, true, false),
							// Q 1500hz
							new FIRdef(new double[] { 0.001330051, -0.0108258, -0.0149496, -0.02147223, -0.02658644, -0.027898, -0.02334645, -0.01158104, 0.007564428, 0.03284321, 0.06157538, 0.09010616, 0.1143604, 0.130637, 0.1363702 }, true, true),
							null, false);
				case NBSCStandard.NBSC_Club_CIQFiltered:
					return new NBSCFormat(NBSCFormatType.Both, "NBSC-32x48-12.5-c15000-CIQFiltered", "NBSC CIQ Filtered", "C/I/Q (C/U/V) channels filtered (1500Hz,500Hz), reasonable colour definition, cross colour unaffected, Chroma bandwidth kept below 15500Hz (20db down at 16000Hz)", 32, 48, 12.5, 15000.0, null,
							// I 1000hz
							new FIRdef(new double[] { 0.001330051, -0.0108258, -0.0149496, -0.02147223, -0.02658644, -0.027898, -0.02334645, -0.01158104, 0.007564428, 0.03284321, 0.06157538, 0.09010616, 0.1143604, 0.130637, 0.1363702 }, true, true),
							// Q 500hz
							new FIRdef(new double[] { 0.005836491, -0.003007716, -0.00553973, -0.009410952, -0.01402245, -0.01860692, -0.02224787, -0.02394415, -0.02275826, -0.0179473, -0.009125926, 0.003648185, 0.01979324, 0.03824467, 0.05751361, 0.07588688, 0.09159245, 0.1030792, 0.1091321 }, true, false),
							// C
							new FIRdef(new double[] { -0.01061767, 0.02531291, -0.01117962, 0.008099737, 0.004505963, -0.006622899, 0.002950097, 0.004137265, -0.006051307, 0.001486179, 0.004857097, -0.006021515, 0.000619848, 0.005768448, -0.006201228, -0.0001616155, 0.006810566, -0.006480195, -0.00100772, 0.007998792, -0.006794085, -0.002004961, 0.009373292, -0.007104856, -0.003219733, 0.0110015, -0.007415861, -0.004731781, 0.01294624, -0.007712276, -0.006699834, 0.01537487, -0.007980421, -0.009310381, 0.018527, -0.008210059, -0.01296523, 0.02288438, -0.008388557, -0.01855422, 0.02962003, -0.008563097, -0.02804613, 0.04161177, -0.008677521, -0.04857739, 0.07086263, -0.008747761, -0.1295222, 0.2726454, 0.6403522 }, true, true),
							false);
				// Identical filters to NBSC_Club_CIQFiltered. Only the subcarrier differs, offset
				// by half a frame.
				case NBSCStandard.XNBSC_Club_CIQFiltered:
					return new NBSCFormat(NBSCFormatType.Both, "X-NBSC-32x48-12.5-c15000-CIQFiltered", "X-NBSC CIQ Filtered", "C/I/Q (C/U/V) channels filtered (1500Hz,500Hz), reasonable colour definition, cross colour unaffected, Chroma bandwidth kept below 15500Hz (20db down at 16000Hz) - half frame S/C offset", 32, 48, 12.5, 15006.25, null,
							// I 1000hz
							new FIRdef(new double[] { 0.001330051, -0.0108258, -0.0149496, -0.02147223, -0.02658644, -0.027898, -0.02334645, -0.01158104, 0.007564428, 0.03284321, 0.06157538, 0.09010616, 0.1143604, 0.130637, 0.1363702 }, true, true),
							// Q 500hz
							new FIRdef(new double[] { 0.005836491, -0.003007716, -0.00553973, -0.009410952, -0.01402245, -0.01860692, -0.02224787, -0.02394415, -0.02275826, -0.0179473, -0.009125926, 0.003648185, 0.01979324, 0.03824467, 0.05751361, 0.07588688, 0.09159245, 0.1030792, 0.1091321 }, true, false),
							// C
							new FIRdef(new double[] { -0.01061767, 0.02531291, -0.01117962, 0.008099737, 0.004505963, -0.006622899, 0.002950097, 0.004137265, -0.006051307, 0.001486179, 0.004857097, -0.006021515, 0.000619848, 0.005768448, -0.006201228, -0.0001616155, 0.006810566, -0.006480195, -0.00100772, 0.007998792, -0.006794085, -0.002004961, 0.009373292, -0.007104856, -0.003219733, 0.0110015, -0.007415861, -0.004731781, 0.01294624, -0.007712276, -0.006699834, 0.01537487, -0.007980421, -0.009310381, 0.018527, -0.008210059, -0.01296523, 0.02288438, -0.008388557, -0.01855422, 0.02962003, -0.008563097, -0.02804613, 0.04161177, -0.008677521, -0.04857739, 0.07086263, -0.008747761, -0.1295222, 0.2726454, 0.6403522 }, true, true),
							false);
				// All four channels are filtered. The Y kernel is the gentle 15 kHz notch.
				case NBSCStandard.NBSC_Club:
					return new NBSCFormat(NBSCFormatType.Both, "NBSC-32x48-12.5-c15000", "NBSC gentle luma", "Y,C,I,Q filtered (15kHz notch (5db), 15.5kHz lp (20db down at 16kHz), 1.5kHz, 0.5kHz) lower colour definition slightly improved cross-colour (record) and dot-structure (playback)", 32, 48, 12.5, 15000.0,
												// Y 15Khz notch
											  new FIRdef(new double[] { 0.005812742, 0.03290447, -0.01840029, -0.009360008, 0.02930802, -0.01263288, -0.02533546, 0.03586038, -5.758067E-05, -0.03990994, 0.03159315, 0.01742313, 0.9055886 }, true, true),
												// I 1000Hz
												 new FIRdef(new double[] { 0.001330051, -0.0108258, -0.0149496, -0.02147223, -0.02658644, -0.027898, -0.02334645, -0.01158104, 0.007564428, 0.03284321, 0.06157538, 0.09010616, 0.1143604, 0.130637, 0.1363702 }, true, true),
												// Q 500hz
												 new FIRdef(new double[] { 0.005836491, -0.003007716, -0.00553973, -0.009410952, -0.01402245, -0.01860692, -0.02224787, -0.02394415, -0.02275826, -0.0179473, -0.009125926, 0.003648185, 0.01979324, 0.03824467, 0.05751361, 0.07588688, 0.09159245, 0.1030792, 0.1091321 }, true, false),
												// C
												 new FIRdef(new double[] { -0.01061767, 0.02531291, -0.01117962, 0.008099737, 0.004505963, -0.006622899, 0.002950097, 0.004137265, -0.006051307, 0.001486179, 0.004857097, -0.006021515, 0.000619848, 0.005768448, -0.006201228, -0.0001616155, 0.006810566, -0.006480195, -0.00100772, 0.007998792, -0.006794085, -0.002004961, 0.009373292, -0.007104856, -0.003219733, 0.0110015, -0.007415861, -0.004731781, 0.01294624, -0.007712276, -0.006699834, 0.01537487, -0.007980421, -0.009310381, 0.018527, -0.008210059, -0.01296523, 0.02288438, -0.008388557, -0.01855422, 0.02962003, -0.008563097, -0.02804613, 0.04161177, -0.008677521, -0.04857739, 0.07086263, -0.008747761, -0.1295222, 0.2726454, 0.6403522 }, true, true),
												 false);
				// Same I, Q and C kernels as NBSC_Club, with a much longer, sharper Y notch
				// kernel.
				case NBSCStandard.NBSC_Club_Ynotch:
					return new NBSCFormat(NBSCFormatType.Both, "NBSC-32x48-12.5-c15000-YN", "NBSC sharp Y notch", "Y,C,I,Q filtered (15kHz notch (?db), 15.5kHz lp (20db down at 16kHz), 1.5kHz, 0.5kHz). A sharp notch filter in the luminance, improved cross-colour (record) and dot-structure (playback) at cost of poor luminance definition.", 32, 48, 12.5, 15000.0,
												// Y 15Khz notch
											  new FIRdef(new double[] { 0.1492706, 0.03303187, 0.06500257, -0.06885745, 0.001580938, 0.04362805, -0.02641567, -0.01275982, 0.02431806, -0.008364211, -0.004379123, 0.001591496, 0.002602289, 0.001670914, -0.004507003, -0.003960596, 0.01422216, -0.01007757, -0.005972469, 0.0135336, -0.001769957, -0.01511087, 0.01582335, -0.0002633909, -0.01204637, 0.006145076, 0.008339665, -0.01347195, 0.004819413, 0.004832682, -0.003781453, -0.003703615, 0.006564268, -0.003014371, 0.0003791149, -0.002661848, 0.004911812, -0.001916816, -0.002344698, 5.056301E-05, 0.007465855, -0.009782399, 0.002182882, 0.006216396, -0.003795494, -0.007336683, 0.0131868, -0.005723783, -0.005660544, 0.006459999, 0.004357146, -0.01270417, 0.008309823, 0.002156182, -0.005057486, -0.002263485, 0.009167275, -0.007081049, 0.0005654942, 0.0007646938, 0.003878485, -0.006532361, 0.003121907, 0.0003092675, 0.002804272, -0.008513116, 0.007496972, 0.0003537975, -0.004176727, -0.002922205, 0.01264675, -0.01165337, -4.119018E-05, 0.007414161, -0.0001370732, -0.01309431, 0.01538171, -0.003755812, -0.006713317, 0.002733671, 0.01011619, -0.01538588, 0.007382379, 0.002262336, -0.001211465, -0.007492088, 0.0114824, -0.006903252, 0.002401564, -0.005010263, 0.009626329, -0.007704108, 0.001732142, -0.002423577, 0.01190615, -0.01777056, 0.009640011, 0.003890838, -0.003708517, -0.01376905, 0.02825754, -0.01994689, -0.003146362, 0.01192547, 0.007810334, -0.03476717, 0.03615866, -0.008890831, -0.01386554, 0.00191177, 0.03385208, -0.05275819, 0.03333848, -0.0006512861, -0.002332004, -0.03411186, 0.07457355, -0.08207045, 0.06690133, -0.09219361, 0.3639755 }, true, false),
												// I 1000Hz
												 new FIRdef(new double[] { 0.001330051, -0.0108258, -0.0149496, -0.02147223, -0.02658644, -0.027898, -0.02334645, -0.01158104, 0.007564428, 0.03284321, 0.06157538, 0.09010616, 0.1143604, 0.130637, 0.1363702 }, true, true),
												// Q 500hz
												 new FIRdef(new double[] { 0.005836491, -0.003007716, -0.00553973, -0.009410952, -0.01402245, -0.01860692, -0.02224787, -0.02394415, -0.02275826, -0.0179473, -0.009125926, 0.003648185, 0.01979324, 0.03824467, 0.05751361, 0.07588688, 0.09159245, 0.1030792, 0.1091321 }, true, false),
												// C
												 new FIRdef(new double[] { -0.01061767, 0.02531291, -0.01117962, 0.008099737, 0.004505963, -0.006622899, 0.002950097, 0.004137265, -0.006051307, 0.001486179, 0.004857097, -0.006021515, 0.000619848, 0.005768448, -0.006201228, -0.0001616155, 0.006810566, -0.006480195, -0.00100772, 0.007998792, -0.006794085, -0.002004961, 0.009373292, -0.007104856, -0.003219733, 0.0110015, -0.007415861, -0.004731781, 0.01294624, -0.007712276, -0.006699834, 0.01537487, -0.007980421, -0.009310381, 0.018527, -0.008210059, -0.01296523, 0.02288438, -0.008388557, -0.01855422, 0.02962003, -0.008563097, -0.02804613, 0.04161177, -0.008677521, -0.04857739, 0.07086263, -0.008747761, -0.1295222, 0.2726454, 0.6403522 }, true, true),
												 false);
				case NBSCStandard.NBSC_Club_Ynotch2:
					return new NBSCFormat(NBSCFormatType.Both, "NBSC-32x48-12.5-c15000-YN2", "NBSC sharp Y notch2", "Y,C,I,Q filtered (15kHz notch (>42db), 15.5kHz lp (20db down at 16kHz), 1.5kHz, 0.5kHz). A sharp notch filter in the luminance, improved cross-colour (record) and dot-structure (playback) at cost of poor luminance definition.", 32, 48, 12.5, 15000.0,
												// Y notch
											  new FIRdef(new double[] { 0.001749855, -0.1116189, 0.009660282, 0.02156925, -0.02971479, 4.906753E-05, 0.03276725, -0.02611738, -0.01470243, 0.03952888, -0.01556442, -0.02938377, 0.03922186, 7.846866E-06, -0.0404086, 0.03117952, 0.01699099, 0.7615634 }, true, true),
												// I 1000Hz
												 new FIRdef(new double[] { 0.001330051, -0.0108258, -0.0149496, -0.02147223, -0.02658644, -0.027898, -0.02334645, -0.01158104, 0.007564428, 0.03284321, 0.06157538, 0.09010616, 0.1143604, 0.130637, 0.1363702 }, true, true),
												// Q 500hz
												 new FIRdef(new double[] { 0.005836491, -0.003007716, -0.00553973, -0.009410952, -0.01402245, -0.01860692, -0.02224787, -0.02394415, -0.02275826, -0.0179473, -0.009125926, 0.003648185, 0.01979324, 0.03824467, 0.05751361, 0.07588688, 0.09159245, 0.1030792, 0.1091321 }, true, false),
												// C
												 new FIRdef(new double[] { -0.01061767, 0.02531291, -0.01117962, 0.008099737, 0.004505963, -0.006622899, 0.002950097, 0.004137265, -0.006051307, 0.001486179, 0.004857097, -0.006021515, 0.000619848, 0.005768448, -0.006201228, -0.0001616155, 0.006810566, -0.006480195, -0.00100772, 0.007998792, -0.006794085, -0.002004961, 0.009373292, -0.007104856, -0.003219733, 0.0110015, -0.007415861, -0.004731781, 0.01294624, -0.007712276, -0.006699834, 0.01537487, -0.007980421, -0.009310381, 0.018527, -0.008210059, -0.01296523, 0.02288438, -0.008388557, -0.01855422, 0.02962003, -0.008563097, -0.02804613, 0.04161177, -0.008677521, -0.04857739, 0.07086263, -0.008747761, -0.1295222, 0.2726454, 0.6403522 }, true, true),
												 false);
				// The Y kernel is the same short notch used by the 64-line YN3 format.
				case NBSCStandard.NBSC_Club_Ynotch3CIQ:
					return new NBSCFormat(NBSCFormatType.Both, "NBSC-32x48-12.5-c15000-YN3", "NBSC sharp Y notch3 CIQ Filtered", "Y,C,I,Q filtered (15kHz notch (>12db from 12.5kHz up), 15.5kHz lp (20db down at 16kHz), 1.5kHz, 0.5kHz). A sharp notch filter in the luminance, improved cross-colour (record) and dot-structure (playback) at cost of poor luminance definition.", 32, 48, 12.5, 15000.0,
												// Y notch
											  new FIRdef(new double[] { 0.02987714, 0.007683938, -0.01639237, 0.007650913, -0.04359293, 0.08809279, 0.0220134, -0.2384305, 0.2347047, 0.02656979, 0.7636463 }, true, true),
												// I 1000Hz
												 new FIRdef(new double[] { 0.001330051, -0.0108258, -0.0149496, -0.02147223, -0.02658644, -0.027898, -0.02334645, -0.01158104, 0.007564428, 0.03284321, 0.06157538, 0.09010616, 0.1143604, 0.130637, 0.1363702 }, true, true),
												// Q 500hz
												 new FIRdef(new double[] { 0.005836491, -0.003007716, -0.00553973, -0.009410952, -0.01402245, -0.01860692, -0.02224787, -0.02394415, -0.02275826, -0.0179473, -0.009125926, 0.003648185, 0.01979324, 0.03824467, 0.05751361, 0.07588688, 0.09159245, 0.1030792, 0.1091321 }, true, false),
												// C
												 new FIRdef(new double[] { -0.01061767, 0.02531291, -0.01117962, 0.008099737, 0.004505963, -0.006622899, 0.002950097, 0.004137265, -0.006051307, 0.001486179, 0.004857097, -0.006021515, 0.000619848, 0.005768448, -0.006201228, -0.0001616155, 0.006810566, -0.006480195, -0.00100772, 0.007998792, -0.006794085, -0.002004961, 0.009373292, -0.007104856, -0.003219733, 0.0110015, -0.007415861, -0.004731781, 0.01294624, -0.007712276, -0.006699834, 0.01537487, -0.007980421, -0.009310381, 0.018527, -0.008210059, -0.01296523, 0.02288438, -0.008388557, -0.01855422, 0.02962003, -0.008563097, -0.02804613, 0.04161177, -0.008677521, -0.04857739, 0.07086263, -0.008747761, -0.1295222, 0.2726454, 0.6403522 }, true, true),
												 false);
				case NBSCStandard.NBSC_Club_Ynotch3IQ:
					return new NBSCFormat(NBSCFormatType.Both, "NBSC-32x48-12.5-c15000-YN3IQ", "NBSC sharp Y notch3 IQ FIltered, C unfiltered", "Y,C,I,Q filtered (15kHz notch (>12db from 12.5kHz up), 1.5kHz, 0.5kHz). A sharp notch filter in the luminance, improved cross-colour (record) and dot-structure (playback) at cost of poor luminance definition.", 32, 48, 12.5, 15000.0,
												// Y notch
											  new FIRdef(new double[] { 0.02987714, 0.007683938, -0.01639237, 0.007650913, -0.04359293, 0.08809279, 0.0220134, -0.2384305, 0.2347047, 0.02656979, 0.7636463 }, true, true),
												// I 1000Hz
												 new FIRdef(new double[] { 0.001330051, -0.0108258, -0.0149496, -0.02147223, -0.02658644, -0.027898, -0.02334645, -0.01158104, 0.007564428, 0.03284321, 0.06157538, 0.09010616, 0.1143604, 0.130637, 0.1363702 }, true, true),
												// Q 500hz
												 new FIRdef(new double[] { 0.005836491, -0.003007716, -0.00553973, -0.009410952, -0.01402245, -0.01860692, -0.02224787, -0.02394415, -0.02275826, -0.0179473, -0.009125926, 0.003648185, 0.01979324, 0.03824467, 0.05751361, 0.07588688, 0.09159245, 0.1030792, 0.1091321 }, true, false),
												 null, false);
				// Record-only, because only Y is filtered.
				case NBSCStandard.NBSC_Club_Ynotch3CIQUnfiltered:
					return new NBSCFormat(NBSCFormatType.Record, "NBSC-32x48-12.5-c15000-YN3-Unfiltered", "NBSC sharp Y notch3, CIQ Unfiltered", "Y filtered (15kHz notch (>12db from 12.5kHz up)). A sharp notch filter in the luminance, improved cross-colour (record) and dot-structure (playback) at cost of poor luminance definition.", 32, 48, 12.5, 15000.0,
												// Y notch
											 new FIRdef(new double[] { 0.02987714, 0.007683938, -0.01639237, 0.007650913, -0.04359293, 0.08809279, 0.0220134, -0.2384305, 0.2347047, 0.02656979, 0.7636463 }, true, true),
												 null, null, null, false);
				// Monochrome. The null is the Y filter, and the timing reference falls back to the
				// 7.5 kHz period.
				case NBSCStandard.NBTV_Club:
					return new NBSCFormat(NBSCFormatType.Both, "NBTVA", "NBTVA Standard", "Normal Club standard B&W", 32, 48, 12.5, null);
				case NBSCStandard.NBTV_Club64:
					return new NBSCFormat(NBSCFormatType.Both, "NBTVA64", "NBTVA Standard - 64 line", "64 line - Club standard B&W", 64, 96, 12.5, null);
				case NBSCStandard.NBTV_Club48:
					return new NBSCFormat(NBSCFormatType.Both, "NBTVA48", "NBTVA Standard - 48 line", "48 line - Club standard B&W", 48, 64, 12.5, null);
				// Playback-only. Passing true as the last argument is what sets bCCNC. No filters
				// are applied.
				case NBSCStandard.CCNC:
					return new NBSCFormat(NBSCFormatType.Playback, "NBTV-CCNC", "Jan/Tom CCNC", "Tom Smith & Jan Jones' digital only colour", 32, 48, 12.5, 15000.0,
						null, null, null, null, true);


				// Any NBSCStandard value without a case lands here. Because GetAllStandardFormats
				// iterates every enum value, it would throw as well.
				default:
					throw new ArgumentException("Unrecognised format");

			}

		}

		public override string ToString()
		{
			// Combines the display name with the format string, as in "NBSC Unfiltered
			// [NBSC-32x48-12.5-c15000-Unfiltered]".
			return name + " [" + formatString + "]";
		}


		/// <summary>
		/// Builds every standard and keeps those whose Type shares at least one flag bit with the
		/// requested type. A type of 0 therefore returns an empty array.
		/// </summary>
		public static NBSCFormat[] GetAllStandardFormats(NBSCFormatType type)
		{
			List<NBSCFormat> formats = new List<NBSCFormat>();

			foreach (NBSCStandard standard in Enum.GetValues(typeof(NBSCStandard)))
			{
				NBSCFormat format = CreateStandard(standard);
				// This is a bitwise test, so a Both format matches a request for Record or
				// Playback alone.
				if ((format.Type & type) != 0)
				{
					formats.Add(format);
				}
			}

			return formats.ToArray();
		}
	}
}
