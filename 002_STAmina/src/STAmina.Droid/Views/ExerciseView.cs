/*
 * Hosts a running exercise and keeps it alive in a bound ExerciseService. The exercise starts when
 * the view model raises StartExerciseServiceRequested, or immediately in OnResume if the view
 * model is already initialized and there is no connection. DoInitAndStart binds the service, and
 * ServiceConnectedHandler then syncs the view model with the service and starts the service if it
 * is idle. OnPause moves a started, unfinished service to the foreground with a back stack that
 * leads back here, and OnResume takes it out of the foreground again. The back, OK and Up paths
 * all ask the view model before stopping the service.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using stamina.droid;
using STAmina.Core;
using STAmina.Core.Infrastructure;
using STAmina.Core.Services;
using STAmina.Core.ViewModels.Exercise;
using STAmina.Core2;
using STAmina.Droid.Views;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using ToolbarResource = Android.Resource.Id;

namespace STAmina.Droid
{
    [MetaData("android.support.PARENT_ACTIVITY", Value = "stamina.droid.TableView")]
    [Activity(Label = "STAmina", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Theme = "@style/StaminaAppTheme")]
    public class ExerciseView : MvxAppCompatActivity
    {
        private Toolbar _toolbar;
        private MvxSubscriptionToken _token;

        private ExerciseServiceConnection connection;
        private MvxSubscriptionToken _statusChangedToken;

        public new ExerciseViewModel ViewModel
        {
            get { return base.ViewModel as ExerciseViewModel; }
            set { base.ViewModel = value; }
        }

        public bool IsBound { get; set; }
        public ExerciseServiceBinder Binder { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ExerciseView);
            // The hardware volume keys control the music stream while this screen is shown.
            VolumeControlStream = Stream.Music;

            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            if (_toolbar != null)
            {
                SetSupportActionBar(_toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(false);
                SupportActionBar.SetHomeButtonEnabled(false);
            }

            var spinner = (SpinnerControl)SupportFragmentManager.FindFragmentById(Resource.Id.spinner);
            // The spinner fragment shares this activity's view model, so both show the same
            // exercise state.
            spinner.ViewModel = ViewModel;

            var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            // When the user completes an exercise, the service is prepared for another run if it
            // is reachable. The token is kept so OnDestroy can end the subscription.
            _token = messenger.Subscribe<ExerciseCompletedByUserMessage>((o) =>
            {
                if (Binder != null && Binder.Service != null)
                {
                    Binder.Service.MakeReadyForNextRun();
                }
            });

            var okButton = FindViewById<Button>(Resource.Id.okButton);
            var font = Typeface.CreateFromAsset(this.Assets, "customfont.ttf");
            okButton.Typeface = font;
            FindViewById<Button>(Resource.Id.backButton).Typeface = font;

            okButton.Click += async (sender, e) =>
            {
                // Once the exercise is completed, OK runs the view model's command. Before that,
                // OK acts like back: the view model decides, and only on true is the service
                // stopped and the activity closed through the base back handling, which skips this
                // class's override.
                if (ViewModel.ExerciseCompleted)
					ViewModel.OkButtonCommand.Execute();
				else if (await ViewModel.OnBackPressed())
				{
					await Binder.Service.Stop();
					base.OnBackPressed();
				}                   
            };

            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);

            var typefaceLarge = Typeface.CreateFromAsset(this.Assets, "RobotoCondensed-Light.ttf");

            FindViewById<TextView>(Resource.Id.restAmountText).SetTypeface(typefaceLarge, TypefaceStyle.Normal);

            FindViewById<TextView>(Resource.Id.dummyText1).SetTypeface(font, TypefaceStyle.Normal);
            FindViewById<TextView>(Resource.Id.dummyText2).SetTypeface(font, TypefaceStyle.Normal);
            FindViewById<TextView>(Resource.Id.dummyText3).SetTypeface(font, TypefaceStyle.Normal);

            typefaceLarge.Dispose();

            _statusChangedToken = messenger.Subscribe<ExerciseStatusChangedMessage>(m =>
            {
                StatusChangedHandler(m.Data);
            });


            var appbarLayout = FindViewById<AppBarLayout>(Resource.Id.appbar);
            // Top padding equal to the status bar height pushes the app bar below the status bar.
            appbarLayout.SetPadding(0, GetStatusBarHeight(), 0, 0);
        }

        public int GetStatusBarHeight()
        {
            int result = 0;
            // GetIdentifier returns 0 when the system dimension is not found, and in that case the
            // height stays 0.
            int resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                result = Resources.GetDimensionPixelSize(resourceId);
            }
            return result;
        }

        protected override void OnStart()
        {

            base.OnStart();
        }

        private async void ServiceConnectedHandler(object sender, EventArgs e)
        {
            // Unsubscribing first makes this handler run only once per connection.
            connection.ServiceConnected -= ServiceConnectedHandler;
            System.Threading.Thread.Sleep(100);

            // If the service already holds a table that this view model has not loaded, the table
            // and its sounds are loaded using the service's TableId.
            if (Binder.Service.TableId != null && !ViewModel.IsInitialized)
            {
                await ViewModel.LoadTable(Binder.Service.TableId.Value);
                ViewModel.InitSounds();
            }

            // A service that has already finished marks the exercise completed here, and the
            // action bar is hidden through RunOnUiThread.
            if (Binder.Service.IsFinished)
            {
                ViewModel.ExerciseCompleted = true;
                RunOnUiThread(() =>
                {
                    this.SupportActionBar.Hide();
                });
            }

            // The activity is visible, so the service leaves foreground mode.
            Binder.Service.NotForeground();

            // Only an idle, unfinished service is started. It receives the view model's table,
            // intervals, current time and interval index, so it continues from the view model's
            // position. A running or finished service is left as it is.
            if (!Binder.Service.IsStarted && !Binder.Service.IsFinished)
                Binder.Service.InitAndStart(ViewModel.TableId, ViewModel.Intervals, ViewModel.CurrentTime, ViewModel.CurrentIntervalIndex, ViewModel.IsWonkaTable);
        }

        private void StatusChangedHandler(StatusChangedData data)
        {
            //if the table was completed in the background, hide the Up-button that would throw an exception when pressed
            if (data.StatusType == StatusChangedData.StatusTypeEnum.TableCompleted)
            {
                RunOnUiThread(() =>
                {
                    SupportActionBar.Hide();
                });
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // With an initialized view model and no connection yet, the service is bound
            // immediately. Otherwise binding waits for StartExerciseServiceRequested, and OnPause
            // removes that subscription again.
            if (ViewModel.IsInitialized && connection == null) 
            {
                //ViewModel was initialized and navigated back from the mini-players play button
                DoInitAndStart();
            }
            else
            {
                ViewModel.StartExerciseServiceRequested += StartServiceRequested;
            }

            if (Binder != null && Binder.Service != null)
                Binder.Service.NotForeground();
        }

        private void StartServiceRequested(object sender, EventArgs e)
        {
            DoInitAndStart();
        }

        private void DoInitAndStart()
        {
            var serviceToStart = new Intent(this, typeof(ExerciseService));
            connection = new ExerciseServiceConnection(this);
            connection.ServiceConnected += ServiceConnectedHandler;
            // Binding through the application context with AutoCreate creates the service if
            // needed, and OnDestroy unbinds it through the same context. Each call makes a new
            // connection object.
            ApplicationContext.BindService(serviceToStart, connection, Bind.AutoCreate);
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.StartExerciseServiceRequested -= StartServiceRequested;

            // The back stack places MainView beneath an intent for ExerciseViewModel that carries
            // the table id, built through the MvvmCross request translator. The stack is handed to
            // the service when it goes to the foreground.
            var stackBuilder = TaskStackBuilder.Create(this);

            var id = new System.Collections.Generic.Dictionary<string, string>() { { "id", ViewModel.TableId.ToString() } };
            var mvvmParameters = new MvxBundle(id);
            var request = new MvxViewModelRequest(typeof(ExerciseViewModel), mvvmParameters, null);
            var parentIntent = Mvx.IoCProvider.Resolve<IMvxAndroidViewModelRequestTranslator>().GetIntentFor(request);
            var mainIntent = new Intent(this, typeof(MainView));
            stackBuilder.AddNextIntent(mainIntent).AddNextIntent(parentIntent);

            // The service is moved to the foreground only if it has started and not finished when
            // this screen is left.
            if (Binder != null && Binder.Service.IsStarted && !Binder.Service.IsFinished)
                Binder.Service.GoForeground(stackBuilder);
        }

        protected override void OnDestroy()
        {
            ((IKillable)ViewModel).Kill();
            // The view model is killed on every destroy, but the service is unbound only when the
            // activity is finishing and a connection exists.
            if (IsFinishing && connection != null)
                ApplicationContext.UnbindService(connection);
            // Disposing both tokens ends the messenger subscriptions, so neither handler runs
            // after the activity is destroyed.
            _token.Dispose();
            _statusChangedToken.Dispose();
            base.OnDestroy();
        }

        public async override void OnBackPressed()
        {
            // The view model decides whether leaving is allowed. After completion, back runs the
            // OK command instead of closing; otherwise the service is stopped before the base back
            // handling closes the activity.
            if (await ViewModel.OnBackPressed())
            {
                if (ViewModel.ExerciseCompleted)
                {
                    ViewModel.OkButtonCommand.Execute();
                    return;
                }
                await Binder.Service.Stop();
                base.OnBackPressed();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var itemId = item.ItemId;
            if(itemId == ToolbarResource.Home)
            {
                //if user is back on the ExerciseView (not a fragment navigation to the ResultViewModel), the ok
                //button was never hit, so reset to table view
                if (ViewModel.ExerciseCompleted)
                {
                    ViewModel.OkButtonCommand.Execute();
                    return true;
                }

                // The view model's answer arrives in a continuation, and the method returns true
                // at once so the Up press counts as handled. The service is stopped and the
                // activity finished later, and only if the answer is true.
                ViewModel.OnBackPressed().ContinueWith(async (o) =>
                {
                    if (o.Result == true)
                    {
                        await Binder.Service.Stop();
                        this.Finish();
                    }
                });

                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
