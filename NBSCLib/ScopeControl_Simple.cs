/*
 * Draws an oscilloscope-style view of decoded signal components as a Windows Forms control. Sample
 * turns each set of values into screen points, one buffer per channel, and FlushBuf draws them as
 * short polylines into an offscreen bitmap. Sync ends a line or a frame, and at each frame it dims
 * the whole picture to 90% so older traces fade. OnPaint copies that bitmap to the screen and adds
 * three reference lines. Sample, Sync, painting and resizing all lock on the control, because they
 * share the bitmaps, the Graphics objects and the buffer position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace NBSCLib
{
    public class ScopeControl_Simple : Control, IScope
    {
        /// <summary>
        /// Capacity of each per-channel point buffer. bufPtr counts the points currently held, and
        /// the same index is used for all eleven buffers.
        /// </summary>
        const int bufSize = 100;
        int bufPtr = 0;

        PointF[] bufBB		= new PointF[bufSize];
        PointF[] bufY 		= new PointF[bufSize];
        PointF[] bufC 		= new PointF[bufSize];
        PointF[] bufI 		= new PointF[bufSize];
        PointF[] bufQ 		= new PointF[bufSize];
        PointF[] bufR		= new PointF[bufSize];
        PointF[] bufG 		= new PointF[bufSize];
        PointF[] bufB 		= new PointF[bufSize];
        PointF[] bufSyncTip = new PointF[bufSize];
        PointF[] bufSyncLevel = new PointF[bufSize];
        PointF[] bufBurst = new PointF[bufSize];

        /// <summary>
        /// Horizontal scale in line mode: a sample index equal to this value maps to the right edge
        /// of the bitmap.
        /// </summary>
        int samplesPerLine = 120;
        public int SamplesPerLine
        {
            get { return samplesPerLine; }
            set { samplesPerLine = value; }
        }

        /// <summary>
        /// Horizontal scale in frame mode, used by GetPoint and UpdatePicture in place of
        /// samplesPerLine when showFrame is set.
        /// </summary>
        int samplesPerFrame = 3840;
        public int SamplesPerFrame
        {
            get { return samplesPerFrame; }
            set { samplesPerFrame = value; }
        }


        /// <summary>
        /// bmp holds the picture that is drawn into and shown. bmp2 is the spare that receives the
        /// dimmed copy at each frame sync, after which the two bitmaps, and their Graphics g and
        /// g2, swap.
        /// </summary>
        Bitmap bmp;
        Bitmap bmp2;
        Brush bBack;
        Pen pBB;
        Pen pY;
        Pen pC;
        Pen pI;
        Pen pQ;
        Pen pR;
        Pen pG;
        Pen pB;
        Pen pSyncTip;
        Pen pSyncLevel;
        Pen pBurst;
        Graphics g;
        Graphics g2;

        /// <summary>
        /// Lines seen since the last frame sync, compared with showSingleLine in Sample.
        /// </summary>
        int line = 0;

        bool showFrame = false;

        /// <summary>
        /// X index of the next recorded sample. It is reset by each frame sync, and also by each
        /// line sync in line mode.
        /// </summary>
        int samplePos = 0;

        /// <summary>
        /// -1 records every line; any other value records only the line whose count equals it,
        /// unless frame mode is on.
        /// </summary>
        int showSingleLine = -1;

        public ScopeControl_Simple()
        {
            bBack = new SolidBrush(Color.Black);
            // Trace pens use alpha 50, so a single pass is faint and traces drawn repeatedly in
            // the same place build up brightness. The two sync pens are opaque.
            pBB = new Pen(Color.FromArgb(50, 128, 128, 128));
            pY = new Pen(Color.FromArgb(50, 255, 255, 255));
            pC = new Pen(Color.FromArgb(50, 100, 0, 100));
            pI = new Pen(Color.FromArgb(50, 200, 200, 000));
            pQ = new Pen(Color.FromArgb(50, 200, 200, 255));
            pR = new Pen(Color.FromArgb(50, 255, 000, 000));
            pG = new Pen(Color.FromArgb(50, 000, 255, 000));
            pB = new Pen(Color.FromArgb(50, 000, 000, 255));
            pBurst = new Pen(Color.FromArgb(50, 100, 000, 200));
            pSyncLevel = new Pen(Color.Aqua);
            pSyncTip = new Pen(Color.Aquamarine);

            InitializeComponent();

            NewBmp();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            // The lock keeps Sample or Sync from drawing into or swapping bmp while it is copied
            // to the screen.
            lock (this)
            {
                UpdatePicture(pe.Graphics);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Under the lock so the bitmaps aren't disposed and replaced while Sample or Sync is
            // drawing into them.
            lock (this)
            {
                NewBmp();
            }
        }

        /// <summary>
        /// Left empty so the default background erase doesn't run; UpdatePicture covers the control
        /// with a bitmap of the same size anyway.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        /// <summary>
        /// Resizing throws away all traces and starts again from a black bitmap of the new size.
        /// When either dimension is zero, the old bitmaps are kept until the control has a size
        /// again.
        /// </summary>
        protected void NewBmp()
        {
            if ((this.Width <= 0) || (this.Height <= 0))
                return;

            if (bmp != null)
            {
                bmp.Dispose();
            }
            if (bmp2 != null)
            {
                bmp2.Dispose();
            }
            if (g != null)
            {
                g.Dispose();
            }
            if (g2 != null)
            {
                g2.Dispose();
            }

            if ((this.Width > 0) && (this.Height > 0))
            {
				bmp = new Bitmap (this.Width, this.Height);
				bmp2 = new Bitmap (this.Width, this.Height);
				g = Graphics.FromImage(bmp);
				g2 = Graphics.FromImage(bmp2);

				// Only bmp needs the black fill. bmp2 is overwritten in full by the dimmed copy of
				// bmp at the next frame sync, before it is ever shown.
				g.FillRectangle(bBack, 0, 0, bmp.Width, bmp.Height);
            }
        }

        protected void UpdatePicture(Graphics g)
        {
            // Painting has to happen on the UI thread, so a call from another thread is passed
            // there through Invoke and waits for it to finish.
            if (this.InvokeRequired)
            {
				UpdatePictureCallBack updatePictureCB = new UpdatePictureCallBack (this.UpdatePicture);
				this.Invoke (updatePictureCB, new object[] {g});
				return;
            }
            bool disp = false;
            // With no Graphics given, one is made for the control's window and disposed in
            // finally. A Graphics passed in from a paint event belongs to the caller.
            if (g == null)
            {
				g = Graphics.FromHwnd (this.Handle);
                disp = true;
            }
            try
            {                
                if (bmp != null)
                {
					// Else flicker on invalidating/painting

					g.DrawImageUnscaled (bmp, Point.Empty);
                }

                // Reference lines at V = +1, 0 and -1 run from sample 0 to the current scale's
                // full count, which GetPoint maps to the full width. They are drawn only on
                // screen, not into bmp, so the frame dimming never fades them.
                int xmax = (showFrame) ? samplesPerFrame : samplesPerLine;

                g.DrawLine(pG, GetPoint(0, +1.0), GetPoint(xmax, +1.0));

                g.DrawLine(pG, GetPoint(0,  0.0), GetPoint(xmax,  0.0));

                g.DrawLine(pG, GetPoint(0, -1.0), GetPoint(xmax, -1.0));
            }
            finally
            {
                if (disp)
                {
                    g.Dispose();
                }
            }
        }
        
        public void Sync(NBSCDecoder dec, bool frame)
        {
			lock (this)
			{ 
			// A frame sync ends the current polyline without joining it to the next point, then
			// fades and swaps the bitmaps.
			if (frame)
			{
				FlushBuf(true);

				line = 0;
				samplePos = 0;

				// Scaling R, G and B by 0.90 and keeping alpha at 1.0 dims every pixel by a tenth
				// per frame. A channel value of 200 becomes 180 after one frame and 162 after two,
				// so a trace that isn't redrawn fades over successive frames.
				ColorMatrix cm = new ColorMatrix();
				cm.Matrix00 = 0.90f;
				cm.Matrix11 = 0.90f;
				cm.Matrix22 = 0.90f;
				cm.Matrix33 = 1.0f;
				cm.Matrix44 = 1.0f;

				ImageAttributes ia = new ImageAttributes();
				ia.SetColorMatrix(cm);				
				g2.DrawImage(bmp, new Rectangle(Point.Empty, bmp.Size), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, ia);
				ia.Dispose();

				// The dimmed copy becomes the picture that further samples draw into, and the old
				// picture becomes the spare for the next frame.
				Bitmap t = bmp;
				bmp = bmp2;
				bmp2 = t;

				Graphics t2 = g;
				g = g2;
				g2 = t2;

				Invalidate();
			}
			else
			{
				// In line mode each line restarts at the left edge, so successive lines overlay
				// one another. In frame mode samplePos keeps growing across lines.
				line++;

				if (!showFrame)
				{
					FlushBuf(true);
					samplePos = 0;
				}
			}
		}
		} // public void Sync ()

		// 0 = left of bitmap
		// SamplesPerLine = right of bitmap
		// V=0 -> 0.5*height
		// V=1 -> 0.167*height
		// V=-1 -> 0.833*height
        protected PointF GetPoint(int sp, double V)
        {
			// Worked example: with a 600×300 bitmap and 120 samples per line, sample 60 at V = 1
			// maps to x = 60·600/120 = 300 and y = (0.5 − 1/3)·300 = 50. Values beyond ±1.5 fall
			// outside the bitmap's height.
			return new PointF (
				(float) (sp * bmp.Width) / (float)(showFrame ? samplesPerFrame : samplesPerLine),
				(0.5f - (float)V/3.0f) * bmp.Height);
        }

        public void Sample(double BB, double Y, double C, double I, double Q, double R, double G, double B, double syncTip, double syncLevel, double burst)
        {
            lock (this)
            { 
            {
                // In frame mode with a bitmap every sample is kept. Otherwise a sample is kept
                // when showSingleLine is -1 or equals the current line. Skipped samples don't
                // advance samplePos.
                if (((g != null) && showFrame) || ((showSingleLine == -1) || (line == showSingleLine)))
                {                            
                    // Flushing before storing keeps each buffer at three points or fewer. With
                    // bufPtr at 3, the three points are drawn and the last is moved to slot 0, so
                    // this sample lands in slot 1 and the next polyline starts where the last one
                    // ended.
                    FlushBuf(false);

                    bufBB[bufPtr] = GetPoint(samplePos, BB);
                    bufY [bufPtr] = GetPoint(samplePos, Y);
                    bufC [bufPtr] = GetPoint(samplePos, C);
                    bufI [bufPtr] = GetPoint(samplePos, I);
                    bufQ [bufPtr] = GetPoint(samplePos, Q);
                    bufR [bufPtr] = GetPoint(samplePos, R);
                    bufG [bufPtr] = GetPoint(samplePos, G);
                    bufB [bufPtr] = GetPoint(samplePos, B);
                    bufSyncTip[bufPtr] = GetPoint(samplePos, syncTip);
                    bufSyncLevel[bufPtr] = GetPoint(samplePos, syncLevel);
                    bufBurst[bufPtr] = GetPoint(samplePos, burst);

                    bufPtr++;

                    samplePos++;
                }
            }
          }
        }

        /// <summary>
        /// Releases the GDI+ bitmaps, Graphics objects, pens and brush made in the constructor and in
        /// NewBmp. Dispose calls it.
        /// </summary>
        void ReleaseGdiObjects()
        {
            if (bmp != null)
            {
                bmp.Dispose();
            }
            if (g != null)
            {
                g.Dispose();
            }
            if (bmp2 != null)
            {
                bmp2.Dispose();
            }
            if (g2 != null)
            {
                g2.Dispose();
            }

            if (pBB != null)
            {
                pBB.Dispose();
            }
            if (pY != null)
            {
                pY.Dispose();
            }
            if (pC != null)
            {
                pC.Dispose();
            }
            if (pI != null)
            {
                pI.Dispose();
            }
            if (pQ != null)
            {
                pQ.Dispose();
            }
            if (pR != null)
            {
                pR.Dispose();
            }
            if (pG != null)
            {
                pG.Dispose();
            }
            if (pB != null)
            {
                pB.Dispose();
            }
            if (pSyncLevel != null)
            {
                pSyncLevel.Dispose();
            }
            if (pSyncTip != null)
            {
                pSyncTip.Dispose();
            }
            if (pBurst != null)
            {
                pBurst.Dispose();
            }
            if (bBack != null)
            {
                bBack.Dispose();
            }
        }

        private void FlushBuf(bool restart)
        {
            // DrawLines is called once more than two points are buffered, or on a restart once two
            // are. Below that, a restart just drops the point.
            if ((bufPtr > 2) || (restart && (bufPtr > 1)))
            {
                if (showBB) g.DrawLines(pBB, Slice(bufBB));
                if (showY ) g.DrawLines(pY , Slice(bufY) );
                if (showC ) g.DrawLines(pC , Slice(bufC) );
                if (showI ) g.DrawLines(pI , Slice(bufI) );
                if (showQ ) g.DrawLines(pQ , Slice(bufQ) );
                if (showR ) g.DrawLines(pR , Slice(bufR) );
                if (showG ) g.DrawLines(pG , Slice(bufG) );
                if (showB ) g.DrawLines(pB , Slice(bufB) );
                if (showSyncTip  ) g.DrawLines(pSyncTip  , Slice(bufSyncTip) );
                if (showSyncLevel) g.DrawLines(pSyncLevel, Slice(bufSyncLevel) );
                if (showBurst    ) g.DrawLines(pBurst    , Slice(bufBurst) );

                // Carrying the last point into slot 0 joins consecutive polylines without a gap. A
                // restart starts empty instead, so the next line or frame isn't joined to the end
                // of the previous one.
                if (!restart)
                {
                    bufBB[0] = bufBB[bufPtr - 1];
                    bufY[0]  = bufY[bufPtr - 1];
                    bufC[0]  = bufC[bufPtr - 1];
                    bufI[0]  = bufI[bufPtr - 1];
                    bufQ[0]  = bufQ[bufPtr - 1];
                    bufR[0]  = bufR[bufPtr - 1];
                    bufG[0]  = bufG[bufPtr - 1];
                    bufB[0]  = bufB[bufPtr - 1];
                    bufSyncTip[0]  = bufSyncTip[bufPtr - 1];
                    bufSyncLevel[0]= bufSyncLevel[bufPtr - 1];
                    bufBurst[0]    = bufBurst[bufPtr - 1];

                    bufPtr = 1;
                }
                else
                {
                    bufPtr = 0;
                }
            }
            else
            {
                if (restart)
                {
                    bufPtr = 0;
                }
            }
        }

        public PointF[] Slice(PointF[] pts)
        {
            // DrawLines draws every point in the array it receives, so unless all bufSize slots
            // are filled, only the first bufPtr points are copied out. Slice reads bufPtr, so
            // FlushBuf calls it before resetting that count.
            if (bufPtr == bufSize)
            {
                return pts;
            }
            else
            {
                PointF[] pts2 = new PointF[bufPtr];
                for (int x = 0; x < bufPtr; x++)
                {
                    pts2[x] = pts[x];
                }
                return pts2;
            }
        }

		/// <summary>
		/// Per-channel switches read by FlushBuf. A hidden channel is still buffered by Sample but
		/// is never drawn.
		/// </summary>
		private bool showBB;
		private bool showY;
		private bool showC;
		private bool showI;
		private bool showQ;
		private bool showR;
		private bool showG;
		private bool showB;
        private bool showSyncTip;
        private bool showSyncLevel;
        private bool showBurst;

		public bool ShowBB
		{
			get{return showBB;}
			set{showBB = value;}
		}

		public bool ShowY
		{
			get{return showY;}
			set{showY = value;}
		}

		public bool ShowC
		{
			get{return showC;}
			set{showC = value;}
		}

		public bool ShowI
		{
			get{return showI;}
			set{showI = value;}
		}

		public bool ShowQ
		{
			get{return showQ;}
			set{showQ = value;}
		}

		public bool ShowR
		{
			get{return showR;}
			set{showR = value;}
		}
        public bool ShowG
		{
			get{return showG;}
			set{showG = value;}
		}

		public bool ShowB
		{
			get{return showB;}
			set{showB = value;}
		}

		/// <summary>
		/// Changing this mid-frame changes GetPoint's horizontal scale for points not yet drawn;
		/// points already in bmp keep their old positions until they fade.
		/// </summary>
		public bool ShowFrame
		{
			get{return showFrame;}
			set{showFrame = value;}
		}

        public bool ShowSyncTip
        {
            get { return showSyncTip; }
            set { showSyncTip = value; }
        }
        public bool ShowSyncLevel
        {
            get { return showSyncLevel; }
            set { showSyncLevel = value; }
        }
        public bool ShowBurst
        {
            get { return showBurst; }
            set { showBurst = value; }
        }
        public int ShowSingleLine
        {
            get { return showSingleLine; }
            set { showSingleLine = value; }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components!=null)
				{
					components.Dispose();
				}
				// Runs only when disposing is true, so the GDI+ objects are released on an
				// explicit Dispose and not on the finalizer path.
				ReleaseGdiObjects();
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

        /// <summary>
        /// Lets UpdatePicture re-invoke itself on the UI thread with the same Graphics argument.
        /// </summary>
        delegate void UpdatePictureCallBack(Graphics g);
    }

}
