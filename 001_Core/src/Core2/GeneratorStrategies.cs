/*
 * Fills a new table's settings from a personal best and a difficulty. BaseGeneratorStrategy keeps
 * the best, the name and the difficulty, and turns the difficulty into a configuration of
 * percentages and counts. CO2GeneratorStrategy.Adjust scales the best by those percentages to set
 * a CO2 table's name, rounds, hold and rest schedule.
 */
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Models;
using STAmina.Core.ViewModels.Main;
using System;

namespace STAmina.Core2
{
    public abstract class BaseGeneratorStrategy : IGeneratorStrategy
    {
        protected readonly TimeSpan _personalBest;
        protected readonly string _name;
        private readonly Difficulty _difficulty;

        protected BaseGeneratorStrategy(TimeSpan personalBest, string name, Difficulty difficulty)
        {
            _personalBest = personalBest;
            _name = name;
            _difficulty = difficulty;
        }

        protected IDifficultyConfiguration DifficultyConfiguration
        {
            get
            {
                // A new configuration object is built on every read. Any difficulty other than
                // Easy or Hard gives Normal.
                switch (_difficulty)
                {
                    case Difficulty.Easy:
                        return new EasyDifficultyConfiguration();
                    case Difficulty.Hard:
                        return new HardDifficultyConfiguration();
                    default:
                        return new NormalDifficultyConfiguration();
                }
            }
        }

        public abstract void Adjust(BaseTableViewModel table);
    }

    public class EasyDifficultyConfiguration : IDifficultyConfiguration
    {
        /// <summary>
        /// CO2GeneratorStrategy reads CO2Rounds as a round count, and the other CO2 values as
        /// percentages of the personal best.
        /// </summary>
        public int O2MaxApnea { get; } = 60;
        public int O2Rounds { get; } = 8;
        public int O2ApneaDelta { get; } = 5;
        public int O2Rest { get; } = 20;
        public int CO2MaxApnea { get; } = 40;
        public int CO2Rounds { get; } = 8;
        public int CO2MinRest { get; } = 15;
        public int CO2RestDelta { get; } = 10;
    }

    public class CO2GeneratorStrategy : BaseGeneratorStrategy
    {
        public CO2GeneratorStrategy(TimeSpan personalBest, string name, Difficulty difficulty) : base(personalBest, name, difficulty)
        {
        }

        // A constant hold, and a rest that falls by the delta each round to the minimum in the last one.
        public override void Adjust(BaseTableViewModel table)
        {
            var settings = (TableCO2)table.Data;
            var config = DifficultyConfiguration;

            settings.Name = "CO2 - " + _name;
            settings.Rounds = config.CO2Rounds;

            // Each value is a percentage of the best, floored to a multiple of 5 seconds. A 2:00
            // best on Easy gives a hold of floor(120 × 40 / 100 / 5) × 5 = 45 s, a minimum rest of
            // 15 s and a delta of 10 s.
            var apnea = Math.Floor(_personalBest.TotalSeconds * config.CO2MaxApnea / 100 / 5) * 5;
            var minRest = Math.Floor(_personalBest.TotalSeconds * config.CO2MinRest / 100 / 5) * 5;
            var deltaRest = Math.Floor(_personalBest.TotalSeconds * config.CO2RestDelta / 100 / 5) * 5;
            // For a best of one minute or more, the delta is at least 5 s. Below a minute it may
            // stay 0.
            if (_personalBest.TotalSeconds >= 60 && deltaRest < 5)
                deltaRest = 5;

            settings.BreatholdingTime = TimeSpan.FromSeconds(apnea);
            settings.RestDelta = TimeSpan.FromSeconds(deltaRest);
            // The start is chosen so the last round's rest equals minRest. With the numbers above,
            // 15 + 10 × 7 = 85 s, falling to 15 s in round 8.
            settings.RestStartTime = TimeSpan.FromSeconds(minRest + deltaRest * (config.CO2Rounds - 1));
        }
    }
}
