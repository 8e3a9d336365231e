/*
 * A button opens a modal number picker from 0 to 99 and reports the value the user picks. When
 * clicked, NumberPickerButton builds a NumberPickerDialogFragment from its current Number and
 * Title and shows it through the host FragmentActivity. Pressing OK in the dialog raises the
 * fragment's NumberChanged. The button handles that event by storing the value in Number and
 * raising its own NumberChanged. Cancel leaves Number as it was and raises nothing.
 */
using Android.Content;
using Android.Views;
using Android.App;
using Android.OS;
using System;
using NumberPicker = Android.Widget.NumberPicker;
using Android.Util;
using Android.Widget;
using I18NPortable;
using Android.Support.V4.App;
using DialogFragment = Android.Support.V4.App.DialogFragment;

namespace STAmina.Droid
{
    public class NumberPickerDialogFragment : DialogFragment
    {
        private readonly Context _context;
        private int _currentNumber;
        private string _title;

        /// <summary>
        /// Android recreates fragments through this parameterless constructor, which is why the
        /// real inputs also travel in Arguments.
        /// </summary>
        public NumberPickerDialogFragment()
        {
        }

        public NumberPickerDialogFragment(Context context, int currentNumber, string title)
        {
            this._context = context;
            this._currentNumber = currentNumber;
            this._title = title;
            // Storing the start value and the title in Arguments lets OnCreateDialog read them
            // back even when the system rebuilt the fragment and the fields are empty.
            Arguments = new Bundle();
            Arguments.PutInt("currentNumber", currentNumber);
            Arguments.PutString("title", title);
        }

        public event EventHandler<int> NumberChanged;

        private void RaiseNumberChanged(int value)
        {
            if (NumberChanged != null)
                NumberChanged(this, value);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The inputs are read from Arguments rather than from the fields, so both construction
            // paths produce the same dialog.
            _currentNumber = Arguments.GetInt("currentNumber");
            _title = Arguments.GetString("title");
            View view = ((LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.numberPicker, null);

            NumberPicker numberPicker = view.FindViewById<NumberPicker>(Resource.Id.numberPicker);

            // Blocking descendant focus keeps the picker's text field from taking focus, so the
            // user picks the value by scrolling instead of typing it.
            numberPicker.DescendantFocusability = DescendantFocusability.BlockDescendants;
            numberPicker.MinValue = 0;
            numberPicker.MaxValue = 99;
            numberPicker.Value = _currentNumber;

            //Initialize a new instance of alert dialog builder object
            AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(Activity);

            //Set the alert dialog title
            alertDialogBuilder.SetTitle(_title);

            //Display the custom view into alert dialog
            alertDialogBuilder.SetView(view);

            //Set a negative/no button and click listener
            alertDialogBuilder.SetNegativeButton("cancel".Translate(), delegate
            {
                
            });

            //Set a positive/yes button and click listener
            alertDialogBuilder.SetPositiveButton("ok".Translate(), delegate
            {
                // The picker is read only when OK is pressed, so scrolling without confirming
                // changes nothing.
                RaiseNumberChanged(numberPicker.Value);
            });

            return alertDialogBuilder.Create();
        }
    }

    public class NumberPickerButton : Button
    {
        public NumberPickerButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init();
        }

        public NumberPickerButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public NumberPickerButton(Context context) : base(context)
        {
            Init();
        }

        protected NumberPickerButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public void NumberSet(int newValue)
        {
            // Setting Number directly does not raise NumberChanged; only this method does, and it
            // runs when the dialog is confirmed. Listeners receive EventArgs.Empty and read
            // Number.
            Number = newValue;

            NumberChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public event EventHandler NumberChanged;

        public int Number { get; set; }

        public string Title { get; set; }

        private void Init()
        {
            this.Text = "set";

            this.Click += (sender, e) =>
            {
                // The button must sit in a FragmentActivity; otherwise activity is null and
                // showing the dialog through its fragment manager fails.
                var activity = Context as FragmentActivity;

                var numberPickerDialogFragment = new NumberPickerDialogFragment(activity, Number, Title);

                numberPickerDialogFragment.NumberChanged += (s2, e2) =>
                    {
                        NumberSet(e2);
                    };

                numberPickerDialogFragment.Show(activity.SupportFragmentManager, null);
            };
        }
    }
}
