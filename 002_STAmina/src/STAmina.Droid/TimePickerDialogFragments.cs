/*
 * A button opens a picker for minutes and seconds, and an MvvmCross binding ties the button's
 * value to a view model. When clicked, TimePickerButton shows a TimePickerDialogFragment seeded
 * with its Time and Title. Pressing OK makes the fragment raise TimeChanged with the picked span.
 * The button then stores that span and raises its own TimeChanged, and TimePickerButtonBinding
 * passes the new Time on to the bound source. Values coming from the source go straight into Time
 * without raising the event.
 */
using Android.Content;
using Android.Views;
using Android.App;
using Android.OS;
using System;
using NumberPicker = Android.Widget.NumberPicker;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platforms.Android.Binding.Target;
using I18NPortable;
using Android.Support.V4.App;
using DialogFragment = Android.Support.V4.App.DialogFragment;

namespace STAmina.Droid
{
    public class TimePickerDialogFragment : DialogFragment
    {
        private readonly Context _context;
        private TimeSpan _currentTime;
        private string _title;

        public TimePickerDialogFragment()
        {
        }

        public TimePickerDialogFragment(Context context, TimeSpan currentTime, string title)
        {
            this._context = context;
            this._currentTime = currentTime;
            this._title = title;
            Arguments = new Bundle();
            // The time is stored as ticks in Arguments so that OnCreateDialog can rebuild it after
            // the system recreates the fragment through the parameterless constructor.
            Arguments.PutLong("currentTime", currentTime.Ticks);
            Arguments.PutString("title", title);
        }

        public event EventHandler<TimeSpan> TimeChanged;

        private void RaiseTimeChanged(int minute, int second)
        {
            if (TimeChanged != null)
                TimeChanged(this, new TimeSpan(0, minute, second));
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            _currentTime = TimeSpan.FromTicks(Arguments.GetLong("currentTime"));
            _title = Arguments.GetString("title");
            var view = ((LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.minuteSecondPicker, null);

            NumberPicker numberPickerMinute = view.FindViewById<NumberPicker>(Resource.Id.numberPickerMinute);
            NumberPicker numberPickerSecond = view.FindViewById<NumberPicker>(Resource.Id.numberPickerSecond);

            numberPickerMinute.DescendantFocusability = DescendantFocusability.BlockDescendants;
            numberPickerMinute.MinValue = 0;
            numberPickerMinute.MaxValue = 59;
            // Only the minutes component is shown, so hours are not represented: 1:05:30 opens at
            // minute 5.
            numberPickerMinute.Value = _currentTime.Minutes;

            var numbers = new List<string>();
            // Seconds are offered in 5-second steps, as twelve labels 0, 5, ..., 55, so the
            // picker's index runs from 0 to 11.
            for (int i = 0; i < 60; i = i + 5)
                numbers.Add(i.ToString());
            numberPickerSecond.DescendantFocusability = DescendantFocusability.BlockDescendants;
            numberPickerSecond.MinValue = 0;
            numberPickerSecond.MaxValue = numbers.Count() - 1;
            numberPickerSecond.SetDisplayedValues(numbers.ToArray());
            // Integer division rounds down to the nearest step: 37 seconds selects index 7, which
            // is displayed as 35.
            numberPickerSecond.Value = _currentTime.Seconds / 5;

            var alertDialogBuilder = new AlertDialog.Builder(Activity);

            alertDialogBuilder.SetTitle(_title);
            alertDialogBuilder.SetView(view);
            alertDialogBuilder.SetNegativeButton("cancel".Translate(), delegate { });
            alertDialogBuilder.SetPositiveButton("ok".Translate(), delegate
            {
                // The picked index is turned back into seconds: index 7 gives 35, so the emitted
                // span is the chosen minute plus 35 seconds.
                RaiseTimeChanged(numberPickerMinute.Value, numberPickerSecond.Value * 5);
            });

            return alertDialogBuilder.Create();
        }
    }

    public class TimePickerButton : Button
    {
        public TimePickerButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init();
        }

        public TimePickerButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public TimePickerButton(Context context) : base(context)
        {
            Init();
        }

        protected TimePickerButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public void TimeSet(TimeSpan newTime)
        {
            // Only minutes and seconds are kept, so days, hours and fractions are dropped: 1:02:30
            // is stored as 0:02:30. TimeChanged then fires with EventArgs.Empty, and listeners
            // read Time.
            Time = new TimeSpan(0, newTime.Minutes, newTime.Seconds);

            TimeChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public event EventHandler TimeChanged;

        public TimeSpan Time { get; set; }

        public string Title { get; set; }

        private void Init()
        {
            this.Text = "set time";

            this.Click += (sender, e) =>
            {
                // The button requires a FragmentActivity host, because the dialog is shown through
                // its support fragment manager.
                var activity = Context as FragmentActivity;

                var timePickerDialogFragment = new TimePickerDialogFragment(activity, Time, this.Title);

                timePickerDialogFragment.TimeChanged += (s2, e2) =>
                    {
                        TimeSet(e2);
                    };

                timePickerDialogFragment.Show(activity.SupportFragmentManager, null);
            };
        }
    }

    public class TimePickerButtonBinding : MvxAndroidTargetBinding
    {
        private TimePickerButton _control;

        public override Type TargetType => typeof(TimeSpan);

        protected override void SetValueImpl(object target, object value)
        {
            // Writes from the source only set Time. TimeChanged is raised only by TimeSet, so
            // these writes do not echo back to the source. A null value fails at the unboxing
            // cast.
            _control.Time = (TimeSpan)value;
        }

        public TimePickerButtonBinding(TimePickerButton control) : base(control)
        {
            _control = control;
            _control.TimeChanged += TimeChanged;
        }

        /// <summary>
        /// Reports the control's current Time, already trimmed by TimeSet, as the new value for the
        /// bound source.
        /// </summary>
        public void TimeChanged(object sender, EventArgs e)
        {
            FireValueChanged(_control.Time);
        }

        protected override void Dispose(bool isDisposing)
        {
            // Unhooking on explicit disposal stops a disposed binding from pushing values when the
            // button changes later.
            if (isDisposing)
                _control.TimeChanged -= TimeChanged;

            base.Dispose(isDisposing);
        }
    }
}
