/*
 * Picks and runs the generation rule for a table. GeneratorFactory maps a table view model's exact
 * runtime type to an O2 or CO2 strategy built from the personal best, name and difficulty. The O2
 * strategy derives rest, maximum hold and step from the personal best using percentages from a
 * difficulty configuration. It rounds each value down to a multiple of five seconds and trims
 * rounds whose hold would fall below 25 seconds. The Hard and Normal classes supply those
 * percentages and round counts.
 */
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;
using STAmina.Core.Models;
using STAmina.Core.ViewModels.Main;
using System;

namespace STAmina.Core2
{
    public static class GeneratorFactory
    {
        public static IGeneratorStrategy GetStrategy(Type tableType, TimeSpan personalBest, string name, Difficulty difficulty)
        {
            // The comparison is by exact type, so a subclass of either table view model is not
            // matched and ends in NotImplementedException.
            if (tableType == typeof(TableO2ViewModel))
            {
                return new O2GeneratorStrategy(personalBest, name, difficulty);
            }
            else if (tableType == typeof(TableCO2ViewModel))
            {
                return new CO2GeneratorStrategy(personalBest, name, difficulty);
            }
            else
                throw new NotImplementedException();
        }
    }

    public class HardDifficultyConfiguration : IDifficultyConfiguration
    {
        /// <summary>
        /// O2MaxApnea, O2ApneaDelta and O2Rest are read as percentages by
        /// O2GeneratorStrategy.Adjust, and O2Rounds as the starting round count.
        /// </summary>
        public int O2MaxApnea { get; } = 90;
        public int O2Rounds { get; } = 6;
        public int O2ApneaDelta { get; } = 8;
        public int O2Rest { get; } = 35;
        public int CO2MaxApnea { get; } = 60;
        public int CO2Rounds { get; } = 6;
        public int CO2MinRest { get; } = 10;
        public int CO2RestDelta { get; } = 15;
    }

    public class NormalDifficultyConfiguration : IDifficultyConfiguration
    {
        public int O2MaxApnea { get; } = 75;
        public int O2Rounds { get; } = 8;
        public int O2ApneaDelta { get; } = 6;
        public int O2Rest { get; } = 25;
        public int CO2MaxApnea { get; } = 50;
        public int CO2Rounds { get; } = 8;
        public int CO2MinRest { get; } = 10;
        public int CO2RestDelta { get; } = 10;
    }

    public class O2GeneratorStrategy : BaseGeneratorStrategy
    {
        public O2GeneratorStrategy(TimeSpan personalBest, string name, Difficulty difficulty) : base(personalBest, name, difficulty)
        {
        }

        public override void Adjust(BaseTableViewModel table)
        {
            // Expects a TableO2ViewModel; any other table makes settings null and the first write
            // below fails.
            var settings = table as TableO2ViewModel;
            var config = DifficultyConfiguration;

            settings.Data.Name = "O2 - " + _name;
            settings.Data.Rounds = config.O2Rounds;

            // Each value is a percentage rounded down to a multiple of 5 s. With a 120 s best on
            // Normal: rest = floor(120*25/100/5)*5 = 30, max apnea = 90, delta =
            // floor(90*6/100/5)*5 = 5.
            var restTime = Math.Floor(_personalBest.TotalSeconds * config.O2Rest / 100 / 5) * 5;
            var maxApnea = Math.Floor(_personalBest.TotalSeconds * config.O2MaxApnea / 100 / 5) * 5;

            var deltaApnea = Math.Floor(maxApnea * config.O2ApneaDelta / 100 / 5) * 5;
            // A best of at least a minute gets a delta of at least 5 s: with 60 s on Normal, max
            // apnea is 45 and the computed delta of 0 is raised to 5. Below a minute the delta can
            // stay 0, and the loop below is then skipped.
            if (_personalBest.TotalSeconds >= 60 && deltaApnea < 5)
                deltaApnea = 5;

            var currentApnea = maxApnea;

            if (deltaApnea > 0)
            {
                // Steps the start hold down by delta once per extra round, dropping one round for
                // each step that would go below 25 s. The 60 s Normal case goes 45, 40, 35, 30,
                // 25, then three steps fail, leaving 5 rounds starting at 25 s; the 120 s case
                // ends at 55 s with all 8 rounds.
                for (int i = 1; i < config.O2Rounds; i++)
                {
                    var nextApnea = currentApnea - deltaApnea;
                    if (nextApnea >= 25)
                    {
                        currentApnea = nextApnea;
                    }
                    else
                    {
                        //stop adding more rounds
                        settings.Data.Rounds--;
                    }
                }
            }

            // Rest is never shorter than 60 s, so the 30 s from the 120 s Normal example becomes
            // 60.
            if (restTime < 60)
                restTime = 60;

            ((TableO2)settings.Data).RestTime = TimeSpan.FromSeconds(restTime);
            ((TableO2)settings.Data).ApneaDelta = TimeSpan.FromSeconds(deltaApnea);
            ((TableO2)settings.Data).BreatholdingStartTime = TimeSpan.FromSeconds(currentApnea);
        }
    }
}
