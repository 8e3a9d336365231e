/*
 * Touches Android widget events and properties and MvvmCross binding members in ordinary method
 * bodies, so each has a compiled reference the linker can see. Bindings reach these members by
 * reflection, so without such a reference the linker could strip them.
 */
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Text;
using Android.Widget;
using Android.Support.V7.Widget;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Android.Views;
using System;

namespace STAmina.Droid
{
    // This class is never actually execute, but when Xamarin linking is enabled it does how to ensure types and properties
    // are preserved in the deployed app
    public class LinkerPleaseInclude
    {
        public void Include(Button button)
        {
            // Appending an empty string reads and writes Text, which references both accessors
            // along with the Click event.
            button.Click += (s, e) => button.Text = button.Text + "";
        }

        public void Include(CheckBox checkBox)
        {
            checkBox.CheckedChange += (sender, args) => checkBox.Checked = !checkBox.Checked;
        }

		public void Include(View view) => view.Click += (s, e) => view.ContentDescription = view.ContentDescription + "";

		public void Include(TextView text)
        {
            text.TextChanged += (sender, args) => text.Text = text.Text + "";
            // Hint is touched in the method body itself, so its getter and setter are referenced
            // alongside the TextChanged event.
            text.Hint = text.Hint + "";
        }

		public void Include(EditText editText)
        {
            // Text, Hint and each of the three text-change events that an EditText binding may
            // listen to are all referenced here.
            editText.Text = "Hello" + editText.Text;
            editText.Hint = "Hello" + editText.Hint;
            editText.TextChanged += (sender, args) => editText.Text = editText.Text + "";
            editText.AfterTextChanged += (sender, args) => editText.Text = editText.Text + "";
            editText.BeforeTextChanged += (sender, args) => editText.Text = editText.Text + "";
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) => cb.Checked = !cb.Checked;
        }

        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (sender, args) => sb.Progress = sb.Progress + 1;
        }

		/// <summary>
		/// The format call reads every property of the event args so that their getters stay
		/// referenced; the resulting string is discarded.
		/// </summary>
		public void Include(INotifyCollectionChanged changed) => changed.CollectionChanged += (s, e) => 
			string.Format("{0}{1}{2}{3}{4}", new object[] { e.Action, e.NewItems, e.NewStartingIndex, e.OldItems, e.OldStartingIndex });

		/// <summary>
		/// References CanExecuteChanged, CanExecute and Execute, the members a command binding
		/// uses.
		/// </summary>
		public void Include(ICommand command) => command.CanExecuteChanged += (s, e) => {
            if (command.CanExecute(null))
                command.Execute(null);
        };

        public void Include(Switch @switch)
        {
            @switch.CheckedChange += (sender, args) => @switch.Checked = !@switch.Checked;
        }

		/// <summary>
		/// The arithmetic on the enum only forces a read and a write of Visibility.
		/// </summary>
		public void IncludeVisibility(View view) => view.Visibility = view.Visibility + 1;
		public void IncludeRelativeLayout(RelativeLayout relative) => relative.Visibility = ViewStates.Visible;

		/// <summary>
		/// Empty handlers are enough to reference the Click and LongClick events, and assigning
		/// null references the ItemsSource setter.
		/// </summary>
		public void Include(RecyclerView.ViewHolder vh, MvxRecyclerView list)
        {
            vh.ItemView.Click += (sender, args) => { };
            vh.ItemView.LongClick += (sender, args) => { };
            list.ItemsSource = null;
            list.Click += (sender, args) => { };
        }
    }
}
