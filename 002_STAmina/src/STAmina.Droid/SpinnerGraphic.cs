/*
 * Draws a square progress dial with two rings and turns taps into a bound command. OnSizeChanged
 * sizes the outer ring at three quarters and the inner ring at half of the smaller side. OnDraw
 * calls the DrawOuter and DrawInner delegates, and the disabled flags switch each one between a
 * plain ring and a progress version. The outer ring fills by TotalProgress in Table mode. The
 * inner ring fills by CurrentPercent in the colour chosen by IntervalType, and in Table mode or
 * warm-up it carries a dot at the end of the arc. The Paint objects are shared and restyled during
 * each draw, so every draw method first sets the width and style it needs.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using stamina.droid;
using STAmina.Core.Database.Enumerators;
using System.Windows.Input;

namespace STAmina.Droid
{
    public class SpinnerGraphic : View, View.IOnClickListener
    {
        /// <summary>
        /// These hold the current drawing method for each ring. Init sets both to the enabled
        /// versions, and the disabled-flag setters switch them.
        /// </summary>
        private Action<Canvas> DrawOuter;
        private Action<Canvas> DrawInner;

        private bool _innerCircleDisabled;
        private bool _outerCircleDisabled;

        /// <summary>
        /// This value is used directly as the inner arc's sweep angle in degrees, not as a
        /// fraction: 90 draws a quarter ring and 360 a full one.
        /// </summary>
        private double _currentPercent;
        private int _spinnerWidthOuter;
        private int _spinnerWidthInner;

        private float _left;
        private float _top;
        private float _right;
        private float _bottom;

        private float _innerLeft;
        private float _innerTop;
        private float _innerRight;
        private float _innerBottom;

        private Paint _paintBg;
        private Paint _paintTotal;
        private Paint _paintHold;
        private Paint _paintBreath;

        private RectF _rectOuter;
        private RectF _rectInner;
        private RectF _rectMarker;

        private IntervalTypeEnum _intervalType;

        private float markerX;
        private float markerY;

        private Paint currentPaint;

        /// <summary>
        /// This is the degrees-to-radians factor (pi / 180), used to place the end markers with
        /// Math.Cos and Math.Sin.
        /// </summary>
        private double toRadians = 0.017453292519943295;

        public SpinnerGraphic(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init();
        }

        public SpinnerGraphic(Context context) : base(context)
        {
            Init();
        }

        public SpinnerGraphic(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public ICommand TapCommand
        {
            get; set;
        }

        public bool InnerCircleDisabled
        {
            get
            {
                return _innerCircleDisabled;
            }
            set
            {
                // The delegate is switched only when the value actually changes. The view is not
                // invalidated here, so the new look appears on the next redraw.
                if (_innerCircleDisabled != value)
                {
                    _innerCircleDisabled = value;
                    if (_innerCircleDisabled)
                        DrawInner = InnerDisabled;
                    else
                        DrawInner = InnerEnabled;
                }
            }
        }

        public bool OuterCircleDisabled
        {
            get
            {
                return _outerCircleDisabled;
            }
            set
            {
                if (_outerCircleDisabled != value)
                {
                    _outerCircleDisabled = value;
                    if (_outerCircleDisabled)
                        DrawOuter = OuterDisabled;
                    else
                        DrawOuter = OuterEnabled;
                }
            }
        }


        private void Init()
        {
            _paintBg = new Paint();
            _paintBg.Color = Color.ParseColor("#286BAF");
            _paintBg.StrokeWidth = 5;
            _paintBg.AntiAlias = true;
            _paintBg.StrokeCap = Paint.Cap.Square;
            _paintBg.SetStyle(Paint.Style.Stroke);

            _paintTotal = new Paint();
            _paintTotal.Color = Color.ParseColor("#AAFBFC");
            _paintTotal.StrokeWidth = 5;
            _paintTotal.AntiAlias = true;
            _paintTotal.StrokeCap = Paint.Cap.Square;
            _paintTotal.SetStyle(Paint.Style.Stroke);

            _paintHold = new Paint();
            _paintHold.Color = Color.ParseColor("#FE9E9F");
            _paintHold.StrokeWidth = 20;
            _paintHold.AntiAlias = true;
            _paintHold.StrokeCap = Paint.Cap.Square;
            _paintHold.SetStyle(Paint.Style.Stroke);

            _paintBreath = new Paint();
            _paintBreath.Color = new Color(154, 229, 178);
            _paintBreath.StrokeWidth = 20;
            _paintBreath.AntiAlias = true;
            _paintBreath.StrokeCap = Paint.Cap.Square;
            _paintBreath.SetStyle(Paint.Style.Stroke);

            _rectOuter = new RectF();
            _rectInner = new RectF();
            _rectMarker = new RectF();

            DrawOuter = OuterEnabled;
            DrawInner = InnerEnabled;

            // A transparent placeholder, so the inner progress arc is invisible until IntervalType
            // is first assigned.
            currentPaint = new Paint() { Color = Color.Transparent };

            SetOnClickListener(this);
        }

        public void OnClick(View v)
        {
            // A tap runs TapCommand with this view as the parameter, and does nothing when no
            // command is bound. CanExecute is not checked.
            if (TapCommand != null)
            {
                TapCommand.Execute(this);
            }
        }

        public double CurrentPercent
        {
            get
            {
                return _currentPercent;
            }
            set
            {
                _currentPercent = value;
                // Invalidate requests a redraw so the inner arc follows each new value. The other
                // properties here do not invalidate, so their changes wait for the next redraw.
                Invalidate();
            }
        }

        public IntervalTypeEnum IntervalType
        {
            get
            {
                return _intervalType;
            }
            set
            {
                _intervalType = value;
                // Apnea intervals draw in the hold paint; every other interval type draws in the
                // breath paint.
                currentPaint = (IntervalType == IntervalTypeEnum.Apnea) ? _paintHold : _paintBreath;
            }
        }

        public double TotalProgress { get; set; }

        public ExerciseType Mode { get; set; }
        public bool IsWarmup { get; set; }

        protected override void OnSizeChanged(int w, int h, int oldw,
            int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            // The geometry is based on the smaller side. For example, with w = 1000 and h = 1200
            // the outer ring is 750 and the inner ring 500. The outer box runs from 125 to 875 on
            // both axes and the inner box from 250 to 750. The halvings use integer division.
            var smallest = w < h ? w : h;
            _spinnerWidthOuter = (int)(smallest * 0.75);
            _spinnerWidthInner = (int)(smallest * 0.5);
            _left = w / 2 - _spinnerWidthOuter / 2;
            // Top equals left because OnMeasure makes the view square, so the same margin fits
            // both axes.
            _top = _left;
            _right = _left + _spinnerWidthOuter;
            _bottom = _top + _spinnerWidthOuter;
            _innerLeft = w / 2 - _spinnerWidthInner / 2;
            // The inner box is offset from the outer top by half the width difference, which
            // centres both rings on the same point.
            _innerTop = _left + (_spinnerWidthOuter - _spinnerWidthInner) / 2;
            _innerRight = _innerLeft + _spinnerWidthInner;
            _innerBottom = _innerTop + _spinnerWidthInner;
            _rectOuter = new RectF(_left, _top, _right, _bottom);
            _rectInner = new RectF(_innerLeft, _innerTop, _innerRight, _innerBottom);
            _rectMarker = new RectF();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // The outer ring is drawn before the inner one. Both go through the delegates, so this
            // method needs no checks for disabled rings.
            DrawOuter(canvas);
            DrawInner(canvas);
        }

        private void OuterEnabled(Canvas canvas)
        {
            // The widths and style are reset first because the marker drawing below, and
            // InnerEnabled, leave the shared paints at other widths and in Fill style.
            _paintBg.StrokeWidth = 5;
            _paintTotal.StrokeWidth = 5;
            _paintTotal.SetStyle(Paint.Style.Stroke);
            // Arcs start at -90 degrees, which is the top of the circle, and sweep clockwise.
            canvas.DrawArc(_rectOuter, -90, 360, false, _paintBg);

            if (Mode == ExerciseType.Table)
            {
                // TotalProgress is a fraction of the full ring, so 0.5 sweeps 180 degrees.
                canvas.DrawArc(_rectOuter, -90, (float)(TotalProgress * 360), false, _paintTotal);
                
                //marker for completed end
                markerX = (float)((_spinnerWidthOuter / 2) * Math.Cos((TotalProgress * 360 - 90) * toRadians) + _spinnerWidthOuter / 2 + _left);
                markerY = (float)((_spinnerWidthOuter / 2) * Math.Sin((TotalProgress * 360 - 90) * toRadians) + _spinnerWidthOuter / 2 + _top);

                // The marker sits on the ring at the angle TotalProgress * 360 - 90. For example,
                // with the 750 ring at left 125 and TotalProgress 0.25, the angle is 0, so markerX
                // = 375 + 375 + 125 = 875 and markerY = 0 + 375 + 125 = 500: the right edge of the
                // ring. The marker is drawn as an outline circle of radius 22 with a stroke of 3,
                // then a filled circle of radius 12.
                int markerRadiusOutline = 22;
                int markerRadiusFill = 12;

                float markerOutlineStrokeWidth = 3;

                _rectMarker.Left = markerX - markerRadiusOutline;
                _rectMarker.Right = markerX + markerRadiusOutline;
                _rectMarker.Top = markerY - markerRadiusOutline;
                _rectMarker.Bottom = markerY + markerRadiusOutline;
                _paintTotal.SetStyle(Paint.Style.Stroke);
                _paintTotal.StrokeWidth = markerOutlineStrokeWidth;
                canvas.DrawArc(_rectMarker, -90, 360, false, _paintTotal);

                _rectMarker.Left = markerX - markerRadiusFill;
                _rectMarker.Right = markerX + markerRadiusFill;
                _rectMarker.Top = markerY - markerRadiusFill;
                _rectMarker.Bottom = markerY + markerRadiusFill;
                _paintTotal.SetStyle(Paint.Style.Fill);
                canvas.DrawArc(_rectMarker, -90, 360, false, _paintTotal);
            }

        }

        private void OuterDisabled(Canvas canvas)
        {
            _paintBg.StrokeWidth = 5;
            _paintTotal.StrokeWidth = 5;
            _paintTotal.SetStyle(Paint.Style.Stroke);
            // When the outer ring is disabled, only the background circle is drawn, with no
            // progress arc or marker.
            canvas.DrawArc(_rectOuter, -90, 360, false, _paintBg);
        }

        private void InnerEnabled(Canvas canvas)
        {
            _paintBg.StrokeWidth = 20;
            // currentPaint is reset to a stroke width of 20 because the marker below leaves it
            // thin and in Fill style.
            currentPaint.StrokeWidth = 20;
            currentPaint.SetStyle(Paint.Style.Stroke);
            canvas.DrawArc(_rectInner, -90, 360, false, _paintBg);
            // The background ring is drawn first, then the interval-coloured arc on top of it,
            // using _currentPercent as the sweep in degrees.
            canvas.DrawArc(_rectInner, -90, (float)_currentPercent, false, currentPaint);

            // The end dot appears in Table mode or during warm-up. Its angle is _currentPercent -
            // 90, so a value of 90 puts the dot at the right edge of the inner ring. Its filled
            // centre has radius 16.
            if (Mode == ExerciseType.Table || IsWarmup)
            {
                //marker for completed end
                markerX = (float)((_spinnerWidthInner / 2) * Math.Cos((_currentPercent - 90) * toRadians) + _spinnerWidthInner / 2 + _innerLeft);
                markerY = (float)((_spinnerWidthInner / 2) * Math.Sin((_currentPercent - 90) * toRadians) + _spinnerWidthInner / 2 + _innerTop);

                int markerRadiusOutline = 22;
                int markerRadiusFill = 16;

                float markerOutlineStrokeWidth = 3;

                _rectMarker.Left = markerX - markerRadiusOutline;
                _rectMarker.Right = markerX + markerRadiusOutline;
                _rectMarker.Top = markerY - markerRadiusOutline;
                _rectMarker.Bottom = markerY + markerRadiusOutline;
                currentPaint.SetStyle(Paint.Style.Stroke);
                currentPaint.StrokeWidth = markerOutlineStrokeWidth;
                canvas.DrawArc(_rectMarker, -90, 360, false, currentPaint);

                _rectMarker.Left = markerX - markerRadiusFill;
                _rectMarker.Right = markerX + markerRadiusFill;
                _rectMarker.Top = markerY - markerRadiusFill;
                _rectMarker.Bottom = markerY + markerRadiusFill;
                currentPaint.SetStyle(Paint.Style.Fill);
                canvas.DrawArc(_rectMarker, -90, 360, false, currentPaint);
            }
        }

        private void InnerDisabled(Canvas canvas)
        {
            _paintBg.StrokeWidth = 20;
            currentPaint.StrokeWidth = 20;
            currentPaint.SetStyle(Paint.Style.Stroke);
            // When the inner ring is disabled, it is a full circle in the interval colour with no
            // progress arc or marker.
            canvas.DrawArc(_rectInner, -90, 360, false, currentPaint);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Only the width spec is used, and the height is set equal to it, so the view stays
            // square whatever height the layout offers.
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            SetMeasuredDimension(width, width);
        }

    }
}
