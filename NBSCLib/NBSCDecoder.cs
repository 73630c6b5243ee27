/*
 * Decodes a sampled video signal read from a LazyWaveReader into a frame image, one frame per
 * DecodeFrame call. Each pass of the loop pulls one sample per channel through GetSample, filters
 * luma and chroma, demodulates colour against a locally generated subcarrier phase, tracks sync to
 * steer the horizontal position linePos, and adds the resulting RGB to the pixel buffer through
 * DrawSample. Lock state, filter histories and colour phase carry over between calls, so frames
 * must be decoded in stream order. Channel 1, when present, goes out as 16-bit audio, and scopes
 * in ScopeList receive each drawn sample and each line and frame boundary.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;


using LazyWaveStreams;

namespace NBSCLib
{
    public class NBSCDecoder : IDisposable
    {

        

        private NBSCFormat format;
        private LazyWaveReader reader;
        private const float lockMargin = 0.1f;


        /// <summary>
        /// syncTip tracks the most negative raw luma and decays back toward zero; syncLevel is
        /// recomputed from it each sample as the slicing threshold for line sync.
        /// </summary>
        private double syncLevel=-0.01;
        private double syncTip=-0.01;
        /// <summary>
        /// Luma is normalised so blackLevel maps to 0 and whiteLevel to 1 before clamping.
        /// </summary>
        private double whiteLevel=0.7;
        private double contrast=1;

        /// <summary>
        /// Smoothed burst strength for the colour killer; it starts at 0.5, above the 0.2
        /// threshold, so colour is shown until bursts measure weak.
        /// </summary>
        private double colourKillerBurstAmp=0.5;



        private int samplesPerFrame,samplesPerLine;

        private int samplesBeforeFrameSync, samplesBeforeLineSync;

        private double blackLevel=0.0;

        private double brightness=0.0;
        
       
        /// <summary>
        /// colourTheta is the local subcarrier phase in radians, advanced each colour sample by the
        /// nominal step plus a correction steered by the measured burst.
        /// </summary>
        private double colourTheta = 0;
        private double colourThetaPerSample = 0;
        private double colourThetaPerDiff = 0;

        /// <summary>
        /// Set from the burst average in quadrature mode, or from unexpected sync codes in CCNC
        /// mode.
        /// </summary>
        private bool bColourKiller = false;

        private double tint;
        private double saturation=0.5;

        private bool muteY, muteU, muteV, useIQ, lineComb;

        /// <summary>
        /// Ring buffers adding fixed delays so luma, chroma, U and V leave their filters aligned;
        /// each stays null when its path needs no extra delay.
        /// </summary>
        private RingBuffer<double> delayY, delayYraw, delayC,delayCburst, delayU, delayV,delayUburst,delayVburst,delayComb;
        

        private FIR firY, firC,firCburst, firU, firV,firUburst,firVburst;

        /// <summary>
        /// Fractional position within the current line, in samples; it advances by the scan speed
        /// each sample and wraps into line.
        /// </summary>
        private double linePos;

        /// <summary>
        /// Frame lock confidence from 0 to 10; at 5 or more line sync corrects timing, below 5
        /// frame sync does.
        /// </summary>
        private int frameLocked = 0;

        /// <summary>
        /// scanSpeed is the slowly adapted base advance per sample; scanSpeedF and scanSpeedL are
        /// decaying corrections from frame and line sync.
        /// </summary>
        private double scanSpeedF = 0, scanSpeed = 1, scanSpeedL = 0.01;
        
        

        /// <summary>
        /// Previous raw luma, used to detect a falling edge through syncLevel.
        /// </summary>
        private double lastLumaRaw;
        private int samplesSinceSync;

        /// <summary>
        /// Alternates each sample in CCNC mode to tell U from V; GetSample resets it on sync codes.
        /// </summary>
        private bool oddSample = true;



        private int line;
        private bool acc =true;

        /// <summary>
        /// Pixel rows drawn per video line; DrawSample also uses it as pixels per sample
        /// horizontally.
        /// </summary>
        private int rasterHeight = 5;

        private int lastPx;

        private Aperture aperture;
        private NBSCLibCppInt.PixelOutBufferCppInt outbuffer;

        

        #region Properties

        


        public NBSCFormat Format { get { return format; } }
        public LazyWaveReader Reader { get { return reader; } }
        
        public double Tint { get { return tint; } set { tint = value; } }
        public double Saturation { get { return saturation; } set { saturation = value; } }
        public bool MuteY { get { return muteY; } set { muteY = value; } }
        public bool MuteU { get { return muteU; } set { muteU = value; } }
        public bool MuteV { get { return muteV; } set { muteV = value; } }
        public bool UseIQ { get { return useIQ; } }
        public bool LineComb { get { return lineComb; } set { lineComb = value; } }
        public double Contrast { get { return contrast; } set { contrast = value; } }
        public double Brightness { get { return brightness; } set { brightness = value; } }
      
        public Image Image { get { return outbuffer.Image; } }

        public int SamplesPerLine { get { return samplesPerLine; } }
        public int SamplesPerFrame { get { return samplesPerFrame; } }

        public List<IScope> ScopeList { get { return scopeList; } }


        public Aperture Aperture { get { return aperture; } }

        



        public int RasterHeight { get { return rasterHeight; } }

        /// <summary>
        /// True only when ACC is on, the colour killer has tripped and the format carries colour.
        /// </summary>
        public bool ColourKiller
        {
            get
            {
                return acc & (bColourKiller && format.BColour);
                
            }
        }

        public bool ACC { get { return acc; } set { acc = value; } }


        #endregion



        private List<IScope> scopeList = new List<IScope>();


        public NBSCDecoder(NBSCFormat format, LazyWaveReader reader, bool useIQ, ApertureDefinition apertureDefinition)
        {

            this.format = format;
            this.reader = reader;
            this.useIQ = useIQ;
            
            // For example, 44100 samples per second at a frame rate of 10 gives 4410 samples per
            // frame, and 32 lines give 137 samples per line after integer division.
            samplesPerFrame = (int)(reader.SamplesPerSecond / format.FreqFrameRate);
            samplesPerLine = samplesPerFrame / format.Lines;

            // One and a half lines; with 137 samples per line that is 137 + 68 = 205.
            samplesBeforeFrameSync = samplesPerLine + (samplesPerLine >> 1);
            samplesBeforeLineSync = samplesPerLine >> 2;

            sampleBufB = new byte[reader.Channels];
            sampleBufS = new short[reader.Channels];


            // Subcarrier phase step per sample in radians.
            colourThetaPerSample = 2 * Math.PI * format.FreqColourSubcarrier / reader.SamplesPerSecond;
        
            double delayYCRight = 0, delayCRight = 0, delayChromaRight = 0, delayChromaLeft = 0;
                

            // Each FIR is created only when the format defines it; a null filter later passes
            // samples through unchanged.
            if (format.FirY != null)
                firY = new FIR(format.FirY);
            

            if (format.FirC != null)
            {
                firC = new FIR(format.FirC);
                // Burst gets its own filter instances so its history stays separate from the
                // picture chroma path.
                firCburst = new FIR(format.FirC);
            }
            

            if (format.FirI != null)
            {

                firU = new FIR(format.FirI);
                firUburst = new FIR(format.FirI);
            }

            if (useIQ)
            {
                if (format.FirQ != null)
                {
                    firV = new FIR(format.FirQ);
                    firVburst = new FIR(format.FirQ);

                }
            }
            else
                if (format.FirI != null)
                {
                    firV = new FIR(format.FirI);
                    firVburst = new FIR(format.FirI);
                }
            

            // A symmetric FIR delays by about half its length, taken here as each path's delay in
            // samples.
            if (firU != null)
                delayChromaLeft = firU.Definition.Length / 2.0;
            if (firV != null)
                delayChromaRight = firV.Definition.Length / 2.0;


            // The quicker of U and V gets a ring buffer of 2 plus the difference so they line up;
            // e.g. firU length 31 (15.5) and firV length 21 (10.5) give delayV of size 7 and a
            // chroma delay of 15.5.
            if (delayChromaRight > delayChromaLeft)
            {
                delayU = new RingBuffer<double>(2 + (int)(delayChromaRight - delayChromaLeft));
                delayUburst = new RingBuffer<double>(2 + (int)(delayChromaRight - delayChromaLeft));
                delayCRight += delayChromaRight;
            }
            else if (delayChromaLeft > delayChromaRight)
            {
                delayV = new RingBuffer<double>(2 + (int)(delayChromaLeft - delayChromaRight));
                delayVburst = new RingBuffer<double>(2 + (int)(delayChromaLeft - delayChromaRight));
                delayCRight += delayChromaLeft;
            }
            else
                delayCRight += delayChromaLeft;


            // Luma delay comes from the Y FIR; chroma delay adds the C FIR to the U/V delay.
            if (firY != null)
                delayYCRight = firY.Definition.Length / 2.0;
            if (firC != null)
                delayCRight += firC.Definition.Length / 2.0;


            // Whichever of luma and chroma is quicker is delayed by the difference, and raw luma
            // by the whole larger delay so sync detection matches the filtered picture. Continuing
            // the example, firC length 41 adds 20.5 for 36, and firY length 11 (5.5) gives delayY
            // size 32 and delayYraw size 38. Equal delays create neither.
            if (delayCRight > delayYCRight)
            {
                delayY = new RingBuffer<double>(2 + (int)(delayCRight - delayYCRight));
                delayYraw = new RingBuffer<double>(2 + (int)delayCRight);
            }
            else if (delayYCRight > delayCRight)
            {
                delayC = new RingBuffer<double>(2 + (int)(delayYCRight - delayCRight));
                delayCburst = new RingBuffer<double>(2 + (int)(delayYCRight - delayCRight));
                delayYraw=new RingBuffer<double>(2 + (int)(delayYCRight));
            }

            // Holds one line of samples and the current one, so the line comb can compare each
            // sample with the one exactly a line earlier.
            delayComb = new RingBuffer<double>(1 + samplesPerLine);

            // Decoding starts at a random line, so frame lock has to be acquired from the signal.
            line = (new Random()).Next(format.Lines);


            aperture = new Aperture(Format.Lines, Format.Columns, apertureDefinition, rasterHeight,samplesPerLine);
            outbuffer = new NBSCLibCppInt.PixelOutBufferCppInt(Aperture, samplesPerLine, rasterHeight, Format.Lines);

        }

        #region Decoding

        byte[] sampleBufB;
        short[] sampleBufS;

       

        /// <summary>
        /// Decodes samples until line reaches the format's line count, then resets line to 0 and
        /// renders the accumulated buffers to Image. With skip, the frame's samples are consumed
        /// without decoding, audio still being copied when possible.
        /// </summary>
        public void DecodeFrame(bool skip, MemoryStream sndBuf)
        {
            
           

            // DrawSample starts each frame filling from pixel 0.
            lastPx = 0;

            double bColourKillerSq = 0;

            if (skip)
            {
                SkipFrame(sndBuf);
                return;
            }


            double yProc = 0, newY = 0, newU=0, newV=0, newUBurst=0, newVBurst=0;
            double newYraw, lastC=0;

            // Colour accumulators are cleared because pixels are added into them.
            outbuffer.ClearBuffers();

             
            // line advances only when linePos wraps, so the number of samples read per frame
            // depends on the scan speed.
            while (line < Format.Lines)
            {


               

                double newC;

                double newCBurst;
                GetSample(out newYraw, out newY, out newC, out newCBurst, sndBuf);

                newY *= 1.45;
                newC *= 1.45;

               


                if (firY != null)
                    newY = firY.AddSample(newY);
                if (firC != null)
                    newC = firC.AddSample(newC);
                if (firCburst != null)
                    newCBurst = firCburst.AddSample(newCBurst);


                // Reading [0] right after Add yields the delayed sample, as with delayComb.
                if (delayY != null)
                {
                    delayY.Add(newY);
                    newY = delayY[0];
                }
                if (delayYraw != null)
                {
                    delayYraw.Add(newYraw);
                    newYraw = delayYraw[0];
                }
                
                if (delayC != null)
                {
                    delayC.Add(newC);
                    newC = delayC[0];
                }
                if (delayCburst != null)
                {
                    delayCburst.Add(newCBurst);
                    newCBurst = delayCburst[0];
                }

                


                // Quadrature colour: chroma is multiplied by references at the local subcarrier
                // phase and the products are low-pass filtered into U and V.
                if (format.BColour && !format.BCCNC)
                {
                    //using quadrature modulation phases
                    

                    

                    double cTheta = tint + colourTheta;
                    // V is demodulated 90 degrees behind U; tint rotates both.
                    double cTheta2 = cTheta - (Math.PI / 2);

                    if (UseIQ)
                    {
                        //I and Q phase
                        cTheta += Util.Rad(57.0);
                        cTheta2 += Util.Rad(57.0);
                    }


                    // Burst references use the bare phase, without tint or saturation, so the
                    // burst measurement does not follow the user controls; the second one equals
                    // 16 times the sine of the phase.
                    double cos = (2 * 8) * Math.Cos(colourTheta);
                    double sin = (2 * 8) * Math.Cos(colourTheta - (Math.PI / 2));


                    // With the line comb the burst references are inverted; the burst input is
                    // then the sample from one line earlier (see GetSample).
                    if (lineComb)
                    {
                        cos = -cos;
                        sin = -sin;
                    }


                    // Picture references include saturation, so saturation scales U and V
                    // directly.
                    double sU = saturation * 12 * Math.Cos(cTheta);
                    double sV = saturation * 12 * Math.Cos(cTheta2);

                    newVBurst = newCBurst * sin;
                    newUBurst= newCBurst * cos;

                    double newUraw = newC * sU;
                    double newVraw = newC * sV;


                    if (firU != null)
                        newU = firU.AddSample(newUraw);
                    else
                        newU = newUraw;

                    if (delayU != null)
                    {
                        delayU.Add(newU);
                        newU = delayU[0];
                    }

                    if (firUburst != null)
                        newUBurst = firUburst.AddSample(newUBurst);
                    
                    if (firVburst != null)
                        newVBurst = firVburst.AddSample(newVBurst);

                    if (delayUburst != null)
                    {
                        delayUburst.Add(newUBurst);
                        newUBurst = delayUburst[0];
                    }
                
                    if (delayVburst != null)
                    {
                        delayVburst.Add(newVBurst);
                        newVBurst = delayVburst[0];
                    }

                    if (firV != null)
                    {
                        newV = firV.AddSample(newVraw);
                       
                    }
                    else
                        newV = newVraw;

                    if (delayV != null)
                    {
                        delayV.Add(newV);
                        newV = delayV[0];
                    }


                    // Phase advances on every sample of a colour format, whether or not the burst
                    // window is open.
                    colourTheta += (colourThetaPerSample+colourThetaPerDiff);




                    if (line == 0 && linePos > 20 && linePos < samplesPerLine * 2 / 3)
                    {
                        // The V-burst product steers the phase step: newVBurst of 0.5 adds 0.00005
                        // radians per sample. bColourKillerSq marks the window for the scopes.
                        colourThetaPerDiff = newVBurst / 10000;
                        bColourKillerSq = 1;

                        
                        // One-percent exponential average of minus the U burst less the V
                        // magnitude; a weak or misphased burst drops it below 0.2 and trips the
                        // killer until a later window lifts it again.
                        colourKillerBurstAmp = 0.99 * colourKillerBurstAmp + 0.01 * (-newUBurst - Math.Abs(newVBurst));
                        bColourKiller = colourKillerBurstAmp < 0.2;
                    }
                    else
                        bColourKillerSq = 0;




                }
                else
                    if (format.BColour & format.BCCNC)
                    {
                        // CCNC carries U and V on alternate samples; each is paired with the
                        // previous sample's chroma as the other component.
                        oddSample = !oddSample;

                        if (oddSample)
                        {
                            newU = newC;
                            newV = lastC;
                        }
                        else
                        {
                            newV = newC;
                            newU = lastC;
                        }

                        lastC = newC;
                    }

                
                
                // The tip moves 30% of the way down to any deeper sample: tip -0.1 and sample -0.2
                // give -0.13.
                if (newYraw < syncTip)
                {
                    syncTip -= 0.3 * (syncTip - newYraw);
                }
                

                // Each sample shrinks the tip by a tenth of itself spread over one line, so it
                // decays about 10% per line; syncLevel sits at 98% of the tip.
                syncTip += -(syncTip / 10) / samplesPerLine;
                syncLevel = syncTip * 0.98;


                // Line sync is raw luma crossing syncLevel downward.
                if (newYraw < syncLevel && lastLumaRaw >= syncLevel)
                {
                    double errL;
                    // Timing error is linePos folded to the nearest line start: with 137 samples
                    // per line, linePos 130 gives -7 and 4 gives 4.
                    if (linePos > samplesPerLine / 2)
                        errL = linePos - samplesPerLine;
                    else
                        errL = linePos;

                    // Line sync only corrects speed once frame lock is established; an error of -7
                    // raises scanSpeedL by 0.00042, clamped to ±0.4.
                    if (frameLocked >= 5)
                    {
                                               



                        scanSpeedL -= 0.00006 * errL;
                        if (scanSpeedL > 0.4)
                            scanSpeedL = 0.4;
                        if (scanSpeedL < -0.4)
                            scanSpeedL = -0.4;





                    }

                    samplesSinceSync = 0;

                }
                else
                    samplesSinceSync++;

                if (samplesSinceSync > samplesBeforeFrameSync)
                {
                    double errF;
                    if (line > Format.Lines / 2)
                        errF = line - Format.Lines;
                    else
                        errF = line;

                    if (errF == 0)
                    {
                        frameLocked++;
                        if (frameLocked > 10)
                            frameLocked = 10;
                    }
                    else
                    {
                        frameLocked--;
                        if (frameLocked < 0)
                            frameLocked = 0;
                    }


                    // Until locked, frame sync steers position: an error of -2 adds 0.04 to
                    // scanSpeedF.
                    if (frameLocked < 5)
                    {
                       
                        scanSpeedF -= 0.02 * errF;
                        if (scanSpeedF > 0.4)
                            scanSpeedF = 0.4;
                        if (scanSpeedF < -0.4)
                            scanSpeedF = -0.4;


                        
                    }

                   
                    



                    // Restarting the count means another frame sync needs another 1.5 lines
                    // without line sync.
                    samplesSinceSync = 0;


                }

                // Both corrections decay every sample, so they act as temporary nudges rather than
                // lasting offsets.
                scanSpeedL *= 0.999;
                scanSpeedF *= 0.9999;

               // Once firmly locked, the line correction is also integrated into the base speed,
               // so a steady rate mismatch is absorbed over time.
               if(frameLocked>5)
                    scanSpeed += (scanSpeedL * 0.00003);




               
                
                

                lastLumaRaw = newYraw;

                // Nominally one sample of position per sample read.
                linePos += scanSpeed + scanSpeedF + scanSpeedL;


               
 
                // Each wrap moves to the next line and notifies the scopes of a line boundary.
                while (linePos > samplesPerLine)
                {
                    linePos -= samplesPerLine;
                    line++;

                    foreach (IScope s in ScopeList)
                        s.Sync(this, false);
                }




                // Samples are drawn only inside the line and before the last line ends; others are
                // read but dropped.
                if (linePos > 0 && linePos < samplesPerLine && line < Format.Lines)
                {
                                       


                    // E.g. newY 0.35 with contrast 1, brightness 0, black 0 and white 0.7 gives
                    // 0.5. CCNC mode skips this and leaves yProc unchanged.
                    if(!format.BCCNC)
                        yProc = Limit(0, 1, ((newY- blackLevel)* Contrast+ Brightness) / (whiteLevel-blackLevel));


                    // yRaw, yU and yV keep the values from before muting and the colour killer,
                    // for the scopes.
                    double yRaw=yProc;

                    double yU = newU;
                    double yV = newV;

                    
                    if (MuteY)
                        yProc = 0.5;

                    if (MuteU || (ACC && bColourKiller))
                        newU = 0;

                    if (MuteV || (ACC && bColourKiller))
                        newV = 0;

                    double r, g, b;

                    
                        
                    //left->right swapped for CC/NC
                    if (format.BColour & format.BCCNC)
                    {

                        // With the killer on, CCNC falls back to grey from luma alone.
                        if (ACC && bColourKiller)
                        {
                            double v = Limit(0, 1, (newY) * contrast + brightness);
                            b = v;
                            g = v;
                            r = v;
                            

                        }
                        else
                        {


                            // Green is derived from luma with parts of V and U subtracted; red and
                            // blue come straight from V and U.
                            g = ((2 * newY) - (newV / 2) - (newU / 4));
                                        
                                       

                            r = Limit(0, 1, newV * contrast + brightness);
                            b = Limit(0, 1, newU * contrast + brightness);
                            g = Limit(0, 1, g * contrast + brightness);
                                        
                        }


                    }
                    else
                        if (format.BColour)
                        {

                            if (UseIQ)
                            {
                                newU = -newU;
                                r = Limit(0, 1, yProc + (0.9563 * newU) + (0.6210 * newV));
                                g = Limit(0, 1, yProc - (0.2721 * newU) - (0.6474 * newV));
                                b = Limit(0, 1, yProc - (1.1070 * newU) + (1.7046 * newV));

                            }
                            else
                            {
                                // Standard YUV to RGB matrix with BT.601 coefficients.
                                r = Limit(0, 1, yProc + 1.13983 * newV);
                                g = Limit(0, 1, yProc - (0.39465 * newU) - (0.5806 * newV));
                                b = Limit(0, 1, yProc + 2.03211 * newU);
                            }

                        }
                        else
                        {
                            r = yProc;
                            g = yProc;
                            b = yProc;
                        }

                    



                    // Scopes see raw and processed luma, chroma, demodulated U and V, final
                    // colour, the sync levels and the burst-window flag.
                    foreach(IScope s in ScopeList)
                        s.Sample(newYraw,yRaw, newC, yU, yV, r, g, b, syncTip, syncLevel,bColourKillerSq);

                   

                   



                    DrawSample(line, linePos, r, g, b);



                }

                





            }



            // End-of-frame notification to scopes, then line restarts at 0 for the next call.
            foreach (IScope s in ScopeList)
                s.Sync(this, true);


            line = 0;

            outbuffer.BuffersToImage();

            



        }
        /// <summary>
        /// Converts position to pixels as linePos times rasterHeight and fills the run since the
        /// previous call, so pixels between samples share a colour. E.g. rasterHeight 5 and linePos
        /// 10.7 give x 53; after lastPx 48 it adds 5 pixels at (48, line*5). When x goes backward
        /// at a new line the run restarts from 0.
        /// </summary>
        private void DrawSample(int line, double linePos, double R, double G, double B)
        {
            int x = (int)(linePos * rasterHeight);

            if (lastPx > x)
                lastPx = 0;



            int y = line * rasterHeight;

            outbuffer.AddPixels(new Point(lastPx, y), x - lastPx, R, G, B);

            
           
            lastPx = x;

           




        }

        /// <summary>
        /// Copies one frame of channel 1 into sndBuf as 16-bit samples, low byte first, when there
        /// are at least two channels and a stream; other bit depths throw.
        /// </summary>
        public void FillSoundBuffer(MemoryStream sndBuf)
        {
            if (Reader.Channels >= 2 && sndBuf!=null)
            {
                if (Reader.BitsPerSample == 16)
                {
                    for (int i = 0; i < samplesPerFrame; i++)
                    {
                        sampleBufS[1] = Reader.Read(1);

                        if (Reader.Channels > 1 && sndBuf != null)
                        {
                            sndBuf.WriteByte((byte)(sampleBufS[1] & 0xFF));
                            sndBuf.WriteByte((byte)(sampleBufS[1] >> 8));
                        }

                    }

                }
                else if (reader.BitsPerSample == 8)
                {



                    for (int i = 0; i < samplesPerFrame; i++)
                    {
                        sampleBufS[1] = reader.Read(1);

                        if ( Reader.Channels > 1 && sndBuf != null)
                        {
                            // 8-bit samples are read as 0..255; less 128 they go out as the high
                            // byte of a 16-bit sample with a zero low byte.
                            sndBuf.WriteByte(0);
                            sndBuf.WriteByte((byte)(sampleBufS[1] - 128));
                        }
                    }
                }
                else
                    throw new ArgumentException("Only 8 or 16bit samples allowed");

            }
        }

        /// <summary>
        /// Advances the reader one frame without decoding; with audio and a stream, channel 1 is
        /// consumed by FillSoundBuffer and every other channel is skipped.
        /// </summary>
        private void SkipFrame(MemoryStream sndBuf)
        {
            if (Reader.Channels >= 2 && sndBuf!=null)
            {

                FillSoundBuffer(sndBuf);

                for (short c = 0; c < Reader.Channels; c++)
                    if (c != 1)
                        Reader.Skip(c,samplesPerFrame);
            }
            else
                for (short c = 0; c < Reader.Channels; c++)
                    Reader.Skip(c,samplesPerFrame);
        }

       
       

        /// <summary>
        /// Reads one sample from every channel, takes luma from channel 0 and chroma from channel 2
        /// if present, and writes channel 1 to sndBuf as audio. Without a chroma channel, chroma
        /// equals the composite and is separated later by filters or the line comb.
        /// </summary>
        public void GetSample(out double Yraw, out double Y, out double C, out double CBurst, MemoryStream sndBuf)
        {
            
            if (Reader.BitsPerSample == 16)
            {
                for (int i = 0; i < Reader.Channels; i++)
                    sampleBufS[i] = Reader.Read(i);

                if (format.BCCNC)
                {
                    // CCNC packs luma in the top nine bits and a 7-bit code in the low bits. E.g.
                    // 0x4083 gives Y = 16512/16384 ≈ 1.008, btyp 3 and C = 3/128 ≈ 0.023.
                    Y = (short)(sampleBufS[0] & 0xFF80) / 16384.0;


                    int btyp = sampleBufS[0] & 0x7F;
                    C = btyp * 0.0078125;

                    // During sync, codes 3 and 4 set the U/V phase, which the toggle in
                    // DecodeFrame flips for this same sample. Any other code sets badCCNCColour to
                    // 100, keeping the killer on until 100 good codes count it down.
                    if (Y < 0.0)
                    {
                        if (btyp == 3)
                        {
                            oddSample = true;
                            if (badCCNCColour > 0)
                                badCCNCColour--;
                        }
                        else if (btyp == 4)
                        {
                            oddSample = false;
                            if (badCCNCColour > 0)
                                badCCNCColour--;
                        }
                        else
                            badCCNCColour = 100;

                        bColourKiller = badCCNCColour > 0;

                    }
                    
                }
                else
                {
                    // Full-scale 16-bit maps to about -1 to 1.
                    Y = sampleBufS[0] / 32768.0;


                    if (Reader.Channels > 2)
                        C = sampleBufS[2] / 32768.0;
                    else
                        C = Y;
                }

                if (Reader.Channels > 1 && sndBuf != null)
                {
                    sndBuf.WriteByte((byte)(sampleBufS[1] & 0xFF));
                    sndBuf.WriteByte((byte)(sampleBufS[1] >> 8));
                }

            }
            else if (reader.BitsPerSample == 8)
            {


                for (int i = 0; i < Reader.Channels; i++)
                    sampleBufS[i] = reader.Read(i);


                // 8-bit samples are unsigned around 128.
                Y = (sampleBufS[0] - 128) / 128.0;

                if (reader.Channels > 2)
                    C = (sampleBufS[2] - 128) / 128.0;
                else
                    C = Y;

                if (Reader.Channels > 1 && sndBuf != null)
                {
                    sndBuf.WriteByte(0);
                    sndBuf.WriteByte((byte)(sampleBufS[1] - 128));
                }
            }
            else
                throw new ArgumentException("Only 8 or 16bit samples allowed");
           
            
            // Comb over composite only: sum and half-difference with the sample one line earlier
            // give luma and chroma, while burst and raw luma take the delayed sample unchanged.
            if (lineComb && Reader.Channels<=2)
            {
                delayComb.Add(Y);

                double lastLine = delayComb[0];

                C = (Y - lastLine) / 2;
                Y = (Y + lastLine) / 2;
                CBurst = lastLine;
                Yraw = lastLine;
                
                    

            }
            else
            {
                CBurst = C;
                Yraw = Y;
            }
           
            


           
               
        }

        /// <summary>
        /// Same clamp as Util.Limit; min is tested first.
        /// </summary>
        public double Limit(double min, double max, double val)
        {
            if (val < min)
                return min;
            if (val > max)
                return max;
            return val;
        }

        private int badCCNCColour = 0;

        
      

       
       
        #endregion

        #region IDisposable Members

        /// <summary>
        /// outbuffer is nulled after disposal so repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (outbuffer != null)
            {
                outbuffer.Dispose();
                outbuffer = null;
            }
        }

        #endregion
    }


   
}
