/*
 * Event arguments that pair a TimeSpan with a PersonalBestExerciseViewModel.StateEnum value.
 */
using System;
using STAmina.Core.ViewModels.PersonalBest;

namespace STAmina.Core
{
    public class PersonalBestServiceEventArgs : EventArgs
    {
        public TimeSpan CurrentTime { get; set; }
        public PersonalBestExerciseViewModel.StateEnum CurrentState { get; set; }
    }
}
