/*
 * Shows a 24-hour time picker dialog and reports the chosen time as a TimeSpan through
 * TimeChanged. The starting time and title are saved in Arguments, which the system restores when
 * it recreates the fragment, so OnCreateDialog reads them from there rather than from the fields.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using System;

namespace STAmina.Droid
{
    public class TimeSpanPickerDialogFragment : DialogFragment, TimePickerDialog.IOnTimeSetListener
	{
		private readonly Context _context;
		private TimeSpan _currentTime;
		private string _title;

		public event EventHandler<TimeSpan> TimeChanged;

		public TimeSpanPickerDialogFragment()
		{
		}

		public TimeSpanPickerDialogFragment(Context context, TimeSpan currentTime, string title)
		{
			_context = context;
			_currentTime = currentTime;
			_title = title;
			Arguments = new Bundle();
			Arguments.PutLong("currentTime", currentTime.Ticks);
			Arguments.PutString("title", title);
		}

		void RaiseTimeChanged(int hour, int minute, int second)
		{
			if (TimeChanged != null)
				TimeChanged(this, new TimeSpan(hour, minute, second));
		}

		public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			_currentTime = TimeSpan.FromTicks(Arguments.GetLong("currentTime"));
			_title = Arguments.GetString("title");
			// Only hours and minutes are shown; any days or seconds in the starting time are not.
			var timeDialog = new TimePickerDialog(Activity, this, _currentTime.Hours, _currentTime.Minutes, true);
			timeDialog.SetTitle(_title);
			return timeDialog;
		}

		public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
		{
			// Seconds are always 0; for example, picking 7:45 yields 07:45:00.
			RaiseTimeChanged(hourOfDay, minute, 0);
		}
	}

}
