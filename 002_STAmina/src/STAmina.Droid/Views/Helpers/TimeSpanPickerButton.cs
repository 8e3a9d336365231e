/*
 * A button that opens a time picker dialog on click, stores the result in Time and raises
 * TimeChanged. Every constructor, including the JNI one, calls Init, so the default text and click
 * handler are attached however the view is created.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace STAmina.Droid
{
    public class TimeSpanPickerButton : Button
    {
        public event EventHandler TimeChanged;

        public TimeSpanPickerButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init();
        }

        public TimeSpanPickerButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public TimeSpanPickerButton(Context context) : base(context)
        {
            Init();
        }

        protected TimeSpanPickerButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public void TimeSet(TimeSpan newTime)
        {
            // Days and fractional seconds are dropped; for example, 1.02:30:15.5 becomes 02:30:15.
            Time = new TimeSpan(newTime.Hours, newTime.Minutes, newTime.Seconds);
            if (TimeChanged != null)
                TimeChanged(this, EventArgs.Empty);
        }

        public TimeSpan Time { get; set; }

        public string Title { get; set; }

        private void Init()
        {
            Text = "set time";

            this.Click += (sender, e) =>
                {
                    // The button's Context must be an Activity; otherwise activity is null and
                    // Show throws.
                    var activity = this.Context as Activity;

                    var dialog = new TimeSpanPickerDialogFragment(activity, this.Time, Title);
                    dialog.TimeChanged += (s2, e2) => this.TimeSet(e2);
                    dialog.Show(activity.FragmentManager, null);
                };
        }
    }
}
