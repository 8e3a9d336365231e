/*
 * Wraps the running ExerciseService so in-process clients that bind can call it directly.
 */
using Android.OS;

namespace STAmina.Droid
{
    public class ExerciseServiceBinder : Binder
    {
        public ExerciseServiceBinder(ExerciseService service)
        {
            Service = service;
        }

        public ExerciseService Service { get; }
    }
}
