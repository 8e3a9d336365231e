/*
 * The kind of exercise: a breathing table or a personal-best attempt.
 */
namespace STAmina.Core.Database.Enumerators
{
    public enum ExerciseType
    {
        Table = 0,
        PersonalBest = 1
    }
}
