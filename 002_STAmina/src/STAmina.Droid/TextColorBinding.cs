/*
 * An MvvmCross target binding that sets a TextView's text colour from a bound Android Color. It
 * only writes to the view, and a value that is not a Color fails at the cast.
 */
using System;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Target;

namespace STAmina.Droid
{
    public class TextColorBinding : MvxAndroidTargetBinding
    {
        private readonly TextView _textView;

        public override Type TargetType => typeof(Color);

        protected override void SetValueImpl(object target, object value)
        {
            var newColor = (Color)value;
            _textView.SetTextColor(newColor);
        }

        public TextColorBinding(TextView textView) : base(textView)
        {
            _textView = textView;
        }
    }
}
