/*
 * Presentation hint type built with a null parameter bundle, adding no data of its own.
 */
using MvvmCross.ViewModels;
using System.Runtime.CompilerServices;

namespace STAmina.Core2.Infrastructure
{
    public class MvxPanelPopToRootPresentationHint : MvxPresentationHint
    {
        public MvxPanelPopToRootPresentationHint() : base((MvxBundle)null) { }
    }
}
