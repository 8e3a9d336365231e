/*
 * Receives bind callbacks for ExerciseService and passes the binder to an ExerciseView. On connect
 * it stores the binder on the view and on itself, marks the view bound, then raises
 * ServiceConnected. On disconnect it only clears the view's bound flag and leaves both stored
 * binders in place.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using STAmina.Core.Models;
using System;

namespace STAmina.Droid
{
    public class ExerciseServiceConnection : Java.Lang.Object, IServiceConnection
    {
        private ExerciseView _view;
        private ExerciseServiceBinder _binder;
        public event EventHandler ServiceConnected;

        public ExerciseServiceBinder Binder
        {
            get
            {
                return _binder;
            }
        }

        public ExerciseServiceConnection(ExerciseView view)
        {
            _view = view;
        }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            var serviceBinder = service as ExerciseServiceBinder;

            // A binder of any other type is ignored: no state changes and ServiceConnected is not
            // raised.
            if (serviceBinder == null)
                return;

            _view.Binder = serviceBinder;
            _view.IsBound = true;
            _binder = serviceBinder;
            ServiceConnected?.Invoke(this, EventArgs.Empty);
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            _view.IsBound = false;
        }
    }
}
