/*
 * Backs the About screen: it shows the app version in a translated format, closes itself on Back,
 * and opens a prefilled feedback email on Contact Us.
 */
using I18NPortable;
using MvvmCross.Commands;
using Plugin.DeviceInfo;
using STAmina.Core4.Infrastructure;
using STAmina.Core4.Services;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace STAmina.Core.ViewModels.About
{
    public class AboutViewModel : RootViewModel
    {
        public AboutViewModel(IAggregateService aggregateService) : base(aggregateService)
        {
        }

        protected override string ScreenName => "About";

        /// <summary>
        /// Translated once when the view model is created, so a later language change does not
        /// alter it; the app version fills its {0} placeholder.
        /// </summary>
        readonly string _versionFormat = "about_version".Translate();
        public string Version
        {
            get
            {
                return string.Format(
                    _versionFormat,
                    CrossDevice.App.Version);
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    _navigationService.Close(this);
                });
            }
        }

        public ICommand ContactUsCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    // Sends with a fixed subject, an empty body and a single recipient.
                    await EmailHelper.SendEmail(
                        "STAmina Feedback",
                        "",
                        new List<string> { "feedback@apps.example" });
                });
            }
        }
    }
}
