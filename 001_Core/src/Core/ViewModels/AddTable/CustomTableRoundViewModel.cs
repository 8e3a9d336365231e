/*
 * One editable row of a custom table, holding a rest time and a breath-hold time with their
 * display strings; each time setter re-announces its formatted text only when the value changes.
 */
using System;
using I18NPortable;
using MvvmCross.ViewModels;
using STAmina.Core.Infrastructure;
using STAmina.Core.Infrastructure.Messages;

namespace STAmina.Core.ViewModels.AddTable
{
    public class CustomTableRoundViewModel : MvxViewModel
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Exposes the current translation instance so that bindings can look up strings directly.
        /// </summary>
        public II18N Strings
        {
            get { return I18N.Current; }
        }

        public CustomTableRoundViewModel()
        {
            // Each instance gets a fresh Guid, so rows with identical times and titles are still
            // distinct.
            Id = Guid.NewGuid();
        }

        public string Title { get; set; }

        TimeSpan _rest;
        public string RestFormatted
        {
            get
            {
                return _rest.FormatForView();
            }
        }
        public TimeSpan Rest
        {
            get
            {
                return _rest;
            }
            set
            {
                if (SetProperty(ref _rest, value))
                    RaisePropertyChanged(nameof(RestFormatted));
            }
        }

        TimeSpan _breatholding;
        public string BreatholdingFormatted
        {
            get
            {
                return _breatholding.FormatForView();
            }
        }
        public TimeSpan Breatholding
        {
            get
            {
                return _breatholding;
            }
            set
            {
                if (SetProperty(ref _breatholding, value))
                    RaisePropertyChanged(nameof(BreatholdingFormatted));
            }
        }
    }
}
