/*
 * Opens the platform email composer through Xamarin.Essentials with a subject, body and recipient
 * list. Failures never reach the caller: an unsupported-feature error is reported to App Center
 * Crashes and shown to the user as a translated alert, while any other exception is only reported.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using I18NPortable;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;

namespace STAmina.Core4.Infrastructure
{
    public static class EmailHelper
    {
        public static async Task SendEmail(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients
                };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException notSupportedEx)
            {
                Crashes.TrackError(notSupportedEx);
                await UserDialogs.Instance.AlertAsync("about_contact_error".Translate());
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

        }
    }
}
