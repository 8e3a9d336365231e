/*
 * Wraps one interval for display, passing its help text through and colouring its time red for
 * apnea intervals and green for all other types.
 */
using MvvmCross.UI;

using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure.Messages;
using STAmina.Core.Models;

namespace STAmina.Core.ViewModels.ViewTable
{
    public class IntervalViewModel
    {
        public IInterval Data { get; set; }

        public IntervalViewModel(IInterval data)
        {
            Data = data;
        }

        public string HelpText => Data.HelpText;

        public MvxColor TimeForeground => Data.IntervalType != IntervalTypeEnum.Apnea ? App.ColorGreen : App.ColorRed;        
    }
}
